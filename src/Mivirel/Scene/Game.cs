/*
 * Runs the game's top-level scene. GameData holds the state that Game shares with its sub-scenes.
 * Game fits the fixed-size main screen onto the device and then keeps handing control to a
 * sub-scene. initializeImpl works out where the main buffer sits on the device and registers a
 * sprite model with that placement. updateImpl is reached only between sub-scenes, and it starts
 * the one that NextSubscene names. The protected helpers are for derived scenes: they draw the
 * main buffer and the HUD, tint the buffer, and convert touch positions from device pixels into
 * main-buffer coordinates.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Rat.Gra;

namespace Mivirel.Scene
{
    /// <summary>
    /// Shared state for the game scenes: the main screen, the main buffer's placement on the
    /// device, definition lists and sound settings. initializeImpl creates one instance and passes
    /// it to each sub-scene's Initialize.
    /// </summary>
    public class GameData
    {
        public enum SubsceneType
        {
            Load, 
            Main,
        }

        /// <summary>
        /// The object passed to Game.Initialize; Game reads it back through this property, so Game
        /// and every sub-scene use the same AppData instance.
        /// </summary>
        public AppData AppData{ get; set; }
        public Rat.Screen MainScreen;

        public Rat.Image  MainBuffImage;
        public float      MainBuffXOnDevice;
        public float      MainBuffYOnDevice;
        public float      MainBuffWOnDevice;
        public float      MainBuffHOnDevice;
        public bool       ShowFPS = false;
        /// <summary>
        /// Fraction of the main buffer that is actually rendered. addMainBuffStampRequest scales
        /// the image by the inverse of this value, and addHUDRenderRequest shrinks the HUD viewport
        /// by it.
        /// </summary>
        public float      MainRenderResolutionRatio = 1.0f;
        public SubsceneType NextSubscene = SubsceneType.Load;

        public BuildingDefList     LevelParts = new BuildingDefList();
        public ObstacleDefList     ObstacleDefs = new ObstacleDefList();
        public WorldObjDefList     BackGroundDefList = new WorldObjDefList();
        public WorldObjDefList     StriderDef = new WorldObjDefList();
        public AnimationList       Animations = new AnimationList();
        public WorldObjDefList     ObjectDef = new WorldObjDefList();
        public List<string>        BGMFilePaths = new List<string>();
        public Dictionary<string, string >   SoundDef = new Dictionary<string, string>();
        public int                 PlayingBGM = 0;
        public int                 BGMHasChanged = 60;
        public int                 BGMHasStopped = 60;
        public float BGMVolume = 1.0f;

        /// <summary>
        /// Name that links MainBuffImage to the sprite model registered in Game.initializeImpl.
        /// </summary>
        public static string ModelNameMainBuffImage = "MainBuffImage";

        /// <summary>
        /// Builds the main screen from the MainCamera size and an image anchored top-left at the
        /// origin that spans the full main screen, then lists the BGM files in a fixed order.
        /// </summary>
        public GameData(AppData parentData)
        {
            this.AppData = parentData;

            MainScreen = new Rat.Screen(MainCamera.Width, MainCamera.Height);
            // メイン画面を用意
            MainBuffImage = new Rat.Image(
                Rndr.Screen
            );
            MainBuffImage.ModelName = ModelNameMainBuffImage; // ローディング中に消されないように
            MainBuffImage.Pos = new Vector3(0, 0, 0);
            MainBuffImage.Size = new Vector3(MainScreen.ScreenW, MainScreen.ScreenH, 0);
            MainBuffImage.Center = new Vector3(0, 0, 0);
            MainBuffImage.AlignH = Rat.AlignH.Left;
            MainBuffImage.AlignV = Rat.AlignV.Top;
            MainBuffImage.Scale = new Vector3(1f, 1f, 0.1f);
            MainBuffImage.Color = new Vector4(1f, 1f, 1f, 1f);
            MainBuffImage.Mount = null;

            BGMFilePaths.Add(@"Sound/harunopayapaya.mp3");
            BGMFilePaths.Add(@"Sound/hiryu.mp3");
            BGMFilePaths.Add(@"Sound/luck.mp3");
        }
    }

    public class Game : Rat.Scene
    {
        protected AppData  appData;
        protected GameData gameData;

        //--------------------------------------------------------------------------------
        protected override void initializeImpl(object parentData)
        {
            // まずすべての作業場所を用意
            gameData = new GameData((AppData)parentData);
            appData = gameData.AppData;
            appData.LoadMode = false;

            // 全体用のメイン画面の位置の計算
            float x = 0f;
            float y = 0f;
            float renderDstW = 0f;
            float renderDstH = 0f;
            // 画面の縦横比が強制画面サイズと違う場合は修正する
            float ratioDevice = (float)Rndr.Screen.ScreenW / (float)Rndr.Screen.ScreenH;
            float ratioRender = (float)gameData.MainScreen.ScreenW / (float)gameData.MainScreen.ScreenH;
            if (ratioDevice > ratioRender)
            {
                renderDstW = Rndr.Screen.ScreenW * ratioRender / ratioDevice;
                renderDstH = Rndr.Screen.ScreenH;
                x = (Rndr.Screen.ScreenW - renderDstW) * 0.5f;
                y = 0;
            }
            else
            {
                renderDstW = (Rndr.Screen.ScreenW);
                renderDstH = (Rndr.Screen.ScreenH) * ratioDevice / ratioRender;
                x = 0;
                y = (Rndr.Screen.ScreenH - renderDstH) * 0.5f;
            }

            // mainBuffToDeviceScreen and deviceScreenToMainBuff both convert through these four
            // values.
            gameData.MainBuffXOnDevice = x;
            gameData.MainBuffYOnDevice = y;
            gameData.MainBuffWOnDevice = renderDstW;
            gameData.MainBuffHOnDevice = renderDstH;

            // 全体用のメイン画面表示モデルを用意（ゲーム画面はすでに出来ているので、特に用意しなくても良いはず）
            ModelInfo info = new ModelInfo();
            // The sprite's name matches MainBuffImage.ModelName, so the image created in GameData
            // draws with this sprite. The sprite samples the whole main-buffer texture (UV 0 to 1)
            // into the letterboxed rectangle.
            info.SourceType = ModelSourceType.SpriteParam;
            info.SprParam = new SpriteLoadParam();
            info.SprParam.Name = GameData.ModelNameMainBuffImage;
            info.SprParam.TexName = FrameBuffTexName.MainBuffTex;
            info.SprParam.TexPath = "";
            info.SprParam.UVSize = 1.0f;
            SpriteRect rect = new SpriteRect();
            rect.UVTopLeft = new Vector2(0, 0);
            rect.UVWH = new Vector2(1f, 1f);
            rect.Pos0 = new Vector2(x, y); // レンダーターゲットの領域なので、ビューポートはここでは関係ない
            rect.PosWH = new Vector2(renderDstW, renderDstH);
            rect.Depth = 0f;                                // ビューポートで反映済みなので、ブレンド用デフォルト値固定
            info.SprParam.Rect.Add(rect);
            Rndr.Ref.AddModelEntryToLoadByInfo(GameData.ModelNameMainBuffImage, info);
        }

        //--------------------------------------------------------------------------------
        protected override bool updateImpl()
        {
            if (gameData.NextSubscene == GameData.SubsceneType.Load)
            {
                // updateImpl runs only while no sub-scene is active, so each time one ends, the
                // next one is created from NextSubscene.
                SubScene = new Load();
            }
            else
            {
                SubScene = new Main();
            }
            SubScene.Initialize(gameData);
            // Scene.Update returns false while a sub-scene runs, and this path returns false too,
            // so Game.Update never returns true and the game keeps alternating sub-scenes.
            return false;
        }

        //--------------------------------------------------------------------------------
        protected override void addRenderRequestImpl()
        {}

        //--------------------------------------------------------------------------------
        protected void darkChange(float whitenessChange)
        {
            // Adds whitenessChange to red, green and blue and clamps each to 0..1; alpha is left
            // alone. For example, 0.9 plus 0.2 gives 1.1, which is clamped to 1, and a negative
            // value darkens the buffer.
            gameData.MainBuffImage.Color.X += whitenessChange;
            if (gameData.MainBuffImage.Color.X < 0f) gameData.MainBuffImage.Color.X = 0f;
            if (gameData.MainBuffImage.Color.X > 1f) gameData.MainBuffImage.Color.X = 1f;
            gameData.MainBuffImage.Color.Y += whitenessChange;
            if (gameData.MainBuffImage.Color.Y < 0f) gameData.MainBuffImage.Color.Y = 0f;
            if (gameData.MainBuffImage.Color.Y > 1f) gameData.MainBuffImage.Color.Y = 1f;
            gameData.MainBuffImage.Color.Z += whitenessChange;
            if (gameData.MainBuffImage.Color.Z < 0f) gameData.MainBuffImage.Color.Z = 0f;
            if (gameData.MainBuffImage.Color.Z > 1f) gameData.MainBuffImage.Color.Z = 1f;
        }

        //--------------------------------------------------------------------------------
        protected void addMainBuffStampRequest()
        {
            // 全体用のメイン画面表示リクエストを出す
            Rat.RequestGroup stamp = new Rat.RequestGroup();
            // The main-buffer image is submitted with no depth test and blend mode None, so it
            // replaces whatever it covers.
            stamp.ShaderName = ShaderName.SimpleColor;
            stamp.RenderTargetName = "";
            stamp.EnableDepthTest = false;
            stamp.BlendMode = Rat.BlendMode.None;

            gameData.MainBuffImage.AddModelRequest(stamp);
            // Scale is 1/MainRenderResolutionRatio on X and Y; a ratio of 0.5 gives scale 2.
            gameData.MainBuffImage.Scale = new Vector3(1f / gameData.MainRenderResolutionRatio, 1f / gameData.MainRenderResolutionRatio, 1f);
            Rndr.Ref.AddRequestGroup(stamp);
        }

        //--------------------------------------------------------------------------------
        protected List<Rat.IHUD> hUDToDraw = new List<Rat.IHUD>();

        //--------------------------------------------------------------------------------
        protected void addHUDRenderRequest()
        {
            // MainBuffへの書き込み際にsetする
            Rat.RequestGroup hud = new Rat.RequestGroup();
            // Draws every entry of hUDToDraw into MainBuff with alpha blending and no depth test.
            // The list is protected and Game itself never adds to it. All HUDs share this one
            // group, which is submitted once after the loop.
            hud.ShaderName = ShaderName.SimpleColor;
            hud.RenderTargetName = FrameBuffName.MainBuff; //描画先MainBuff
            hud.EnableDepthTest = false;                 // HUD 関係はデフォルトでは深さ適応しない
// メインバッファ外やノーズ分は除外する
            hud.ViewportRatio.PosX   = 0;
            // The viewport is a square fraction of the target with PosY set to 1 - ratio. At a
            // ratio of 1 it covers the whole buffer; at 0.5 it spans half the width and height
            // from PosY 0.5.
            hud.ViewportRatio.PosY   = 1f - gameData.MainRenderResolutionRatio;
            hud.ViewportRatio.Width  = gameData.MainRenderResolutionRatio;
            hud.ViewportRatio.Height = gameData.MainRenderResolutionRatio;
            hud.BlendMode = Rat.BlendMode.Alpha;

            foreach (Rat.IHUD img in hUDToDraw)
            {
                img.AddModelRequest(hud);
            } 
            Rndr.Ref.AddRequestGroup(hud);
        }

        //--------------------------------------------------------------------------------
        protected void mainBuffToDeviceScreen(out float dstX, out float dstY, float srcX, float srcY)
        {
            // Converts a main-buffer point to device pixels: it takes the point's fraction of the
            // main screen size and places that fraction inside the letterboxed rectangle. With a
            // main screen 800 wide placed at x 117 with width 725, srcX 400 becomes 117 + 725*0.5,
            // about 479.5.
            float ratioX = srcX / gameData.MainScreen.ScreenW;
            dstX = gameData.MainBuffXOnDevice + (gameData.MainBuffWOnDevice * ratioX);
            float ratioY = srcY / gameData.MainScreen.ScreenH;
            dstY = gameData.MainBuffYOnDevice + (gameData.MainBuffHOnDevice * ratioY);
        }

        //--------------------------------------------------------------------------------
        protected void deviceScreenToMainBuff(out float dstX, out float dstY, float srcX, float srcY)
        {
            // Inverse of mainBuffToDeviceScreen: subtracts the offset, divides by the on-device
            // size and scales to the main screen size. Points in the letterbox bars come out below
            // 0 or beyond the main screen size.
            float ratioX = (srcX - gameData.MainBuffXOnDevice) / gameData.MainBuffWOnDevice;
            dstX = gameData.MainScreen.ScreenW * ratioX;
            float ratioY = (srcY - gameData.MainBuffYOnDevice) / gameData.MainBuffHOnDevice;
            dstY = gameData.MainScreen.ScreenH * ratioY;
        }

        //--------------------------------------------------------------------------------
        protected int touchedX()
        {
            // Returns the touch's main-buffer X, cut to an int, only while the last touch status
            // is Down, and -1 otherwise. The raw X is shifted by 0.5 and scaled by device width,
            // so -0.5 maps to the left edge and 0.5 to the right.
            if (Inpt.Touch.LastData.Status == TouchStatus.Down)
            {
                float        touchX = (Inpt.Touch.LastData.X + 0.5f) * Rndr.Screen.ScreenW;
                float        touchY = (Inpt.Touch.LastData.Y + 0.5f) * Rndr.Screen.ScreenH;
                float        x, y;
                deviceScreenToMainBuff(out x, out y, touchX, touchY);
                return  (int)x;
            }
            else
            {
                return -1;
            }
        }

        //--------------------------------------------------------------------------------
        protected int touchedY()
        {
            // Same conversion as touchedX, returning Y instead; -1 when the status is not Down.
            if (Inpt.Touch.LastData.Status == TouchStatus.Down)
            {
                float        touchX = (Inpt.Touch.LastData.X + 0.5f) * Rndr.Screen.ScreenW;
                float        touchY = (Inpt.Touch.LastData.Y + 0.5f) * Rndr.Screen.ScreenH;
                float        x, y;
                deviceScreenToMainBuff(out x, out y, touchX, touchY);
                return  (int)y;
            }
            else
            {
                return -1;
            }
        }

        //--------------------------------------------------------------------------------
        protected bool touchReleasedPos(out float dstX, out float dstY)
        {
            // Gives a position and returns true only when the last touch status is Up. Otherwise
            // both outputs are -1 and it returns false, so callers should test the return value.
            if (Inpt.Touch.LastData.Status == TouchStatus.Up)
            {
                float        touchX = (Inpt.Touch.LastData.X + 0.5f) * Rndr.Screen.ScreenW;
                float        touchY = (Inpt.Touch.LastData.Y + 0.5f) * Rndr.Screen.ScreenH;
                deviceScreenToMainBuff(out dstX, out dstY, touchX, touchY);
                return true;
            }
            else
            {
                dstX = -1;
                dstY = -1;
                return false;
            }
        }
    }
}

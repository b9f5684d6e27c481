/*
 * Shows one banner sprite in the middle of the screen that zooms in from fifty times its size
 * while fading in, then bobs up and down with a shrinking swing until it settles. The constructor
 * mounts the Image child on this HUD, updateImpl moves the animation one step per call, and
 * AddModelLoadEntry registers the sprite under the model name that the child uses.
 */
using System;
using Rat;
using Rat.Gra;
using Rat.Snd;
using Sce.PlayStation.Core;

namespace Mivirel.HUD
{
    /// <summary>
    /// スプライトを表示するビューです。
    /// </summary>
    public class GetReadyView : Rat.HUD
    {
        #region 変数
        /// <summary>
        /// The only child. The animation changes only its Scale, Color.A and Pos.Y.
        /// </summary>
        private Image backGround = null;

        /// <summary>
        /// Counts the bob down after the zoom ends. It starts at 30 and also sets how wide the
        /// swing is.
        /// </summary>
        private float tremolo = 0;
        #endregion 変数

        #region 初期化

        /// <summary>
        /// モデル名でモデルに必要なデータを渡します
        /// </summary>
        private static String modelNameGetReadyBack = "GetReadyBack";

        /// <summary>
        /// ビュー生成しようとします。
        /// </summary>
        public GetReadyView(Screen screen)
            : base(screen)
        {


            // ゲットレディの表示する場所とサイズ
            Pos.X = screen.ScreenW * 0.5f;
            Pos.Y = screen.ScreenH * 0.5f;
            Pos.Z = 0.5f;
            Size.X = 882;
            Size.Y = 230;
            Size.Z = 1;
            Center.X = 882 * 0.5f;
            Center.Y = 230 * 0.5f;
            Center.Z = 0;
            AlignH = AlignH.Left;
            AlignV = AlignV.Top;

                
            // バックグラウンドの表示位置とサイズ
            backGround = new Image(screen);
            backGround.ModelName = modelNameGetReadyBack;
            backGround.Pos = new Vector3(0.0f, 0.0f, 0.0f);
            backGround.Size = new Vector3(882, 230, 1);
            backGround.Center = new Vector3(882 * 0.5f, 230 * 0.5f, 1);
            backGround.AlignH = AlignH.Center;
            backGround.AlignV = AlignV.Center;
            // The image starts at 50 times its size and at alpha 0. updateImpl shrinks it and
            // fades it in.
            backGround.Scale = new Vector3(50.0f, 50.0f, 0.1f);
            backGround.Color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
            backGround.Mount = this;
            SubItem.Add(backGround);


            tremolo = 30;
        }

        protected override void updateImpl()
        {
            // Scale drops by 2 per call from 50 and reads 2 after 24 calls. The 25th call takes it
            // to 0, and the clamp turns that into 1.
            if (backGround.Scale.X > 1)
            {
                backGround.Scale.X -= 2;
            }
            if (backGround.Scale.X < 1) backGround.Scale.X = 1;

            if (backGround.Scale.Y > 1)
            {
                backGround.Scale.Y -= 2;
            }
            if (backGround.Scale.Y < 1) backGround.Scale.Y = 1;

            // Alpha rises by 0.02 per call and reaches about 1 after 50 calls.
            if (backGround.Color.A < 1) backGround.Color.A += 0.02f;
            if (backGround.Color.A > 1) backGround.Color.A = 1;

            if (backGround.Scale.X <= 1)
            {
                if (tremolo > 0) tremolo--;
                // Tremolo is in radians, so the swing is at most 15 and shrinks as tremolo counts
                // from 29 down to 0. At 0, sin(0)*0 leaves the image at Pos.Y 0.
                backGround.Pos.Y = (float)Math.Sin(tremolo) * tremolo * 0.5f;
            }


        }

        #endregion ロード 初期化

        #region スプライト情報を追加
        /// <summary>
        /// スプライト情報を追加します。
        /// </summary>
        /// <param name="renderer">レンダラー</param>
        public static void AddModelLoadEntry(Renderer renderer)
        {
            // Back
            {
                ModelInfo modelInfo = new ModelInfo();
                modelInfo.SourceType = ModelSourceType.SpriteParam;
                modelInfo.SprParam = new SpriteLoadParam();
                modelInfo.SprParam.Name = modelNameGetReadyBack;
                modelInfo.SprParam.TexName = "Image/GetReadyView.png";
                modelInfo.SprParam.TexPath = "Image/GetReadyView.png";
                modelInfo.SprParam.UVSize = 1024;
                modelInfo.SprParam.Rect.Add(new SpriteRect());
                // A top-left row of 230 with a height of -230 covers rows 0 to 230 of the 1024
                // texture, 882 wide.
                modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0, 0 + 230);
                modelInfo.SprParam.Rect[0].UVWH = new Vector2(882, -230);
                modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0, 0);
                modelInfo.SprParam.Rect[0].PosWH = new Vector2(882, 230);
                modelInfo.SprParam.Rect[0].Depth = 0;
                renderer.AddModelEntryToLoadByInfo(modelNameGetReadyBack, modelInfo);
            }

        }
        #endregion スプライト情報を追加



    }
    
}

/*
 * Shows a centred 800 by 468 sprite that starts fully opaque at normal size and then grows while
 * it fades out. The constructor mounts the Image child on this HUD, updateImpl animates its Scale
 * and Color.A, and AddModelLoadEntry registers the sprite under the model name that the child
 * uses.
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
    public class StartView : Rat.HUD
    {
        #region 変数
        /// <summary>
        /// The only child. updateImpl changes only its Scale and alpha.
        /// </summary>
        private Image backGround;
        #endregion 変数

        #region 初期化

        /// <summary>
        /// モデル名でモデルに必要なデータを渡します
        /// </summary>
        private static String modelNameStartBack = "StartBack";

        /// <summary>
        /// ビュー生成しようとします。
        /// </summary>
        public StartView(Screen screen)
            : base(screen)
        {


            // スタートの表示する場所とサイズ
            Pos.X = screen.ScreenW * 0.5f;
            Pos.Y = screen.ScreenH * 0.5f;
            Pos.Z = 0.5f;
            Size.X = 800;
            Size.Y = 468;
            Size.Z = 1;
            Center.X = 800 * 0.5f;
            Center.Y = 468 * 0.5f;
            Center.Z = 0;
            AlignH = AlignH.Left;
            AlignV = AlignV.Top;


            // バックグラウンドの表示位置とサイズ
            backGround = new Image(screen);
            backGround.ModelName = modelNameStartBack;
            backGround.Pos = new Vector3(0.0f, 0.0f, 0.0f);
            backGround.Size = new Vector3(800, 468, 1);
            backGround.Center = new Vector3(800 * 0.5f, 468 * 0.5f, 1);
            backGround.AlignH = AlignH.Center;
            backGround.AlignV = AlignV.Center;
            // The image starts at scale 1 and alpha 1, the values that updateImpl moves away from.
            backGround.Scale = new Vector3(1.0f, 1.0f, 0.1f);
            backGround.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            backGround.Mount = this;
            SubItem.Add(backGround);

        }

        protected override void updateImpl()
        {
            // X and Y grow by 0.1 per call until they reach 10, which takes about 90 calls. The
            // check comes before the step, so float rounding can leave the last value slightly
            // past 10.
            if (backGround.Scale.X < 10)
            {
                backGround.Scale.X += 0.1f;
            }

            if (backGround.Scale.Y < 10)
            {
                backGround.Scale.Y += 0.1f;
            }

            // Alpha drops by 0.05 per call and reaches 0 after about 20 calls, long before the
            // growth ends. The clamp stops it from going negative.
            if (backGround.Color.A > 0) backGround.Color.A -= 0.05f;
            if (backGround.Color.A < 0) backGround.Color.A = 0;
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
                modelInfo.SprParam.Name = modelNameStartBack;
                modelInfo.SprParam.TexName = "Image/GetReadyView.png";
                modelInfo.SprParam.TexPath = "Image/GetReadyView.png";
                modelInfo.SprParam.UVSize = 1024;
                modelInfo.SprParam.Rect.Add(new SpriteRect());
                // A top-left row of 698 with a height of -468 covers rows 230 to 698 of the same
                // texture. That is the band just below rows 0 to 230, which GetReadyView's entry
                // uses.
                modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0, 0 + 698);
                modelInfo.SprParam.Rect[0].UVWH = new Vector2(800, -468);
                modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0, 0);
                modelInfo.SprParam.Rect[0].PosWH = new Vector2(800, 468);
                modelInfo.SprParam.Rect[0].Depth = 0;
                renderer.AddModelEntryToLoadByInfo(modelNameStartBack, modelInfo);
            }

        }
        #endregion スプライト情報を追加
    }

}

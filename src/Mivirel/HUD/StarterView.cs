/*
 * Shows one 128 by 64 countdown sprite in the middle of the screen, picking one of four images by
 * the number passed to StartEffect. StartEffect starts a 30-step timer and stores the number. Each
 * updateImpl call counts the timer down and, while it runs, draws the chosen image opaque; after
 * that the image is kept at alpha 0. The image also stays at alpha 0 from the first update until
 * StartEffect is called. AddModelLoadEntry registers all four model names that updateImpl switches
 * the child's ModelName between.
 */
using System;
using Rat;
using Rat.Gra;
using Rat.Snd;
using Sce.PlayStation.Core;

namespace Mivirel.HUD
{
    /// <summary>
    /// スタート音カウントしてるビュー
    /// </summary>
    public class StarterView : Rat.HUD
    {
        #region 変数
        /// <summary>
        /// The one image whose ModelName is swapped to show the current number.
        /// </summary>
        private Image starterCountImage = null;

        /// <summary>
        /// Steps left in the current effect. StartEffect sets it from effectTime, and each update
        /// lowers it by 1.
        /// </summary>
        private float time;
        /// <summary>
        /// The number from the last StartEffect call. Values of 3 or more, 2, 1, and anything else
        /// (0 or negative) pick the four images.
        /// </summary>
        private int countDown;

        /// <summary>
        /// True from StartEffect until time drops below 0. It is false at construction, so nothing
        /// is drawn before the first StartEffect call.
        /// </summary>
        private bool onEffect = false;
        #endregion 変数

        #region 初期化

        /// <summary>
        /// モデル名でモデルに必要なデータを渡します＠スタート音カウントの
        /// </summary>
        private static String modelNameStarterCount3 = "StarterCount3";

        private static String modelNameStarterCount2 = "StarterCount2";
        private static String modelNameStarterCount1 = "StarterCount1";
        private static String modelNameStarterCount0 = "StarterCount0";

        /// <summary>
        /// Length of each effect in update steps, copied into time by StartEffect.
        /// </summary>
        private static float effectTime = 30;
        

        public StarterView(Screen screen)
            : base(screen)
        {


            // スタート音カウントの表示する場所とサイズ
            Pos.X = screen.ScreenW * 0.5f;
            Pos.Y = screen.ScreenH * 0.5f;
            Pos.Z = 0.5f;
            Size.X = 128;
            Size.Y = 64;
            Size.Z = 1;
            Center.X = 128 * 0.5f;
            Center.Y = 64 * 0.5f;
            Center.Z = 0;
            AlignH = AlignH.Left;
            AlignV = AlignV.Top;


            // スタート音カウントの表示位置とサイズ
            starterCountImage = new Image(screen);
            // The image starts with the 3 picture, but updateImpl keeps it at alpha 0 until
            // StartEffect runs.
            starterCountImage.ModelName = modelNameStarterCount3;
            starterCountImage.Pos = new Vector3(0.0f, 0.0f, 0.3f);
            starterCountImage.Size = new Vector3(128, 64, 1);
            starterCountImage.Center = new Vector3(128 * 0.5f, 64 * 0.5f, 1);
            starterCountImage.AlignH = AlignH.Center;
            starterCountImage.AlignV = AlignV.Center;
            starterCountImage.Scale = new Vector3(1.0f, 1.0f, 0.1f);
            starterCountImage.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            starterCountImage.Mount = this;
            SubItem.Add(starterCountImage);
        }

        /// <summary>
        /// Calling this during an effect restarts it: time goes back to 30 and the number is
        /// replaced.
        /// </summary>
        public void StartEffect(int count)
        {
            onEffect = true;
            time = effectTime;
            countDown = count;
        }
        
        protected override void updateImpl()
        {

            if (onEffect)
            {
                // Trace after StartEffect: calls 1 to 30 take time from 29 down to 0. Call 31 sets
                // it to -1 and clears onEffect, but that call still draws the image, so it shows
                // for 31 updates and goes to alpha 0 on the 32nd.
                time--;
                if (time < 0)
                    onEffect = false;

                // The checks run from the top, so any count above 3 also shows the 3 picture and
                // any count below 1 shows the 0 picture.
                if (countDown >= 3)
                {
                    starterCountImage.ModelName = modelNameStarterCount3;
                }
                else if (countDown == 2)
                {
                    starterCountImage.ModelName = modelNameStarterCount2;
                }
                else if (countDown == 1)
                {
                    starterCountImage.ModelName = modelNameStarterCount1;
                }
                else
                {
                    starterCountImage.ModelName = modelNameStarterCount0;
                }

                float alph = 1.0f;

                if (time < 10)
                    alph = time / 10.0f;

                if (time > 20)
                    alph = 1.0f - (time - 20) / 10.0f;

                alph = 1.0f;

                // While the effect runs, the value that reaches Color is alpha 1.0, set on every
                // call.
                starterCountImage.Color = new Vector4(1.0f, 1.0f, 1.0f, alph);
            }
            else
            {
                // Outside an effect the alpha is set to 0 again on every call.
                starterCountImage.Color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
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

            // スタート音カウント


            {
                // The four entries differ only in name and in top-left row: 154, 218, 282 and 346,
                // each with a height of -64. So they cover the adjacent 128-wide bands 90-154,
                // 154-218, 218-282 and 282-346 of the 512 texture Start.png.
                ModelInfo modelInfo = new ModelInfo();
                modelInfo.SourceType = ModelSourceType.SpriteParam;
                modelInfo.SprParam = new SpriteLoadParam();
                modelInfo.SprParam.Name = modelNameStarterCount3;
                modelInfo.SprParam.TexName = "Image/Start.png";
                modelInfo.SprParam.TexPath = "Image/Start.png";
                modelInfo.SprParam.UVSize = 512;
                modelInfo.SprParam.Rect.Add(new SpriteRect());
                modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0, 0 + 154);
                modelInfo.SprParam.Rect[0].UVWH = new Vector2(128, -64);
                modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0, 0);
                modelInfo.SprParam.Rect[0].PosWH = new Vector2(128, 64);
                modelInfo.SprParam.Rect[0].Depth = 0;
                renderer.AddModelEntryToLoadByInfo(modelNameStarterCount3, modelInfo);
            }

            {
                ModelInfo modelInfo = new ModelInfo();
                modelInfo.SourceType = ModelSourceType.SpriteParam;
                modelInfo.SprParam = new SpriteLoadParam();
                modelInfo.SprParam.Name = modelNameStarterCount2;
                modelInfo.SprParam.TexName = "Image/Start.png";
                modelInfo.SprParam.TexPath = "Image/Start.png";
                modelInfo.SprParam.UVSize = 512;
                modelInfo.SprParam.Rect.Add(new SpriteRect());
                modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0, 0 + 218);
                modelInfo.SprParam.Rect[0].UVWH = new Vector2(128, -64);
                modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0, 0);
                modelInfo.SprParam.Rect[0].PosWH = new Vector2(128, 64);
                modelInfo.SprParam.Rect[0].Depth = 0;
                renderer.AddModelEntryToLoadByInfo(modelNameStarterCount2, modelInfo);
            }


            {
                ModelInfo modelInfo = new ModelInfo();
                modelInfo.SourceType = ModelSourceType.SpriteParam;
                modelInfo.SprParam = new SpriteLoadParam();
                modelInfo.SprParam.Name = modelNameStarterCount1;
                modelInfo.SprParam.TexName = "Image/Start.png";
                modelInfo.SprParam.TexPath = "Image/Start.png";
                modelInfo.SprParam.UVSize = 512;
                modelInfo.SprParam.Rect.Add(new SpriteRect());
                modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0, 0 + 282);
                modelInfo.SprParam.Rect[0].UVWH = new Vector2(128, -64);
                modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0, 0);
                modelInfo.SprParam.Rect[0].PosWH = new Vector2(128, 64);
                modelInfo.SprParam.Rect[0].Depth = 0;
                renderer.AddModelEntryToLoadByInfo(modelNameStarterCount1, modelInfo);
            }

            {
                ModelInfo modelInfo = new ModelInfo();
                modelInfo.SourceType = ModelSourceType.SpriteParam;
                modelInfo.SprParam = new SpriteLoadParam();
                modelInfo.SprParam.Name = modelNameStarterCount0;
                modelInfo.SprParam.TexName = "Image/Start.png";
                modelInfo.SprParam.TexPath = "Image/Start.png";
                modelInfo.SprParam.UVSize = 512;
                modelInfo.SprParam.Rect.Add(new SpriteRect());
                modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0, 0 + 346);
                modelInfo.SprParam.Rect[0].UVWH = new Vector2(128, -64);
                modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0, 0);
                modelInfo.SprParam.Rect[0].PosWH = new Vector2(128, 64);
                modelInfo.SprParam.Rect[0].Depth = 0;
                renderer.AddModelEntryToLoadByInfo(modelNameStarterCount0, modelInfo);
            }

        }
        #endregion スプライト情報を追加



    }
}

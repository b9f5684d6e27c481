/*
 * Draws the score as up to ten digit sprites plus a unit sprite, with the panel placed at half the
 * screen width. The constructor creates the sprites once, and SetScore and SetMode only store
 * values. Each updateImpl call slides the panel and rewrites each digit's model, position and
 * visibility from the stored score. AddModelLoadEntry registers the ScoreUnit and ScoreNum_0 to
 * ScoreNum_9 models under the names these images use.
 */
using System.Collections.Generic;
using Rat;
using Sce.PlayStation.Core;
using Rat.Gra;


namespace Mivirel.HUD
{
    public class ScoreView : Rat.HUD
    {
        protected Rat.Image backGround;

        private static string modelNameScoreUnit = "ScoreUnit";
        private static string modelNameScoreNum = "ScoreNum_";
        /// <summary>
        /// Horizontal spacing in pixels between digit slots, and between the ones digit and the
        /// unit sprite.
        /// </summary>
        private static float charInterval = 70.0f;
        /// <summary>
        /// Ten slots are enough for every non-negative int, whose largest value has ten digits.
        /// </summary>
        private static int digitCount = 10;


        protected int score=0;
        protected List<Rat.Image> numbers = new List<Rat.Image>();

        protected bool show = true;


        public ScoreView(Rat.Screen screen)
            : base(screen)
        {
            Pos.X = screen.ScreenW * 0.5f;
            // The panel starts at Y −120. While show is true, updatePosition adds 2 per update
            // until Y reaches 0, which takes 60 updates.
            Pos.Y = -120.0f;
            Pos.Z = 0.5f;
            this.Size.X = 300;
            this.Size.Y = 100;
            this.Size.Z = 1;
            this.Center.X = 150;
            this.Center.Y = 50;
            this.Center.Z = 0;
            this.AlignH = Rat.AlignH.Left;
            this.AlignV = Rat.AlignV.Top;

            this.backGround = new Rat.Image(screen);
            this.backGround.ModelName = modelNameScoreUnit;
            // The unit sprite's X is overwritten every update with the centring offset.
            this.backGround.Pos = new Vector3(0, 110, 0.3f);
            this.backGround.Size = new Vector3(107, 120, 1);
            this.backGround.Center = new Vector3(53, 60, 1);
            
            this.backGround.AlignH = Rat.AlignH.Center;
            this.backGround.AlignV = Rat.AlignV.Center;
            this.backGround.Scale = new Vector3(1, 1, 0.1f);
            this.backGround.Color = new Vector4(1, 1, 1, 1);

            this.backGround.Mount = this;
            this.SubItem.Add( this.backGround );

            for (int i = 0; i < digitCount; i++)
            {
                Rat.Image image = new Rat.Image(screen);
                image.ModelName = modelNameScoreNum + 0;
                // Slot i holds the 10^i digit and sits i+1 intervals left of the unit sprite.
                // updateImpl recomputes X each frame.
                image.Pos = new Vector3(-charInterval * (i + 1), 110, 0.2f);
                image.Size = new Vector3(107, 120, 1);
                image.Center = new Vector3(53, 60, 1);
                image.AlignH = Rat.AlignH.Center;
                image.AlignV = Rat.AlignV.Center;
                image.Scale = new Vector3(1, 1, 0.1f);
                image.Color = new Vector4(1, 1, 1, 1);
                image.Mount = this;
                this.numbers.Add(image);
                this.SubItem.Add(image);
            }

        }


        public void SetScore(int newScore)
        {
            this.score = newScore;
        }

        public void SetMode(bool showMode)
        {
            this.show = showMode;
        }

        protected override void updateImpl()
        {
            updatePosition();

            //桁数を 数える-------------------------
            int digits = 1;
            // digits ends one higher than the number of shown digits, because i = 0 always counts.
            // A score of 0 gives 2, and 345 gives 4.
            int tempScore = this.score;
            for (int i = 0; i < digitCount; i++)
            {
                if (tempScore > 0 || i == 0)
                {
                    digits++;
                    tempScore = tempScore / 10;
                }
            }


            //中心に置く位置を更新
            float centerX = (digits + 1) * charInterval * 0.5f;
            // For 345, centerX = (4 + 1) × 70 × 0.5 = 175. The unit sprite sits at 175 and the
            // ones, tens and hundreds digits sit at 105, 35 and −35.
            this.backGround.Pos.X = centerX;

            //各スプライト更新 --------------------
            tempScore = this.score;
            for (int i = 0; i < digitCount; i++)
            {

                if (tempScore > 0 || i == 0)
                {
                    // The ones slot is always filled, so a score of 0 shows a single 0.
                    int num = tempScore % 10;

                    this.numbers[i].Pos.X = -charInterval * (i + 1) + centerX;
                    this.numbers[i].ModelName = modelNameScoreNum + num;
                    this.numbers[i].Color = new Vector4(1, 1, 1, 1);
                    tempScore = tempScore / 10;
                }
                else
                {
                    // Unused higher slots stay in SubItem but are hidden by zero alpha.
                    this.numbers[i].Color = new Vector4(1, 1, 1, 0);
                }
            }
        }

        /// <summary>
        /// While shown, Y rises by 2 per call until it is no longer negative. While hidden, Y drops
        /// by 10 per call until it is −200 or lower. Subclasses may override this.
        /// </summary>
        protected virtual void updatePosition()
        {
            if (show)
            {
                if (Pos.Y < 0)
                {
                    this.Pos.Y += 2;
                }
            }
            else
            {
                if (Pos.Y > -200)
                {
                    this.Pos.Y -= 10;
                }
            }




        }

        /// <summary>
        /// Registers every sprite this view draws. All come from one 512-pixel texture laid out in
        /// 107×120 cells.
        /// </summary>
        public static void AddModelLoadEntry(Rat.Renderer renderer)
        {
            // 画像読み込み。
            ModelInfo info = new ModelInfo();

            info.SourceType = ModelSourceType.SpriteParam;
            info.SprParam = new SpriteLoadParam();

            {
                info.SprParam.Name = modelNameScoreUnit;


                info.SprParam.TexName = "Image/ScoreView.png";
                info.SprParam.TexPath = "Image/ScoreView.png";
                info.SprParam.UVSize = 512;

                info.SprParam.Rect.Add(new SpriteRect());
                // The unit cell is at column 2 of row 2, directly after digit 9 in the grid used
                // below.
                info.SprParam.Rect[0].UVTopLeft = new Vector2(214, 360);
                info.SprParam.Rect[0].UVWH = new Vector2(107, -120);
                info.SprParam.Rect[0].Pos0 = new Vector2(-53, -60);
                info.SprParam.Rect[0].PosWH = new Vector2(107, 120);
                info.SprParam.Rect[0].Depth = 0;

                renderer.AddModelEntryToLoadByInfo(ScoreView.modelNameScoreUnit, info);
            }

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Digits fill a four-column grid row by row, and the break stops after digit
                    // 9, so this loop registers exactly ten models.
                    if (i * 4 + j > 9) break;

                    // 画像読み込み。
                    info = new ModelInfo();

                    info.SourceType = ModelSourceType.SpriteParam;
                    info.SprParam = new SpriteLoadParam();



                    info.SprParam.Name = modelNameScoreNum + (i * 4 + j);


                    info.SprParam.TexName = "Image/ScoreView.png";
                    info.SprParam.TexPath = "Image/ScoreView.png";
                    info.SprParam.UVSize = 512;

                    info.SprParam.Rect.Add(new SpriteRect());
                    // Digit n = i×4 + j has its top-left at (107j, 120i + 120). For example, digit
                    // 6 (i = 1, j = 2) maps to (214, 240).
                    info.SprParam.Rect[0].UVTopLeft = new Vector2(0 + 107 * j, 0 + 120 * i+120);
                    info.SprParam.Rect[0].UVWH = new Vector2(107, -120);
                    info.SprParam.Rect[0].Pos0 = new Vector2(-53, -60);
                    info.SprParam.Rect[0].PosWH = new Vector2(107, 120);
                    info.SprParam.Rect[0].Depth = 0;

                    renderer.AddModelEntryToLoadByInfo(info.SprParam.Name, info);
                }
            }
        }

    }
}

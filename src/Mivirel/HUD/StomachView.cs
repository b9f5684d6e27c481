/*
 * Draws a bar along the bottom-left of the screen with a face icon whose horizontal position,
 * picture and pulse follow a speed value supplied from outside. On each call, updateImpl slides
 * the bar toward its shown or hidden height. It moves the face 2 units toward a target derived
 * from where speed falls between Strider.MinSpeed and Strider.MaxSpeed, and picks one of four face
 * sprites from that same ratio. It also applies a heartbeat pulse plus short enlarge or red-tint
 * flashes. SetSpeed, SetMode, Increased and Decreased only store values, and updateImpl acts on
 * them later. AddModelLoadEntry registers the background and the four faces under the names the
 * images use.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Mivirel.HUD
{
    public class StomachView : Rat.HUD
    {
        static string modelNameStomachViewBack = "StomachViewBack";
        static string modelNameStomachKitty4 = "StomachKitty4";
        static string modelNameStomachKitty3 = "StomachKitty3";
        static string modelNameStomachKitty2 = "StomachKitty2";
        static string modelNameStomachKitty1 = "StomachKitty1";


        Rat.Image backGround;
        Rat.Image kittyFace;

        /// <summary>
        /// Last value passed to SetSpeed, read only in updateImpl; it starts at 0.
        /// </summary>
        float speed;
        /// <summary>
        /// Heartbeat phase counter, running from 0 to 90 and then wrapping.
        /// </summary>
        float beating;
        /// <summary>
        /// Remaining updates of the enlarge flash. Increased sets it to 20 and updateImpl counts it
        /// down by 1.
        /// </summary>
        float increased;
        /// <summary>
        /// Remaining updates of the red tint. Decreased sets it to 20 and updateImpl counts it down
        /// by 1.
        /// </summary>
        float decreased;

        /// <summary>
        /// True slides the bar up and false slides it down; the bar starts in the shown mode.
        /// </summary>
        protected bool show = true;

        public StomachView(Rat.Screen screen)
            : base(screen)
        {
            
            Pos.X = 20.0f;                           //スクリーン上でのX位置
            // The bar starts 80 below the screen height, and updateImpl then raises it. Rising 100
            // units at 2 per update takes 50 updates to reach ScreenH - 20.
            Pos.Y = screen.ScreenH + 80.0f;                           //スクリーン上でのY位置
            Pos.Z = 0.5f;                           //スクリーン上でのZ位置
            Size.X = 360.0f;                               //サイズ（画像の持つ大きさに対する倍率と考えればいい）
            Size.Y = 64.0f;                               //同上
            Size.Z = 1.0f;                               //同上
            Center.X = 180.0f;                           //回転の中心点（Sizeが1,1,1の場合にCenterも1,1,1なら画像の真ん中に回転中心が来る）
            Center.Y = 32.0f;                           //同上
            Center.Z = 00.0f;                           //同上
            AlignH = Rat.AlignH.Left;                    //横方向の配置（スクリーンサイズは変動せず、縦横比は勝手に合わせてくれる仕組み）
            AlignV = Rat.AlignV.Bottom;                    //縦方向の配置


            backGround = new Rat.Image(screen);
            backGround.ModelName = modelNameStomachViewBack;                
            backGround.Pos = new Vector3(0.0f, 0.0f, 0.0f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            backGround.Size = new Vector3(360.0f, 64.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            backGround.Center = new Vector3(180.0f, 32.0f, 1.0f); //画像内の描画を行う起点の位置
            backGround.AlignH = Rat.AlignH.Left;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            backGround.AlignV = Rat.AlignV.Top;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            backGround.Scale = new Vector3(1.0f, 1.0f, 0.1f); //各方向ごとに倍率を設定できる
            backGround.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            backGround.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(backGround);     //子を登録する

            kittyFace = new Rat.Image(screen);
            // The face starts on the Kitty4 sprite, and the first updateImpl call replaces it
            // based on speed.
            kittyFace.ModelName = modelNameStomachKitty4;
            // X 180 is the middle of the 360-wide bar; updateImpl then moves the face toward the
            // speed target.
            kittyFace.Pos = new Vector3(180.0f, 32.0f, 0.01f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            kittyFace.Size = new Vector3(50.0f, 50.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            kittyFace.Center = new Vector3(25.0f , 25.0f, 1.0f); //自分のスプライトを基準にした回転中心（これとサイズで自分のサイズが決まる）
            kittyFace.AlignH = Rat.AlignH.Center;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            kittyFace.AlignV = Rat.AlignV.Center;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            kittyFace.Scale = new Vector3(1.0f, 1.0f, 0.1f); //各方向ごとに倍率を設定できる
            kittyFace.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            kittyFace.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(kittyFace);     //子を登録する
        }

        protected override void updateImpl()
        {
            float upPos;
            if (show)
            {
                // While shown, the bar rises 2 per update as long as it is below ScreenH - 20.
                upPos = screen.ScreenH - 20.0f;
                if (this.Pos.Y > upPos)
                {
                    this.Pos.Y -= 2.0f;
                }
            }
            else
            {
                // Hiding drops the bar 10 per update until it is at least ScreenH + 200, which is
                // faster than showing.
                upPos = screen.ScreenH + 200.0f;
                if (this.Pos.Y < upPos)
                {
                    this.Pos.Y += 10.0f;
                }
            }

            // The rate is 0 at MinSpeed and 1 at MaxSpeed and is not clamped, so speeds outside
            // that range give values below 0 or above 1. targetPosX maps the rate from 340 down to
            // 40; for example, a rate of 0.5 gives 340 - 150 = 190.
            float rate1 = (speed - Strider.MinSpeed) / (Strider.MaxSpeed - Strider.MinSpeed);
            float targetPosX = 340.0f - 300.0f * rate1;
            float rate2 = (speed - Strider.MinSpeed) / (Strider.MaxSpeed - Strider.MinSpeed);
            // The face moves a fixed 2 units per update toward the target instead of jumping, so a
            // sudden change of speed glides it across the bar.
            if (kittyFace.Pos.X > targetPosX)
            {
                kittyFace.Pos.X -= 2.0f;
            }
            if (kittyFace.Pos.X < targetPosX)
            {
                kittyFace.Pos.X += 2.0f;
            }

            // Rate 1 or more shows Kitty4, above 0.6 shows Kitty3, above 0.1 shows Kitty2, and
            // anything else, negative rates included, shows Kitty1. For example, a rate of 0.5
            // picks Kitty2.
            if (rate2 >= 1.0f) kittyFace.ModelName = modelNameStomachKitty4;
            else if (rate2 > 0.6f) kittyFace.ModelName = modelNameStomachKitty3;
            else if(rate2 > 0.1f)  kittyFace.ModelName = modelNameStomachKitty2;
            else kittyFace.ModelName = modelNameStomachKitty1;

            // beating runs from 0 to 90, and the step to 91 resets it to 0. One pulse therefore
            // lasts 91 updates, while the sine's period is 90.
            beating += 1.0f;
            if (beating > 90.0f) beating = 0.0f;
            
            // While an Increased flash is counting down, the face is held at double size and the
            // pulse is skipped.
            if(increased > 0.0f)
            {
                increased -= 1.0f;
                kittyFace.Scale.X = 2.0f;
                kittyFace.Scale.Y = 2.0f;
            }            
            else
            {
                // Below full rate the pulse scale is 0.9 ± 0.1, so 0.8 to 1.0. At full rate it is
                // 1.8 ± 0.2, so 1.6 to 2.0. At beating 22.5 the sine is 1, giving 1.0 and 2.0.
                if (rate2 < 1.0f)
                {
                    kittyFace.Scale.X = (float)Math.Sin(Math.PI * 2.0 * beating / 90.0) * 0.1f + 0.9f;
                    kittyFace.Scale.Y = (float)Math.Sin(Math.PI * 2.0 * beating / 90.0) * 0.1f + 0.9f;
                }
                else
                {
                    kittyFace.Scale.X = (float)Math.Sin(Math.PI * 2.0 * beating / 90.0) * 0.2f + 1.8f;
                    kittyFace.Scale.Y = (float)Math.Sin(Math.PI * 2.0 * beating / 90.0) * 0.2f + 1.8f;
                }
            }

            // Decreased tints the face red for 20 updates, after which the colour returns to
            // white. Alpha is never changed here.
            if (decreased > 0.0f)
            {
                decreased -= 1.0f;
                kittyFace.Color.R = 1.6f;
                kittyFace.Color.G = 0.4f;
                kittyFace.Color.B = 0.4f;
            }
            else
            {
                kittyFace.Color.R = 1.0f;
                kittyFace.Color.G = 1.0f;
                kittyFace.Color.B = 1.0f;
            }
        }

        /// <summary>
        /// This only stores the value; the face position and picture change on the next updateImpl.
        /// </summary>
        public void SetSpeed(float src)
        {
            speed = src;
        }

        public void SetMode(bool showMode)
        {
            show = showMode;
        }

        /// <summary>
        /// Calling this again while a flash is running restarts the flash at 20 instead of adding
        /// to it.
        /// </summary>
        public void Increased()
        {
            increased = 20.0f;
        }

        public void Decreased()
        {
            decreased = 20.0f;
        }

        /// <summary>
        /// Registers five sprites from one 512-unit texture: a 360 by 64 background from (0, 512)
        /// and four 50 by 50 faces at x 462. Unlike the pause sprites, these use Pos0 (0, 0), so
        /// their quads start at their origin.
        /// </summary>
        public static void AddModelLoadEntry(Rat.Renderer renderer)
        {
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNameStomachViewBack;
                info.SprParam.TexName = "Image/ScoreView.png";
                info.SprParam.TexPath = "Image/ScoreView.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                info.SprParam.Rect[0].UVTopLeft = new Vector2(0.0f, 512.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(360.0f, -64.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(0.0f, 0.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(360.0f, 64.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNameStomachViewBack, info);
            }
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNameStomachKitty4;
                info.SprParam.TexName = "Image/ScoreView.png";
                info.SprParam.TexPath = "Image/ScoreView.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                // The faces are spaced 50 apart in v, at 50, 100, 150 and 200 for Kitty4 down to
                // Kitty1, and each spans 50 toward smaller v.
                info.SprParam.Rect[0].UVTopLeft = new Vector2(462.0f, 50.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(50.0f, -50.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(0.0f, 0.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(50.0f, 50.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNameStomachKitty4, info);
            }
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNameStomachKitty3;
                info.SprParam.TexName = "Image/ScoreView.png";
                info.SprParam.TexPath = "Image/ScoreView.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                info.SprParam.Rect[0].UVTopLeft = new Vector2(462.0f, 100.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(50.0f, -50.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(0.0f, 0.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(50.0f, 50.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNameStomachKitty3, info);
            }
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNameStomachKitty2;
                info.SprParam.TexName = "Image/ScoreView.png";
                info.SprParam.TexPath = "Image/ScoreView.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                info.SprParam.Rect[0].UVTopLeft = new Vector2(462.0f, 150.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(50.0f, -50.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(0.0f, 0.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(50.0f, 50.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNameStomachKitty2, info);
            }
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNameStomachKitty1;
                info.SprParam.TexName = "Image/ScoreView.png";
                info.SprParam.TexPath = "Image/ScoreView.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                info.SprParam.Rect[0].UVTopLeft = new Vector2(462.0f, 200.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(50.0f, -50.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(0.0f, 0.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(50.0f, 50.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNameStomachKitty1, info);
            }



        }
    }
}

/*
 * Builds a 60 by 60 HUD element pinned to the screen's top-left corner that shows one sprite, and
 * registers that sprite with the renderer. The constructor attaches a single image child through
 * Mount and SubItem. The static AddModelLoadEntry describes the texture region behind the model
 * name that the child's ModelName points to, so both places must keep using the same name.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Mivirel.HUD
{
    public class PauseButton : Rat.HUD
    {
        /// <summary>
        /// Key read both by the image's ModelName and by the renderer entry in AddModelLoadEntry,
        /// so one field keeps the two in step.
        /// </summary>
        static string modelNamePauseButton = "PauseButton";

        Rat.Image backGround;

        public bool FadeOut = false;

        public PauseButton(Rat.Screen screen)
            : base(screen)
        {
            //自身（HUDに定義してあるやつ）の初期化
            Pos.X = 0.0f;                           //スクリーン上でのX位置
            Pos.Y = 0.0f;                           //スクリーン上でのY位置
            Pos.Z = 0.5f;                           //スクリーン上でのZ位置
            Size.X = 60.0f;                               //サイズ（画像の持つ大きさに対する倍率と考えればいい）
            Size.Y = 60.0f;                               //同上
            Size.Z = 1.0f;                               //同上
            // Center is half of Size, so with a size of 60 it lands at (30, 30), the middle of the
            // button.
            Center.X = 0.5f * Size.X;                           //回転の中心点（Sizeが1,1,1の場合にCenterも1,1,1なら画像の真ん中に回転中心が来る）
            Center.Y = 0.5f * Size.Y;                           //同上
            Center.Z = 00.0f;                           //同上
            AlignH = Rat.AlignH.Left;                    //横方向の配置（スクリーンサイズは変動せず、縦横比は勝手に合わせてくれる仕組み）
            AlignV = Rat.AlignV.Top;                    //縦方向の配置


            backGround = new Rat.Image(screen);
            backGround.ModelName = modelNamePauseButton;
            // The offset (30, 30) equals the image Center and is half of its 60 by 60 size.
            backGround.Pos = new Vector3(30.0f, 30.0f, 0.0f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            backGround.Size = new Vector3(60.0f, 60.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            backGround.Center = new Vector3(30.0f  , 30.0f, 1.0f); //画像内の描画を行う起点の位置
            backGround.AlignH = Rat.AlignH.Left;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            backGround.AlignV = Rat.AlignV.Top;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            backGround.Scale = new Vector3(1.0f, 1.0f, 0.1f); //各方向ごとに倍率を設定できる
            backGround.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            backGround.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(backGround);     //子を登録する
        }

        protected override void updateImpl()
        {
            
        }


        public static void AddModelLoadEntry(Rat.Renderer renderer)
        {
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNamePauseButton;
                info.SprParam.TexName = "Image/Sanma.png";
                info.SprParam.TexPath = "Image/Sanma.png";
                info.SprParam.UVSize = 512.0f;

                // Exactly one rectangle is added, and it must be in the list before Rect[0] is
                // filled in below.
                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());
                
                // The source region starts at (454, 404) in a texture measured in 512 units
                // (UVSize), and its height of -48 runs it toward smaller v, ending at 356.
                info.SprParam.Rect[0].UVTopLeft = new Vector2(454.0f, 404.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(48.0f, -48.0f);
                // Pos0 is minus half of PosWH, so the 48 by 48 quad spans -24 to 24 on both axes
                // around its origin.
                info.SprParam.Rect[0].Pos0 = new Vector2(-24.0f, -24.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(48.0f, 48.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNamePauseButton, info);
            }
        }
    }
}

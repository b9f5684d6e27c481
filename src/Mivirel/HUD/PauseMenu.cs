/*
 * Shows a two-choice pause menu centred on the screen, with a resume option and a return option,
 * each a text image drawn over a character image. The constructor creates all four images at zero
 * scale. updateImpl grows them in over 20 updates through the spawn factor, then highlights
 * whichever option SetSelection last chose by scaling, fading and wobbling it. GetResumeButtonPos
 * maps the resume option's box into screen coordinates, and the static AddModelLoadEntry registers
 * the three sprites that the images' model names refer to. The Pause scene calls SetSelection
 * before each Update so the highlight follows the current choice.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Mivirel.HUD
{
    public class PauseMenu : Rat.HUD
    {
        Rat.Image resumeText;
        Rat.Image returnText;
        Rat.Image resumeKitty;
        Rat.Image returnKitty;

        /// <summary>
        /// Grow-in factor from 0 to 1. It rises by 0.05 per update, so the menu reaches full size
        /// after 20 updates and stays there.
        /// </summary>
        float spawn = 0.0f;
        /// <summary>
        /// Frame counter for the wobble of the selected option's character, running from 0 to 120
        /// and then wrapping.
        /// </summary>
        float swing = 0.0f;
        /// <summary>
        /// False highlights resume and true highlights return; only SetSelection changes it.
        /// </summary>
        bool selectingReturn = false;

        static string modelNamePauseResume = "PauseResume";
        static string modelNamePauseReturn = "PauseReturn";
        static string modelNamePauseKitty = "PauseKitty";

        public PauseMenu(Rat.Screen screen)
            : base(screen)
        {
            //自身（HUDに定義してあるやつ）の初期化
            Pos.X = screen.ScreenW * 0.5f;                     //スクリーン上でのX位置
            Pos.Y = screen.ScreenH * 0.5f;                     //スクリーン上でのY位置
            Pos.Z = 0.5f;                     //スクリーン上でのZ位置
            Size.X = 300.0f;                     //サイズ（画像の持つ大きさに対する倍率と考えればいい）
            Size.Y = 100.0f;                     //同上
            Size.Z = 1.0f;                     //同上
            Center.X = 150.0f;                     //回転の中心点（Sizeが1,1,1の場合にCenterも1,1,1なら画像の真ん中に回転中心が来る）
            Center.Y = 50.0f;                     //同上
            Center.Z = 00.0f;                     //同上
            AlignH = Rat.AlignH.Left;          //横方向の配置（スクリーンサイズは変動せず、縦横比は勝手に合わせてくれる仕組み）
            AlignV = Rat.AlignV.Top;          //縦方向の配置

            // Both character images start with X and Y scale 0, so they draw at no size until
            // updateImpl grows them.
            resumeKitty = new Rat.Image(screen);
            resumeKitty.ModelName = modelNamePauseKitty;
            resumeKitty.Pos = new Vector3(-160.0f, 0.0f, 0.0f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            resumeKitty.Size = new Vector3(254.0f, 130.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            resumeKitty.Center = new Vector3(129.0f, 65.0f, 1.0f); //自分のスプライトを基準にした回転中心（これとサイズで自分のサイズが決まる）
            resumeKitty.AlignH = Rat.AlignH.Left;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            resumeKitty.AlignV = Rat.AlignV.Top;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            resumeKitty.Scale = new Vector3(0.0f, 0.0f, 0.1f); //各方向ごとに倍率を設定できる
            resumeKitty.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            resumeKitty.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(resumeKitty);     //子を登録する

            returnKitty = new Rat.Image(screen);
            returnKitty.ModelName = modelNamePauseKitty;
            returnKitty.Pos = new Vector3(160.0f, 0.0f, 0.0f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            returnKitty.Size = new Vector3(254.0f, 130.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            returnKitty.Center = new Vector3(129.0f, 65.0f, 1.0f); //自分のスプライトを基準にした回転中心（これとサイズで自分のサイズが決まる）
            returnKitty.AlignH = Rat.AlignH.Left;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            returnKitty.AlignV = Rat.AlignV.Top;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            returnKitty.Scale = new Vector3(0.0f, 0.0f, 0.1f); //各方向ごとに倍率を設定できる
            returnKitty.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            returnKitty.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(returnKitty);     //子を登録する

            // Each text image shares its character's X offset but sits at Z 0.1, above the
            // character at Z 0. It starts with a Y scale of 0.
            resumeText = new Rat.Image(screen);
            resumeText.ModelName = modelNamePauseResume;
            resumeText.Pos = new Vector3(-160.0f, 0.0f, 0.1f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            resumeText.Size = new Vector3(254.0f, 130.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            resumeText.Center = new Vector3(129.0f, 65.0f, 1.0f); //自分のスプライトを基準にした回転中心（これとサイズで自分のサイズが決まる）
            resumeText.AlignH = Rat.AlignH.Left;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            resumeText.AlignV = Rat.AlignV.Top;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            resumeText.Scale = new Vector3(1.0f, 0.0f, 0.1f); //各方向ごとに倍率を設定できる
            resumeText.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            resumeText.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(resumeText);     //子を登録する

            returnText = new Rat.Image(screen);
            returnText.ModelName = modelNamePauseReturn;
            returnText.Pos = new Vector3(160.0f, 0.0f, 0.1f); //親を基準として各軸に対する移動値　Z値は被り優先度。大きいほど上に来る。ちなみに手前に戻さないと触らない。
            returnText.Size = new Vector3(254.0f, 130.0f, 1.0f); //親を基準として各軸に対するサイズの倍率
            returnText.Center = new Vector3(129.0f , 65.0f, 1.0f); //自分のスプライトを基準にした回転中心（これとサイズで自分のサイズが決まる）
            returnText.AlignH = Rat.AlignH.Left;          //親を基準として置いた時の横方向の配置(自分のサイズは変動しない）
            returnText.AlignV = Rat.AlignV.Top;          //親を基準として置いた時の縦方向の配置(自分のサイズは変動しない）
            returnText.Scale = new Vector3(1.0f, 0.0f, 0.1f); //各方向ごとに倍率を設定できる
            returnText.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); //自分を色で染めたい人はどうぞ（レジスタに値を送っているイメージ、R/G/B/A）
            returnText.Mount = this;      //親を設定出来る（Pos/Scale/と連動する）
            SubItem.Add(returnText);     //子を登録する
        }

        public void SetSelection(bool selectReturn)
        {
            // A change of choice restarts the wobble at phase 0, so the newly selected character
            // starts upright instead of mid-swing. Setting the same choice again leaves the phase
            // running.
            if (selectingReturn != selectReturn) swing = 0.0f;
            selectingReturn = selectReturn;
        }

        protected override void updateImpl()
        {
            spawn += 0.05f;
            // The clamp at 1 keeps the spawn multiplications below from ever exceeding full size.
            if (spawn > 1.0f) spawn = 1.0f;

            // These steps add 0.1 per update, but the selection block below then assigns X and Y
            // scale on all four images from spawn. The scale actually drawn each update therefore
            // comes from spawn.
            if (resumeText.Scale.Y < 1.0f) resumeText.Scale.Y += 0.1f;
            if (resumeText.Scale.Y >= 1.0f) resumeText.Scale.Y = 1.0f;
            if (returnText.Scale.Y < 1.0f) returnText.Scale.Y += 0.1f;
            if (returnText.Scale.Y >= 1.0f) returnText.Scale.Y = 1.0f;

            if (resumeKitty.Scale.X < 1.0f) resumeKitty.Scale.X += 0.1f;
            if (resumeKitty.Scale.X >= 1.0f) resumeKitty.Scale.X = 1.0f;
            if (resumeKitty.Scale.Y < 1.0f) resumeKitty.Scale.Y += 0.1f;
            if (resumeKitty.Scale.Y >= 1.0f) resumeKitty.Scale.Y = 1.0f;
            if (returnKitty.Scale.X < 1.0f) returnKitty.Scale.X += 0.1f;
            if (returnKitty.Scale.X >= 1.0f) returnKitty.Scale.X = 1.0f;
            if (returnKitty.Scale.Y < 1.0f) returnKitty.Scale.Y += 0.1f;
            if (returnKitty.Scale.Y >= 1.0f) returnKitty.Scale.Y = 1.0f;

            // swing counts 0, 1, ..., 120, and the step to 121 resets it to 0, giving a cycle of
            // 121 updates. The sine below uses 120 as its period.
            swing++;
            if (swing > 120.0f) swing = 0.0f;

            // The selected option gets the full spawn scale, full alpha and a rotating character.
            // The other gets 0.8 of spawn, alpha 0.5 and no rotation. For example, at spawn 0.5
            // the selected pair is scaled 0.5 and the other 0.4.
            if (selectingReturn)
            {
                resumeText.Scale.X = spawn * 0.8f;
                resumeText.Scale.Y = spawn * 0.8f;
                resumeText.Color.A = 0.5f;
                resumeKitty.Scale.X = spawn * 0.8f;
                resumeKitty.Scale.Y = spawn * 0.8f;
                resumeKitty.Rotation = 0.0f;

                returnText.Scale.X = spawn * 1.0f;
                returnText.Scale.Y = spawn * 1.0f;
                returnText.Color.A = 1.0f;
                returnKitty.Scale.X = spawn * 1.0f;
                returnKitty.Scale.Y = spawn * 1.0f;
                // Rotation swings between -0.2 and 0.2. At swing 30 it is 0.2 × sin(π/2) = 0.2, at
                // 60 it is back to 0, and at 90 it is -0.2.
                returnKitty.Rotation = 0.2f * (float)Math.Sin((float)Math.PI * 2.0f * swing / 120.0f);
            }
            else
            {
                resumeText.Scale.X = spawn * 1.0f;
                resumeText.Scale.Y = spawn * 1.0f;
                resumeText.Color.A = 1.0f;
                resumeKitty.Scale.X = spawn * 1.0f;
                resumeKitty.Scale.Y = spawn * 1.0f;
                resumeKitty.Rotation = 0.2f * (float)Math.Sin((float)Math.PI * 2.0f * swing / 120.0f);

                returnText.Scale.X = spawn * 0.8f;
                returnText.Scale.Y = spawn * 0.8f;
                returnText.Color.A = 0.5f;
                returnKitty.Scale.X = spawn * 0.8f;
                returnKitty.Scale.Y = spawn * 0.8f;
                returnKitty.Rotation = 0.0f;
            }
        }

        /// <summary>
        /// Gives the resume text's box in screen space. The local corners (-115, -115) and (115,
        /// 115) pass through the text image's local-to-screen matrix, and the results are truncated
        /// to int. The half-width of 115 is the same one the Pause scene uses for its touch zones.
        /// </summary>
        public void GetResumeButtonPos(out int left, out int top, out int right, out int bottom)
        {
            Matrix4 m = resumeText.GetLocalScreenMatrix();

            Vector2 vLeftTop = m.TransformPoint(new Vector2(-115.0f, -115.0f));
            left = (int)(vLeftTop.X);
            top = (int)(vLeftTop.Y);

            Vector2 vRightBottom = m.TransformPoint(new Vector2(115.0f, 115.0f));
            right = (int)(vRightBottom.X);
            bottom = (int)(vRightBottom.Y);
        }

        /// <summary>
        /// Registers three sprites cut from one texture of 512 units. Each block builds its own
        /// ModelInfo with a single SpriteRect and hands it to the renderer under the same name the
        /// images use.
        /// </summary>
        public static void AddModelLoadEntry(Rat.Renderer renderer)
        {
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNamePauseResume;
                info.SprParam.TexName = "Image/Sanma.png";
                info.SprParam.TexPath = "Image/Sanma.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());
                
                // The resume text region is 254 by 130 from (258, 354), with a negative height as
                // in the other entries. Its Pos0 of (-129, -65) matches the images' Center of
                // (129, 65).
                info.SprParam.Rect[0].UVTopLeft = new Vector2(258.0f, 354.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(254.0f, -130.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(-129.0f, -65.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(254.0f, 130.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNamePauseResume, info);
            }
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNamePauseReturn;
                info.SprParam.TexName = "Image/Sanma.png";
                info.SprParam.TexPath = "Image/Sanma.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                // The return text uses the same size and origin as the resume text but is taken
                // from v 178 instead of 354.
                info.SprParam.Rect[0].UVTopLeft = new Vector2(258.0f, 178.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(254.0f, -130.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(-129.0f, -65.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(254.0f, 130.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNamePauseReturn, info);
            }
            {
                Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
                info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
                info.SprParam = new Rat.Gra.SpriteLoadParam();

                info.SprParam.Name = modelNamePauseKitty;
                info.SprParam.TexName = "Image/Sanma.png";
                info.SprParam.TexPath = "Image/Sanma.png";
                info.SprParam.UVSize = 512.0f;

                info.SprParam.Rect.Add(new Rat.Gra.SpriteRect());

                // The character region is 256 by 200 from (0, 200). Pos0 is exactly minus half of
                // PosWH, so the quad is centred on its origin.
                info.SprParam.Rect[0].UVTopLeft = new Vector2(0.0f, 200.0f);
                info.SprParam.Rect[0].UVWH = new Vector2(256.0f, -200.0f);
                info.SprParam.Rect[0].Pos0 = new Vector2(-128.0f, -100.0f);
                info.SprParam.Rect[0].PosWH = new Vector2(256.0f, 200.0f);
                info.SprParam.Rect[0].Depth = 0.0f;

                renderer.AddModelEntryToLoadByInfo(modelNamePauseKitty, info);
            }
        }
    }
}

/*
 * Describes one sprite piece (texture, source rectangle, draw position and size) that is filled
 * from text tokens and registered with the renderer. Parse reads keyword and value tokens into the
 * fields until it meets a token that neither it nor parseExtraKeyword accepts. GetSpriteRect turns
 * the fields into a SpriteRect, filling a missing size from the other one. AddModelLoadEntry wraps
 * that rect in a ModelInfo and queues it on Rndr.Ref under the given name. ObstacleDef adds its
 * own keywords by overriding parseExtraKeyword.
 */
using Sce.PlayStation.Core;

namespace Mivirel
{
    //任意の箇所モデル 。
    public class PartModel
    {
        /// <summary>
        /// モデルハンドル 座標   .
        /// </summary>
        public int PosLeft;
        /// <summary>
        /// GetSpriteRect adds its offsetY argument to this value.
        /// </summary>
        public int PosBottom;

        /// <summary>
        /// モデル テクスチャ1ファイルパス.
        /// </summary>
        public string TexPath;
        /// <summary>
        /// モデル テクスチャ1枚サイズ.
        /// </summary>
        public int TexSize;

        /// <summary>
        /// モデル テクスチャ座標   .
        /// </summary>
        /// <remarks>上下反転は、Widhtにマイナス</remarks>
        public int UVLeft;
        public int UVTop;
        public int UVWidth;
        public int UVHeight;
        /// <summary>
        /// 描画サイズ.
        /// </summary>
        /// <remarks>UVサイズを変更する場合、描画領域サイズは別途設定する必要があります.</remarks>
        public int Width;
        /// <summary>
        /// When Width and Height are both 0, the draw size follows the UV size.
        /// </summary>
        public int Height;

        /// <summary>
        /// offsetY shifts the drawn rectangle vertically, and depth becomes the rect depth. The
        /// name is the key under which the model is queued.
        /// </summary>
        public void AddModelLoadEntry(string name, int offsetY, float depth)
        {
            // 画像読み込み。
            Rat.Gra.ModelInfo info = new Rat.Gra.ModelInfo();
            info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
            info.SprParam = new Rat.Gra.SpriteLoadParam();
            info.SprParam.Name = name;
            info.SprParam.TexName = TexPath;
            info.SprParam.TexPath = TexPath;
            info.SprParam.UVSize = TexSize;

            Rat.Gra.SpriteRect spriteRect;
            GetSpriteRect(out spriteRect, offsetY, depth);
            info.SprParam.Rect.Add(spriteRect);
            // Only queues the model for loading, and Rndr.Ref must already exist when this runs.
            Rndr.Ref.AddModelEntryToLoadByInfo(name, info);
        }

        /// <summary>
        /// SpriteRect を返す.
        /// </summary>
        /// <param name="rect"></param>
        public void GetSpriteRect(out  Rat.Gra.SpriteRect rect,int offsetY ,float depth)
        {

            rect = new Rat.Gra.SpriteRect();
            rect.UVTopLeft = new Vector2(UVLeft, UVTop);
            // If no WH was given, the UV size is used for both sizes. If no UV size was given, WH
            // is used for both. Otherwise each keeps its own value. For example, UVWH 0 0 64 32
            // with no WH draws 64×32. Only both components being zero selects a branch, so Width
            // 10 with Height 0 falls to the last branch.
            if (Width == 0 && Height == 0)
            {
                rect.UVWH = new Vector2(UVWidth, UVHeight);
                rect.PosWH = new Vector2(UVWidth, UVHeight);
            }
            else if (UVWidth == 0 && UVHeight == 0)
            {
                rect.UVWH = new Vector2(Width, Height);
                rect.PosWH = new Vector2(Width, Height);
            }
            else
            {
                rect.UVWH = new Vector2(UVWidth, UVHeight);
                rect.PosWH = new Vector2(Width, Height);
            }


            rect.Pos0 = new Vector2(PosLeft,  offsetY + PosBottom);
            rect.Depth = depth;

        }


        /// <summary>
        /// テキストから 値設定.
        /// </summary>
        /// <param name="texts"></param>
        /// <param name="index"></param>
        public void Parse(string[] texts, ref int index)
        {
            while (true)
            {
                // Parsing also stops at the end of the tokens, so a definition may be the last
                // thing in a file.
                if (index > texts.Length - 1) break;
                //コメント アウト
                if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
                {
                    index++;
                    continue;
                }


                //falseまでを拡張ワード
                if (texts[index] == "Pos")
                {
                    index++;
                    PosLeft = int.Parse(texts[index]);
                    index++;
                    PosBottom = int.Parse(texts[index]);
                    index++;
                    // Pos takes two corners: Pos 10 20 74 52 yields PosLeft 10, PosBottom 20,
                    // Width 64 and Height 32.
                    Width = int.Parse(texts[index]) - PosLeft;
                    index++;
                    Height = int.Parse(texts[index]) - PosBottom;
                    index++;
                }
                else if (texts[index] == "Pos0")
                {
                    index++;
                    // Pos0 changes only the position and leaves Width and Height as they are.
                    PosLeft = int.Parse(texts[index]);
                    index++;
                    PosBottom = int.Parse(texts[index]);
                    index++;
                }
                else if (texts[index] == "WH")
                {
                    index++;
                    Width = int.Parse(texts[index]);
                    index++;
                    Height = int.Parse(texts[index]);
                    index++;
                }
                else if (texts[index] == "PosWH")
                {
                    index++;
                    PosLeft = int.Parse(texts[index]);
                    index++;
                    PosBottom = int.Parse(texts[index]);
                    index++;
                    Width = int.Parse(texts[index]);
                    index++;
                    Height = int.Parse(texts[index]);
                    index++;
                }
                else if (texts[index] == "TexPath")
                {
                    // The path is a single token, so it may contain spaces but not tabs.
                    index++;
                    TexPath = texts[index];
                    index++;
                }
                else if (texts[index] == "TexSize")
                {
                    index++;
                    TexSize = int.Parse(texts[index]);
                    index++;
                }
                else if (texts[index] == "UV")
                {
                    index++;
                    UVLeft = int.Parse(texts[index]);
                    index++;
                    UVTop = int.Parse(texts[index]);
                    index++;
                    // UV takes corners, as Pos does. Later keywords overwrite earlier ones, so
                    // whichever of UV and UVWH comes last wins.
                    UVWidth = int.Parse(texts[index]) - UVLeft;
                    index++;
                    UVHeight = int.Parse(texts[index]) - UVTop;
                    index++;
                }
                else if (texts[index] == "UVWH")
                {
                    index++;
                    UVLeft = int.Parse(texts[index]);
                    index++;
                    UVTop = int.Parse(texts[index]);
                    index++;
                    UVWidth = int.Parse(texts[index]);
                    index++;
                    UVHeight = int.Parse(texts[index]);
                    index++;
                }
                else
                {
                    bool finish;
                    // The base version sets finish without advancing index, so an unknown token
                    // ends this definition and stays for the caller. A subclass that consumes a
                    // token must return finish as false so parsing continues.
                    parseExtraKeyword(out finish, texts, ref index);
                    if (finish == true) return;
                }
            }
        }

        /// <summary>
        /// 派生クラスの テキストパース.
        /// </summary>
        /// <param name="texts">Texts.</param>
        /// <remarks>識別できない場合は、 editIndex ref に増加しない</remarks>
        /// <param name="index">Edit index.</param>
        protected virtual void parseExtraKeyword(out bool finish, string[] texts, ref int index)
        {
            finish = true;    //そのまま終了.
        }


    }
}

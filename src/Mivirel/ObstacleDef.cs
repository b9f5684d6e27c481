/*
 * Extends PartModel with obstacle data read from the same token stream: the lines the obstacle
 * belongs to, its draw layer and a hit box. PartModel.Parse calls parseExtraKeyword for every
 * token it does not know. This override consumes Line, Layer, HitBox and HitBoxWH with their
 * values. On anything else it reports finish, which ends parsing of this definition.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;   //Vector描くのに必要

using Rat;

namespace Mivirel
{
    public class ObstacleDef : PartModel
    {

        public string Name;
        public string ModelName;
        /// <summary>
        /// 前後関係レイヤー.
        /// </summary>
        public int Layer = 0;
        /// <summary>
        /// Line indices. ObstacleDefList uses each one as an index into DefNamesOnLine.
        /// </summary>
        public List<int> Lines = new List<int>();
        /// <summary>
        /// The hit box is in the obstacle's local coordinates, as left, bottom, width and height,
        /// matching CheckObstacleCollision.
        /// </summary>
        public int HitLeft = 0;
        public int HitBottom = 0;
        public int HitWidth = 0;
        public int HitHeight = 0;
        protected override void parseExtraKeyword(out bool finish, string[] texts, ref int index)
        {
            finish = false;
            //コメント アウト
            if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
            {
                // Comment tokens are consumed here without ending the definition.
                index++;
                return;
            }

            //falseまでを拡張ワード
            if (texts[index] == "Line")
            {
                index++;
                char[] delimiterChars = { '/' };
                // Values are separated by '/'. For example, "Ground/Wire/3" adds Line.Ground,
                // Line.Wire and 3. Roof maps to Line.House, and any other part must parse as an
                // integer.
                string[] mparts = texts[index].Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                foreach (string mpart in mparts)
                {
                    if (mpart == "Ground") this.Lines.Add(Line.Ground);
                    else if (mpart == "Wall") this.Lines.Add(Line.Wall);
                    else if (mpart == "Roof") this.Lines.Add(Line.House);
                    else if (mpart == "Wire" ) this.Lines.Add(Line.Wire);
                    else this.Lines.Add(int.Parse(mpart));
                }
                
                index++;
            }
            else if (texts[index] == "Layer")
            {
                index++;
                this.Layer  = int.Parse(texts[index]);
                index++;
            }

            else if (texts[index] == "HitBox")
            {
                index++;
                HitLeft = int.Parse(texts[index]);
                index++;
                HitBottom = int.Parse(texts[index]);
                index++;
                // HitBox takes corner coordinates: 10 0 50 30 yields left 10, bottom 0, width 40
                // and height 30.
                HitWidth = int.Parse(texts[index]) - HitLeft;
                index++;
                HitHeight = int.Parse(texts[index]) - HitBottom;
                index++;
            }

            else if (texts[index] == "HitBoxWH")
            {
                index++;
                HitLeft = int.Parse(texts[index]);
                index++;
                HitBottom = int.Parse(texts[index]);
                index++;
                HitWidth = int.Parse(texts[index]);
                index++;
                HitHeight = int.Parse(texts[index]);
                index++;
            }


            else
            {
                // The unknown token is left unconsumed, so the caller reads it as the next
                // keyword.
                finish = true;
                return;
            }


            return;
        }

      
    }
}

/*
 * Builds named animations from a text file under /Application/Data/ and stores them in Animations
 * by name. The file is cut into tokens at line breaks and tabs. A keyword token is followed by its
 * value tokens: AnimationName starts a new animation, Restart sets its restart index, and Part
 * appends a KeyFrame with a part name and a time. Restart and Part always apply to the most
 * recently named animation.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;


using Sce.PlayStation.Core;   //Vector描くのに必要
namespace Mivirel
{
    /// <summary>
    /// テキストファイルからアニメーションを作成、アニメーション一覧ディクショナリを返すクラスです。
    /// </summary>
    public class AnimationList
    {
        public Dictionary<string, Animation> Animations = new Dictionary<string, Animation>();

        public AnimationList()
        {
        }

        public void LoadFromFile(string filePath)
        {
            string source;
            string pathMyData = "/Application/Data/";

            //--- テキストファイル読み込み
            using (StreamReader sr = new StreamReader(Path.Combine(pathMyData, filePath), Encoding.GetEncoding("us-ascii")))
            {
                source = sr.ReadToEnd();
            }

            //--- テキスト分解
            char[] delimiterChars = { '\n', '\r', '\t' };
            // Spaces are not delimiters, so a token may contain spaces, and empty lines vanish.
            // For example, the line "Part\tLegA\t10" yields the tokens Part, LegA and 10.
            string[] texts = source.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);


            // Restart or Part entries that come before the first AnimationName fill this
            // placeholder, which is never added to Animations.
            Animation anim = new Animation();

            int index = 0;
            while (true)
            {
                if (index > texts.Length - 1) break;
                //コメント アウト
                if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
                {
                    // A token starting with // is skipped as one token. Text after a tab on the
                    // same line is a separate token and is still read.
                    index++;
                    continue;
                }


                if (texts[index] == "AnimationName")
                {
                    anim = new Animation();
                    index++;
                    anim.Name = texts[index];
                    index++;
                    // A name that is already present makes Dictionary.Add throw ArgumentException.
                    this.Animations.Add(anim.Name, anim);
                    
                }
                else if (texts[index] == "Restart")
                {
                    index++;
                    // int.Parse throws on a non-numeric token. A keyword that is the last token
                    // has no value token to read.
                    anim.RestartIndex = int.Parse(texts[index]);
                    index++;
                }


                else if (texts[index] == "Part")
                {
                    index++;

                    KeyFrame key = new KeyFrame();
                    anim.KeyFrames.Add(key);


                    key.PartID = texts[index];
                    index++;
                    key.Time = int.Parse(texts[index]);
                    index++;

                }

                else
                {
                    // Unknown tokens are skipped one at a time, so stray words between entries are
                    // ignored.
                    index++;
                }


            }

            

        }

    }
}

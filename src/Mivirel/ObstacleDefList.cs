/*
 * Loads obstacle definitions from a text file under /Application/Data/ into Defs by name, and
 * lists each name under its lines in DefNamesOnLine. Each ObstacleName token starts a definition.
 * PartModel.Parse consumes that definition's properties until it meets a token it does not
 * recognise, and this loop then reads that token. AddModelLoadEntry afterwards registers one
 * sprite model per loaded definition.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;


using Sce.PlayStation.Core;   //Vector描くのに必要

using Rat;

namespace Mivirel
{
    /// <summary>
    /// 障害物定義　リスト。
    /// </summary>
    public class ObstacleDefList
    {
        public Dictionary<string, ObstacleDef> Defs = new Dictionary<string, ObstacleDef>();

        /// <summary>
        /// One list per line index, from 0 to Line.Count − 1. The constructor creates them so
        /// LoadFromFile can index them directly.
        /// </summary>
        public List<List<string>> DefNamesOnLine = new List<List<string>>();

        public ObstacleDefList()
        {
            for(int i=0;i<Line.Count ; i++)
            {
                DefNamesOnLine.Add(new List<string>());
            }

        }

        public void LoadFromFile(string filePath)
        {
            string source;
            string dataFolder = "/Application/Data/";

            //--- テキストファイル読み込み
            using (StreamReader sr = new StreamReader(Path.Combine(dataFolder, filePath), Encoding.GetEncoding("us-ascii")))
            {
                source = sr.ReadToEnd();
            }
            
            //--- テキスト分解
            char[] delimiterChars = { '\n', '\r', '\t' };
            string[] texts = source.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);


            int index = 0;
            while (true)
            {
                if (index > texts.Length - 1) break;
                //コメント アウト
                if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
                {
                    index++;
                    continue;
                }


                if (texts[index] == "ObstacleName")
                {
                    ObstacleDef def = new ObstacleDef();
                    index++;
                    def.Name = texts[index];
                    // For example, a definition named Crate gets the model name CrateModel.
                    // AddModelLoadEntry registers it under that name, and Obstacle draws it by
                    // that name.
                    def.ModelName = texts[index] + "Model";
                    index++;

                    //空白じゃなく中括弧で行えばよかったかも…
                    def.Parse(texts, ref index);
                        
                    // A repeated name makes Dictionary.Add throw. A Line value outside 0 to
                    // Line.Count − 1 makes the indexer below throw.
                    Defs.Add(def.Name, def);
                    for(int i=0;i<def.Lines.Count ; i++)
                    {
                        this.DefNamesOnLine[def.Lines[i]].Add(def.Name);
                    }
                }
                else
                {
                    index++;
                }

                
            }

            
        }

        public void AddModelLoadEntry()
        {
            foreach (ObstacleDef def in this.Defs.Values)
            {
                // Depth is 0.1 × Layer, so Layer 3 gives 0.3.
                def.AddModelLoadEntry(def.ModelName, 0, 0.1f * def.Layer);
            }

        }
    }
}

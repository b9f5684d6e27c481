/*
 * Defines part data read from text files and the line-segment collision that buildings use.
 * WorldObjDefList.load reads a file and splits it into tokens. It hands each PartName block to a
 * def's Parse, which reads keywords until it meets one it does not know. Subclasses change the def
 * type and add keywords through createNewDef and parseExtraKeyword. BuildingDef adds a lane, a
 * slot size, collision segments and obstacles, and answers crossing queries by asking every
 * PartCollision and keeping the hit nearest the motion's start. BuildingDefList then files its
 * buildings by lane and slot size.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sce.PlayStation.Core;
using Rat.Gra;

namespace Mivirel
{
	/// <summary>
	/// Lane indices that index BuildingDefList.LineDefs; Count must stay one past the largest lane.
	/// </summary>
	public static class Line
	{
		public static int Ground = 0;
		public static int Wall = 1;
		public static int House = 2;
		public static int Wire = 3;
		public static int Count = 4;
		
		/// <summary>
		/// MaxHeight is exactly Count times LineHeight.
		/// </summary>
		public static int MaxHeight = 0x440;
		public static int LineHeight = 0x110;
	}

	/// <summary>
	/// Slot size indices for the inner lists of LineDefs; Count sizes those lists.
	/// </summary>
	public static class Slot
	{
		public static int Short = 0;
		public static int Middle = 1;
		public static int Long = 2;
		public static int Count = 3;
		
		/// <summary>
		/// Any size other than Short or Middle, including values out of range, gets the long length
		/// of 3000.
		/// </summary>
		public static float SlotLength(int size)
		{
			if (size == Slot.Short)
				return 1000f;
			else if (size == Slot.Middle)
				return 2000f;
			else
				return 3000f;
		}
	}
	
	/// <summary>
	/// One segment in a part's local integer coordinates, with its bounds sorted and its slope
	/// computed once for the crossing tests.
	/// </summary>
	public class PartCollision
	{
		public int X1, Y1, X2, Y2;
		public int Xmin, Xmax;
		public int Ymin, Ymax;
		public float dYdX;
		
		public PartCollision(int x1, int y1, int x2, int y2)
		{
			X1 = x1; Y1 = y1; X2 = x2; Y2 = y2;
			
			Xmin = X1;
			Xmax = X2;
			if (X2 < X1)
			{
				Xmin = X2;
				Xmax = X1;
			}
			Ymin = Y1;
			Ymax = Y2;
			if (Y2 < Y1)
			{
				Ymin = Y2;
				Ymax = Y1;
			}
			
			// A vertical segment leaves dYdX at 0. Each method that uses dYdX first returns or
			// branches on X1 == X2, and the division in CheckCrossH only runs when both X and Y
			// differ, so dYdX is nonzero there.
			if (X2 != X1)
			{
				dYdX = (float)(Y2 - Y1) / (float)(X2 - X1);
			}
			else
			{
				// 縦線は調べない
			}
		}
		
		// 垂直線 x でのY軸交差を調べる
		public bool CheckCrossV(ref float crossY, int Ya, int Yb, int x)
		{
			// 縦線は調べない
			if (X1 == X2) return false;
			
			// 高さ線外
			if (x < Xmin) return false;
			if (x > Xmax) return false;
			
			// 交点が動きよりも上なら交差していない
			crossY = Y1 + dYdX * (x - X1);
			// crossY is written before these tests, so it changes even on a miss. A hit needs
			// crossY between Ya and Yb inclusive. E.g. segment (0,100)-(200,200) at x 100 gives
			// crossY 150, so a motion from 160 to 140 hits and one from 180 to 160 misses.
			if (crossY > Ya && crossY > Yb) return false;
			if (crossY < Ya && crossY < Yb) return false;
			
			return true;
		}
		
		// 水平線 y でのx軸交差を調べる
		public bool CheckCrossH(ref float crossX, int Xa, int Xb, int y)
		{
			// 縦線
			if (X1 == X2)
			{
				// 高さ線外
				if (y < Ymin) return false;
				if (y > Ymax) return false;
				
				// 交点が動きよりも右なら交差していない
				if (Xa < Xmin && Xb < Xmin) return false;
				if (Xa > Xmax && Xb > Xmax) return false;
				
				// 交差あり
				crossX = X1;
				return true;
			}
			// 横線
			else if (Y1 == Y2)
			{
				// 高さが同じじゃなかったら無し
				if (Y1 != y) return false;
				
				// 交点が動きよりも右なら交差していない
				if (Xa < Xmin && Xb < Xmin) return false;
				if (Xa > Xmax && Xb > Xmax) return false;
				
				// 交差あり
				crossX = Xa;
				return true;
			}
			else
			{
				// 高さ線外
				if (y < Ymin) return false;
				if (y > Ymax) return false;
				
				// 交点が動きよりも右なら交差していない
				crossX = X1 + (y - Y1) / dYdX;
				if (crossX > Xa && crossX > Xb) return false;
				if (crossX < Xa && crossX < Xb) return false;
				
				return true;
			}
		}
		
		// x 比率の座標を取得する
		public bool GetPosOfXRatio(ref float posX, ref float posY, float xRatio)
		{
			// 縦線は対象外
			if (X1 == X2) return false;
			
			// 座標範囲外
			if (xRatio < 0) return false;
			if (xRatio > 1) return false;
			
			// 座標取得
			posX = X1 + xRatio * (X2 - X1);
			posY = Y1 + dYdX * (posX - X1);
			return true;
		}
	}
	
	/// <summary>
	/// A named part with a draw layer and its chip models; model i is registered under the name
	/// Name_i.
	/// </summary>
	public class WorldObjDef
	{
		public string Name;
		public int Layer;
		public List<PartModel> Models = new List<PartModel>();
		
		public WorldObjDef()
		{
		}
		
		// モデルロードエントリを追加する
		public virtual void AddModelLoadEntry()
		{
			float addingZ = 0f;
			for (int i = 0; i < Models.Count; i++)
			{
				// Z rises 0.1 per layer plus 0.01 per chip, so chips stack in file order inside
				// their layer; e.g. the third chip of Layer 2 gets 0.22.
				Models[i].AddModelLoadEntry(ModelName(i), 0, 0.1f * Layer + addingZ);
				addingZ += 0.01f;
			}
		}
		
		// モデル名を取得する
		public virtual string ModelName(int index)
		{
			return Name + "_" + index.ToString();
		}
		
		/// <summary>
		/// Consumes tokens from index until it meets a word that neither this class nor
		/// parseExtraKeyword accepts, or the tokens run out. It leaves index on that word so the
		/// caller can read it next.
		/// </summary>
		public void Parse(string[] texts, ref int index)
		{
			while (index <= texts.Length - 1)
			{
				// 行コメント
				if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
				{
					index++;
				}
				// 合致語無し
				else
				{
					if (texts[index] == "Layer")
					{
						// int.Parse throws on a value that is not an integer.
						index++; Layer = int.Parse(texts[index]);
						index++;
					}
					else if (texts[index] == "Chip")
					{
						PartModel model = new PartModel();
						index++;
						model.Parse(texts, ref index);
						Models.Add(model);
					}
					else
					{
						// Unknown words go to the subclass hook. The base hook always finishes, so
						// a plain WorldObjDef ends its block at the first word it does not know.
						bool fine; parseExtraKeyword(out fine, texts, ref index);
						if (fine) return;
					}
				}
			}
		}
		
		protected virtual void parseExtraKeyword(out bool finish, string[] texts, ref int index)
		{
			finish = true;
		}
	}
	
	/// <summary>
	/// Adds to a part the lane it sits on, the slot size it takes, its collision segments and its
	/// obstacle definitions.
	/// </summary>
	public class BuildingDef : WorldObjDef
	{
		public int Line = Mivirel.Line.Ground;
		public int SlotSize = Mivirel.Slot.Short;
		public List<PartCollision> Colls = new List<PartCollision>();
		public List<ObstacleDef> ObstacleDefs = new List<ObstacleDef>();
		
		public BuildingDef()
		{
		}
		
		// モデルロードエントリを追加する
		public override void AddModelLoadEntry()
		{
			// Unlike the base class, this packs every chip as one rect of a single sprite model
			// named ModelName(0), using the first chip's texture. Each obstacle then gets its own
			// model, continuing the same z steps.
			float addingZ = 0f;
			
			ModelInfo info;
			SpriteRect pRect;
			if (Models.Count > 0)
			{
				info = new ModelInfo();
				info.SourceType = Rat.Gra.ModelSourceType.SpriteParam;
				info.SprParam = new SpriteLoadParam();
				info.SprParam.Name = ModelName(0);
				info.SprParam.TexName = Models[0].TexPath;
				info.SprParam.TexPath = Models[0].TexPath;
				info.SprParam.UVSize = Models[0].TexSize;
				for (int i = 0; i < Models.Count; i++)
				{
					Models[i].GetSpriteRect(out pRect, 0, 0.1f * Layer + addingZ);
					info.SprParam.Rect.Add(pRect);
					addingZ += 0.01f;
				}
				Rndr.Ref.AddModelEntryToLoadByInfo(ModelName(0), info);
			}
			
			for (int i = 0; i < ObstacleDefs.Count; i++)
			{
				ObstacleDefs[i].AddModelLoadEntry(ObstacleDefs[i].ModelName, 0, 0.1f * Layer + addingZ);
				addingZ += 0.01f;
			}
		}
		
		public void AddColls(int x1, int y1, int x2, int y2)
		{
			Colls.Add(new PartCollision(x1, y1, x2, y2));
		}
		
		// 垂直線 x でのY軸交差と動きチェック
		// つまり移動線 (動きの始点と終点) が或る線分と交差するかを調べる。
		// 交差した時 minCrossY が更新される
		public bool CheckCrossV(ref float minCrossY, int Ya, int Yb, int x)
		{
			bool crossed = false;
			float _crossY = 0f;
			foreach (PartCollision coll in Colls)
			{
				if (coll.CheckCrossV(ref _crossY, Ya, Yb, x))
				{
					crossed = true;
					if (System.Math.Abs(_crossY - Ya) < System.Math.Abs(minCrossY - Ya))
					{
						minCrossY = _crossY;
					}
				}
			}
			return crossed;
		}
		
		// 水平線 y でのX軸交差と動きチェック
		// つまり移動線 (動きの始点と終点) が或る線分と交差するかを調べる。
		// 交差した時 minCrossX が更新される
		public bool CheckCrossH(ref float minCrossX, int Xa, int Xb, int y)
		{
			bool crossed = false;
			float _crossX = 0f;
			foreach (PartCollision coll in Colls)
			{
				if (coll.CheckCrossH(ref _crossX, Xa, Xb, y))
				{
					crossed = true;
					// Same rule horizontally: the hit nearest Xa replaces minCrossX.
					if (System.Math.Abs(_crossX - Xa) < System.Math.Abs(minCrossX - Xa))
					{
						minCrossX = _crossX;
					}
				}
			}
			return crossed;
		}
		
		protected override void parseExtraKeyword(out bool finish, string[] texts, ref int index)
		{
			// Every accepted keyword returns finish false so Parse keeps reading; only an unknown
			// word ends the block.
			finish = false;
			
			// 行コメント
			if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
			{
				index++;
			}
			else
			{
				if (texts[index] == "Line")
				{
					index++;
					// Lane names map to Line constants, with Roof stored as House. Any other token
					// must be an integer, which later indexes LineDefs.
					if (texts[index] == "Ground") Line = Mivirel.Line.Ground;
					else if (texts[index] == "Wall") Line = Mivirel.Line.Wall;
					else if (texts[index] == "Roof") Line = Mivirel.Line.House;
					else if (texts[index] == "Wire") Line = Mivirel.Line.Wire;
					else Line = int.Parse(texts[index]);
					index++;
				}
				else if (texts[index] == "SlotSize")
				{
					index++;
					// S, M and L name the slot sizes; anything else must be an integer.
					if (texts[index] == "S") SlotSize = Mivirel.Slot.Short;
					else if (texts[index] == "M") SlotSize = Mivirel.Slot.Middle;
					else if (texts[index] == "L") SlotSize = Mivirel.Slot.Long;
					else SlotSize = int.Parse(texts[index]);
					index++;
				}
				else if (texts[index] == "Coll")
				{
					// A segment takes four integers in local part coordinates, in the order x1 y1
					// x2 y2.
					index++; int x1 = int.Parse(texts[index]);
					index++; int y1 = int.Parse(texts[index]);
					index++; int x2 = int.Parse(texts[index]);
					index++; int y2 = int.Parse(texts[index]);
					index++;
					AddColls(x1, y1, x2, y2);
				}
				else if (texts[index] == "Obstacle")
				{
					ObstacleDef def = new ObstacleDef();
					index++;
					def.Parse(texts, ref index);
					// Obstacle models are named after the part and their place in the list; this
					// relies on Name, which load sets before calling Parse.
					def.ModelName = Name + "_Obst_" + ObstacleDefs.Count.ToString();
					ObstacleDefs.Add(def);
				}
				else
				{
					finish = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Parts keyed by name, filled by load from a token stream.
	/// </summary>
	public class WorldObjDefList
	{
		// key:部品名
		public Dictionary<string, WorldObjDef> Defs = new Dictionary<string, WorldObjDef>();
		
		public WorldObjDefList()
		{
		}
		
		// ファイル読み込み
		public virtual void LoadFromFile(string filePath)
		{
			load(filePath);
		}
		
		// モデルロードエントリを追加する
		public void AddModelLoadEntry()
		{
			foreach (WorldObjDef def in Defs.Values)
			{
				def.AddModelLoadEntry();
			}
		}
		
		protected void load(string filePath)
		{
			// Only newlines, carriage returns and tabs split tokens, so a space stays inside a
			// token. Empty tokens from repeated separators are dropped.
			string[] characters = {"\n", "\r", "\t"};
			string text;
			// Files are read as ASCII from under /Application/Data/.
			using (System.IO.StreamReader sr
				= new System.IO.StreamReader(System.IO.Path.Combine("/Application/Data/", filePath),
				System.Text.Encoding.GetEncoding("us-ascii")))
			{
				text = sr.ReadToEnd();
			}
			
			string[] texts = text.Split(characters, StringSplitOptions.RemoveEmptyEntries);
			
			int index = 0;
			while (index <= texts.Length - 1)
			{
				// 行コメント
				if (texts[index].Length >= 2 && texts[index][0] == '/' && texts[index][1] == '/')
				{
					index++;
				}
				// 合致語無し
				else
				{
					if (texts[index] == "PartName")
					{
						// The subclass hook decides the def type, so BuildingDefList gets
						// BuildingDefs here.
						WorldObjDef def = createNewDef();
						index++; def.Name = texts[index];
						index++; def.Parse(texts, ref index);
						// A repeated PartName makes Dictionary.Add throw.
						Defs.Add(def.Name, def);
					}
					else
					{
						// At top level, an unknown word with the base hook stops loading the rest
						// of the file.
						bool fine; parseExtraKeyword(out fine, texts, ref index);
						if (fine) return;
					}
				}
			}
		}
		
		protected virtual void parseExtraKeyword(out bool finish, string[] texts, ref int index)
		{
			finish = true;
		}
		
		protected virtual WorldObjDef createNewDef()
		{
			return new WorldObjDef();
		}
	}
	/// <summary>
	/// LineDefs[line][size] lists buildings by lane and slot size. The constructor builds
	/// Line.Count by Slot.Count empty lists.
	/// </summary>
	public class BuildingDefList : WorldObjDefList
	{
		public List<List<List<BuildingDef>>> LineDefs = new List<List<List<BuildingDef>>>();
		
		public BuildingDefList()
		{
			for (int line = 0; line < Mivirel.Line.Count; line++)
			{
				List<List<BuildingDef>> part = new List<List<BuildingDef>>();
				for (int size = 0; size < Slot.Count; size++)
				{
					part.Add(new List<BuildingDef>());
				}
				LineDefs.Add(part);
			}
		}
		
		// ファイル読み込み
		public override void LoadFromFile(string filePath)
		{
			load(filePath);
			foreach (BuildingDef partDef in Defs.Values)
			{
				// The cast holds because createNewDef makes every def a BuildingDef. A Line or
				// SlotSize outside the built ranges throws here.
				BuildingDef def = (BuildingDef)partDef;
				LineDefs[def.Line][def.SlotSize].Add(def);
			}
		}
		
		protected override WorldObjDef createNewDef()
		{
			return new BuildingDef();
		}
	}
}

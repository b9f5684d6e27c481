/*
 * Builds bitmap fonts as one sprite model per character and lays out text strings with them.
 * Font.Initialize must run before GetLoadRequest, because the load pass looks up each character's
 * model name in the dictionary that Initialize fills. Text measures its string and offsets the
 * start point by its alignment. It then produces a model name, matrix and color for each glyph,
 * optionally with a border glyph drawn under each one. AddModelRequest turns those into render
 * requests under the mount's screen matrix.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Rat;
using Rat.Gra;

namespace Rat
{
	public class Character
	{
		public char Char;
		public string Model;
		public Vector2 Size = new Vector2(1,1);
	}
	
	public class FontMapping
	{
		public string TexName;
		public string TexPath;
		public float TexSize;
		public float CharUVSize;
		public char[] Characters;
	}
	
	public class Font
	{
		public string Name;
		public Dictionary<char, Character> Chars = new Dictionary<char, Character>();
		public List<FontMapping> FontMapping = new List<FontMapping>();
		
		/// <summary>
		/// When a character appears in several mappings, the first mapping wins. Every glyph gets
		/// the model name Name_char and a width of 0.8 of its height.
		/// </summary>
		public void Initialize(List<FontMapping> fontMapping){
			this.FontMapping = fontMapping;
			
			foreach(FontMapping font in this.FontMapping){
				foreach(char character in font.Characters){
					if (!Chars.ContainsKey(character)){
						Character mapChar = new Character();
						mapChar.Char = character;
						mapChar.Model = Name  + "_" + character.ToString();
						mapChar.Size = new Vector2(0.8f, 1);
						Chars.Add(character, mapChar);
					}
				}
			}
		}
		
		public void GetLoadRequest(Renderer renderer){
		    float currentX;
			float currentY;
		    
			foreach(FontMapping font in FontMapping){
				currentX = 0;
				currentY = 0;
				foreach(char character in font.Characters){
					ModelInfo modelInfo = new ModelInfo();
            		modelInfo.SourceType = ModelSourceType.SpriteParam;
            		modelInfo.SprParam = new SpriteLoadParam();
            		modelInfo.SprParam.Name = Chars[character].Model;
            		modelInfo.SprParam.TexName = font.TexPath;
            		modelInfo.SprParam.TexPath = font.TexPath;
            		modelInfo.SprParam.UVSize = font.TexSize;
            		SpriteRect sr = new SpriteRect();
            		// Cells are CharUVSize square and are read left to right, then top to bottom.
            		// The 2-unit inset on each side, matched by the minus 4 in the size, keeps
            		// sampling inside the cell.
            		sr.UVTopLeft = new Vector2(currentX + 2, currentY + 2);
            		sr.UVWH = new Vector2(font.CharUVSize - 4, font.CharUVSize - 4);
	        		sr.Pos0 = new Vector2(0,0);
	        		sr.PosWH = new Vector2(1,1);
	        		sr.Depth = 0;
            		modelInfo.SprParam.Rect.Add(sr);
	        		
            		renderer.AddModelEntryToLoadByInfo(Chars[character].Model, modelInfo);
            		
					currentX += font.CharUVSize;
					// Wraps to a new row when the next cell would pass TexSize plus one. With
					// TexSize 256 and CharUVSize 32, cells start at x 0 through 224; then 256 + 32
					// > 257 moves to the next row.
					if (currentX + font.CharUVSize > font.TexSize + 1){
						currentX = 0;
						currentY += font.CharUVSize;
					}
					
				}
				
			}
		}
	}

	public class HasModelOnWorld : OnWorld
	{
		public Vector4 Color = new Vector4(1,1,1,1);
		public Vector2 UVOffset = new Vector2(0,0);
		public Vector2 UVScale = new Vector2(1,1);
		public List<string> ModelNames = new List<string>();
		
#region initializer
		public HasModelOnWorld()
		{
			Color = new Vector4(1,1,1,1);
			UVOffset = new Vector2(0,0);
			UVScale = new Vector2(1,1);
		}
#endregion
		
	}
	
	public class Text : OnScreen, IHUD
	{
		public string Data;
		public Font Font;
		public Vector2 AreaSize;
		
		public Vector4 Color;
		public bool IsTrans;
		
		//Border
		public bool HasBorder;
		public Font BorderFont;
		public Vector4 BorderColor;

#region initializer
		public Text(Font font, Screen screenRef) : base(screenRef)
		{
			Data = "";
			this.Font = font;
			AreaSize = new Vector2(1,1);
			Color = new Vector4(1,1,1,1);
			this.AlignH = AlignH.Left;
			this.AlignV = AlignV.Center;
			
			HasBorder = false;
			BorderFont = null;
			BorderColor = new Vector4(0,0,0,1); 
		}
#endregion
		
		public void GetModelNamesAndMatrixes(out string[] models, out Matrix4[] mats, out Vector4[] colors){
			List<string> modelNames = new List<string>();
			List<Matrix4> modelMats = new List<Matrix4>();
			List<Vector4> modelColors = new List<Vector4>();
			
			float width = 0;
			float height = 0;
			// Characters missing from the font add nothing to the measured width or height, and
			// they are also skipped during layout.
			foreach(char c in Data){
				if (Font.Chars.ContainsKey(c)){
					width += Font.Chars[c].Size.X * Scale.X;
					height = Math.Max(height, Font.Chars[c].Size.Y * Scale.Y);
				}
			}
			
		    Vector3 currentPos = Pos;
		    if (AlignH == AlignH.Center) currentPos.X -= width * 0.5f;
		    if (AlignH == AlignH.Right) currentPos.X -= width;
		    // Example: two glyphs at Scale 10 measure 16 by 10, so center alignment starts 8 left
		    // of Pos and 5 below it.
		    if (AlignV == AlignV.Center) currentPos.Y -= height * 0.5f;
		    if (AlignV == AlignV.Bottom) currentPos.Y -= height;
		    Matrix4 localMat = Matrix4.Scale(Scale);
		    for ( int i = 0; i < Data.Length; i++)
		    {
		        char c = Data[i];
		        if (Font.Chars.ContainsKey(c)){
					if (HasBorder && BorderFont != null && BorderFont.Chars.ContainsKey(c)){
						modelNames.Add(BorderFont.Chars[c].Model);
						// The border glyph is queued before the main one, one unit up and 0.01
						// further in Z, and it shares the main glyph's advance.
						Matrix4 borderMat = Matrix4.Translation(currentPos + new Vector3(0, 1, 0.01f));
						modelMats.Add(borderMat * localMat);
						modelColors.Add(BorderColor);
					}
		        	
			    	modelNames.Add(Font.Chars[c].Model);
			    	Matrix4 normalMat = Matrix4.Translation(currentPos);
			    	modelMats.Add(normalMat * localMat);
			    	modelColors.Add(Color);
			    	currentPos.X += Font.Chars[c].Size.X * Scale.X;
			    }
		    }
		    
		    models = modelNames.ToArray();
		    mats = modelMats.ToArray();
		    colors = modelColors.ToArray();
		}

		public void SetColor(Vector4 color){
			Color = color;
		}

		public virtual void Update(){
		}

		public void AddModelRequest(RequestGroup requestGroup){
			Matrix4 localMat;

			// Pos is already built into each glyph matrix, so only the mount's matrix is used as
			// the parent; this Text's own Rotation and Center are not applied.
			if (Mount != null){
				localMat = Mount.GetLocalScreenMatrix();
			}
			else{
				localMat = Matrix4.Identity;
			}

			string[] modelNames;
			Matrix4[] modelMats;
			Vector4[] colors;
			GetModelNamesAndMatrixes (out modelNames, out modelMats, out colors);

	        for ( int i = 0; i < modelNames.Length; i++)
	        {
				ModelRequest modelRequest = new ModelRequest();
				modelRequest.ModelName = modelNames[i];
				modelRequest.Uniforms.Add(UniformName.WVP, screen.ScreenProjectMatrix * localMat * modelMats[i]);
				modelRequest.Uniforms.Add(UniformName.Filter, colors[i]);
				requestGroup.ModelRequest.Add(modelRequest);
			}
		}
	}
}

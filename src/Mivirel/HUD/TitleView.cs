/*
 * Builds a full-screen 960×544 title background as one image mounted on this HUD. When FadeOut is
 * set, each update lowers the image alpha by 0.05 and clamps it at 0, so going from fully opaque
 * to invisible takes 20 updates. AddModelLoadEntry registers with the renderer the sprite model
 * whose name the constructor assigns to the image.
 */
using Sce.PlayStation.Core;
using Rat;
using Rat.Gra;
using Mivirel.Scene;
 
namespace Mivirel.HUD
{
	public class TitleView : Rat.HUD
	{
		private static string modelNameTitleBack = "TitleBack";
		
		private Image backGround;
		
		public bool FadeOut = false;
		
		public TitleView(Screen screen) : base(screen) {
			Pos.X = screen.ScreenW * 0f;
			Pos.Y = screen.ScreenH * 0f;
			Pos.Z = 0.5f;
			Size.X = 960f;
			Size.Y = 544f;
			Size.Z = 1f;
			Center.X = 480f;
			Center.Y = 278f;
			Center.Z = 0f;
			AlignH = AlignH.Left;
			AlignV = AlignV.Top;
			
			backGround = new Image(screen);
			backGround.ModelName = modelNameTitleBack;
			backGround.Pos = new Vector3(0f, 0f, 0f);
			backGround.Size = new Vector3(960f, 544f, 1f);
			backGround.Center = new Vector3(480f, 278f, 1f);
			backGround.AlignH = AlignH.Left;
			backGround.AlignV = AlignV.Top;
			// Z scale is 0.1 while X and Y stay at 1, so the flat sprite keeps its full on-screen
			// size.
			backGround.Scale = new Vector3(1f, 1f, 0.1f);
			backGround.Color = new Vector4(1f, 1f, 1f, 1f);
			backGround.Mount = this;
			SubItem.Add(backGround);
		}
		
		protected override void updateImpl() {
			if (FadeOut) {
				// Color.A is changed in place on the image's color field. At 0.05 per update,
				// alpha runs 1.0, 0.95, … and reaches 0 after 20 calls.
				backGround.Color.A -= 0.05f;
				if (backGround.Color.A < 0f) {
					backGround.Color.A = 0f;
				}
			}
		}
		
		public static void AddModelLoadEntry(Renderer renderer) {
			ModelInfo modelInfo = new ModelInfo();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			
			modelInfo.SprParam = new SpriteLoadParam();
			modelInfo.SprParam.Name = modelNameTitleBack;
			modelInfo.SprParam.TexName = "Image/TitleView.png";
			modelInfo.SprParam.TexPath = "Image/TitleView.png";
			modelInfo.SprParam.UVSize = 1024;
			
			modelInfo.SprParam.Rect.Add(new SpriteRect());
			// A top-left V of 544 with a height of −544 reads the 960×544 region of the 1024-unit
			// texture from its bottom edge upward, flipping it vertically.
			modelInfo.SprParam.Rect[0].UVTopLeft = new Vector2(0f, 544);
			modelInfo.SprParam.Rect[0].UVWH = new Vector2(960, -544);
			modelInfo.SprParam.Rect[0].Pos0 = new Vector2(0f, 0f);
			modelInfo.SprParam.Rect[0].PosWH = new Vector2(960, 544);
			modelInfo.SprParam.Rect[0].Depth = 0f;
			
			renderer.AddModelEntryToLoadByInfo(modelNameTitleBack, modelInfo);
		}
	}
}

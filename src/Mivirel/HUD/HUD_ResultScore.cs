/*
 * Builds the heads-up panels for the result screen and the small numeric readouts. Each one is a
 * Rat.HUD item whose child images are mounted to it and added to SubItem. Every panel keeps a show
 * flag set through SetMode, and its per-update hook either moves the panel toward a resting spot
 * or fades or withdraws it, so callers toggle the flag and keep calling Update. SmallScoreView
 * rebuilds up to ten digit images right to left from a stored score on every update, then leaves
 * motion to its subclasses. The static AddModelLoadEntry methods register sprite models under the
 * same names the constructors assign to their images.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Rat;
using Rat.Gra;

namespace Mivirel.HUD
{
	/// <summary>
	/// Result-screen score panel that reuses ScoreView's background and digit images and only
	/// replaces how the panel moves and fades.
	/// </summary>
	public class ResultScoreView : ScoreView
	{
		public ResultScoreView(Screen screen):base(screen){
			// Starts far off the left edge, so once shown it eases right toward the screen centre.
			Pos.X = -1000;
			Pos.Y = screen.ScreenH * 0.45f;
			show = false;
		}

		/// <summary>
		/// While shown, each call moves the panel by 10% of the remaining distance to the
		/// horizontal centre. For example, with ScreenW 960 the target is 480, so the first step
		/// from -1000 moves 148, to -852. Alpha is forced to 1 while shown. When hidden it drops by
		/// 0.01 per call, clamped at 0, so a full fade takes 100 calls and the position is left as
		/// it was.
		/// </summary>
		protected override void updatePosition(){
			if (show) {
				float dest = screen.ScreenW * 0.5f;
				float r = Pos.X - dest;
				Pos.X -= r * 0.1f;
				if(Pos.X > dest) Pos.X = dest;
				backGround.Color.A = 1;
				foreach(Image i in numbers){
					i.Color.A = 1;
				}
			} else {
				backGround.Color.A -= 0.01f;
				if(backGround.Color.A < 0) backGround.Color.A = 0;
				foreach(Image i in numbers){
					i.Color.A -= 0.01f;
					if(i.Color.A < 0) i.Color.A = 0;
				}
			}
		}
	}

	/// <summary>
	/// Result heading banner made of a single background sprite that slides in from the right and
	/// fades out when hidden.
	/// </summary>
	public class ResultTitleView : Rat.HUD
	{
		Image backGround;
		protected bool show = true;
		static string modelNameResultTitleBack = "ResultTitleBack";

		public ResultTitleView(Screen screen):base(screen){
			// Begins 300 units past the right edge so it enters from off screen.
			Pos.X = screen.ScreenW + 300;
			Pos.Y = screen.ScreenH * 0.35f;
			Pos.Z = 0.5f;
			Size.X = 298;
			Size.Y = 106;
			Size.Z = 1;
			// Center is half of Size (298 by 106), matching the background's own centre.
			Center.X = 149;
			Center.Y = 53;
			Center.Z = 0;
			AlignH = AlignH.Left;
			AlignV = AlignV.Top;
			backGround = new Image (screen);
			backGround.ModelName = modelNameResultTitleBack;
			backGround.Pos = new Vector3 (0, 0, 0);
			backGround.Size = new Vector3 (298, 106, 1);
			backGround.Center = new Vector3 (149, 53, 1);
			backGround.AlignH = AlignH.Center;
			backGround.AlignV = AlignV.Center;
			backGround.Scale = new Vector3 (1, 1, 0.1f);
			backGround.Color = new Vector4 (1, 1, 1, 1);
			backGround.Mount = this;
			SubItem.Add (backGround);
			// Starts hidden even though the field defaults to true; the caller reveals it with
			// SetMode.
			show = false;
		}

		public void SetMode(bool showMode){
			show = showMode;
		}

		/// <summary>
		/// Eases left by 10% of the remaining gap to the screen centre each call, and the clamp
		/// keeps it from passing the centre. When hidden, only the background alpha fades, by 0.01
		/// per call down to 0.
		/// </summary>
		protected override void updateImpl(){
			if (show) {
				float dest = screen.ScreenW * 0.5f;
				float r = Pos.X - dest;
				Pos.X -= r * 0.1f;
				if(Pos.X < dest) Pos.X = dest;
				backGround.Color.A = 1;
			} else {
				backGround.Color.A -= 0.01f;
				if(backGround.Color.A < 0) backGround.Color.A = 0;
			}
		}

		/// <summary>
		/// Registers the banner sprite under the same name the constructor gives the background: a
		/// 298 by 106 region of a 512-unit texture, laid out from origin 0,0.
		/// </summary>
		public static void AddModelLoadEntry(Renderer renderer){
			ModelInfo modelInfo;
			modelInfo = new ModelInfo ();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			modelInfo.SprParam = new SpriteLoadParam ();
			modelInfo.SprParam.Name = modelNameResultTitleBack;
			modelInfo.SprParam.TexName = "Image/Sanma.png";
			modelInfo.SprParam.TexPath = "Image/Sanma.png";
			modelInfo.SprParam.UVSize = 512.0f;
			modelInfo.SprParam.Rect.Add (new SpriteRect ());
			modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (214, 512);
			modelInfo.SprParam.Rect [0].UVWH = new Vector2 (298, -106);
			modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (0,0);
			modelInfo.SprParam.Rect [0].PosWH = new Vector2 (298, 106);
			modelInfo.SprParam.Rect [0].Depth = 0;
			renderer.AddModelEntryToLoadByInfo (modelNameResultTitleBack, modelInfo);
		}
	}

	/// <summary>
	/// Base for a small labelled number made of a title image, a unit image and ten digit images.
	/// The digits are rebuilt from score on every update, and subclasses supply only the motion,
	/// through updatePosition.
	/// </summary>
	public abstract class SmallScoreView : Rat.HUD
	{
		protected static string modelNameSmallScoreBestTitle = "SmallScoreBestTitle";
		protected static string modelNameSmallScoreSanmaTitle = "SmallScoreSanmaTitle";
		protected static string modelNameSmallScoreLevelTitle = "SmallScoreLevelTitle";
		protected static string modelNameSmallScoreUnit = "SmallScoreUnit";
		protected static string modelNameSmallSanmaUnit = "SmallSanmaUnit";
		protected static string modelNameSmallLevelUnit = "SmallLevelUnit";
		protected static string modelNameSmallScoreNum = "SmallScoreNum_";
		protected Image title;
		protected Image unitChar;
		protected List<Image> numbers = new List<Image>();
		protected int score = 0;
		/// <summary>
		/// Horizontal step between digits. The ones digit sits one step left of the unit image, and
		/// each higher digit one more step left.
		/// </summary>
		protected static float charInterval = 25;
		/// <summary>
		/// Ten slots are enough for any non-negative int, whose maximum has ten digits.
		/// </summary>
		protected static int digitCount = 10;
		protected bool show = true;
		/// <summary>
		/// When true, the whole row is shifted right by half its width so it is centred on Pos
		/// instead of ending at it.
		/// </summary>
		protected bool centering = false;

		public SmallScoreView(Screen screen):base(screen){
			Pos.X = screen.ScreenW - 10;
			Pos.Y = screen.ScreenH + 40;
			Pos.Z = 0.5f;
			Size.X = 300;
			Size.Y = 40;
			Size.Z = 1;
			Center.X = 150;
			Center.Y = 20;
			Center.Z = 0;
			AlignH = AlignH.Left;
			AlignV = AlignV.Top;
			title = new Image (screen);
			title.ModelName = modelNameSmallScoreBestTitle;
			title.Pos = new Vector3 (0, 19, 0.3f);
			title.Size = new Vector3 (200, 38, 1);
			title.Center = new Vector3 (100, 19, 1);
			title.AlignH = AlignH.Right;
			title.AlignV = AlignV.Center;
			title.Scale = new Vector3 (1, 1, 0.1f);
			title.Color = new Vector4 (1, 1, 1, 1);
			title.Mount = this;
			SubItem.Add (title);
			unitChar = new Image (screen);
			unitChar.ModelName = modelNameSmallScoreUnit;
			unitChar.Pos = new Vector3 (0, 19, 0.3f);
			unitChar.Size = new Vector3 (34, 38, 1);
			unitChar.Center = new Vector3 (17, 19, 1);
			unitChar.AlignH = AlignH.Center;
			unitChar.AlignV = AlignV.Center;
			unitChar.Scale = new Vector3 (1, 1, 0.1f);
			unitChar.Color = new Vector4 (1, 1, 1, 1);
			unitChar.Mount = this;
			SubItem.Add (unitChar);
			// Digit images are created once with the zero model; afterwards only their model name,
			// position and alpha change.
			for (int i = 0; i < digitCount; i++) {
				Image num = new Image (screen);
				num.ModelName = modelNameSmallScoreNum + 0.ToString ();
				num.Pos = new Vector3 (-charInterval * (i + 1), 19, 0.2f);
				num.Size = new Vector3 (34, 38, 1);
				num.Center = new Vector3 (17, 19, 1);
				num.AlignH = AlignH.Center;
				num.AlignV = AlignV.Center;
				num.Scale = new Vector3 (1, 1, 0.1f);
				num.Color = new Vector4 (1, 1, 1, 1);
				num.Mount = this;
				numbers.Add (num);
				SubItem.Add (num);
			}
		}

		public void SetScore(int newScore){
			score = newScore;
		}

		public void SetMode(bool showMode){
			show = showMode;
		}

		/// <summary>
		/// Counts the digits first and places them second, so the title can go left of the highest
		/// digit. The count loop always takes i = 0, so a score of zero still shows one digit.
		/// digit ends as the number of shown digits plus one: 345 gives 4 and 0 gives 2.
		/// </summary>
		protected override void updateImpl(){
			updatePosition ();
			int digit = 1;
			int tmpScore = score;
			for (int i = 0; i < digitCount; i++) {
				if(tmpScore > 0 || i == 0){
					digit++;
					tmpScore /= 10;
				}
			}
			float posOffset = 0;
			// For example, with score 345 and a 200-wide title: ((4 + 1) * 25 + 200) * 0.5 =
			// 162.5. The unit then sits at 162.5, the digits at 137.5, 112.5 and 87.5, and the
			// title at -125 + 162.5 = 37.5.
			if (centering) {
				posOffset = (((digit+1) * charInterval) + title.Size.X) * 0.5f;
			}
			unitChar.Pos.X = posOffset;
			tmpScore = score;
			// Each pass takes the lowest decimal digit and picks the matching digit model. Slots
			// above the highest digit are made transparent rather than removed, so all ten images
			// stay in SubItem.
			for (int i = 0; i < digitCount; i++) {
				if(tmpScore > 0 || i == 0){
					int num = tmpScore % 10;
					numbers[i].Pos.X = -charInterval * (i + 1) + posOffset;
					numbers[i].ModelName = modelNameSmallScoreNum + num.ToString ();
					numbers[i].Color = new Vector4 (1, 1, 1, 1);
					tmpScore /= 10;
				}else{
					numbers[i].Color = new Vector4(1,1,1,0);
				}
			}
			title.Pos.X = -charInterval * (digit + 1) + posOffset;
		}

		/// <summary>
		/// Called at the start of every updateImpl, before the digits are laid out, so any alpha a
		/// subclass puts on the digit images is overwritten in the same update.
		/// </summary>
		protected abstract void updatePosition();

		/// <summary>
		/// Registers the title, unit and digit sprites. Each digit model is a 34 by 38 cell at 34 *
		/// i along one texture row, so 0 to 9 span 0 to 340, and the two unit cells follow at 340
		/// and 374. Digit and unit rects start at -17,-19, half their size, so they are centred on
		/// their position.
		/// </summary>
		public static void AddModelLoadEntry(Renderer renderer){
			ModelInfo modelInfo;
			modelInfo = new ModelInfo ();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			modelInfo.SprParam = new SpriteLoadParam ();
			modelInfo.SprParam.Name = modelNameSmallScoreBestTitle;
			modelInfo.SprParam.TexName = "Image/ScoreView.png";
			modelInfo.SprParam.TexPath = "Image/ScoreView.png";
			modelInfo.SprParam.UVSize = 512.0f;
			modelInfo.SprParam.Rect.Add (new SpriteRect ());
			modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (0, 446);
			modelInfo.SprParam.Rect [0].UVWH = new Vector2 (200, -44);
			modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (0,-22);
			modelInfo.SprParam.Rect [0].PosWH = new Vector2 (200, 44);
			modelInfo.SprParam.Rect [0].Depth = 0;
			renderer.AddModelEntryToLoadByInfo (modelNameSmallScoreBestTitle, modelInfo);
			modelInfo = new ModelInfo ();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			modelInfo.SprParam = new SpriteLoadParam ();
			modelInfo.SprParam.Name = modelNameSmallScoreBestTitle;
			modelInfo.SprParam.TexName = "Image/Sanma.png";
			modelInfo.SprParam.TexPath = "Image/Sanma.png";
			modelInfo.SprParam.UVSize = 512.0f;
			modelInfo.SprParam.Rect.Add (new SpriteRect ());
			modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (258, 405);
			modelInfo.SprParam.Rect [0].UVWH = new Vector2 (192, -50);
			modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (0,-25);
			modelInfo.SprParam.Rect [0].PosWH = new Vector2 (192, 50);
			modelInfo.SprParam.Rect [0].Depth = 0;
			renderer.AddModelEntryToLoadByInfo (modelNameSmallScoreSanmaTitle, modelInfo);

			modelInfo = new ModelInfo ();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			modelInfo.SprParam = new SpriteLoadParam ();
			modelInfo.SprParam.Name = modelNameSmallScoreLevelTitle;
			modelInfo.SprParam.TexName = "Image/ScoreView.png";
			modelInfo.SprParam.TexPath = "Image/ScoreView.png";
			modelInfo.SprParam.UVSize = 512.0f;
			modelInfo.SprParam.Rect.Add (new SpriteRect ());
			modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (376, 446);
			modelInfo.SprParam.Rect [0].UVWH = new Vector2 (78, -44);
			modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (0,-22);
			modelInfo.SprParam.Rect [0].PosWH = new Vector2 (78, 44);
			modelInfo.SprParam.Rect [0].Depth = 0;
			renderer.AddModelEntryToLoadByInfo (modelNameSmallScoreLevelTitle, modelInfo);

			modelInfo = new ModelInfo ();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			modelInfo.SprParam = new SpriteLoadParam ();
			modelInfo.SprParam.Name = modelNameSmallScoreUnit;
			modelInfo.SprParam.TexName = "Image/ScoreView.png";
			modelInfo.SprParam.TexPath = "Image/ScoreView.png";
			modelInfo.SprParam.UVSize = 512.0f;
			modelInfo.SprParam.Rect.Add (new SpriteRect ());
			modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (340, 401);
			modelInfo.SprParam.Rect [0].UVWH = new Vector2 (34, -38);
			modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (-17,-19);
			modelInfo.SprParam.Rect [0].PosWH = new Vector2 (34, 38);
			modelInfo.SprParam.Rect [0].Depth = 0;
			renderer.AddModelEntryToLoadByInfo (modelNameSmallScoreUnit, modelInfo);
			modelInfo = new ModelInfo ();
			modelInfo.SourceType = ModelSourceType.SpriteParam;
			modelInfo.SprParam = new SpriteLoadParam ();
			modelInfo.SprParam.Name = modelNameSmallSanmaUnit;
			modelInfo.SprParam.TexName = "Image/ScoreView.png";
			modelInfo.SprParam.TexPath = "Image/ScoreView.png";
			modelInfo.SprParam.UVSize = 512.0f;
			modelInfo.SprParam.Rect.Add (new SpriteRect ());
			modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (374, 401);
			modelInfo.SprParam.Rect [0].UVWH = new Vector2 (34, -38);
			modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (-17, -19);
			modelInfo.SprParam.Rect [0].PosWH = new Vector2 (34, 38);
			modelInfo.SprParam.Rect [0].Depth = 0;
			renderer.AddModelEntryToLoadByInfo (modelNameSmallSanmaUnit, modelInfo);
			for (int i = 0; i < 10; i++) {
				modelInfo = new ModelInfo ();
				modelInfo.SourceType = ModelSourceType.SpriteParam;
				modelInfo.SprParam = new SpriteLoadParam ();
				modelInfo.SprParam.Name = modelNameSmallScoreNum + i.ToString ();
				modelInfo.SprParam.TexName = "Image/ScoreView.png";
				modelInfo.SprParam.TexPath = "Image/ScoreView.png";
				modelInfo.SprParam.UVSize = 512.0f;
				modelInfo.SprParam.Rect.Add (new SpriteRect ());
				modelInfo.SprParam.Rect [0].UVTopLeft = new Vector2 (34.0f * i, 401);
				modelInfo.SprParam.Rect [0].UVWH = new Vector2 (34, -38);
				modelInfo.SprParam.Rect [0].Pos0 = new Vector2 (-17, -19);
				modelInfo.SprParam.Rect [0].PosWH = new Vector2 (34, 38);
				modelInfo.SprParam.Rect [0].Depth = 0;
				renderer.AddModelEntryToLoadByInfo (modelInfo.SprParam.Name, modelInfo);
			}
		}
	}

	/// <summary>
	/// Level readout that drops in from above the top edge and uses scale changes to signal level
	/// changes.
	/// </summary>
	public class LevelView : SmallScoreView
	{
		/// <summary>
		/// Remaining updates of the 1.2 enlargement that follows a level change.
		/// </summary>
		float updatedCount = 0;
		/// <summary>
		/// Time left before the next level, as last set by SetTimeToLevelUpdate; updatePosition
		/// also counts it down.
		/// </summary>
		float updatingCount = 0;
		/// <summary>
		/// Phase counter for the pulsing scale.
		/// </summary>
		float blinkCount = 0;

		public LevelView(Screen screen):base(screen){
			Pos.X = screen.ScreenW - 10;
			Pos.Y = -100;
			Pos.Z = 0.5f;
			// Uses the narrower 78-wide level title and no unit image.
			title.ModelName = SmallScoreView.modelNameSmallScoreLevelTitle;
			title.Size = new Vector3 (78, 39, 1);
			unitChar.ModelName = "";
			centering = false;
		}
		
		public void SetTimeToLevelUpdate(float time){
			updatingCount = time;
		}

		/// <summary>
		/// A true call starts a 120-update enlargement only when none is running, so repeated true
		/// calls don't extend it. A false call ends it at once.
		/// </summary>
		public void LevelUpdated(bool updated){
			if (updated) {
				if(updatedCount <= 0) updatedCount = 120;
			} else {
				updatedCount = 0;
			}
		}

		/// <summary>
		/// The level-change enlargement takes priority. Next comes a pulse while updatingCount is
		/// strictly between 0 and 300; otherwise scale is 1. The pulse is 0.9 + 0.1 * sin, ranging
		/// from 0.8 to 1.0, with a 60-update period that shortens to 30 once updatingCount is under
		/// 120.
		/// </summary>
		protected override void updatePosition(){
			if (updatedCount > 0) {
				updatedCount--;
				Scale.X = 1.2f;
				Scale.Y = 1.2f;
			}else{
				if(updatingCount > 0 && updatingCount < 5 * 60f){
					updatingCount--;
					blinkCount++;
					if(updatingCount < 2 * 60f){
						if(blinkCount > 30) blinkCount = 0;
						Scale.X = 0.9f + 0.1f * (float)System.Math.Sin (2 * FMath.PI * blinkCount / 30);
						Scale.Y = 0.9f + 0.1f * (float)System.Math.Sin (2 * FMath.PI * blinkCount / 30);
					}else{
						if(blinkCount > 60) blinkCount = 0;
						Scale.X = 0.9f + 0.1f * (float)System.Math.Sin (2 * FMath.PI * blinkCount / 60);
						Scale.Y = 0.9f + 0.1f * (float)System.Math.Sin (2 * FMath.PI * blinkCount / 60);
					}
				}else{
					Scale.X = 1;
					Scale.Y = 1;
				}
			}
			// Moves 2 per call while shown and 10 per call while hidden. From -100 it reaches 30
			// in exactly 65 steps and returns in 13, so it lands exactly on both stops.
			if (show) {
				float dest = 30;
				if(Pos.Y < dest){
					Pos.Y += 2;
				}
			} else {
				float dest = -100;
				if(Pos.Y > dest){
					Pos.Y -= 10;
				}
			}
		}
	}

	/// <summary>
	/// Best-score readout that docks near the bottom edge.
	/// </summary>
	public class BestScoreView : SmallScoreView
	{
		public BestScoreView(Screen screen):base(screen){
			Pos.X = screen.ScreenW - 10;
			Pos.Y = screen.ScreenH + 40;
			Pos.Z = 0.5f;
			title.ModelName = SmallScoreView.modelNameSmallScoreBestTitle;
			unitChar.ModelName = SmallScoreView.modelNameSmallScoreUnit;
			centering = false;
		}
		
		
		/// <summary>
		/// Rises 2 per call until it is within 30 of the bottom edge. When hidden it drops 10 per
		/// call until it is 200 below that edge.
		/// </summary>
		protected override void updatePosition(){
			if (show) {
				float dest = screen.ScreenH - 30;
				if(Pos.Y > dest){
					Pos.Y -= 2;
				}
			} else {
				float dest = screen.ScreenH + 200;
				if(Pos.Y < dest){
					Pos.Y += 10;
				}
			}
		}
	}

	/// <summary>
	/// Centred number panel on the result screen that slides in from the right.
	/// </summary>
	public class SanmaScoreView : SmallScoreView
	{
		public SanmaScoreView(Screen screen):base(screen){
			Pos.X = screen.ScreenW + 300;
			Pos.Y = screen.ScreenH * 0.7f;
			Pos.Z = 0.5f;
			title.ModelName = SmallScoreView.modelNameSmallScoreSanmaTitle;
			unitChar.ModelName = "";
			centering = true;
		}
		
		/// <summary>
		/// Uses the same easing as the result title: 10% of the gap to the centre per call. Only
		/// the title and unit fade when hidden, because updateImpl resets the digit alphas after
		/// this runs.
		/// </summary>
		protected override void updatePosition(){
			if (show) {
				float dest = screen.ScreenW * 0.5f;
				float r = Pos.X - dest;
				Pos.X -= r * 0.1f;
				if(Pos.X < dest) Pos.X = dest;
				title.Color.A = 1;
				unitChar.Color.A = 1;
			} else {
				title.Color.A -= 0.01f;
				if(title.Color.A < 0) title.Color.A = 0;
				unitChar.Color.A -= 0.01f;
				if(unitChar.Color.A < 0) unitChar.Color.A = 0;
			}
		}
	}

	/// <summary>
	/// Plain number readout with no title or unit, placed near the bottom centre.
	/// </summary>
	public class FPSView : SmallScoreView
	{
		public FPSView(Screen screen):base(screen){
			Pos.X = screen.ScreenW * 0.5f;
			Pos.Y = screen.ScreenH - 40;
			Pos.Z = 0.5f;
			title.ModelName = "";
			unitChar.ModelName = "";
			centering = false;
		}
		
		/// <summary>
		/// Does nothing, so the panel stays where the constructor put it.
		/// </summary>
		protected override void updatePosition(){
		
		}
	}
}

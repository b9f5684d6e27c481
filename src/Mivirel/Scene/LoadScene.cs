/*
 * Runs the loading scene. Initialization shows the boot background and queues its models. After
 * that, each update call advances one loading phase, reading definition files and queuing model
 * entries with the renderer. When all phases are done, each update polls the renderer's model-load
 * counters; once they match it calls darkChange(-1.0f), requests the Main subscene and returns
 * true. The boot background is updated on every call and its strider is stepped by a stopwatch.
 * Rendering clears the main buffer to near-white, then adds the HUD and a main-buffer stamp.
 */
using Sce.PlayStation.Core;
using System.Diagnostics;
using Rat;
using Rat.Gra;

namespace Mivirel.Scene
{
	public class LoadData 
	{
		public GameData GameData
			{ get{ return gameData; } set{ gameData = value; } }
		
		public HUD.BootBackground BootBackground;

		private GameData gameData;

		/// <summary>
		/// Wraps the parent GameData and builds the boot background on that data's main screen, so
		/// parentData must not be null.
		/// </summary>
		public LoadData(GameData parentData)
		{
			GameData = parentData;
			BootBackground = new HUD.BootBackground(GameData.MainScreen);
		}
	}
	
	public class Load : Game
	{	
		protected LoadData loadData;
		
		/// <summary>
		/// Loading step counter. Steps 0 to 4 each run once, one per update call, and step 5 waits
		/// for model loading to finish.
		/// </summary>
		private int Phase = 0;
		
		private Stopwatch stopwatch = new Stopwatch();
		private long lastTimeStriderStepped = 0;
		
		public Load(){}
		
		protected override void initializeImpl(object parentData)
		{
			loadData = new LoadData(parentData as GameData);
			gameData = loadData.GameData;
			appData = gameData.AppData;
			appData.LoadMode = true;
			
			HUD.BootBackground.AddModelLoadEntry(Rndr.Ref);
			hUDToDraw.Add(loadData.BootBackground);
			
			stopwatch.Start();
			lastTimeStriderStepped = stopwatch.ElapsedMilliseconds;
			gameData.ShowFPS = true;
		}
		
		protected override bool updateImpl()
		{
			// ShowFPS is turned on at initialization and cleared on the first update where Down is
			// not in the scan state; nothing here turns it back on.
			if ((Inpt.Ref.Scan & InputGamePadState.Down) == 0){
				gameData.ShowFPS = false;
			}
			
			if (Phase == 0){
				Snd.Ref.PlayBGM(gameData.BGMFilePaths[0], 1.0f);
				
			    Main.LoadSounds();
	            Strider.LoadSounds();
				
				Phase ++;
			} else if (Phase == 1){
				gameData.LevelParts.LoadFromFile("Defs/Buildings.txt");
				gameData.LevelParts.AddModelLoadEntry();
				Phase ++;
			}
			else if (Phase == 2){
				gameData.ObstacleDefs.LoadFromFile("Defs/Obstacles.txt");
				gameData.ObstacleDefs.AddModelLoadEntry();
				Phase ++;
			}
			
			else if (Phase == 3){
				gameData.BackGroundDefList.LoadFromFile("Defs/BackGround.txt");
				gameData.BackGroundDefList.AddModelLoadEntry();
				
				gameData.StriderDef.LoadFromFile ("Defs/StriderParts.txt");
				gameData.StriderDef.AddModelLoadEntry ();
				
				gameData.Animations.LoadFromFile ("Defs/Animations.txt");
				
				gameData.ObjectDef.LoadFromFile ("Defs/ObjectParts.txt");
				gameData.ObjectDef.AddModelLoadEntry();
				Phase ++;
			}
			else if (Phase == 4){
				HUD.TitleView.AddModelLoadEntry(Rndr.Ref);
				HUD.PauseButton.AddModelLoadEntry(Rndr.Ref);
				HUD.GetReadyView.AddModelLoadEntry (Rndr.Ref);
				HUD.StartView.AddModelLoadEntry (Rndr.Ref);
				HUD.ScoreView.AddModelLoadEntry (Rndr.Ref);
				HUD.SmallScoreView.AddModelLoadEntry (Rndr.Ref);
				HUD.DashView.AddModelLoadEntry (Rndr.Ref);
				HUD.TouchView.AddModelLoadEntry (Rndr.Ref);
				HUD.LevelUpView.AddModelLoadEntry (Rndr.Ref);
				HUD.SmallScoreView.AddModelLoadEntry (Rndr.Ref);
				HUD.StomachView.AddModelLoadEntry (Rndr.Ref);
				HUD.PauseMenu.AddModelLoadEntry(Rndr.Ref);
				HUD.ResultTitleView.AddModelLoadEntry(Rndr.Ref);
				HUD.ScoreView.AddModelLoadEntry(Rndr.Ref);
				HUD.GradeView.AddModelLoadEntry(Rndr.Ref);
				Phase ++;
			}
			 
			// This check is not chained to the branches above, so the same call that moves Phase
			// from 4 to 5 already checks the counters.
			if(Phase == 5){
				int modelLoadCountMax = Rndr.Ref.GetModelLoadCountMax();
				int modelLoadCount = Rndr.Ref.GetModelLoadCount();
				
				if (modelLoadCount == modelLoadCountMax){
					darkChange(-1.0f);

					gameData.NextSubscene = GameData.SubsceneType.Main;
					return true;
				}
			}
			 
			loadData.BootBackground.Update();
			
			// Steps the strider at most once per call, and only after more than 100 ms since the
			// last step, so its pace follows elapsed time rather than call count.
			if (stopwatch.ElapsedMilliseconds > lastTimeStriderStepped + 100){
				loadData.BootBackground.ProcStrider();
				lastTimeStriderStepped = stopwatch.ElapsedMilliseconds;
			}
			
			return false;
		}
		
		protected override void addRenderRequestImpl()
		{
			gameData.MainRenderResolutionRatio = 1.0f;

			RequestGroup Render1 = new RequestGroup();
			Render1.ShaderName = ShaderName.Simple;
			Render1.RenderTargetName = FrameBuffName.MainBuff;
			Render1.EnableDepthTest = false;
			Render1.WriteDepth = false;
			Render1.ClearColorBeforeDraw = true;
			Render1.ClearColor = new Vector4(0.98f,0.98f,0.98f,1);
			Render1.ClearDepthBeforeDraw = true;
			Render1.ViewportRatio.PosX = 0;
			// With the ratio fixed at 1.0, PosY is 0 and width and height are 1, so the group
			// covers the whole viewport.
			Render1.ViewportRatio.PosY = 1 - gameData.MainRenderResolutionRatio;
			Render1.ViewportRatio.Width = gameData.MainRenderResolutionRatio;
			Render1.ViewportRatio.Height = gameData.MainRenderResolutionRatio;
			Render1.BlendMode = BlendMode.Alpha;
			Rndr.Ref.AddRequestGroup(Render1);
			
			addHUDRenderRequest();
			
			addMainBuffStampRequest();
		}
	}
}

/*
 * Runs the main game scene on one shared MainData built from the parent GameData. For its first 40
 * updates it only scrolls and spawns buildings. After that it creates the sub-scene chosen by
 * NextSubscene and hands it the same MainData. The protected helpers scroll, collide, spawn and
 * cull the building, sanma, obstacle and effect lists, drive the cameras, score and BGM, and
 * submit draw requests. Drawing goes out as four request groups in a fixed order: the background
 * (which clears the buffer), layer-sorted buildings, sanma, obstacles and the strider, and
 * additive effects. The HUD and stamp requests follow.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Rat;
using Rat.Gra;
using Mivirel.HUD;
 
namespace Mivirel.Scene
{
	public class Main : Game
	{
		/// <summary>
		/// Created in initializeImpl and passed to each sub-scene, so the helpers and the
		/// sub-scenes all read and change the same lists and views.
		/// </summary>
		protected MainData mainData;
		
		public Main ()
		{
		}
		
		/// <summary>
		/// Registers each of the five name/path pairs on Snd.Ref so that later playback can refer
		/// to them by name.
		/// </summary>
		public static void LoadSounds() {
			Snd.Ref.LoadSound(SoundNameTouch, SoundPathTouch);
			Snd.Ref.LoadSound(SoundNameWhistle1, SoundPathWhistle1);
			Snd.Ref.LoadSound(SoundNameWhistle2, SoundPathWhistle2);
			Snd.Ref.LoadSound(SoundNameResult, SoundPathResult);
			Snd.Ref.LoadSound(SoundNameStamp, SoundPathStamp);
		}
		
		protected override void initializeImpl(object parentData)
		{
			// parentData is cast with "as", so an argument that is not GameData reaches MainData
			// as null.
			mainData = new MainData(parentData as GameData);
			gameData = mainData.GameData;
			appData = gameData.AppData;
			appData.LoadMode = false;
			// Save data is loaded before the best-score view is set, so the view shows the stored
			// best.
			mainData.SaveData.Load();
			mainData.BestScoreView.SetScore(mainData.SaveData.BestScore);
			InitializeCount = 0;
			if (!gameData.ShowFPS) {
			}
		}
		
		/// <summary>
		/// Counts warm-up updates and is reset to 0 by initializeImpl.
		/// </summary>
		int InitializeCount = 0;
		
		/// <summary>
		/// Returns true only when BackToParent is set. For the first 40 calls it scrolls buildings
		/// by 50 per call without spawning sanma or obstacles, which moves NextBuilt by 2000 and
		/// fills the track ahead before any sub-scene is created.
		/// </summary>
		protected override bool updateImpl() {
			if (mainData.BackToParent) {
				return true;
			} else {
				if (InitializeCount < 40) {
					solveBuildings(50f, false);
					InitializeCount++;
				} else if (mainData.NextSubscene == MainData.SubsceneType.Title) {
					SubScene = new MainTitle();
					SubScene.Initialize(mainData);
				} else if (mainData.NextSubscene == MainData.SubsceneType.Start) {
					SubScene = new MainStart();
					SubScene.Initialize(mainData);
				} else if (mainData.NextSubscene == MainData.SubsceneType.Run) {
					SubScene = new MainRun();
					SubScene.Initialize(mainData);
				}
				return false;
			}
		}
		
		protected void solveAnimation() {
			mainData.Strider.UpdateMotionType();
			mainData.Strider.ProgressAnimation(1f);
		}
		
		protected void solveCamera() {
			Vector3 focusTo = mainData.Strider.Pos + new Vector3(0f, (float)Strider.PosCameraFocusTo, 0f);
			// The zoom is 1 + (actual − normal) / (max − normal), clamped to at least 1. At normal
			// speed it is 1 and at MaxSpeed it is 2. The background camera gets half the extra
			// zoom, so 2 becomes 1.5.
			float maxSpeedDef = Strider.MaxSpeed - Strider.NormalSpeed;
			float speedDef = mainData.Strider.GetActualSpeed() - Strider.NormalSpeed;
			float zoomScale = speedDef / maxSpeedDef + 1f;
			if (zoomScale < 1f) {
				zoomScale = 1f;
			}
			mainData.MainCamera.ZoomUpTo(focusTo, zoomScale);
			mainData.BGCamera.ZoomUpTo(focusTo, 1f + (zoomScale - 1f) * 0.5f);
		}
		
		/// <summary>
		/// Only Alive objects are tested, and a hit moves them out of Alive, so each object can
		/// affect the strider at most once.
		/// </summary>
		protected void checkObstacles() {
			foreach (Sanma sanma in mainData.Sanmas) {
				if (sanma.Mode == Sanma.ModeType.Alive) {
					Vector3 c, n;
					mainData.Strider.GetCollisionPos(out c, out n);
					bool hit = sanma.CheckSanmaCollision(c, n);
					if (hit) {
						// While a dash is active, a sanma extends the dash time. Otherwise it
						// changes the run speed.
						if (mainData.Strider.DashTime > 0f) {
							mainData.Strider.SetDashTime(mainData.Strider.DashTime + mainData.Strider.GetDashTimeChangeWithSanma());
						} else {
							mainData.Strider.SetRunSpeed(mainData.Strider.RunSpeed + mainData.Strider.GetSpeedChangeWithSanma());
						}
						mainData.StomachView.Increased();
						mainData.Strider.Boosted = 120f;
						sanma.Mode = Sanma.ModeType.Destructing;
						sanma.TimeToFinish = 20f;
						Snd.Ref.PlaySound(Strider.SoundNameGetSanma);
					}
				}
			}
			foreach (Obstacle obstacle in mainData.Obstacles) {
				if (obstacle.Mode == Obstacle.ModeType.Alive) {
					Vector3 c, n;
					mainData.Strider.GetCollisionPos(out c, out n);
					bool hit = obstacle.CheckObstacleCollision(c, n);
					if (hit) {
						// At or above MaxSpeed the strider runs through the obstacle with no speed
						// or stomach penalty. Below it, the strider takes the speed change, a
						// 20-frame hit stop and the Hit action.
						if (mainData.Strider.RunSpeed >= Strider.MaxSpeed) {
							obstacle.Mode = Obstacle.ModeType.Hit;
							obstacle.TimeToFinish = 60f;
							Snd.Ref.PlaySound(Strider.SoundNameOverrun);
							createNewOverrunEffect();
						} else {
							mainData.Strider.SetRunSpeed(mainData.Strider.RunSpeed + mainData.Strider.GetSpeedChangeWithObstacle());
							mainData.StomachView.Decreased();
							mainData.Strider.HitStop = 20f;
							mainData.Strider.Action = Strider.ActionType.Hit;
							obstacle.Mode = Obstacle.ModeType.Destructing;
							obstacle.TimeToFinish = 60f;
							Snd.Ref.PlaySound(Strider.SoundNameHit);
							createNewImpactEffect();
						}
					}
				}
			}
		}
		
		protected void progressRunning(bool collisionValid) {
			mainData.Strider.UpdateRunning(collisionValid, mainData.Buildings);
		}
		
		protected void solveScore() {
			bool levelUp = false;
			// The level is updated before the score, so UpdateScore runs on the current level.
			mainData.Strider.UpdateLevel(out levelUp);
			mainData.LevelView.SetTimeToLevelUpdate(mainData.Strider.LevelCount);
			if (levelUp) {
				mainData.LevelView.LevelUpdated(true);
				mainData.LevelUpView.Show();
			}
			mainData.Strider.UpdateScore();
		}
		
		protected void solveEffects(float speed) {
			foreach (Effect effect in mainData.Effects) {
				effect.Update(speed);
			}
			// Finished effects are removed only after the loop, because a List cannot be changed
			// during a foreach over it.
			mainData.Effects.RemoveAll(CheckEffect);
		}
		
		/// <summary>
		/// The world scrolls toward positive X. NextBuilt is the distance left before the next slot
		/// is built, and it shrinks by speed each call. Example: NextBuilt 130 and speed 50 give
		/// 80, which is ≤ 120, so a slot is built at X = −80 and NextBuilt grows by that slot's
		/// length. At most one slot is built per call.
		/// </summary>
		protected void solveBuildings(float speed, bool generateNewSanma) {
			foreach (Building building in mainData.Buildings) {
				building.Pos += new Vector3(speed, 0f, 0f);
			}
			mainData.Buildings.RemoveAll(CheckBuilding);
			foreach (Sanma sanma in mainData.Sanmas) {
				sanma.Update(speed);
			}
			mainData.Sanmas.RemoveAll(CheckSanma);
			foreach (Obstacle obstacle in mainData.Obstacles) {
				obstacle.Update(speed);
			}
			mainData.Obstacles.RemoveAll(CheckObstacle);
			mainData.NextBuilt -= speed;
			if (mainData.NextBuilt <= 120f) {
				int newSlotSize = generateNextSlotSize();
				for (int s = 0; s < Line.Count; s++) {
					Building building = new Building(new BuildingDef());
					// A line with no rules for this slot size gets no building. The Building
					// created for it is dropped.
					if (gameData.LevelParts.LineDefs[s][newSlotSize].Count > 0) {
						int rulesCountForLevel = gameData.LevelParts.LineDefs[s][newSlotSize].Count;
						int rulesPickedOut = mainData.RandomToBuild.Next(rulesCountForLevel);
						BuildingDef buildDefRef = gameData.LevelParts.LineDefs[s][newSlotSize][rulesPickedOut];
						building.Initialize(buildDefRef, -1f * mainData.NextBuilt);
						mainData.Buildings.Add(building);
						if (generateNewSanma) {
							// Obstacles designed into the building take precedence. An automatic
							// obstacle is tried only when the building has no designed obstacles
							// but has collision shapes.
							if (buildDefRef.ObstacleDefs.Count > 0) {
								if (checkDesignedObstacle(mainData.Strider.Level)) {
									int obsPickedOut = mainData.RandomToBuild.Next(buildDefRef.ObstacleDefs.Count);
									Obstacle obstacle = new Obstacle(buildDefRef.ObstacleDefs[obsPickedOut]);
									obstacle.Initialize(buildDefRef, obsPickedOut, -1f * mainData.NextBuilt);
									mainData.Obstacles.Add(obstacle);
								}
							} else if (buildDefRef.Colls.Count > 0) {
								if (checkAutoObstacle(mainData.Strider.Level)) {
									int definedObsCount = gameData.ObstacleDefs.DefNamesOnLine[buildDefRef.Line].Count;
									if (definedObsCount > 0) {
										int obsPickedOut = mainData.RandomToBuild.Next(definedObsCount);
										// Next(11) gives 0–10, so length runs from 0.0 to 1.0 in
										// steps of 0.1.
										int lengthRandom = mainData.RandomToBuild.Next(11);
										float length = (float)lengthRandom / 10f;
										string defName = gameData.ObstacleDefs.DefNamesOnLine[buildDefRef.Line][obsPickedOut];
										ObstacleDef obsDef = gameData.ObstacleDefs.Defs[defName];
										Obstacle obstacle = new Obstacle(obsDef);
										obstacle.Initialize(obsDef, buildDefRef, -1f * mainData.NextBuilt, length);
										mainData.Obstacles.Add(obstacle);
									}
								}
							}
						}
					}
				}
				if (generateNewSanma) {
					spawnNewSanmas(newSlotSize, mainData.Strider.Level);
				}
				mainData.NextBuilt += Slot.SlotLength(newSlotSize);
			}
		}
		
		/// <summary>
		/// Compared against Next(100), so 50 gives a 50% chance per eligible building.
		/// </summary>
		public static int DesignedObstacleSpawnRatioPercent = 50;
		
		protected void updateBGM() {
			// The volume eases 10% of the gap toward the target each call until it is within 0.01.
			// Example: 1.0 toward 0.5 gives 0.95, then 0.905.
			float nowVolume = Snd.Ref.GetBGMVolume();
			float diff = nowVolume - gameData.BGMVolume;
			if (Math.Abs(diff) > 0.01f) {
				Snd.Ref.SetBGMVolume(nowVolume - diff * 0.1f);
			}
			if (Snd.Ref.IsBGMStopped()) {
				// BGMHasStopped must count down 60 silent frames, and BGMHasChanged 60 frames after
				// a change, before the next track starts; this avoids skipping when IsBGMStopped
				// briefly reports true.
				if (gameData.BGMHasStopped > 0) gameData.BGMHasStopped--;
			} else {
				gameData.BGMHasStopped = 60;
			}
			if (gameData.BGMHasChanged > 0) gameData.BGMHasChanged--;
			if (gameData.BGMHasChanged <= 0 && gameData.BGMHasStopped <= 0 && Snd.Ref.IsBGMStopped()) {
				// The track index wraps to 0 after the last path. Track 2 plays at volume 0.7.
				gameData.PlayingBGM++;
				if (gameData.PlayingBGM > gameData.BGMFilePaths.Count - 1) gameData.PlayingBGM = 0;
				float vol = 1f;
				if (gameData.PlayingBGM == 2) vol = 0.7f;
				Snd.Ref.PlayBGM(gameData.BGMFilePaths[gameData.PlayingBGM], vol);
				gameData.BGMHasChanged = 60;
			}
		}
		
		protected override void addRenderRequestImpl() {
			// Adaptive resolution: while WorstFPS is set, the render ratio drops by 0.01 per frame
			// down to 0.5. Otherwise it climbs back to 1. Every group's viewport uses this ratio
			// for its width, height and PosY offset.
			if (appData.WorstFPS) {
				gameData.MainRenderResolutionRatio -= 0.01f;
				if (gameData.MainRenderResolutionRatio < 0.5f) gameData.MainRenderResolutionRatio = 0.5f;
			} else {
				gameData.MainRenderResolutionRatio += 0.01f;
				if (gameData.MainRenderResolutionRatio > 1f) gameData.MainRenderResolutionRatio = 1f;
			}
			RequestGroup requestGroup = new RequestGroup();
			requestGroup.ShaderName = ShaderName.Simple;
			requestGroup.RenderTargetName = FrameBuffName.MainBuff;
			requestGroup.EnableDepthTest = false;
			requestGroup.WriteDepth = false;
			// Only this first group clears color and depth, so it must be submitted before the
			// others.
			requestGroup.ClearColorBeforeDraw = true;
			requestGroup.ClearColor = new Vector4(0.95f, 0.95f, 0.95f, 1f);
			requestGroup.ClearDepthBeforeDraw = true;
			requestGroup.ViewportRatio.PosX = 0f;
			requestGroup.ViewportRatio.PosY = 1f - gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Width = gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Height = gameData.MainRenderResolutionRatio;
			requestGroup.BlendMode = BlendMode.Alpha;
			addModelRequest(requestGroup, mainData.BackGround, mainData.BGCamera);
			Rndr.Ref.AddRequestGroup(requestGroup);
			List<BuildingToDraw> buildingDraws = new List<BuildingToDraw>();
			foreach (Building building in mainData.Buildings) {
				buildingDraws.Add(new BuildingToDraw(building));
			}
			// Sorting ascending by Layer submits lower layers first. List.Sort is unstable, so
			// buildings with equal layers may swap order.
			buildingDraws.Sort();
			requestGroup = new RequestGroup();
			requestGroup.ShaderName = ShaderName.Simple;
			requestGroup.RenderTargetName = FrameBuffName.MainBuff;
			requestGroup.EnableDepthTest = true;
			requestGroup.WriteDepth = true;
			requestGroup.ViewportRatio.PosX = 0f;
			requestGroup.ViewportRatio.PosY = 1f - gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Width = gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Height = gameData.MainRenderResolutionRatio;
			requestGroup.BlendMode = BlendMode.Alpha;
			foreach (BuildingToDraw bd in buildingDraws) {
				addModelRequest(requestGroup, bd.build, mainData.MainCamera);
			}
			Rndr.Ref.AddRequestGroup(requestGroup);
			requestGroup = new RequestGroup();
			requestGroup.ShaderName = ShaderName.SimpleColor;
			requestGroup.RenderTargetName = FrameBuffName.MainBuff;
			requestGroup.EnableDepthTest = true;
			requestGroup.WriteDepth = true;
			requestGroup.BlendMode = BlendMode.Alpha;
			requestGroup.ViewportRatio.PosX = 0f;
			requestGroup.ViewportRatio.PosY = 1f - gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Width = gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Height = gameData.MainRenderResolutionRatio;
			foreach (Sanma sanma in mainData.Sanmas) {
				addModelRequest(requestGroup, sanma, mainData.MainCamera);
			}
			foreach (Obstacle obstacle in mainData.Obstacles) {
				addModelRequest(requestGroup, obstacle, mainData.MainCamera);
			}
			addModelRequest(requestGroup, mainData.Strider, mainData.MainCamera);
			Rndr.Ref.AddRequestGroup(requestGroup);
			requestGroup = new RequestGroup();
			requestGroup.ShaderName = ShaderName.SimpleColor;
			requestGroup.RenderTargetName = FrameBuffName.MainBuff;
			requestGroup.EnableDepthTest = false;
			requestGroup.WriteDepth = false;
			// Effects use additive blending without depth, so they brighten whatever lies under
			// them regardless of distance.
			requestGroup.BlendMode = BlendMode.Add;
			requestGroup.ViewportRatio.PosX = 0f;
			requestGroup.ViewportRatio.PosY = 1f - gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Width = gameData.MainRenderResolutionRatio;
			requestGroup.ViewportRatio.Height = gameData.MainRenderResolutionRatio;
			foreach (Effect effect in mainData.Effects) {
				addModelRequest(requestGroup, effect, mainData.MainCamera);
			}
			Rndr.Ref.AddRequestGroup(requestGroup);
			addHUDRenderRequest();
			addMainBuffStampRequest();
		}
		
		/// <summary>
		/// Adds one ModelRequest per model name. Each one carries the camera's view-projection
		/// times the object's billboarded world matrix, plus the object's color as the filter.
		/// </summary>
		protected void addModelRequest(RequestGroup requestGroup, HasModelOnWorld hasModel, Camera camera) {
			foreach (string mdlName in hasModel.ModelNames) {
				ModelRequest modelRequest = new ModelRequest();
				modelRequest.ModelName = mdlName;
				modelRequest.Uniforms.Add(UniformName.WVP, camera.GetViewProjectionMatrix() * hasModel.GetLocalWorldMatrixBillboard(camera.GetBillboardMatrix()));
				modelRequest.Uniforms.Add(UniformName.Filter, hasModel.Color);
				requestGroup.ModelRequest.Add(modelRequest);
			}
		}
		
		protected static string SoundNameTouch = "TouchSound";
		protected static string SoundPathTouch = "Sound/cartoon_anime_cute_poke-004_16bit.wav";
		protected static string SoundNameWhistle1 = "Whistle1";
		protected static string SoundPathWhistle1 = "Sound/whistle00_16bit.wav";
		protected static string SoundNameWhistle2 = "Whistle2";
		protected static string SoundPathWhistle2 = "Sound/whistle02_16bit.wav";
		protected static string SoundNameResult = "ResultSound";
		protected static string SoundPathResult = "Sound/voice008_16bit.wav";
		protected static string SoundNameStamp = "StampSound";
		protected static string SoundPathStamp = "Sound/hit29_16bit.wav";
		
		/// <summary>
		/// Each view gets its current value before its Update, so it shows this frame's numbers.
		/// </summary>
		protected void updateMainSceneView() {
			mainData.TitleView.Update();
			mainData.ScoreView.SetScore(mainData.Strider.Score);
			mainData.ScoreView.Update();
			mainData.LevelView.SetScore(mainData.Strider.Level);
			mainData.LevelView.Update();
			mainData.DashView.Update();
			mainData.TouchView.Update();
			mainData.LevelUpView.Update();
			mainData.BestScoreView.Update();
			mainData.StomachView.SetSpeed(mainData.Strider.RunSpeed);
			mainData.StomachView.Update();
			mainData.GameFPSView.SetScore((int)appData.GameFPS);
			mainData.GameFPSView.Update();
			mainData.RenderFPSView.SetScore((int)appData.RenderFPS);
			mainData.RenderFPSView.Update();
		}
		
		protected void mainScreenToWorld(out float worldX, out float worldY, int screenX, int screenY) {
			// Z is fixed at 0 and only X and Y are returned.
			Vector3 pntScr = new Vector3((float)screenX, (float)screenY, 0f);
			// Screen pixels go to normalized coordinates, then the inverse view-projection takes
			// them to world space; worldToMainScreen does the reverse.
			Vector3 pntOrth = gameData.MainScreen.ScreenProjectMatrix.TransformPoint(pntScr);
			Matrix4 inv = mainData.MainCamera.GetViewProjectionMatrix().Inverse();
			Vector3 wld = inv.TransformPoint(pntOrth);
			worldX = wld.X;
			worldY = wld.Y;
		}
		
		protected void worldToMainScreen(out float screenX, out float screenY, float worldX, float worldY) {
			Vector3 wld = new Vector3(worldX, worldY, 0f);
			Matrix4 camVP = mainData.MainCamera.GetViewProjectionMatrix();
			Vector3 pntOrth = camVP.TransformPoint(wld);
			Vector3 pntScr = gameData.MainScreen.ScreenProjectMatrixInv.TransformPoint(pntOrth);
			screenX = pntScr.X;
			screenY = pntScr.Y;
		}
		
		/// <summary>
		/// Predicates for RemoveAll, where true means remove. An object is removed once it passes
		/// RightLimit by 100 or finishes its timed Destructing or Hit state.
		/// </summary>
		public bool CheckObstacle(Obstacle obstacle) {
			if (obstacle.Pos.X > MainCamera.RightLimit + 100f) return true;
			else if (obstacle.Mode == Obstacle.ModeType.Destructing && obstacle.TimeToFinish <= 0f) return true;
			else if (obstacle.Mode == Obstacle.ModeType.Hit && obstacle.TimeToFinish <= 0f) return true;
			else return false;
		}
		
		public bool CheckSanma(Sanma sanma) {
			if (sanma.Pos.X > MainCamera.RightLimit + 100f) return true;
			else if (sanma.Mode == Sanma.ModeType.Destructing && sanma.TimeToFinish <= 0f) return true;
			else return false;
		}
		
		public bool CheckEffect(Effect effect) {
			// Effects get a wider 200 margin and are also removed when their Life runs out.
			if (effect.Pos.X > MainCamera.RightLimit + 200f) return true;
			else if (effect.Life <= 0f) return true;
			else return false;
		}
		
		public bool CheckBuilding(Building building) {
			if (building.Pos.X > MainCamera.RightLimit + 100f) return true;
			else return false;
		}
		
		protected int generateNextSlotSize() {
			// Of the 100 values, 6–9 give size 1 (4%), 10–11 give size 2 (2%) and all others give
			// size 0 (94%).
			int rand = mainData.RandomToBuild.Next(100);
			int res = 0;
			if (rand == 6 || rand == 7 || rand == 8 || rand == 9) res = 1;
			if (rand == 10 || rand == 11) res = 2;
			return res;
		}
		
		protected bool checkDesignedObstacle(int level) {
			bool res = false;
			int rand = mainData.RandomToBuild.Next(100);
			if (rand < DesignedObstacleSpawnRatioPercent) {
				res = true;
			}
			return res;
		}
		
		protected bool checkAutoObstacle(int level) {
			// The chance is 11% through level 3. Above that it is 15 + ⌊(level − 3) × 1.7⌋. Level
			// 4 gives 16 and level 10 gives 26. The cap of 55 is first reached at level 27.
			int prob = 11;
			if (level > 3) {
				prob = 15 + (int)((float)(level - 3) * 1.7f);
				if (prob > 55) prob = 55;
			}
			bool res = false;
			int rand = mainData.RandomToBuild.Next(100);
			if (rand < prob) {
				res = true;
			}
			return res;
		}
		
		/// <summary>
		/// Walks back through the slot length in random steps of 100 to maxGapPerSanma×100 units,
		/// placing one sanma per step at LeftLimit minus the remaining length and at height
		/// line×100. Example: a length of 3000 and a step of 5 leave 2500, so the sanma goes at
		/// LeftLimit − 2500. A remainder of exactly 0 still places one before the loop ends. Level
		/// 1 uses gaps up to 1800 and heights 100–400. Every tenth level uses gaps up to 1100,
		/// which gives denser rows.
		/// </summary>
		protected void spawnNewSanmas(int slotSize, int level) {
			int maxGapPerSanma = 20;
			int maxSanmaCount = 6;
			if (level == 1) {
				maxGapPerSanma = 18;
				maxSanmaCount = 4;
			} else if (level % 10 == 0) {
				maxGapPerSanma = 11;
			}
			float length = Slot.SlotLength(slotSize);
			do {
				int dist = mainData.RandomToBuild.Next(maxGapPerSanma) + 1;
				int line = mainData.RandomToBuild.Next(maxSanmaCount) + 1;
				length -= (float)(dist * 100);
				if (length < 0f) {
					break;
				}
				Sanma sanma = new Sanma(gameData.ObjectDef.Defs["Sanma"]);
				sanma.Initialize();
				sanma.Pos += new Vector3(MainCamera.LeftLimit - length, (float)(line * 100), 0f);
				mainData.Sanmas.Add(sanma);
			}
			while (length > 0f);
		}
		
		protected void createNewImpactEffect() {
			Random Rnd = new Random(DateTime.Now.Millisecond);
			for (int i = 0; i < 8; i++) {
				Effect effect = new ImpactEffect2(gameData.ObjectDef, "Impact");
				// Eight particles start 200 above the strider. X velocity is (0..9 − 3)×3, or −9
				// to 18. Y velocity is 3 to 15. Each color channel is 0.25, 0.5, 0.75 or 1.
				effect.pos.X = mainData.Strider.pos.X;
				effect.pos.Y = mainData.Strider.pos.Y + 200f;
				effect.Veloc = new Vector3(
					(float)((Rnd.Next(10) - 3) * 3),
					(float)((Rnd.Next(5) + 1) * 3),
					0f
					);
				effect.Color = new Vector4(
					(Rnd.Next(4) + 1) / 4f,
					(Rnd.Next(4) + 1) / 4f,
					(Rnd.Next(4) + 1) / 4f,
					1f
					);
				mainData.Effects.Add(effect);
			}
		}
		
		protected void createNewOverrunEffect() {
			List<string> refs = new List<string> () {
				"LightStarA",
				"LightStarB",
				"LightStarC"
			};
			Random Rnd = new Random(DateTime.Now.Millisecond);
			for (int i = 0; i < 6; i++) {
				Effect effect = new ImpactEffect3(gameData.ObjectDef, refs[Rnd.Next(refs.Count)], Rnd);
				// Six stars of the three kinds land on a 5×5 grid of 50-unit offsets, centered 100
				// left of and 200 above the strider.
				effect.pos.X = mainData.Strider.pos.X - 100f + (Rnd.Next(5) - 2) * 50;
				effect.pos.Y = mainData.Strider.pos.Y + 200f + (Rnd.Next(5) - 2) * 50;
				mainData.Effects.Add(effect);
			}
		}
	}
	
	/// <summary>
	/// Wraps a building so that List.Sort can order it by its definition's Layer. CompareTo casts
	/// its argument, so only BuildingToDraw instances can be compared.
	/// </summary>
	public class BuildingToDraw : IComparable {
		public Building build;
		public BuildingToDraw(Building newBuild) {
			build = newBuild;
		}
		
		public int CompareTo(object obj) {
			if (build.BuildDefRef.Layer < ((BuildingToDraw)obj).build.BuildDefRef.Layer) return -1;
			else if (build.BuildDefRef.Layer > ((BuildingToDraw)obj).build.BuildDefRef.Layer) return 1;
			else return 0;
		}
	}
}

/*
 * The player runner: an Actor updated once per frame. UpdateRunning moves it vertically against
 * buildings and the ground and sets OnGround, Veloc and LandCount. UpdateMotionType reads those
 * together with RunSpeed and Action to choose an animation through SetMotion. UpdateLevel and
 * UpdateScore run countdown timers. The Get...Change methods only compute deltas, while
 * SetRunSpeed and SetDashTime clamp whatever value they store.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Rat.Gra;

namespace Mivirel
{
	public class Strider : Actor
	{
		public enum ActionType {
			Run, Hit
		}
		/// <summary>
		/// While Hit, UpdateRunning counts HitStop down and returns this to Run.
		/// </summary>
		public ActionType Action = ActionType.Run;
		
		// パラメタ
		public static string SoundNameGetSanma = "GetSanma";
		public static string SoundPathGetSanma = "Sound/push13_b_16bit.wav";
		public static string SoundNameHit = "HitSound";
		public static string SoundPathHit = "Sound/voice015_16bit.wav";
		public static string SoundNameOverrun = "Overrun";
		public static string SoundPathOverrun = "Sound/impact_ricochet_metal_tone-001_16bit.wav";
		public static string SoundNameDash = "DashSound";
		public static string SoundPathDash = "Sound/power27_16bit.wav";
		
		/// <summary>
		/// The collision box spans CollLeft to CollLeft + CollWidth, so -100 and 200 center it on
		/// Pos.X, with its bottom at Pos.Y.
		/// </summary>
		public static int PosCameraFocusTo = 120;
		public static int CollLeft = -100;
		public static int CollBottom = 0;
		public static int CollWidth = 200;
		public static int CollHeight = 200;
		/// <summary>
		/// The lowest Y the runner reaches; UpdateRunning lands it here even with no building
		/// below.
		/// </summary>
		public static float GroundPosY = 60f;
		
		public static float MinSpeed = 0f;
		public static float NormalSpeed = 5f;
		public static float MaxSpeed = 17f;
		public static float SpeedOnDashEnds = 6f;
		public static float MoveSpeedForward = 8.5f;
		public static float MoveSpeedBack = 8.5f;
		public static float MoveSpeedBackExhausted = 1f;
		public static float ExhaustPosXChange = 1.7f;
		
		public static int ScoreForGradeA = 10000;
		public static int ScoreForGradeB = 6000;
		public static int ScoreForGradeC = 3000;
		
		/// <summary>
		/// Countdown lengths in UpdateLevel and UpdateScore calls; each fires once the count drops
		/// below zero.
		/// </summary>
		public static float LevelCountMax = 600f;
		public static float ScoreCountMax = 8f;
		public static float MaxDashCount = 600f;
		
		public static float InitialVelocJump = 42.5f;
		/// <summary>
		/// Added to Veloc.Y on every airborne update, with the fall floored at MinVelocY.
		/// </summary>
		public static float GravityAcceleration = -2.5f;
		public static float MinVelocY = -60f;
		
		// 情報
		public bool OnGround = false;
		/// <summary>
		/// Updates left in the landing pose; set to 10 on the update that first touches down.
		/// </summary>
		public float LandCount = 0f;
		
		public enum MotionType {
			Stand, Run, Jump, Aerial, Land, Collided, Dash, DashJump, DashAerial, Exhausted, ExhaustedJump
		}
		
		public enum CommandType {
			None, Left, Right, Jump, Down
		}
		public CommandType Command = CommandType.None;
		
		/// <summary>
		/// Initialize replaces these starting values with LevelCountMax, 1, ScoreCountMax and 0.
		/// </summary>
		public float LevelCount = 3600f;
		public int Level = 1;
		
		public float ScoreCount = 60f;
		public int Score = 0;
		
		public float commandPosX = 0f;
		public float commandPosY = 0f;
		
		float runSpeed      = NormalSpeed;
		public float RunSpeed { get { return runSpeed; } }
		
		/// <summary>
		/// JumpOut above zero skips building collision, so the runner drops through buildings until
		/// it counts down; HitStop counts down only while Action is Hit.
		/// </summary>
		public float JumpOut = 0;
		public float HitStop = 0;
		public float Boosted = 0;
		float dashTime = 0;
		public float DashTime { get { return dashTime; } }
		
		
		public Strider(AnimationList animations, WorldObjDefList partDefs) : base(animations, partDefs)
		{
		}
		
		public void Initialize()
		{
			SetAnimation("Stand");
			Pos = new Vector3(660f, 110f, 0f);
			
			LevelCount = LevelCountMax;
			Level = 1;
			ScoreCount = ScoreCountMax;
			Score = 0;
		}
		
		// モーション設定
		public void SetMotion(MotionType type)
		{
			// Every MotionType value sets a name. Exhausted and ExhaustedJump map to the HungryRun
			// and HungryJump animations.
			string anim = "";
			if (type == MotionType.Stand) anim = "Stand";
			if (type == MotionType.Run) anim = "Run";
			if (type == MotionType.Jump) anim = "Jump";
			if (type == MotionType.Aerial) anim = "Aerial";
			if (type == MotionType.Land) anim = "Land";
			if (type == MotionType.Collided) anim = "Collided";
			if (type == MotionType.Dash) anim = "Dash";
			if (type == MotionType.DashJump) anim = "DashJump";
			if (type == MotionType.DashAerial) anim = "DashAerial";
			if (type == MotionType.Exhausted) anim = "HungryRun";
			if (type == MotionType.ExhaustedJump) anim = "HungryJump";
			SetAnimation(anim);
		}
		
		// モーション状態更新
		public void UpdateMotionType()
		{
			// 衝突モーション
			if (Action == ActionType.Hit)
			{
				SetMotion(MotionType.Collided);
			}
			// 通常状態
			else
			{
				// 上昇中なら
				if (Veloc.Y > 0.01f)
				{
					// ダッシュ中ならダッシュジャンプ
					if (RunSpeed >= MaxSpeed)
					{
						SetMotion(MotionType.DashJump);
					}
					// 息切れ中なら息切れジャンプ
					else if (RunSpeed <= 0)
					{
						SetMotion(MotionType.ExhaustedJump);
					}
					// それ以外ならノマジャン
					else
					{
						SetMotion(MotionType.Jump);
					}
				}
				// 降下中なら
				else if (Veloc.Y < -8f)
				{
					// ダッシュ中ならダッシュ中空
					if (RunSpeed >= MaxSpeed)
					{
						SetMotion(MotionType.DashAerial);
					}
					// それ以外なら
					else
					{
						SetMotion(MotionType.Aerial);
					}
				}
				// その他
				else
				{
					// ダッシュ中ならダッシュラン
					if (RunSpeed >= MaxSpeed)
					{
						SetMotion(MotionType.Dash);
					}
					// 息切れ中なら息切れ中
					else if (RunSpeed <= 0)
					{
						SetMotion(MotionType.Exhausted);
					}
					else
					{
						// 着地中なら着地モーション
						if (LandCount > 0)
						{
							SetMotion(MotionType.Land);
						}
						// それ以外ならノマラン
						else
						{
							SetMotion(MotionType.Run);
						}
					}
				}
			}
		}
		
		// すばしり速度を変更
		public void SetRunSpeed(float src)
		{
			// E.g. 20 is stored as 17 and -3 as 0.
			runSpeed = src;
			if (runSpeed > MaxSpeed) runSpeed = MaxSpeed;
			if (runSpeed < 0f) runSpeed = 0f;
		}
		
		// ダッシュ時間を設定
		public void SetDashTime(float src)
		{
			// Clamped to 0..MaxDashCount.
			dashTime = src;
			if (dashTime > MaxDashCount) dashTime = MaxDashCount;
			if (dashTime < 0f) dashTime = 0f;
		}
		
		// 走行更新
		public void UpdateRunning(bool collisionValid, List<Building> buildings)
		{
			// 衝突硬直
			if (Action == ActionType.Hit)
			{
				// Vertical movement below still runs on the update that ends the hit.
				HitStop--;
				if (HitStop <= 0)
				{
					Action = ActionType.Run;
				}
			}
			
			// 上昇中ならそのまま移動する
			if (Veloc.Y > 0)
			{
				// Rising skips all collision, so the runner passes up through segments and only
				// lands while moving down.
				Pos = Pos + new Vector3(0, Veloc.Y, 0);
			}
			// 座標で下降なら衝突と接地時の食い込み防止を調べる
			else
			{
				bool crossed = false;
				// Starts at float.MaxValue so the first building hit replaces it in BuildingDef's
				// nearest-hit test.
				float minY = float.MaxValue;
				
				// 衝突判定で下降判定確認
				if (JumpOut <= 0 &&
					collisionValid)
				{
					Building b;
					bool bCrossed;
					// The probe runs from 30 above the feet down to Veloc.Y or 30 below, whichever
					// is lower. A runner at rest therefore still probes 30 each way and stays
					// grounded. E.g. Veloc.Y -45 probes from Pos.Y+30 to Pos.Y-45.
					float Ya = 30f;
					float Yb = Veloc.Y;
					if (Yb > -30f) Yb = -30f;
					float dummy;
					
					for (int i = 0; i < buildings.Count; i++)
					{
						b = buildings[i];
						
						// 左を試行
						bCrossed = b.CheckCrossV(ref minY, Pos.Y + Ya, Pos.Y + Yb, Pos.X - 50f);
						if (bCrossed) crossed = true;
						
						// 右を試行
						bCrossed = b.CheckCrossV(ref minY, Pos.Y + Ya, Pos.Y + Yb, Pos.X + 50f);
						if (bCrossed) crossed = true;
						
						// 足元の横線
						dummy = Pos.X;
						// A horizontal sweep across the feet at the current height; a hit pins
						// minY to Pos.Y, and dummy only receives the unused crossing X.
						bCrossed = b.CheckCrossH(ref dummy, Pos.X - 50f, Pos.X + 50f, Pos.Y);
						if (bCrossed)
						{
							crossed = true;
							minY = Pos.Y;
						}
					} // ループ
				}
				
				// 地面判定も調べる
				float Yb_ground = Veloc.Y;
				// The ground probe looks at least 10 below; a hit here overrides any building
				// height in minY.
				if (Yb_ground > -10f) Yb_ground = -10f;
				if (Pos.Y + Yb_ground < GroundPosY)
				{
					crossed = true;
					minY = GroundPosY;
				}
				
				// 最初に衝突した時は着地モション
				if (crossed && (! OnGround))
				{
					LandCount = 10;
				}
				
				OnGround = crossed;
				
				// 接地時は座標補正して接地状態に
				if (crossed)
				{
					// Moves halfway toward the contact height instead of snapping; e.g. Pos.Y 100
					// with contact at 60 moves to 80.
					float adjustedPosY = (Pos.Y + minY) * 0.5f;
					Pos = new Vector3(Pos.X, adjustedPosY, Pos.Z);
					Veloc.Y = 0f;
				}
				// 接地無しなら落下
				else
				{
					Pos = Pos + new Vector3(0, Veloc.Y, 0);
				}
			}
			
			// 着地ポーズ
			if (LandCount > 0) LandCount--;
			
			// 空中なら加速度を加える
			if (OnGround)
			{
				// Grounded updates keep Veloc.Y at zero, so gravity builds only while airborne.
				Veloc.Y = 0;
			}
			else
			{
				Veloc.Y += GravityAcceleration;
				if (Veloc.Y < MinVelocY) Veloc.Y = MinVelocY;
			}
			
			// ジャンプ落下用ブロックのためのカウント
			if (JumpOut > 0) JumpOut--;
		}
		
		// レベルを更新する
		public void UpdateLevel(out bool levelIncreased)
		{
			levelIncreased = false;
			// LevelCount counts down from LevelCountMax and triggers below zero, so with 600 a
			// level-up comes every 601 calls.
			LevelCount--;
			
			// 減ってたらレベルアップ
			if (LevelCount < 0)
			{
				LevelCount = LevelCountMax;
				Level += 1;
				levelIncreased = true;
			}
		}
		
		// スコアを更新する
		public void UpdateScore()
		{
			// With ScoreCountMax 8, points are added every 9 calls, using the speed at that
			// moment.
			ScoreCount--;
			
			// 減ってたらスコア加算
			if (ScoreCount < 0)
			{
				ScoreCount = ScoreCountMax;
				Score += GetScoreChangeOnPeriod();
			}
		}
		
		// 衝突用座標を取得
		public void GetCollisionPos(out Vector3 posA, out Vector3 posB)
		{
			// The two points are opposite corners of the box: bottom left and top right, CollWidth
			// apart.
			posA = Pos + new Vector3(CollLeft, CollBottom, 0);
			posB = Pos + new Vector3(CollLeft + CollWidth, CollHeight, 0);
		}
		
		public static void LoadSounds()
		{
			Snd.Ref.LoadSound(SoundNameGetSanma, SoundPathGetSanma);
			Snd.Ref.LoadSound(SoundNameHit, SoundPathHit);
			Snd.Ref.LoadSound(SoundNameOverrun, SoundPathOverrun);
			Snd.Ref.LoadSound(SoundNameDash, SoundPathDash);
		}
		
		public float GetSpeedChangeWithSanma()
		{
			// The pickup speed bonus shrinks with Level but is capped at 3.5. E.g. Level 1 gives 2
			// + 3/1.333 = 4.25, capped to 3.5; Level 6 gives 3; higher levels approach 2.
			float speed = 2f + 3f / ((float)Level / 3f + 1f);
			if (speed > 3.5f) speed = 3.5f;
			return speed;
		}
		
		public float GetSpeedChangeWithObstacle()
		{
			// Level / 6 is integer division, so the value changes every six levels: Levels 1 to 5
			// give -1, Levels 6 to 11 give -3, and it tends toward -5.
			return -5f + 4f / (Level / 6 + 1f);
		}
		
		public float GetSpeedChangePerFrame()
		{
			// The decay runs from -0.005 at speed 0 to -0.01 at MaxSpeed.
			return -0.005f * (1f + RunSpeed / MaxSpeed);
		}
		
		public float GetDashTimeChangeWithSanma()
		{
			return 90f;
		}
		
		public float GetDashTimeChangePerFrame()
		{
			return -1f;
		}
		
		public int GetScoreChangeOnPeriod()
		{
			float score = RunSpeed;
			// E.g. RunSpeed 10 gives 1 + 2 = 3, and 17 gives 1 + (int)5.78 = 6; speed 0 still
			// gives 1.
			return 1 + (int)(score * score * 0.02f);
		}
		
		public float GetActualSpeed()
		{
			float speed = RunSpeed;
			// Maps RunSpeed 0..MaxSpeed quadratically onto NormalSpeed..MaxSpeed as speed² × 12 /
			// 289 + 5. E.g. 8.5 gives 72.25 × 12 / 289 + 5 = 8. At MaxSpeed the result is exactly
			// 17, which the boost below turns into 20.4.
			float line0to1 = MaxSpeed - NormalSpeed;
			float line1to2 = MaxSpeed - MinSpeed;
			
			speed =
				speed *
				(speed / line1to2) *
				line0to1 /
				line1to2 +
				NormalSpeed;
			
			if (speed < NormalSpeed) speed = NormalSpeed;
			if (speed >= MaxSpeed) speed = MaxSpeed * 1.2f;
			return speed;
		}
	}
}

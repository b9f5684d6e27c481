/*
 * Plays keyframe animations by swapping which part this object shows. SetAnimation selects a named
 * animation at its first key. Each ProgressAnimation call adds time and steps through the keys.
 * Every key change loads the PartDefs entry named by that keyframe's PartID.
 */
using Sce.PlayStation.Core;
using Rat.Gra;

namespace Mivirel
{
	public class Actor : WorldObj
	{
		public AnimationList Animations;
		public WorldObjDefList PartDefs;
		public int AnimationKey = 0;
		public float AnimationTime = 0;
		public string AnimationName = "";
		
		public Actor(AnimationList animations, WorldObjDefList partDefs) : base(new WorldObjDef())
		{
			PartDefs = partDefs;
			Animations = animations;
		}
		
		// アニメ設定
		public void SetAnimation(string animationName)
		{
			// Passing the current name again does nothing, so the running key and time carry on.
			if (AnimationName != animationName)
			{
				AnimationName = animationName;
				AnimationKey = 0;
				AnimationTime = 0;
				resetKeyFrame();
			}
		}
		
		// アニメ再生
		public void ProgressAnimation(float time60)
		{
			Animation anim = Animations.Animations[AnimationName];
			
			// 現キーフレーム時間経
			AnimationTime += time60;
			
			// 現キーフレーム時間超
			if (AnimationTime > anim.KeyFrames[AnimationKey].Time)
			{
				// 最終キーフレームではない
				if (AnimationKey < anim.KeyFrames.Count - 1)
				{
					// 次キーフレーム開始
					AnimationKey++;
					// Time left over past the key's Time is dropped, not carried into the next
					// key.
					AnimationTime = 0;
					resetKeyFrame();
				}
				// 最終キーフレーム
				else
				{
					// アニメ終了
					if (anim.RestartIndex < 0)
					{
						// A negative RestartIndex holds the last key and its part, restarting only
						// its timer.
						AnimationTime = 0;
					}
					// リスタート
					else
					{
						AnimationKey = anim.RestartIndex;
						AnimationTime = 0;
						resetKeyFrame();
					}
				}
			}
		}
		
		// キーフレーム差替
		private void resetKeyFrame()
		{
			string partName = Animations.Animations[AnimationName].KeyFrames[AnimationKey].PartID;
			SetPart(PartDefs.Defs[partName]);
		}
	}
}

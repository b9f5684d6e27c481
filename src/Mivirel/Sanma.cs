/*
 * A world object that moves sideways with the scene, pulsing while alive and swelling and fading
 * while being destroyed. Callers run Initialize, then Update on each frame with the scroll speed,
 * and test hits with CheckSanmaCollision.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Mivirel
{
    public class Sanma : WorldObj
    {
        public enum ModeType { Alive, Destructing }
        public ModeType Mode = ModeType.Alive;

        public float TimeToFinish = 0;

        #region Constf/dest
        public Sanma(WorldObjDef partDef)
            : base(partDef)
        {
            Mode = ModeType.Alive;
        }
        #endregion

        #region Initialization
        public void Initialize()
        {
            SetPart(PartDefRef);
            Pos = new Vector3(MainCamera.LeftLimit - 100, 320, 0);
        }
        #endregion

        float beating;
        public void Update(float speed)
        {
            Pos = Pos + new Vector3(speed, 0, 0);
            
            if (Mode == ModeType.Destructing)
            {
                // Alpha falls from 1 at TimeToFinish 20. Scale is 20 / (TimeToFinish + 1): 19
                // gives 1, 9 gives 2, and 0 gives 20.
                TimeToFinish--;
                Color.A = TimeToFinish / 20f;
                if (Color.A < 0) Color.A = 0;
                Scale.X = 20 / (TimeToFinish +1);
                Scale.Y = 20 / (TimeToFinish +1);
            }
            else { 
                beating++;
                if (beating > 50) beating = 0;
                // Pulse with a 50-update period, giving a scale between 0.8 and 1.0.
                Scale.X = (float)System.Math.Sin(2 * Math.PI * beating / 50) * 0.1f + 0.9f;
                Scale.Y = (float)System.Math.Sin(2 * Math.PI * beating / 50) * 0.1f + 0.9f;
            }
        }

        public bool CheckSanmaCollision(Vector3 posA,Vector3 posB)
        {
            Vector3 target = posA - Pos;
            // A hit is a squared XY distance below 20000 from either point, a radius of about 141;
            // Z is ignored.
            if (target.X * target.X + target.Y * target.Y < 20000) return true;
            target = posB - Pos;
            if (target.X * target.X + target.Y * target.Y < 20000) return true;
            return false;
        }
    }
}

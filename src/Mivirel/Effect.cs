/*
 * Short-lived world objects that count down a Life value. Every Update shifts X by the given
 * speed, and the subclasses also add Veloc, spin and fade alpha. Each subclass picks its part
 * definition by name from a WorldObjDefList and sets its starting life and colour. Life drops by
 * one per update in every class except ImpactEffect3, which zeroes it once alpha falls below 0.
 */
using System;
using Rat.Gra;
using Rat;
using Rat.Snd;
using Sce.PlayStation.Core;

namespace   Mivirel {
    public class Effect : WorldObj{
        public float Life  = 0;
        /// <summary>
        /// Attaches the part definition that the base constructor stored.
        /// </summary>
        public Effect(WorldObjDef partDef) :base(partDef) {
            SetPart(this.PartDefRef);
        }

        public virtual void Update(float speed) { 
            pos.X += speed;
            Life--;
        }
    }
    public class ImpactEffect : Effect {
        public ImpactEffect(WorldObjDefList defList) :base(defList.Defs["Impact"]) {
            Life  = 50;
            Color = new Vector4(1.0f,1.0f,1.0f,1.0f);
        }


        public override void Update(float speed) { 
            pos.X += speed;
            pos += Veloc;
            Life--;
            
            // Y velocity drops by 1 each update, so the motion bends steadily.
            Veloc.Y -= 1.0f;
            this.RotateZ(0.1f);
            // From 1.0 at 0.02 per update, alpha reaches 0 after 50 updates, matching Life 50.
            Color.A -= 0.02f;
            if (Color.A < 0) Color.A = 0;
        }
    }
    public class OverrunEffect : Effect {
        public OverrunEffect(WorldObjDefList defList) :base(defList.Defs["Overrun"]) {
            Life  = 20;
            Color = new Vector4(1.0f,1.0f,1.0f,1.0f);
        }


        public override void Update(float speed) { 
            pos.X += speed;
            pos += Veloc;
            Life--;
            
            this.RotateZ(0.1f);
            // At 0.05 per update, alpha reaches 0 after 20 updates, matching Life 20.
            Color.A -= 0.05f;
            if (Color.A < 0) Color.A = 0;
        }
    }public class ImpactEffect2 : Effect {
        public ImpactEffect2(WorldObjDefList defList, string name) :base(defList.Defs[name]) {
            Life  = 30;
            Color = new Vector4(1.0f,1.0f,1.0f,1.0f);
        }


        public override void Update(float speed) { 
            pos.X += speed;
            pos += Veloc;
            Life--;
            
            Veloc.Y -= 1.2f;
            this.RotateZ(0.3f);
            // Alpha hits 0 after 20 of the 30 life updates and stays clamped there.
            Color.A -= 0.05f;
            if (Color.A < 0) Color.A = 0;
        }
    }public class ImpactEffect3 : Effect {
        float AlphaInc;
        public ImpactEffect3(WorldObjDefList defList, string name, System.Random randseed) :base(defList.Defs[name]) {
            // Next(10) gives 0–9, so Life is 10–19.
            Life  = 10 + randseed.Next(10);
            Color = new Vector4(1.0f,1.0f,1.0f,2.0f);
            // AlphaInc is 0.03–0.07, so alpha starting at 2.0 runs out after about 29 to 67
            // updates.
            AlphaInc = 0.03f + randseed.Next(5)/100.0f;
        }


        public override void Update(float speed) { 
            pos.X += speed;
            pos += Veloc;
            Color.A -= AlphaInc;
            // Here Life does not count down; it is set to 0 only when alpha goes negative.
            if (Color.A < 0) {
                Color.A = 0;
                Life = 0;
            }
            RotateZ(0.01f);
        }
    }
}

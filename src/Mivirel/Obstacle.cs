/*
 * Moves one obstacle through the world and tests it against a segment between two points.
 * Initialize places it one building length left of MainCamera.LeftLimit, using its ObstacleDef.
 * Update shifts it by the given speed and plays the destruct fade or the hit knock-away.
 * CheckObstacleCollision compares sampled points on the segment with the definition's hit box.
 */
using Sce.PlayStation.Core;   //Vector描くのに必要

using Rat;

namespace Mivirel
{
    public class Obstacle : Rat.HasModelOnWorld
    {
        public enum ModeType
        {
            Alive,
            Destructing,
            Hit,
        }

        public ObstacleDef ObstDefRef;
        /// <summary>
        /// Counts down by one per Update in Destructing and Hit modes. The caller sets the starting
        /// value.
        /// </summary>
        public float TimeToFinish = 0.0f;
        public ModeType Mode = ModeType.Alive;

        public Obstacle(ObstacleDef ObstDefRef)
        {
            this.ObstDefRef = ObstDefRef;
        }

        public void Initialize(BuildingDef buildDef, int obsDefIndex,float xOffset)
        {
            this.Mode = ModeType.Alive;
            this.ObstDefRef = buildDef.ObstacleDefs[obsDefIndex];

            this.ModelNames.Clear();
            this.ModelNames.Add(buildDef.ObstacleDefs[obsDefIndex].ModelName);

            // X = MainCamera.LeftLimit − building length + xOffset. For example, a length of 300
            // and an xOffset of 0 give −1740.
            this.Pos = new Vector3(MainCamera.LeftLimit - 1.0f * Slot.SlotLength(buildDef.SlotSize)
                   + xOffset, 0f, 0);
        }

        public void Initialize(ObstacleDef obstDefRef, BuildingDef buildDef, float xOffset, float posXRatio)
        {
            this.Mode = ModeType.Alive;
            this.ObstDefRef = obstDefRef;

            this.ModelNames.Clear();
            this.ModelNames.Add(obstDefRef.ModelName);

            float x = 0, y = 0;
            // The building's first collision shape supplies both an X offset and the Y at
            // posXRatio.
            buildDef.Colls[0].GetPosOfXRatio(ref x, ref y, posXRatio);

            this.Pos = new Vector3(MainCamera.LeftLimit - 1.0f * Slot.SlotLength(buildDef.SlotSize)
                   + x + xOffset, y, 0);
        }

        public void Update(float speed)
        {
            this.Pos += new Vector3(speed, 0.0f, 0.0f);

            if (Mode == ModeType.Destructing)
            {
                TimeToFinish--;
                // Alpha follows the countdown: after the decrement, 30 gives 0.5. Values below 0
                // are clamped to 0.
                this.Color.A = TimeToFinish / 60.0f;
                if (this.Color.A < 0) this.Color.A = 0;
            }
            if (Mode == ModeType.Hit)
            {
                TimeToFinish--;
                // Each Hit update adds (−80, 40) on top of the speed movement.
                this.Pos += new Vector3(-80, 40, 0);

            }


        }

        // Line 上の 2点が, 当たるか hit box
        public bool CheckObstacleCollision(Vector3 posA, Vector3 posB)
        {
            // posB の高さを  posA の高さ * 0.5 + posB * 0.5に. 
            // 基本的に低い位置になるので
            // 自分の走行線上のHit判定を緩めにする

            Vector3 posBTemp = posB;
            // For A.Y = 100 and B.Y = 0, B's Y becomes 50.
            posBTemp.Y = posA.Y + ( posBTemp.Y - posA.Y ) * 0.5f;

            //それぞれ障害物の ローカル(左下起点) pos にして
            Vector3 localPosA = (posA - this.Pos);
            Vector3 localPosB = (posBTemp - this.Pos);

            //当たり判定 間に 10 points 
            for (int i = 0; i < 10; i++)
            {
                // Samples i/10 for i = 0 to 9, so posA is tested but the adjusted posB is not. The
                // box edges count as inside.
                Vector3 checkPos = localPosA + (localPosB - localPosA) * i / 10.0f;
                if (checkPos.X < ObstDefRef.HitLeft) continue;
                if (checkPos.X > ObstDefRef.HitLeft + ObstDefRef.HitWidth) continue;
                if (checkPos.Y < ObstDefRef.HitBottom) continue;
                if (checkPos.Y > ObstDefRef.HitBottom + ObstDefRef.HitHeight) continue;
                return true;
            }

            return false;
        }


    }
}

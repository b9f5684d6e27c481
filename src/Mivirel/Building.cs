/*
 * A building built from a BuildingDef. Initialize places it left of the camera's left limit by its
 * slot length plus an offset. Its crossing checks move world coordinates into the def's local
 * space, test its collision segments there, and shift any hit back to world space.
 */
using Sce.PlayStation.Core;
using Rat;
using Rat.Gra;
using Mivirel;

namespace Mivirel
{
	public class Building : WorldObj
	{
		public BuildingDef BuildDefRef;
		
		public Building(BuildingDef buildDefRef) : base(buildDefRef)
		{
			BuildDefRef = buildDefRef;
		}
		
		public void Initialize(BuildingDef partDef, float xOffset)
		{
			BuildDefRef = partDef;
			SetPart(partDef);
			Pos = new Vector3(
				MainCamera.LeftLimit - 1f * Slot.SlotLength(partDef.SlotSize) + xOffset, 
				0f, 0f
			);
		}
		
		public bool CheckCrossV(ref float minCrossY, float Ya, float Yb, float x)
		{
			// Offsets from Pos are truncated to int because the segments are stored in integer
			// local coordinates.
			int _Ya = (int)(Ya - Pos.Y);
			int _Yb = (int)(Yb - Pos.Y);
			int _x = (int)(x - Pos.X);
			
			bool crossed = BuildDefRef.CheckCrossV(ref minCrossY, _Ya, _Yb, _x);
			// A hit comes back in local Y; adding Pos.Y returns it to world space.
			if (crossed) minCrossY += Pos.Y;
			return crossed;
		}
		
		public bool CheckCrossH(ref float minCrossX, float Xa, float Xb, float y)
		{
			int _Xa = (int)(Xa - Pos.X);
			int _Xb = (int)(Xb - Pos.X);
			int _y = (int)(y - Pos.Y);
			
			bool crossed = BuildDefRef.CheckCrossH(ref minCrossX, _Xa, _Xb, _y);
			if (crossed) minCrossX += Pos.X;
			return crossed;
		}
		
		override public void SetPart(WorldObjDef partDef)
		{
			// Only the first model name is used, since BuildingDef packs all its chips into one
			// sprite model named ModelName(0).
			ModelNames.Clear();
			
			// パーツグラ
			if (partDef.Models.Count > 0)
			{
				ModelNames.Add(partDef.ModelName(0));
			}
		}
	}
}

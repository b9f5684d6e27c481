/*
 * A world object that shows one part and is placed at the origin by Initialize.
 */
using Sce.PlayStation.Core;
using Rat;
using Rat.Gra;

namespace Mivirel
{
	public class BackGround : WorldObj
	{
		public BackGround(WorldObjDef partDef) : base(partDef)
		{
		}
		
		public void Initialize()
		{
			SetPart(PartDefRef);
			Pos = new Vector3(0f, 0f, 0f);
		}
	}
}

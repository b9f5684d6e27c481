/*
 * Holds a world object's part definition. SetPart replaces the model name list with the
 * definition's models and leaves PartDefRef unchanged.
 */
using Sce.PlayStation.Core;
using Rat;

namespace Mivirel
{
	public class WorldObj : HasModelOnWorld
	{
		public WorldObjDef PartDefRef;
		
		public WorldObj(WorldObjDef partDef)
		{
			PartDefRef = partDef;
		}
		
		public virtual void SetPart(WorldObjDef partDef){
			ModelNames.Clear();
			for (int i = 0; i < partDef.Models.Count; i++){
				ModelNames.Add(partDef.ModelName(i));
			}
		}
	}
}

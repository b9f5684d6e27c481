/*
 * Gives screen-space items a local matrix built from position, rotation, scale and an alignment
 * pivot, chained through their Mount parents. Image and ModelView each turn one named model into a
 * render request using that matrix and their color. HUD is a container: it runs its own hook, then
 * forwards color, update and render calls to its sub-items in list order.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Rat.Gra;

namespace Rat
{
	public class OnScreen
	{
		public Vector3 Scale = new Vector3(1, 1, 1);
		public Vector3 Size = new Vector3(1, 1, 1);
		public Vector3 Pos;
		public Vector3 Center = new Vector3(0, 0, 0);
		public float Rotation = 0;
		public AlignH AlignH = AlignH.Left;
		public AlignV AlignV = AlignV.Top;
		public OnScreen Mount;
		
		protected Screen screen;

		public OnScreen(Screen screenRef)
		{
			screen = screenRef;
		}
		
		public Matrix4 GetLocalScreenMatrix(){
			// The pivot starts at -Center, which is used for center alignment. Left and Top pin it
			// at 0, and Right and Bottom at minus Size. For example, with Right alignment and
			// Size.X 100, the right edge lands on Pos.
			Vector3 centerToAligned = -Center;
			if (AlignH == AlignH.Left) centerToAligned.X = 0;
			if (AlignH == AlignH.Right) centerToAligned.X = -Size.X;
			if (AlignV == AlignV.Top) centerToAligned.Y = 0;
			if (AlignV == AlignV.Bottom) centerToAligned.Y = -Size.Y;
			Matrix4 centerToAlignedMat = Matrix4.Translation(centerToAligned);
			
			Matrix4 rotMat = Matrix4.RotationZ(Rotation);
			Matrix4 scaleMat = Matrix4.Scale(Scale);
			Matrix4 posMat = Matrix4.Translation(Pos);
			
			// Recurses up the Mount chain, so the chain must not loop. The model is shifted to its
			// pivot, scaled, rotated, placed, and then put in the parent's frame.
			if (Mount != null){
				Matrix4 mountMat = Mount.GetLocalScreenMatrix();
				return mountMat * posMat * rotMat * scaleMat * centerToAlignedMat;
			}
			else {
				return posMat * rotMat * scaleMat * centerToAlignedMat;
			}
		}
	}

	public class HasModelOnScreen : OnScreen
	{
		public Vector4 Color;
		public string ModelName 
		{
			get { return modelName; }
			set { modelName = value; }
		}

		private string modelName;
		
		public HasModelOnScreen(Screen screenRef) : base(screenRef)
		{
			ModelName = "";
			Color = new Vector4(1,1,1,1);
		}
	}

	public class Image : HasModelOnScreen, IHUD
	{
		public Image(Screen screenRef) : base(screenRef)
		{
		}

		public void SetColor(Vector4 color){
			Color = color;
		}

		public virtual void Update(){
		}
		
		public void AddModelRequest(RequestGroup requestGroup){
			// Fully transparent images are skipped; ModelView below has no such check.
			if (Color.A <= 0) return;
			
			ModelRequest modelRequest = new ModelRequest();
			modelRequest.ModelName = ModelName;
			modelRequest.Uniforms.Add(UniformName.WVP, screen.ScreenProjectMatrix * GetLocalScreenMatrix());
			modelRequest.Uniforms.Add(UniformName.Filter, Color);
			requestGroup.ModelRequest.Add(modelRequest);
		}
	}

	public class ModelView : HasModelOnScreen, IHUD
	{
		public ModelView(Screen screenRef) : base(screenRef)
		{
		}

		public void SetColor(Vector4 color){
			Color = color;
		}

		public virtual void Update(){
		}
		
		public void AddModelRequest(RequestGroup requestGroup){
			ModelRequest modelRequest = new ModelRequest();
			modelRequest.ModelName = ModelName;
			modelRequest.Uniforms.Add(UniformName.WVP, screen.ScreenProjectMatrix * GetLocalScreenMatrix());
			modelRequest.Uniforms.Add(UniformName.Filter, Color);
			requestGroup.ModelRequest.Add(modelRequest);
		}
	}
	
	public class HUD : OnScreen, IHUD
	{
		public List<IHUD> SubItem = new List<IHUD>(); 
		
		public HUD(Screen screenRef) : base(screenRef)
		{
		}

		public void SetColor(Vector4 color){
			setColorImpl(color);
			
			foreach(IHUD item in SubItem){
				item.SetColor(color);
			}
		}
		protected virtual void setColorImpl(Vector4 color){
		}
		
		public void Update(){
			updateImpl();
			
			foreach(IHUD item in SubItem){
				item.Update();
			}
		}
		
		protected virtual void updateImpl(){
		}
		
		/// <summary>
		/// Adds only the sub-items' requests; the HUD itself draws nothing.
		/// </summary>
		public void AddModelRequest(RequestGroup requestGroup){
			foreach(IHUD item in SubItem){
				item.AddModelRequest(requestGroup);
			}
		}
	}
	
	public class HUDArea : HUD
	{
		public HUDArea(Screen screenRef) : base(screenRef)
		{
		}
	}
}

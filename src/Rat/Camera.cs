/*
 * Keeps a camera's position, target and up vector, and builds view, projection, fixed-view and
 * billboard matrices from them only when needed. Setters reject NaN and set a dirty flag. Each
 * getter calls checkUpdate, which rebuilds all matrices only while that flag is set.
 */
using System;
using Sce.PlayStation.Core;
using Rat;

namespace Rat
{
	public class Camera : OnWorld
	{
		public enum ProjectionType{
			Perspective,
			Ortho,
		}
		
		public override Vector3 Pos
		{
			get{ return pos; }
			set{
				if (!value.IsNaN()){
					pos = value;
					needUpdateMatrix = true;
				}
			}
		}
		
		public Vector3 LookAt
		{
			get{ return lookAt; }
			set{
				if (!value.IsNaN()){
					lookAt = value;
					needUpdateMatrix = true;
				}
			}
		}
		
		public Vector3 Up
		{
			get{ return up; }
			set{
				if (!value.IsNaN()){
					up = value;
					needUpdateMatrix = true;
				}
			}
		}
		
		protected Vector3 lookAt;
		protected Vector3 up;
		
		public float      Aspect;
		public float      Left;
		public float      Right;
		public float      Top;
		public float      Bottom;
		public float      Near;
		public float      Far;
		public Vector3    ProjectOffset;
		public ProjectionType ProjectionMode = ProjectionType.Perspective;
		
		protected bool needUpdateMatrix;
		protected Matrix4 ViewMat;
		protected Matrix4 FixedViewMat;
		protected Matrix4 ProjectionMat;
		protected Matrix4 BillboardMat;
		
#region initializer
		public Camera(){
			lookAt = new Vector3(0, 0, 1);
			up = new Vector3(0, 1, 0);
			
			Aspect = 1.0f;
			// The default ortho volume spans 960 by 544 units, centered on the view axis.
			Left = -480.0f;
			Right = 480.0f;
			Top = 272.0f;
			Bottom = -272.0f;
			Near = 1.0f;
			Far = 3000.0f;
			ProjectOffset = new Vector3();
			
			ViewMat = new Matrix4();
			FixedViewMat = new Matrix4();
			ProjectionMat = new Matrix4();
			BillboardMat = new Matrix4();
			
			Posture = new Quaternion(0,0,0,1);
			
			needUpdateMatrix = true;
		}
#endregion
	
		public void SetPosLookAtUp(Vector3 pos, Vector3 lookAt, Vector3 up){
			if (pos.IsNaN()) return;
			if (lookAt.IsNaN()) return;
			if (up.IsNaN()) return;
			
			// A position equal to the target gives no look direction, so the whole update is
			// dropped.
			if (pos.X == lookAt.X && pos.Y == lookAt.Y && pos.Z == lookAt.Z) return;
			
			this.pos = pos;
			this.lookAt = lookAt;
			this.up = up;
			needUpdateMatrix = true;
		}
		
		public Matrix4 GetViewMatrix(){
			checkUpdate();
			return ViewMat;
		}
		
		public Matrix4 GetProjectionMatrix(){
			checkUpdate();
			return ProjectionMat;
		}
		
		public Matrix4 GetViewProjectionMatrix(){
			checkUpdate();
			return ProjectionMat * ViewMat;
		}
		
		public Matrix4 GetFixedViewProjectionMatrix(){
			checkUpdate();
			return ProjectionMat * FixedViewMat;
		}
		
		public Matrix4 GetBillboardMatrix(){
			checkUpdate();
			return BillboardMat;
		}
		
		public void UpdateMatrix(){
			Matrix4 projMatPerspective;
			Matrix4 projMatOrtho;
			
			if(ProjectionMode == ProjectionType.Perspective){
				float fovy = (float)Math.PI*0.444444444f;//M_PI * (80.0/180.0);
				projMatPerspective = Matrix4.Perspective(fovy, Aspect, Near, Far);
				// The offset translation is applied after projection, so it shifts the result in
				// clip space.
				ProjectionMat = Matrix4.Translation(ProjectOffset) * projMatPerspective;
			} else
			{
				projMatOrtho = Matrix4.Ortho(Left, Right, Bottom, Top, Near, Far);
				ProjectionMat = Matrix4.Translation(ProjectOffset) * projMatOrtho;
			}
			
			ViewMat = Matrix4.LookAt(pos, lookAt, up);
			// Same orientation as ViewMat but with the camera moved to the origin, so translation
			// drops out and only rotation remains.
			FixedViewMat = Matrix4.LookAt(pos - pos, lookAt - pos, up);

			Matrix4 billboard = Matrix4.LookAt(new Vector3(0, 0, 0), (lookAt - pos).Normalize(), up);
			// Clearing the translation row leaves a pure rotation; its inverse turns a flat quad
			// to face along the view direction.
			billboard.M41 = 0;billboard.M42 = 0;billboard.M43 = 0;
			BillboardMat = Matrix4.Inverse(billboard);
			
			// If any matrix came out NaN, the flag stays set and the next getter retries the
			// rebuild; the NaN matrices stay stored until then.
			if (ProjectionMat.IsNaN()) return;
			if (ViewMat.IsNaN()) return;
			if (FixedViewMat.IsNaN()) return;
			if (BillboardMat.IsNaN()) return;
			
			needUpdateMatrix = false;
		}
		
		protected void checkUpdate(){
			if (needUpdateMatrix){
				UpdateMatrix();
			}
		}
	}
}

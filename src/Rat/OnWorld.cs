/*
 * Holds a world-space object's position, orientation quaternion, scale, velocity and optional
 * parent, and derives directions and matrices from them. Forward is local -Z rotated by Posture.
 * World matrices apply scale, rotation and translation, then recurse through Mount. The position
 * helpers use only Pos and Posture and ignore Mount and Scale.
 */
using System;
using Sce.PlayStation.Core;
using Rat;

namespace Rat
{
	public class OnWorld
	{
		public virtual Vector3 Pos
		{
			get{ return pos; }
			set{ pos = value; }
		}
		
		public Quaternion Posture
		{
			get{ return posture; }
			set{ 
				// NaN quaternions are ignored and the previous posture is kept.
				if (!value.IsNaN()){
					posture = value;
				}
			}
		}
		
		public Vector3 Scale;
		public Vector3 Veloc;
		public OnWorld Mount;

		public Vector3 pos;
		protected Quaternion posture;

#region initializer
		public OnWorld(){
			Pos = new Vector3(0,0,0);
			Posture = Quaternion.Identity;
			Scale = new Vector3(1,1,1);
			Veloc = new Vector3(0,0,0);
			Mount = null;
		}
#endregion
	
		public void RotateX(float angle){
			// Multiplying on the right applies the turn about the object's own local axis.
			Posture = Posture.Multiply(Quaternion.RotationX (angle));
		}
		public void RotateY(float angle){
			Posture = Posture.Multiply(Quaternion.RotationY (angle));
		}
		public void RotateZ(float angle){
			Posture = Posture.Multiply(Quaternion.RotationZ (angle));
		}
		
		public Vector3 LocalToWorld(Vector3 pos){
			return Pos + Posture.Transform(pos);
		}
		
		public Vector3 FrontSubPosition(float distance){
			return Posture.Transform(new Vector3(0,0,-distance));
		}
		
		public Vector3 FrontPosition(float distance){
			return Pos + FrontSubPosition(distance);
		}
		
		public Vector3 RelativePosition(Vector3 subPosition){
			return Pos + Posture.Transform(subPosition);
		}
		
		public void Accelerate(float speed){
			Veloc += FrontSubPosition(speed);
		}
		
		public Vector3 GetUpVector(){
			return Posture.Transform(new Vector3(0,1,0)).Normalize();
		}
		
		public virtual Matrix4 GetLocalWorldMatrix(){
			Matrix4 scaleMat = Matrix4.Scale(Scale);
			Matrix4 rotMat = Posture.ToMatrix4();
			Matrix4 posMat = Matrix4.Translation(Pos);
			Matrix4 mountMat = Matrix4.Identity;
			if (Mount != null){
				mountMat = Mount.GetLocalWorldMatrix();
			}
			
			
			return mountMat * posMat * rotMat * scaleMat;
		}
		
		public Matrix4 GetLocalWorldMatrixBillboard(Matrix4 billboardMatrix){
			Matrix4 scaleMat = Matrix4.Scale(Scale);
			Matrix4 rotMat = Posture.ToMatrix4();
			Matrix4 posMat = Matrix4.Translation(Pos);
			Matrix4 mountMat = Matrix4.Identity;
			Matrix4 mountRotMat;
			if (Mount != null){
				mountRotMat = Mount.Posture.ToMatrix4().Inverse();
				mountMat = Mount.GetLocalWorldMatrix();
				// With a mount, the inverse of the mount's own rotation cancels its turn before
				// the billboard matrix is applied. Rotation from mounts further up the chain is
				// not cancelled.
				return mountMat * posMat * rotMat * scaleMat * mountRotMat * billboardMatrix;
			}
			else{
				return posMat * rotMat * scaleMat * billboardMatrix;
			}
		}
		
		public virtual Matrix4 GetWorldLocalMatrix(){
			return Matrix4.Inverse(GetLocalWorldMatrix());
		}
		
		public virtual Vector3 WorldDirectToLocal(Vector3 direction){
			return GetWorldLocalMatrix().TransformVector(direction).Normalize();
		}
		
		public virtual Vector3 WorldPointToLocal(Vector3 point){
			return GetWorldLocalMatrix().TransformPoint(point);
		}
		
		public void StandOnGround(Vector3 groundUpVector){
			Vector3 myUpVector = GetUpVector();
			
			float rotationAngle = Vector3.Angle (myUpVector, groundUpVector);
			// Returns early when the up vectors are already aligned, or when the normalized cross
			// product has no positive length.
			if (rotationAngle == 0)
				return;
			
			Vector3 rotationAxis = Vector3.Cross (myUpVector, groundUpVector);
			rotationAxis = rotationAxis.Normalize ();
			
			if (rotationAxis.Length () <= 0)
				return;
			
			Quaternion groundSlope = Quaternion.RotationAxis(rotationAxis, rotationAngle);
			// The slope rotation is multiplied on the left, so the tilt is applied in world axes
			// on top of the current posture.
			Posture = Quaternion.Multiply(groundSlope, Posture);
		}
		
		public static Vector3 CheckFrontSubPosition(OnWorld onWorld, float distance, Quaternion quat){
            // A temporary copy carries the extra rotation, so the passed object's posture is not
            // changed. With identity posture and quat, distance 5 gives (0, 0, -5).
            OnWorld mainWorld = new OnWorld();
            mainWorld.Pos = new Vector3(onWorld.Pos.X, onWorld.Pos.Y, onWorld.Pos.Z);
            mainWorld.Posture = new Quaternion(onWorld.Posture.X,onWorld.Posture.Y, onWorld.Posture.Z, onWorld.Posture.W);	
			mainWorld.Posture = mainWorld.Posture.Multiply(quat);	
			return mainWorld.FrontSubPosition(distance);
		}
		
		public static Vector3 CheckFrontPosition(OnWorld onWorld, float distance, Quaternion quat){	
			return onWorld.Pos + CheckFrontSubPosition(onWorld, distance, quat);
		}
	}
}

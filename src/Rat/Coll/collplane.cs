// r02

using System;

using Sce.PlayStation.Core;

namespace Rat.Coll
{
    /// <summary>
    /// A plane stored as unit normal Nor and offset D, so that every point p on it satisfies Nor·p
    /// + D = 0.
    /// </summary>
    public class CollPlane
    {
        public Vector3 Nor;
        public float D;

        /// ////////////////////////////////////////////////////////////////////
        public CollPlane()
        {}

        public CollPlane(Vector3 prmNor, Vector3 pos)
        {
            // 法線ベクトルを準備
            Nor = prmNor.Normalize();
            // D is minus the normal's dot product with a point on the plane; for example, normal
            // (0,1,0) through (0,2,0) gives D = -2.
            D = Nor.Dot(pos) * -1.0f;
        }
        public CollPlane(Vector3 pos1, Vector3 pos2, Vector3 pos3)
        {
            Set(pos1, pos2, pos3);
        }

        ~CollPlane()
        {}

        /// <summary>
        /// The normal is the cross product of the two edges leaving pos1, so which side it faces
        /// follows the winding pos1, pos2, pos3. Set returns true in every case.
        /// </summary>
        public bool Set(Vector3 pos1, Vector3 pos2, Vector3 pos3)//3点で構成される平面を準備
        {
            Vector3 v1 = (pos2 - pos1);
            Vector3 v2 = (pos3 - pos1);
            v1 = v1.Normalize();
            v2 = v2.Normalize();
            // ベクトル 1, 2 から外積を求め法線ベクトルを特定
            Nor.X = v1.Y * v2.Z - v1.Z * v2.Y;
            Nor.Y = v1.Z * v2.X - v1.X * v2.Z;
            Nor.Z = v1.X * v2.Y - v1.Y * v2.X;
            Nor = Nor.Normalize();
            D = Nor.Dot(pos1) * -1.0f;
            return true;
        }

        public float DistanceFromPoint(Vector3 point)
        {
            // Signed distance, positive on the side the normal points to; with the plane above,
            // point (5,5,0) gives 5 - 2 = 3.
            return (Nor.Dot(point) + D) / Nor.Length();
        }
    }
}

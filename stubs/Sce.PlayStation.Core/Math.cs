// Stands in for the handheld platform's math types (Vector2/3/4, Quaternion, Matrix4, FMath),
// written from this project's callers; only the members the game and engine use are here.
//
// Conventions: column vectors, so a * b applies b first. Matrix4 fields use the same layout as
// System.Numerics.Matrix4x4 (translation in M41 M42 M43), so a Matrix4 product a * b is the
// Numerics product b * a on the same fields. Perspective and Ortho give OpenGL-style clip space
// (right-handed, camera looking down -Z, z mapped into -1..1).
using System;
using System.Runtime.CompilerServices;
using N = System.Numerics;
using static Sce.PlayStation.Core.NumericsConv;

namespace Sce.PlayStation.Core
{
    public static class FMath
    {
        public const float PI = 3.14159265f;
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float Length() => MathF.Sqrt(Dot(this));
        public float Dot(Vector3 v) => X * v.X + Y * v.Y + Z * v.Z;
        // Returns a unit-length copy; a zero vector gives NaN components.
        public Vector3 Normalize() => this / Length();
        public bool IsNaN() => float.IsNaN(X) || float.IsNaN(Y) || float.IsNaN(Z);

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        // Unsigned angle in radians, 0..PI.
        public static float Angle(Vector3 a, Vector3 b) =>
            MathF.Acos(Math.Clamp(a.Dot(b) / (a.Length() * b.Length()), -1f, 1f));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.X, -v.Y, -v.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);

        // Model.cs keys a Dictionary by exact vertex position.
        public bool Equals(Vector3 v) => X.Equals(v.X) && Y.Equals(v.Y) && Z.Equals(v.Z);
        public override bool Equals(object obj) => obj is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        // Colours are stored as RGBA in X Y Z W.
        public float R { get => X; set => X = value; }
        public float G { get => Y; set => Y = value; }
        public float B { get => Z; set => Z = value; }
        public float A { get => W; set => W = value; }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);

        // Right-hand rule about a unit axis.
        public static Quaternion RotationAxis(Vector3 axis, float angle)
        {
            float s = MathF.Sin(angle * 0.5f);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, MathF.Cos(angle * 0.5f));
        }
        public static Quaternion RotationX(float angle) => RotationAxis(new Vector3(1f, 0f, 0f), angle);
        public static Quaternion RotationY(float angle) => RotationAxis(new Vector3(0f, 1f, 0f), angle);
        public static Quaternion RotationZ(float angle) => RotationAxis(new Vector3(0f, 0f, 1f), angle);

        // a * b (Hamilton product): rotates by b first, then by a.
        public static Quaternion Multiply(Quaternion a, Quaternion b) => From(Num(a) * Num(b));
        public Quaternion Multiply(Quaternion q) => Multiply(this, q);

        public Vector3 Transform(Vector3 v) => From(N.Vector3.Transform(Num(v), Num(this)));
        public Matrix4 ToMatrix4() => From(N.Matrix4x4.CreateFromQuaternion(Num(this)));
        public bool IsNaN() => float.IsNaN(X) || float.IsNaN(Y) || float.IsNaN(Z) || float.IsNaN(W);
    }

    public struct Matrix4
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix4 Identity => From(N.Matrix4x4.Identity);

        public static Matrix4 Translation(float x, float y, float z) => From(N.Matrix4x4.CreateTranslation(x, y, z));
        public static Matrix4 Translation(Vector3 v) => Translation(v.X, v.Y, v.Z);
        public static Matrix4 Scale(float x, float y, float z) => From(N.Matrix4x4.CreateScale(x, y, z));
        public static Matrix4 Scale(Vector3 v) => Scale(v.X, v.Y, v.Z);
        public static Matrix4 RotationZ(float angle) => From(N.Matrix4x4.CreateRotationZ(angle));

        // Right-handed view matrix, like OpenGL's lookAt.
        public static Matrix4 LookAt(Vector3 eye, Vector3 center, Vector3 up) =>
            From(N.Matrix4x4.CreateLookAt(Num(eye), Num(center), Num(up)));

        // fovy is the vertical field of view in radians.
        public static Matrix4 Perspective(float fovy, float aspect, float near, float far)
        {
            float f = 1f / MathF.Tan(fovy * 0.5f);
            Matrix4 m = default;
            m.M11 = f / aspect;
            m.M22 = f;
            m.M33 = (far + near) / (near - far);
            m.M34 = -1f;
            m.M43 = 2f * far * near / (near - far);
            return m;
        }

        public static Matrix4 Ortho(float left, float right, float bottom, float top, float near, float far)
        {
            Matrix4 m = Identity;
            m.M11 = 2f / (right - left);
            m.M22 = 2f / (top - bottom);
            m.M33 = -2f / (far - near);
            m.M41 = -(right + left) / (right - left);
            m.M42 = -(top + bottom) / (top - bottom);
            m.M43 = -(far + near) / (far - near);
            return m;
        }

        // A singular matrix gives all NaN fields.
        public static Matrix4 Inverse(Matrix4 m)
        {
            N.Matrix4x4.Invert(Num(m), out N.Matrix4x4 inv);
            return From(inv);
        }
        public Matrix4 Inverse() => Inverse(this);

        public static Matrix4 operator *(Matrix4 a, Matrix4 b) => From(Num(b) * Num(a));

        // (v, 1): rotation, scale and translation.
        public Vector3 TransformPoint(Vector3 v) => From(N.Vector3.Transform(Num(v), Num(this)));
        // (v.X, v.Y, 0, 1), returning X and Y.
        public Vector2 TransformPoint(Vector2 v)
        {
            N.Vector2 r = N.Vector2.Transform(new N.Vector2(v.X, v.Y), Num(this));
            return new Vector2(r.X, r.Y);
        }
        // (v, 0): no translation.
        public Vector3 TransformVector(Vector3 v) => From(N.Vector3.TransformNormal(Num(v), Num(this)));
        // (v, 1), then X Y Z divided by W.
        public Vector3 TransformProjection(Vector3 v)
        {
            N.Vector4 r = N.Vector4.Transform(new N.Vector4(Num(v), 1f), Num(this));
            return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
        }

        public bool IsNaN()
        {
            N.Matrix4x4 m = Num(this);
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    if (float.IsNaN(m[r, c])) return true;
            return false;
        }
    }

    // Quaternion and Matrix4 have the same field layout as their System.Numerics counterparts.
    internal static class NumericsConv
    {
        public static N.Vector3 Num(Vector3 v) => new N.Vector3(v.X, v.Y, v.Z);
        public static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static N.Quaternion Num(Quaternion q) => Unsafe.As<Quaternion, N.Quaternion>(ref q);
        public static Quaternion From(N.Quaternion q) => Unsafe.As<N.Quaternion, Quaternion>(ref q);
        public static N.Matrix4x4 Num(Matrix4 m) => Unsafe.As<Matrix4, N.Matrix4x4>(ref m);
        public static Matrix4 From(N.Matrix4x4 m) => Unsafe.As<N.Matrix4x4, Matrix4>(ref m);
    }
}

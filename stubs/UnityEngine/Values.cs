// A plain stand-in of the Unity engine for the scripts in src/ (see README): vectors, rotations, keys,
// random numbers and the log, with only the members that the scripts call.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public void Normalize()
        {
            float length = magnitude;
            this = length > 0 ? this * (1 / length) : new Vector3();
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;

        internal Numerics.Vector3 Numeric => new Numerics.Vector3(x, y, z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Quaternion
    {
        readonly Numerics.Quaternion q;

        Quaternion(Numerics.Quaternion q) => this.q = q;

        /// <summary>
        /// Identity is internal in this stub, while Unity's Quaternion.identity is public.
        /// </summary>
        internal static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        /// <summary>Degrees, about z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y / Mathf.Rad2Deg, x / Mathf.Rad2Deg, z / Mathf.Rad2Deg));

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>Turns (0,0,1) to forward, with y up.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.magnitude == 0) return identity;
            Numerics.Vector3 f = Numerics.Vector3.Normalize(forward.Numeric), right = Numerics.Vector3.Cross(Numerics.Vector3.UnitY, f);
            right = right.Length() > 1e-6f ? Numerics.Vector3.Normalize(right) : Numerics.Vector3.UnitX;
            Numerics.Vector3 up = Numerics.Vector3.Cross(f, right);
            return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(new Numerics.Matrix4x4(
                right.X, right.Y, right.Z, 0, up.X, up.Y, up.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = 2 * MathF.Acos(Math.Min(Math.Abs(Numerics.Quaternion.Dot(from.q, to.q)), 1)) * Mathf.Rad2Deg;
            return angle == 0 ? to : new Quaternion(Numerics.Quaternion.Slerp(from.q, to.q, Math.Min(1, maxDegreesDelta / angle)));
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 v)
        {
            Numerics.Vector3 turned = Numerics.Vector3.Transform(v.Numeric, rotation.q);
            return new Vector3(turned.X, turned.Y, turned.Z);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;

        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));

        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        /// <summary>
        /// The generator is unseeded and the stub has no InitState, so a run cannot be repeated as
        /// it can with Unity's Random.InitState.
        /// </summary>
        static readonly System.Random source = new System.Random();

        /// <summary>max excluded.</summary>
        public static int Range(int min, int max) => min < max ? source.Next(min, max) : min;

        /// <summary>Between a and b, in either order.</summary>
        public static float Range(float a, float b) => a + (float)source.NextDouble() * (b - a);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (v.magnitude > 1);
                return v;
            }
        }
    }

    /// <summary>Each key is worth its character's ASCII code.</summary>
    public enum KeyCode
    {
        Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }
}

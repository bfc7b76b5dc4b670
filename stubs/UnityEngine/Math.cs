// Stand-in for the engine's math and clock types: vectors, quaternions, Mathf, Random, Time.
using System;
using Numerics = System.Numerics;

namespace UnityEngine {
    public enum Space { World, Self }

    [Serializable]
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object other) => other is Vector2 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode();
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    [Serializable]
    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";

        internal Numerics.Vector3 ToNumerics() => new Numerics.Vector3(x, y, z);
        internal static Vector3 From(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    [Serializable]
    public struct Quaternion {
        internal Numerics.Quaternion value;

        private Quaternion(Numerics.Quaternion value) {
            this.value = value;
        }

        public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        /// <summary>Rotates z degrees around z, then x around x, then y around y, as the engine does.</summary>
        public static Quaternion Euler(Vector3 euler) {
            const float rad = (float)Math.PI / 180f;
            var x = Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.UnitX, euler.x * rad);
            var y = Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.UnitY, euler.y * rad);
            var z = Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.UnitZ, euler.z * rad);
            return new Quaternion(y * x * z);
        }

        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        public static float Angle(Quaternion a, Quaternion b) {
            float dot = Math.Min(Math.Abs(Numerics.Quaternion.Dot(a.value, b.value)), 1f);
            return (float)(Math.Acos(dot) * 2 * 180 / Math.PI);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(Numerics.Vector3.Transform(v.ToNumerics(), q.value));
        public static Quaternion Inverse(Quaternion q) => new Quaternion(Numerics.Quaternion.Inverse(q.value));
    }

    [Serializable]
    public struct Rect {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Sign(float f) => f >= 0 ? 1 : -1;
    }

    /// <summary>Seedable with InitState, as the engine's generator is.</summary>
    public static class Random {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// NextDouble never returns 1, so this value lies in [0, 1), while Unity's Random.value can
        /// also return 1.
        /// </summary>
        public static float value => (float)generator.NextDouble();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);

        /// <summary>Both bounds are included.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)generator.NextDouble();
    }

    /// <summary>The host's frame loop advances it; inside FixedUpdate deltaTime is the fixed step.</summary>
    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// This stub has no time scale, so the unscaled fixed time is always fixedTime; in Unity
        /// the two differ whenever Time.timeScale is not 1.
        /// </summary>
        public static float fixedUnscaledTime => fixedTime;
    }
}

// Stand-in for the Unity engine's value types and maths: Vector3, Quaternion, Color, Gradient,
// Mathf and Random. Only the members that the game calls.
using System;
using Num = System.Numerics;

namespace UnityEngine {

    [Serializable]
    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        internal Num.Vector3 N { get { return new Num.Vector3(x, y, z); } }
        internal static Vector3 From(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    [Serializable]
    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        Num.Quaternion N { get { return new Num.Quaternion(x, y, z, w); } }
        static Quaternion From(Num.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

        /// <summary>Degrees, applied z, then x, then y, as the engine does.</summary>
        public static Quaternion Euler(float x, float y, float z) {
            const float rad = MathF.PI / 180;
            return From(Num.Quaternion.CreateFromYawPitchRoll(y * rad, x * rad, z * rad));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return From(a.N * b.N); }
        public static Vector3 operator *(Quaternion q, Vector3 v) { return Vector3.From(Num.Vector3.Transform(v.N, q.N)); }

        public static Quaternion Inverse(Quaternion q) { return From(Num.Quaternion.Inverse(q.N)); }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return From(Num.Quaternion.Slerp(a.N, b.N, Mathf.Clamp01(t))); }

        /// <summary>The rotation whose forward (z) axis points along forward, with y up.</summary>
        public static Quaternion LookRotation(Vector3 forward) {
            // A zero forward, or one straight up or down, normalizes a zero vector and gives NaN
            // components in this stub. Unity returns identity for a zero forward and a valid
            // rotation for a vertical one.
            var f = Num.Vector3.Normalize(forward.N);
            var r = Num.Vector3.Normalize(Num.Vector3.Cross(Num.Vector3.UnitY, f));
            var u = Num.Vector3.Cross(f, r);
            return From(Num.Quaternion.CreateFromRotationMatrix(new Num.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }
    }

    [Serializable]
    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color Lerp(Color x, Color y, float t) {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    [Serializable]
    public struct GradientColorKey {
        public Color color;
        public float time;
    }

    /// <summary>Colour keys in time order; alpha comes with each key's colour.</summary>
    [Serializable]
    public class Gradient {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time) {
            if (colorKeys.Length == 0) return new Color(1, 1, 1);
            if (time <= colorKeys[0].time) return colorKeys[0].color;
            for (var i = 1; i < colorKeys.Length; i++) {
                var k0 = colorKeys[i - 1];
                var k1 = colorKeys[i];
                if (time <= k1.time) return Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
            }
            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    public static class Mathf {
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Pow(float f, float p) { return MathF.Pow(f, p); }
        public static int CeilToInt(float f) { return (int) Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int) Math.Floor(f); }
        /// <summary>
        /// Math.Clamp throws ArgumentException when min exceeds max, unlike Unity's Mathf.Clamp,
        /// which does not throw.
        /// </summary>
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static float Clamp01(float value) { return Math.Clamp(value, 0, 1); }
    }

    public static class Random {
        static System.Random random = new System.Random();

        /// <summary>From min up to max, max excluded.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
    }
}

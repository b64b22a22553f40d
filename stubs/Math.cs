// Stand-in for the Unity engine: vectors, rotations about z, bounds, Mathf, Random, Time and Input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object other) => other is Vector2 v && this == v;
        public override int GetHashCode() => (x, y).GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>
    /// Only a rotation about z, the only one the game uses.
    /// </summary>
    public struct Quaternion
    {
        float _z;

        public static Quaternion identity => new Quaternion();

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { _z = z };

        public Vector3 eulerAngles => new Vector3(0, 0, (_z % 360 + 360) % 360);
    }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size / 2;
        }

        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        /// <summary>
        /// The box around the given local box's corners, each taken to world space.
        /// </summary>
        internal static Bounds Around(Transform transform, Vector2 size, float margin)
        {
            Vector3 low = new Vector3(float.MaxValue, float.MaxValue), high = -low;
            for (int corner = 0; corner < 4; corner++)
            {
                var at = transform.TransformPoint(new Vector3(size.x / 2 * (corner % 2 * 2 - 1), size.y / 2 * (corner / 2 * 2 - 1)));
                low = new Vector3(Math.Min(low.x, at.x), Math.Min(low.y, at.y), at.z);
                high = new Vector3(Math.Max(high.x, at.x), Math.Max(high.y, at.y), at.z);
            }
            var edge = new Vector3(margin, margin);
            return new Bounds((low + high) / 2, high - low + edge * 2);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>
        /// The maximum is excluded.
        /// </summary>
        public static int Range(int min, int max) => min < max ? generator.Next(min, max) : min;

        public static float Range(float min, float max) => min + value * (max - min);

        public static float value => (float)generator.NextDouble();
    }

    public static class Time
    {
        public static float time => (float)Host.Now;
        public static float deltaTime => fixedDeltaTime;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode
    {
        E,
        Q,
    }

    /// <summary>
    /// What the host holds and presses this frame; a button or key is down only on the frame it is pressed.
    /// </summary>
    public static class Input
    {
        internal static IDictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> down = new HashSet<string>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

        public static bool GetKeyDown(string name) => down.Contains(name);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString().ToLowerInvariant());
    }
}

// Stand-in for the Unity engine: vectors, rotations, matrices, colours, curves and Mathf; System.Numerics does the math.
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public float magnitude => (float)System.Math.Sqrt(x * x + y * y);
		public static Vector2 operator * (Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
		public static Vector2 operator / (Vector2 v, float f) => new Vector2(v.x / f, v.y / f);
		public static float Dot (Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static implicit operator Vector2 (Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 one => new Vector3(1, 1, 1);
		/// <summary>
		/// A zero vector gives NaN components here, since System.Numerics divides by its zero
		/// length, unlike Unity, which returns a zero vector.
		/// </summary>
		public Vector3 normalized => N.Vector3.Normalize(this);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static implicit operator N.Vector3 (Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3 (N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4 (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion {
		internal N.Quaternion q;
		Quaternion (N.Quaternion q) { this.q = q; }
		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		public static Quaternion AngleAxis (float angle, Vector3 axis) => new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle * Mathf.Deg2Rad));
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator * (Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
		// Only the turn about z in degrees, 0 to 360: the one turn the game makes.
		public Vector3 eulerAngles => new Vector3(0, 0, (float)((System.Math.Atan2(2 * (q.X * q.Y + q.W * q.Z), 1 - 2 * (q.X * q.X + q.Z * q.Z)) * 180 / System.Math.PI + 360) % 360));
	}

	// System.Numerics multiplies row vectors, so the engine's a * b is b's matrix times a's; a default one is all zero.
	public struct Matrix4x4 {
		N.Matrix4x4 m;
		Matrix4x4 (N.Matrix4x4 m) { this.m = m; }
		public static Matrix4x4 operator * (Matrix4x4 a, Matrix4x4 b) => new Matrix4x4(b.m * a.m);
		public static Matrix4x4 Translate (Vector3 v) => new Matrix4x4(N.Matrix4x4.CreateTranslation(v));
		public static Matrix4x4 TRS (Vector3 t, Quaternion r, Vector3 s) => new Matrix4x4(N.Matrix4x4.CreateScale(s) * N.Matrix4x4.CreateFromQuaternion(r.q) * N.Matrix4x4.CreateTranslation(t));
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color operator * (Color c, float f) => new Color(c.r * f, c.g * f, c.b * f, c.a * f);
		public static Color operator + (Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color Lerp (Color x, Color y, float t) => x * (1 - Mathf.Clamp01(t)) + y * Mathf.Clamp01(t);
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(System.Math.PI / 180);
		public static float Clamp01 (float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp (float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
		public static float Min (float a, float b) => a < b ? a : b;
		public static int FloorToInt (float f) => (int)System.Math.Floor(f);
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static void InitState (int seed) => random = new System.Random(seed);
		public static int Range (int min, int max) => random.Next(min, max);
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe (float time, float value) { this.time = time; this.value = value; }
	}

	// Linear between its keys, flat outside them.
	public class AnimationCurve {
		Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }
		public float Evaluate (float t) {
			int i = 0;
			while (i < keys.Length && keys[i].time <= t) i++;
			if (i == 0) return keys[0].value;
			if (i == keys.Length) return keys[i - 1].value;
			return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
		}
	}
}

// Stand-in for the Unity engine: vectors, colours, rects, rays, rotations, Mathf and Random.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public static float SqrMagnitude(Vector2 a) { return a.sqrMagnitude; }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return "(" + Mathf.F(x) + ", " + Mathf.F(y) + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized
		{
			get { float m = magnitude; return m > 1e-5f ? this / m : zero; }
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return "(" + Mathf.F(x) + ", " + Mathf.F(y) + ", " + Mathf.F(z) + ")"; }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		/// <summary>
		/// This stub compares the four channels exactly, unlike Unity, whose Color equality goes
		/// through Vector4 and treats values within a tiny distance as equal.
		/// </summary>
		public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
		public static bool operator !=(Color p, Color q) { return !(p == q); }
		public override bool Equals(object o) { return o is Color && this == (Color)o; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode(); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		private Vector3 mOrigin;
		private Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }

		public Vector3 origin { get { return mOrigin; } }
		public Vector3 direction { get { return mDirection; } }
		public Vector3 GetPoint(float distance) { return mOrigin + mDirection * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		/// <summary>
		/// This stub always gives the collider's transform, unlike Unity, which gives the transform
		/// of the attached rigidbody when the collider has one.
		/// </summary>
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 57.29578f;
		public const float Deg2Rad = PI / 180f;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

		internal static string F(float f) { return f.ToString("F1", CultureInfo.InvariantCulture); }
	}

	public static class Random
	{
		/// <summary>
		/// This stub starts from seed 0 on every run, so its draws repeat from run to run, unlike
		/// Unity, which seeds its generator from an arbitrary value at startup.
		/// </summary>
		internal static System.Random sRandom = new System.Random(0);

		// int: max excluded; float: max included.
		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }
		public static float Range(float min, float max)
		{
			return min + (max - min) * (sRandom.Next(0, (1 << 24) + 1) / (float)(1 << 24));
		}
	}

	// Rotation kept as a unit quaternion; Euler angles use Unity's order (z, then x, then y).
	internal struct Quat
	{
		public float x, y, z, w;

		public Quat(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quat identity { get { return new Quat(0f, 0f, 0f, 1f); } }

		public static Quat operator *(Quat a, Quat b)
		{
			return new Quat(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quat q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public Quat Inverse() { return new Quat(-x, -y, -z, w); }

		static Quat Axis(Vector3 axis, float degrees)
		{
			float h = degrees * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quat(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		public static Quat Euler(Vector3 e)
		{
			return Axis(Vector3.up, e.y) * Axis(Vector3.right, e.x) * Axis(Vector3.forward, e.z);
		}

		public Vector3 ToEuler()
		{
			float m02 = 2f * (x * z + w * y), m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
			float m12 = 2f * (y * z - w * x), m22 = 1f - 2f * (x * x + y * y);
			float m00 = 1f - 2f * (y * y + z * z), m20 = 2f * (x * z - w * y);
			float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f)), ey, ez;
			if (Math.Abs(m12) < 0.99999f)
			{
				ey = (float)Math.Atan2(m02, m22);
				ez = (float)Math.Atan2(m10, m11);
			}
			else
			{
				ey = (float)Math.Atan2(-m20, m00);
				ez = 0f;
			}
			return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
		}

		static float Wrap(float a)
		{
			a %= 360f;
			if (a < 0f) a += 360f;
			return Math.Abs(a) < 1e-4f || Math.Abs(a - 360f) < 1e-4f ? 0f : a;
		}

		// Rotation whose +z looks along forward with +y toward up.
		public static Quat LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized, r = Vector3.Cross(up, f).normalized;
			if (r.sqrMagnitude < 1e-6f) r = Vector3.right;
			Vector3 u = Vector3.Cross(f, r);
			float t = r.x + u.y + f.z;
			Quat q;
			if (t > 0f)
			{
				float s = (float)Math.Sqrt(t + 1f) * 2f;
				q = new Quat((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quat(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quat((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quat((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return q;
		}
	}
}

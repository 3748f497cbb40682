// Stand-in for the engine's math types (not the real engine): the engine's left-handed, y-up conventions.
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static float Round(float f) => (float)Math.Round(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => Clamp(value, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
		/// <summary>
		/// The result is not clamped to the range 0 to length here, unlike Unity's Repeat, which
		/// clamps it after the same subtraction.
		/// </summary>
		public static float Repeat(float t, float length) => t - Floor(t / length) * length;
	}

	// xorshift128, seeded by `seed`: the same seed gives the same numbers on every run
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random() { seed = 0; }

		/// <summary>
		/// The seed can only be set in this stub; Unity's seed property can also be read.
		/// </summary>
		public static int seed
		{
			set
			{
				s0 = (uint)value;
				s1 = 1812433253u * (s0 ^ (s0 >> 30)) + 1u;
				s2 = 1812433253u * (s1 ^ (s1 >> 30)) + 2u;
				s3 = 1812433253u * (s2 ^ (s2 >> 30)) + 3u;
			}
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
		}

		public static float value => (Next() & 0x7FFFFF) / 8388607f;
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => min == max ? min : min < max ? min + (int)(Next() % (uint)(max - min)) : min - (int)(Next() % (uint)(min - max));
		public static float RandomRange(float min, float max) => Range(min, max);
		public static int RandomRange(int min, int max) => Range(min, max);

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 up => new Vector2(0f, 1f);
		public static Vector2 right => new Vector2(1f, 0f);
		public float sqrMagnitude => x * x + y * y;
		public static float Distance(Vector2 a, Vector2 b) => Mathf.Sqrt((a - b).sqrMagnitude);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 left => new Vector3(-1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => Mathf.Sqrt(sqrMagnitude);
		public Vector3 normalized => Normalize(this);
		public void Normalize() { this = Normalize(this); }

		public static Vector3 Normalize(Vector3 v)
		{
			float m = v.magnitude;
			return m > 1E-05f ? v / m : zero;
		}

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static float Angle(Vector3 from, Vector3 to) => (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;

		// turns a towards b by the fraction t of the angle between them; the length goes from a's to b's
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			Vector3 na = a.normalized, nb = b.normalized, axis = Cross(na, nb);
			if (na == zero || nb == zero)
				return Lerp(a, b, t);
			if (axis.sqrMagnitude < 1E-12f)
				axis = Cross(na, Mathf.Abs(na.x) < 0.9f ? right : up);
			return Quaternion.AngleAxis(Angle(na, nb) * t, axis) * na * Mathf.Lerp(a.magnitude, b.magnitude, t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	/// <summary>
	/// There is no == or != operator here, unlike Unity's Quaternion, which compares two rotations
	/// through their dot product.
	/// </summary>
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis.Normalize();
			float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
		}

		// z first, then x, then y, about the fixed axes
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		// degrees in [0, 360), read from the rotation matrix of R = Ry * Rx * Rz
		public Vector3 eulerAngles
		{
			get
			{
				double X = x, Y = y, Z = z, W = w, m10 = 2 * (X * Y + W * Z), m11 = 1 - 2 * (X * X + Z * Z), c = Math.Sqrt(m10 * m10 + m11 * m11);
				float ex = Deg(Math.Atan2(2 * (W * X - Y * Z), c));
				// looking straight up or down, the turn about z is 0 and the turn about y takes it all
				if (c < 1E-05)
					return new Vector3(ex, Deg(Math.Atan2(2 * (W * Y - X * Z), 1 - 2 * (Y * Y + Z * Z))), 0f);
				return new Vector3(ex, Deg(Math.Atan2(2 * (X * Z + W * Y), 1 - 2 * (X * X + Y * Y))), Deg(Math.Atan2(m10, m11)));
			}
			set { this = Euler(value); }
		}

		static float Deg(double rad)
		{
			float d = (float)(rad * (180 / Math.PI) % 360);
			if (d < 0f)
				d += 360f;
			return d < 360f ? d : 0f;
		}

		public void ToAngleAxis(out float angle, out Vector3 axis)
		{
			float n = Mathf.Sqrt(x * x + y * y + z * z + w * w), cw = Mathf.Clamp(w / n, -1f, 1f), s = Mathf.Sqrt(1f - cw * cw);
			angle = 2f * (float)Math.Acos(cw) * Mathf.Rad2Deg;
			axis = s < 1E-06f ? Vector3.right : new Vector3(x, y, z) / (n * s);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

		// z along forward, y as near up as it can be
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized, r = Vector3.Cross(up, f).normalized;
			// A zero forward gives identity here without a message; Unity also logs that the look
			// rotation viewing vector is zero.
			if (f == Vector3.zero)
				return identity;
			if (r == Vector3.zero)
				r = (Mathf.Abs(f.x) < 0.9f ? Vector3.right : Vector3.up) - f * (Mathf.Abs(f.x) < 0.9f ? f.x : f.y);
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			float t = r.x + u.y + f.z, s;
			if (t > 0f)
			{
				s = Mathf.Sqrt(t + 1f) * 2f;
				return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			if (r.x > u.y && r.x > f.z)
			{
				s = Mathf.Sqrt(1f + r.x - u.y - f.z) * 2f;
				return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z)
			{
				s = Mathf.Sqrt(1f + u.y - r.x - f.z) * 2f;
				return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			s = Mathf.Sqrt(1f + f.z - r.x - u.y) * 2f;
			return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
		}

		static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		static Quaternion Mix(Quaternion a, Quaternion b, float wa, float wb)
		{
			Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
			float n = Mathf.Sqrt(Dot(q, q));
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			return Mix(a, b, 1f - t, Dot(a, b) < 0f ? -t : t);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float c = Dot(a, b), sign = c < 0f ? -1f : 1f;
			c *= sign;
			if (c > 0.9995f)
				return Mix(a, b, 1f - t, sign * t);
			float th = (float)Math.Acos(c), s = Mathf.Sin(th);
			return Mix(a, b, Mathf.Sin((1f - t) * th) / s, sign * Mathf.Sin(t * th) / s);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z), t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}

	// mRC = row R, column C; points are columns (p' = M * p)
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		float[] A => new[] { m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33 };

		static Matrix4x4 M(float[] a) => new Matrix4x4 { m00 = a[0], m10 = a[1], m20 = a[2], m30 = a[3], m01 = a[4], m11 = a[5], m21 = a[6], m31 = a[7],
			m02 = a[8], m12 = a[9], m22 = a[10], m32 = a[11], m03 = a[12], m13 = a[13], m23 = a[14], m33 = a[15] };

		public static Matrix4x4 identity => Scale(Vector3.one);
		public static Matrix4x4 Scale(Vector3 s) => TRS(Vector3.zero, Quaternion.identity, s);

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
			return M(new[] { x.x, x.y, x.z, 0f, y.x, y.y, y.z, 0f, z.x, z.y, z.z, 0f, pos.x, pos.y, pos.z, 1f });
		}

		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			float[] l = a.A, r = b.A, m = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						m[i + j * 4] += l[i + k * 4] * r[k + j * 4];
			return M(m);
		}

		// Gauss-Jordan with partial pivoting; a singular matrix gives the zero matrix
		public Matrix4x4 inverse
		{
			get
			{
				float[] a = A, r = identity.A;
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int i = c + 1; i < 4; i++)
						if (Math.Abs(a[i + c * 4]) > Math.Abs(a[p + c * 4]))
							p = i;
					if (a[p + c * 4] == 0f)
						return new Matrix4x4();
					for (int k = 0; k < 4; k++)
					{
						(a[c + k * 4], a[p + k * 4]) = (a[p + k * 4], a[c + k * 4]);
						(r[c + k * 4], r[p + k * 4]) = (r[p + k * 4], r[c + k * 4]);
					}
					float d = a[c + c * 4];
					for (int k = 0; k < 4; k++)
					{
						a[c + k * 4] /= d;
						r[c + k * 4] /= d;
					}
					for (int i = 0; i < 4; i++)
					{
						float f = a[i + c * 4];
						if (i != c)
							for (int k = 0; k < 4; k++)
							{
								a[i + k * 4] -= f * a[c + k * 4];
								r[i + k * 4] -= f * r[c + k * 4];
							}
					}
				}
				return M(r);
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);

		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}

	public struct Ray
	{
		Vector3 mDirection;
		public Vector3 origin;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; mDirection = direction.normalized; }

		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot(normal, inPoint);
		}

		public bool GetSide(Vector3 point) => Vector3.Dot(normal, point) + distance > 0f;
	}
}

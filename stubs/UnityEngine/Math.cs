// Stand-in for Unity (UnityEngine is not rebuilt): vectors, rotations, planes, rays, matrices and
// colours, computed for real by Unity's conventions (left-handed, Euler order z, x, y).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

		/// <summary>Unsigned, 0 to 180 degrees.</summary>
		public static float Angle(Vector2 from, Vector2 to)
		{
			float lengths = from.magnitude * to.magnitude;
			if (lengths < 1e-15f) return 0;
			return (float)(Math.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / lengths, -1, 1)) * 180 / Math.PI);
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * Mathf.Clamp(t, 0, 1); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y) : this(x, y, 0) { }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		/// <summary>
		/// Dot and normalized are internal here, so scripts outside this assembly cannot call them,
		/// unlike Unity's public Vector3.Dot and normalized.
		/// </summary>
		internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		internal Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : new Vector3(); } }

		public string ToString(string format)
		{
			return "(" + string.Join(", ", x.ToString(format, CultureInfo.InvariantCulture), y.ToString(format, CultureInfo.InvariantCulture), z.ToString(format, CultureInfo.InvariantCulture)) + ")";
		}
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }

		public static Vector4 operator *(Vector4 a, float d) { return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d); }
	}

	/// <summary>A unit quaternion; a * b applies b first.</summary>
	public struct Quaternion
	{
		/// <summary>
		/// The components, identity, AngleAxis and LookRotation are internal here, while Unity
		/// makes them public.
		/// </summary>
		internal float x;
		internal float y;
		internal float z;
		internal float w;

		internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		internal static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		internal static Quaternion AngleAxis(float degrees, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = degrees * Math.PI / 360;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		/// <summary>z degrees about z, then x about x, then y about y.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp(t, 0, 1);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0)
			{
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			float wa = 1 - t, wb = t;
			if (dot < 0.9995f)
			{
				double angle = Math.Acos(dot), sin = Math.Sin(angle);
				wa = (float)(Math.Sin((1 - t) * angle) / sin);
				wb = (float)(Math.Sin(t * angle) / sin);
			}
			return normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		/// <summary>The shortest turn from one direction to another.</summary>
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 from = fromDirection.normalized, to = toDirection.normalized;
			float dot = Vector3.Dot(from, to);
			if (dot < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(new Vector3(1, 0, 0), from);
				if (axis.magnitude < 1e-5f) axis = Vector3.Cross(new Vector3(0, 1, 0), from);
				return AngleAxis(180, axis);
			}
			Vector3 c = Vector3.Cross(from, to);
			return normalize(new Quaternion(c.x, c.y, c.z, 1 + dot));
		}

		static Quaternion normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			                      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			                      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			                      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		/// <summary>The Euler angles (x, y, z) that give this rotation, each in [0, 360).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				Vector3 forward = this * new Vector3(0, 0, 1), right = this * new Vector3(1, 0, 0), up = this * new Vector3(0, 1, 0);
				float x = (float)Math.Asin(Math.Clamp(-forward.y, -1, 1)), y, z = 0;
				if (Math.Abs(forward.y) < 0.9999f)
				{
					y = (float)Math.Atan2(forward.x, forward.z);
					z = (float)Math.Atan2(right.y, up.y);
				}
				else
				{
					y = (float)Math.Atan2(-right.z, right.x);
				}
				return new Vector3(degrees(x), degrees(y), degrees(z));
			}
		}

		static float degrees(float radians)
		{
			float d = (float)(radians * 180 / Math.PI) % 360;
			return d < 0 ? d + 360 : d;
		}

		/// <summary>Forward toward the direction, up as near world up as it can be.</summary>
		internal static Quaternion LookRotation(Vector3 direction)
		{
			Vector3 f = direction.normalized;
			return Euler(degrees((float)Math.Asin(Math.Clamp(-f.y, -1, 1))), degrees((float)Math.Atan2(f.x, f.z)), 0);
		}
	}

	/// <summary>The points p with Dot(normal, p) + distance = 0.</summary>
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public bool GetSide(Vector3 point) { return Vector3.Dot(normal, point) + distance > 0; }

		/// <summary>A plane behind the ray gives a negative enter and false.</summary>
		public bool Raycast(Ray ray, out float enter)
		{
			float v = Vector3.Dot(ray.direction, normal);
			if (Math.Abs(v) < 1e-6f)
			{
				enter = 0;
				return false;
			}
			enter = (-Vector3.Dot(ray.origin, normal) - distance) / v;
			return enter > 0;
		}
	}

	public struct Ray
	{
		internal Vector3 origin;
		internal Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sign(float f) { return f >= 0 ? 1 : -1; }
		public static float Abs(float f) { return Math.Abs(f); }

		/// <summary>The shortest b - a, in (-180, 180].</summary>
		public static float DeltaAngle(float current, float target)
		{
			float delta = ((target - current) % 360 + 360) % 360;
			return delta > 180 ? delta - 360 : delta;
		}
	}

	/// <summary>Row-major 4x4 matrix.</summary>
	public struct Matrix4x4
	{
		internal float[,] m;

		public Matrix4x4 inverse
		{
			get
			{
				// Gauss-Jordan elimination on [m | I].
				float[,] a = new float[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++) a[r, c] = m[r, c];
					a[r, r + 4] = 1;
				}
				for (int c = 0; c < 4; c++)
				{
					int pivot = c;
					for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c])) pivot = r;
					for (int k = 0; k < 8; k++) (a[c, k], a[pivot, k]) = (a[pivot, k], a[c, k]);
					float p = a[c, c];
					for (int k = 0; k < 8; k++) a[c, k] /= p;
					for (int r = 0; r < 4; r++)
					{
						float f = a[r, c];
						if (r != c) for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
					}
				}
				Matrix4x4 result = new Matrix4x4 { m = new float[4, 4] };
				for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) result.m[r, c] = a[r, c + 4];
				return result;
			}
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public static class ColorUtility
	{
		/// <summary>Reads "#RRGGBB" and "#RRGGBBAA".</summary>
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color();
			// Any other form gives false and a zero colour here, whereas Unity's
			// TryParseHtmlString also reads #RGB, #RGBA and colour names such as red.
			if (htmlString == null || !htmlString.StartsWith("#") || (htmlString.Length != 7 && htmlString.Length != 9)
			    || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
				return false;
			if (htmlString.Length == 7) value = (value << 8) | 0xFF;
			color = new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
			return true;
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
}

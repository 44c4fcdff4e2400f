// Stand-in for the Unity engine: vectors and rotations, handing on to System.Numerics, and random numbers.
using System;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
		internal N.Vector3 numerics => new N.Vector3(x, y, z);

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public float this[int i] {
			// Any index other than 0 or 1 reads or writes z in this stub, where Unity throws
			// IndexOutOfRangeException.
			get => i == 0 ? x : i == 1 ? y : z;
			set {
				if (i == 0) x = value; else if (i == 1) y = value; else z = value;
			}
		}

		public float magnitude => numerics.Length();
		public Vector3 normalized => Normalize(this);
		// normalizing zero gives zero
		public static Vector3 Normalize(Vector3 value) => value.magnitude > 1e-5f ? new Vector3(N.Vector3.Normalize(value.numerics)) : zero;
		public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(N.Vector3.Min(a.numerics, b.numerics));
		public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(N.Vector3.Max(a.numerics, b.numerics));

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		// == is Unity's near-equality, Equals is exact
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
	}

	public struct Quaternion {
		const float Degrees = MathF.PI / 180;
		internal N.Quaternion q;

		internal Quaternion(N.Quaternion q) {
			this.q = q;
		}

		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		// Unity's Euler(x, y, z) is yaw y, pitch x, roll z
		public static Quaternion Euler(Vector3 euler) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(euler.y * Degrees, euler.x * Degrees, euler.z * Degrees));
		// with the world up; along zero it is the identity
		public static Quaternion LookRotation(Vector3 forward) {
			Vector3 f = forward.normalized;
			return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(f.x, f.z), MathF.Asin(-f.y), 0));
		}
		public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(N.Vector3.Transform(point.numerics, rotation.q));
	}

	public static class Mathf {
		public static float Abs(float f) => Math.Abs(f);
		/// <summary>
		/// Math.Clamp throws ArgumentException when min is greater than max, while Unity's
		/// Mathf.Clamp does not throw.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}

	public static class Random {
		static System.Random random = new System.Random();
		// max is excluded
		public static int Range(int min, int max) => random.Next(min, max);
	}
}

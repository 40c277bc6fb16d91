// Stand-in for the engine's vector maths (UnityEngine.Vector2/3/4, Vector2Int, Mathf).
using System;
namespace UnityEngine {
/// <summary>
/// The Newtonsoft.Json attribute here and on Vector3 and Vector4 makes JSON read and write only the
/// fields, so derived properties such as normalized are left out; the engine's own structs carry no
/// such attribute.
/// </summary>
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Vector2 : IEquatable<Vector2> {
  public float x, y;
  public Vector2(float x, float y) { this.x = x; this.y = y; }
  public static Vector2 zero => new Vector2(0, 0); public static Vector2 one => new Vector2(1, 1);
  public static Vector2 up => new Vector2(0, 1); public static Vector2 right => new Vector2(1, 0);
  public float sqrMagnitude => x * x + y * y; public float magnitude => (float)Math.Sqrt(x * x + y * y);
  public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
  public void Normalize() => this = normalized;
  public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
  public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
  public static float SqrMagnitude(Vector2 v) => v.sqrMagnitude;
  public static float Angle(Vector2 a, Vector2 b) { float d = (float)Math.Sqrt(a.sqrMagnitude * b.sqrMagnitude); return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg; }
  public static float SignedAngle(Vector2 a, Vector2 b) => Angle(a, b) * (a.x * b.y - a.y * b.x < 0 ? -1 : 1);
  public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
  public static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
  public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
  public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
  public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
  public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
  public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
  public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
  public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
  public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
  public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
  public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
  public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
  public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
  public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
  public bool Equals(Vector2 o) => x == o.x && y == o.y;
  public override bool Equals(object o) => o is Vector2 v && Equals(v);
  public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
  public override string ToString() => $"({x:F1}, {y:F1})";
}

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Vector3 : IEquatable<Vector3> {
  public const float kEpsilon = 1e-5f;
  public float x, y, z;
  public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
  public float this[int i] { get => i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException(); set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else throw new IndexOutOfRangeException(); } }
  public static Vector3 zero => new Vector3(0, 0, 0); public static Vector3 one => new Vector3(1, 1, 1);
  public static Vector3 up => new Vector3(0, 1, 0); public static Vector3 down => new Vector3(0, -1, 0);
  public static Vector3 left => new Vector3(-1, 0, 0); public static Vector3 right => new Vector3(1, 0, 0);
  public static Vector3 forward => new Vector3(0, 0, 1);
  public float sqrMagnitude => x * x + y * y + z * z; public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
  public Vector3 normalized => Normalize(this);
  public void Normalize() => this = Normalize(this);
  public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
  public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > kEpsilon ? v / m : zero; }
  public static float SqrMagnitude(Vector3 v) => v.sqrMagnitude;
  public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
  public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
  public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
  public static float Angle(Vector3 a, Vector3 b) { float d = (float)Math.Sqrt(a.sqrMagnitude * b.sqrMagnitude); return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg; }
  public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
  public static Vector3 MoveTowards(Vector3 c, Vector3 t, float d) { var v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
  public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
  public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
  public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
  public static Vector3 Project(Vector3 v, Vector3 n) { float d = Dot(n, n); return d < 1e-15f ? zero : n * Dot(v, n) / d; }
  public static Vector3 Reflect(Vector3 d, Vector3 n) => d - 2f * Dot(n, d) * n;
  public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
  public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
  public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
  public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
  public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
  public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
  public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
  public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
  public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
  public override bool Equals(object o) => o is Vector3 v && Equals(v);
  public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
  public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
  public string ToString(string f) => $"({x.ToString(f)}, {y.ToString(f)}, {z.ToString(f)})";
}

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Vector4 : IEquatable<Vector4> {
  public float x, y, z, w;
  public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  public Vector4(float x, float y, float z) : this(x, y, z, 0) { }
  public Vector4(float x, float y) : this(x, y, 0, 0) { }
  public float this[int i] { get => i switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new IndexOutOfRangeException() }; set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException(); } } }
  public static Vector4 zero => default; public static Vector4 one => new Vector4(1, 1, 1, 1);
  public float sqrMagnitude => x * x + y * y + z * z + w * w;
  public static Vector4 Lerp(Vector4 a, Vector4 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
  public void Scale(Vector4 s) { x *= s.x; y *= s.y; z *= s.z; w *= s.w; }
  public static Vector4 Scale(Vector4 a, Vector4 b) => new Vector4(a.x * b.x, a.y * b.y, a.z * b.z, a.w * b.w);
  public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
  public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
  public static Vector4 operator -(Vector4 a) => new Vector4(-a.x, -a.y, -a.z, -a.w);
  public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
  public static Vector4 operator *(float d, Vector4 a) => a * d;
  public static Vector4 operator /(Vector4 a, float d) => new Vector4(a.x / d, a.y / d, a.z / d, a.w / d);
  public static bool operator ==(Vector4 a, Vector4 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
  public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);
  public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
  public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
  public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);
  public static implicit operator Vector2(Vector4 v) => new Vector2(v.x, v.y);
  public bool Equals(Vector4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
  public override bool Equals(object o) => o is Vector4 v && Equals(v);
  public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
  public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
}

public static class Mathf {
  public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity;
  public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
  public static readonly float Epsilon = float.Epsilon;
  public static float Sin(float f) => (float)Math.Sin(f); public static float Cos(float f) => (float)Math.Cos(f); public static float Tan(float f) => (float)Math.Tan(f);
  public static float Acos(float f) => (float)Math.Acos(f); public static float Atan(float f) => (float)Math.Atan(f);
  public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
  public static float Sqrt(float f) => (float)Math.Sqrt(f); public static float Abs(float f) => Math.Abs(f); public static int Abs(int v) => Math.Abs(v);
  public static float Min(float a, float b) => a < b ? a : b; public static float Max(float a, float b) => a > b ? a : b;
  public static int Min(int a, int b) => a < b ? a : b; public static int Max(int a, int b) => a > b ? a : b;
  public static float Min(params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f < m) m = f; return m; }
  public static float Max(params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f > m) m = f; return m; }
  public static int Min(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f < m) m = f; return m; }
  public static int Max(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f > m) m = f; return m; }
  public static float Pow(float f, float p) => (float)Math.Pow(f, p); public static float Exp(float p) => (float)Math.Exp(p);
  public static float Log(float f, float b) => (float)Math.Log(f, b);
  public static float Ceil(float f) => (float)Math.Ceiling(f); public static float Floor(float f) => (float)Math.Floor(f); public static float Round(float f) => (float)Math.Round(f);
  public static int CeilToInt(float f) => (int)Math.Ceiling(f); public static int FloorToInt(float f) => (int)Math.Floor(f); public static int RoundToInt(float f) => (int)Math.Round(f);
  public static float Sign(float f) => f >= 0f ? 1f : -1f;
  public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
  public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
  public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
  public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
  public static float MoveTowards(float c, float t, float d) => Math.Abs(t - c) <= d ? t : c + Sign(t - c) * d;
  public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
  public static float Repeat(float t, float len) => Clamp(t - Floor(t / len) * len, 0f, len);
  public static float DeltaAngle(float c, float t) { float d = Repeat(t - c, 360f); if (d > 180f) d -= 360f; return d; }
  public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
  public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
}
}

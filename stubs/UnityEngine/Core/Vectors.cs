// Stand-in for the engine's vector maths (UnityEngine.Vector2/3/4, Vector2Int, Mathf).
using System;
namespace UnityEngine {
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Vector2 : IEquatable<Vector2> {
  public float x, y;
  public Vector2(float x, float y) { this.x = x; this.y = y; }
  public float this[int i] { get => i == 0 ? x : i == 1 ? y : throw new IndexOutOfRangeException(); set { if (i == 0) x = value; else if (i == 1) y = value; else throw new IndexOutOfRangeException(); } }
  public static Vector2 zero => new Vector2(0, 0); public static Vector2 one => new Vector2(1, 1);
  public static Vector2 up => new Vector2(0, 1); public static Vector2 down => new Vector2(0, -1);
  public static Vector2 left => new Vector2(-1, 0); public static Vector2 right => new Vector2(1, 0);
  public float sqrMagnitude => x * x + y * y; public float magnitude => (float)Math.Sqrt(x * x + y * y);
  public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
  public void Normalize() => this = normalized;
  public void Set(float nx, float ny) { x = nx; y = ny; }
  public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
  public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
  public static float SqrMagnitude(Vector2 v) => v.sqrMagnitude;
  public static float Angle(Vector2 a, Vector2 b) { float d = (float)Math.Sqrt(a.sqrMagnitude * b.sqrMagnitude); return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg; }
  public static float SignedAngle(Vector2 a, Vector2 b) => Angle(a, b) * (a.x * b.y - a.y * b.x < 0 ? -1 : 1);
  public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
  public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
  public static Vector2 MoveTowards(Vector2 c, Vector2 t, float d) { var v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
  public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
  public static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
  public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
  public static Vector2 ClampMagnitude(Vector2 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
  public static Vector2 Perpendicular(Vector2 v) => new Vector2(-v.y, v.x);
  public static Vector2 Reflect(Vector2 d, Vector2 n) => d - 2f * Dot(d, n) * n;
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
  public string ToString(string f) => $"({x.ToString(f)}, {y.ToString(f)})";
}

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Vector2Int : IEquatable<Vector2Int> {
  public int x, y;
  public Vector2Int(int x, int y) { this.x = x; this.y = y; }
  public static Vector2Int zero => default; public static Vector2Int one => new Vector2Int(1, 1);
  public float magnitude => (float)Math.Sqrt(x * x + y * y); public int sqrMagnitude => x * x + y * y;
  public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);
  public static Vector2Int operator -(Vector2Int a, Vector2Int b) => new Vector2Int(a.x - b.x, a.y - b.y);
  public static Vector2Int operator *(Vector2Int a, int b) => new Vector2Int(a.x * b, a.y * b);
  public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
  public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
  public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);
  public bool Equals(Vector2Int o) => this == o;
  public override bool Equals(object o) => o is Vector2Int v && this == v;
  public override int GetHashCode() => x ^ (y << 2);
  public override string ToString() => $"({x}, {y})";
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
  public static Vector3 forward => new Vector3(0, 0, 1); public static Vector3 back => new Vector3(0, 0, -1);
  public static Vector3 positiveInfinity => new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
  public static Vector3 negativeInfinity => new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
  public float sqrMagnitude => x * x + y * y + z * z; public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
  public Vector3 normalized => Normalize(this);
  public void Normalize() => this = Normalize(this);
  public void Set(float nx, float ny, float nz) { x = nx; y = ny; z = nz; }
  public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
  public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > kEpsilon ? v / m : zero; }
  public static float Magnitude(Vector3 v) => v.magnitude; public static float SqrMagnitude(Vector3 v) => v.sqrMagnitude;
  public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
  public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
  public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
  public static float Angle(Vector3 a, Vector3 b) { float d = (float)Math.Sqrt(a.sqrMagnitude * b.sqrMagnitude); return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg; }
  public static float SignedAngle(Vector3 a, Vector3 b, Vector3 axis) => Angle(a, b) * Math.Sign(Dot(axis, Cross(a, b)) < 0 ? -1 : 1);
  public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
  public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
  public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
    t = Mathf.Clamp01(t); float la = a.magnitude, lb = b.magnitude; if (la < kEpsilon || lb < kEpsilon) return Lerp(a, b, t);
    var q = Quaternion.FromToRotation(a, b); var r = Quaternion.SlerpUnclamped(Quaternion.identity, q, t) * a; return r.normalized * Mathf.Lerp(la, lb, t); }
  public static Vector3 MoveTowards(Vector3 c, Vector3 t, float d) { var v = t - c; float m = v.magnitude; return m <= d || m == 0 ? t : c + v / m * d; }
  public static Vector3 RotateTowards(Vector3 c, Vector3 t, float maxRad, float maxMag) {
    float lc = c.magnitude, lt = t.magnitude; if (lc < kEpsilon || lt < kEpsilon) return MoveTowards(c, t, maxMag);
    float ang = Angle(c, t) * Mathf.Deg2Rad; float f = ang < 1e-6f ? 1 : Math.Min(1, maxRad / ang);
    var dir = Quaternion.SlerpUnclamped(Quaternion.identity, Quaternion.FromToRotation(c, t), f) * c;
    return dir.normalized * Mathf.MoveTowards(lc, lt, maxMag); }
  public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float st, float maxSpeed = float.PositiveInfinity) => SmoothDamp(c, t, ref v, st, maxSpeed, Time.deltaTime);
  public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float st, float maxSpeed, float dt) {
    float vx = v.x, vy = v.y, vz = v.z;
    var r = new Vector3(Mathf.SmoothDamp(c.x, t.x, ref vx, st, maxSpeed, dt), Mathf.SmoothDamp(c.y, t.y, ref vy, st, maxSpeed, dt), Mathf.SmoothDamp(c.z, t.z, ref vz, st, maxSpeed, dt));
    v = new Vector3(vx, vy, vz); return r; }
  public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
  public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
  public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
  public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
  public static Vector3 Project(Vector3 v, Vector3 n) { float d = Dot(n, n); return d < 1e-15f ? zero : n * Dot(v, n) / d; }
  public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - Project(v, n);
  public static Vector3 Reflect(Vector3 d, Vector3 n) => d - 2f * Dot(n, d) * n;
  public static void OrthoNormalize(ref Vector3 n, ref Vector3 t) { n = n.normalized; t = ProjectOnPlane(t, n).normalized; }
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
  public float sqrMagnitude => x * x + y * y + z * z + w * w; public float magnitude => (float)Math.Sqrt(sqrMagnitude);
  public Vector4 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
  public void Set(float a, float b, float c, float d) { x = a; y = b; z = c; w = d; }
  public static float Dot(Vector4 a, Vector4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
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
  public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity;
  public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
  public static readonly float Epsilon = float.Epsilon;
  public static float Sin(float f) => (float)Math.Sin(f); public static float Cos(float f) => (float)Math.Cos(f); public static float Tan(float f) => (float)Math.Tan(f);
  public static float Asin(float f) => (float)Math.Asin(f); public static float Acos(float f) => (float)Math.Acos(f); public static float Atan(float f) => (float)Math.Atan(f);
  public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
  public static float Sqrt(float f) => (float)Math.Sqrt(f); public static float Abs(float f) => Math.Abs(f); public static int Abs(int v) => Math.Abs(v);
  public static float Min(float a, float b) => a < b ? a : b; public static float Max(float a, float b) => a > b ? a : b;
  public static int Min(int a, int b) => a < b ? a : b; public static int Max(int a, int b) => a > b ? a : b;
  public static float Min(params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f < m) m = f; return m; }
  public static float Max(params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f > m) m = f; return m; }
  public static int Min(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f < m) m = f; return m; }
  public static int Max(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f > m) m = f; return m; }
  public static float Pow(float f, float p) => (float)Math.Pow(f, p); public static float Exp(float p) => (float)Math.Exp(p);
  public static float Log(float f, float b) => (float)Math.Log(f, b); public static float Log(float f) => (float)Math.Log(f); public static float Log10(float f) => (float)Math.Log10(f);
  public static float Ceil(float f) => (float)Math.Ceiling(f); public static float Floor(float f) => (float)Math.Floor(f); public static float Round(float f) => (float)Math.Round(f);
  public static int CeilToInt(float f) => (int)Math.Ceiling(f); public static int FloorToInt(float f) => (int)Math.Floor(f); public static int RoundToInt(float f) => (int)Math.Round(f);
  public static float Sign(float f) => f >= 0f ? 1f : -1f;
  public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
  public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
  public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
  public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
  public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
  public static float LerpAngle(float a, float b, float t) { float d = Repeat(b - a, 360); if (d > 180) d -= 360; return a + d * Clamp01(t); }
  public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
  public static float MoveTowards(float c, float t, float d) => Math.Abs(t - c) <= d ? t : c + Sign(t - c) * d;
  public static float MoveTowardsAngle(float c, float t, float d) { float da = DeltaAngle(c, t); if (-d < da && da < d) return t; return MoveTowards(c, c + da, d); }
  public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
  public static float SmoothDamp(float c, float t, ref float v, float st, float maxSpeed = Infinity) => SmoothDamp(c, t, ref v, st, maxSpeed, Time.deltaTime);
  public static float SmoothDamp(float c, float t, ref float v, float st, float maxSpeed, float dt) {
    st = Max(0.0001f, st); float o = 2f / st, x = o * dt, e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
    float ch = c - t, orig = t, maxCh = maxSpeed * st; ch = Clamp(ch, -maxCh, maxCh); t = c - ch;
    float tmp = (v + o * ch) * dt; v = (v - o * tmp) * e; float r = t + (ch + tmp) * e;
    if (orig - c > 0f == r > orig) { r = orig; v = (r - orig) / dt; } return r; }
  public static float SmoothDampAngle(float c, float t, ref float v, float st, float maxSpeed = Infinity) => SmoothDamp(c, c + DeltaAngle(c, t), ref v, st, maxSpeed, Time.deltaTime);
  public static float Repeat(float t, float len) => Clamp(t - Floor(t / len) * len, 0f, len);
  public static float PingPong(float t, float len) { t = Repeat(t, len * 2f); return len - Abs(t - len); }
  public static float DeltaAngle(float c, float t) { float d = Repeat(t - c, 360f); if (d > 180f) d -= 360f; return d; }
  public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
  public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;
  public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
  public static int ClosestPowerOfTwo(int v) { int n = NextPowerOfTwo(v), p = n >> 1; return v - p < n - v ? Math.Max(p, 1) : n; }
  public static float GammaToLinearSpace(float v) => v <= 0.04045f ? v / 12.92f : Pow((v + 0.055f) / 1.055f, 2.4f);
  public static float LinearToGammaSpace(float v) => v <= 0.0031308f ? v * 12.92f : 1.055f * Pow(v, 1f / 2.4f) - 0.055f;
  public static float PerlinNoise(float x, float y) {
    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
    static float Grad(int h, float x, float y) { switch (h & 3) { case 0: return x + y; case 1: return -x + y; case 2: return x - y; default: return -x - y; } }
    static int P(int i) { unchecked { uint h = (uint)i * 2654435761u; h ^= h >> 15; h *= 2246822519u; h ^= h >> 13; return (int)(h & 255); } }
    int xi = FloorToInt(x), yi = FloorToInt(y); float xf = x - xi, yf = y - yi, u = Fade(xf), w = Fade(yf);
    float a = LerpUnclamped(Grad(P(P(xi) + yi), xf, yf), Grad(P(P(xi + 1) + yi), xf - 1, yf), u);
    float b = LerpUnclamped(Grad(P(P(xi) + yi + 1), xf, yf - 1), Grad(P(P(xi + 1) + yi + 1), xf - 1, yf - 1), u);
    return Clamp01((LerpUnclamped(a, b, w) + 1f) * 0.5f); }
}
}

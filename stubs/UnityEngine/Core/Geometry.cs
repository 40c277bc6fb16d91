// Stand-in for the engine's geometry types (UnityEngine.Quaternion, Matrix4x4, Rect, Bounds, Plane, Ray, Random).
using System;
namespace UnityEngine {
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Quaternion : IEquatable<Quaternion> {
  public float x, y, z, w;
  public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  public static Quaternion identity => new Quaternion(0, 0, 0, 1);
  public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
    l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y, l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
    l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x, l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
  public static Vector3 operator *(Quaternion q, Vector3 p) {
    float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f, xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2, wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
    return new Vector3((1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z, (xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z, (xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z); }
  public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
  public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
  public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
  public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n > 0 ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
  public static Quaternion Normalize(Quaternion q) { float m = (float)Math.Sqrt(Dot(q, q)); return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m); }
  public Quaternion normalized => Normalize(this);
  public static float Angle(Quaternion a, Quaternion b) { float d = Math.Min(Math.Abs(Dot(a, b)), 1f); return d > 0.999999f ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg; }
  public static Quaternion AngleAxis(float angle, Vector3 axis) {
    axis = axis.normalized; float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
    return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h)); }
  // The engine applies Euler angles in Z, X, Y order (yaw last).
  public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
  public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
  public Vector3 eulerAngles {
    get {
      double x = this.x, y = this.y, z = this.z, w = this.w, sinx = 2 * (w * x - y * z), ex, ey, ez;
      if (Math.Abs(sinx) > 0.999999) { ex = Math.Sign(sinx) * Math.PI / 2; ey = Math.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z)); ez = 0; }
      else { ex = Math.Asin(sinx); ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y)); ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z)); }
      return new Vector3(Mathf.Repeat((float)(ex * 180 / Math.PI), 360), Mathf.Repeat((float)(ey * 180 / Math.PI), 360), Mathf.Repeat((float)(ez * 180 / Math.PI), 360)); }
    set => this = Euler(value); }
  public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
    from = from.normalized; to = to.normalized; float d = Vector3.Dot(from, to);
    if (d < -0.999999f) { var ax = Vector3.Cross(Vector3.right, from); if (ax.sqrMagnitude < 1e-6f) ax = Vector3.Cross(Vector3.up, from); return AngleAxis(180, ax); }
    var c = Vector3.Cross(from, to); return Normalize(new Quaternion(c.x, c.y, c.z, 1 + d)); }
  public void SetFromToRotation(Vector3 a, Vector3 b) => this = FromToRotation(a, b);
  public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
  public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
    // A zero forward vector quietly gives identity here; Unity gives identity too but also logs
    // that the look rotation viewing vector is zero.
    forward = forward.normalized; if (forward.sqrMagnitude < 1e-10f) return identity;
    var right = Vector3.Cross(up.normalized, forward); if (right.sqrMagnitude < 1e-6f) return FromToRotation(Vector3.forward, forward);
    right = right.normalized; var u = Vector3.Cross(forward, right);
    float m00 = right.x, m01 = u.x, m02 = forward.x, m10 = right.y, m11 = u.y, m12 = forward.y, m20 = right.z, m21 = u.z, m22 = forward.z;
    return FromMatrix(m00, m01, m02, m10, m11, m12, m20, m21, m22); }
  public void SetLookRotation(Vector3 f) => this = LookRotation(f, Vector3.up);
  internal static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22) {
    float t = m00 + m11 + m22; Quaternion q;
    if (t > 0) { float s = (float)Math.Sqrt(t + 1) * 2; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
    else if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
    else if (m11 > m22) { float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
    else { float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
    return Normalize(q); }
  public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
    float d = Dot(a, b); if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
    if (d > 0.9995f) return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
    float th = (float)Math.Acos(d), s = (float)Math.Sin(th), wa = (float)Math.Sin((1 - t) * th) / s, wb = (float)Math.Sin(t * th) / s;
    return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb); }
  public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
  public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDeg) { float a = Angle(from, to); return a == 0f ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDeg / a)); }
  public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
  public override bool Equals(object o) => o is Quaternion q && Equals(q);
  public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
  public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
}

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Matrix4x4 : IEquatable<Matrix4x4> {
  public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
  public float this[int r, int c] { get => this[r + c * 4]; set => this[r + c * 4] = value; }
  public float this[int i] {
    get => i switch { 0 => m00, 1 => m10, 2 => m20, 3 => m30, 4 => m01, 5 => m11, 6 => m21, 7 => m31, 8 => m02, 9 => m12, 10 => m22, 11 => m32, 12 => m03, 13 => m13, 14 => m23, 15 => m33, _ => throw new IndexOutOfRangeException() };
    set { switch (i) { case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break; case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
      case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break; case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break; default: throw new IndexOutOfRangeException(); } } }
  public static Matrix4x4 zero => default;
  public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
  public Vector4 GetRow(int i) => new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
  public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
    var r = new Matrix4x4();
    for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
    return r; }
  public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(
    m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w, m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
    m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w, m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
  public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
  public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);
  public Vector3 MultiplyPoint(Vector3 p) { var v = this * new Vector4(p.x, p.y, p.z, 1); return new Vector3(v.x, v.y, v.z) / v.w; }
  public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
  public Vector3 MultiplyVector(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z, m10 * p.x + m11 * p.y + m12 * p.z, m20 * p.x + m21 * p.y + m22 * p.z);
  public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1 };
  public static Matrix4x4 Rotate(Quaternion q) {
    float x = q.x * 2, y = q.y * 2, z = q.z * 2, xx = q.x * x, yy = q.y * y, zz = q.z * z, xy = q.x * y, xz = q.x * z, yz = q.y * z, wx = q.w * x, wy = q.w * y, wz = q.w * z;
    return new Matrix4x4 { m00 = 1 - (yy + zz), m10 = xy + wz, m20 = xz - wy, m01 = xy - wz, m11 = 1 - (xx + zz), m21 = yz + wx, m02 = xz + wy, m12 = yz - wx, m22 = 1 - (xx + yy), m33 = 1 }; }
  public static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s) { var m = Rotate(q);
    m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x; m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y; m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
    m.m03 = t.x; m.m13 = t.y; m.m23 = t.z; return m; }
  public static Matrix4x4 Ortho(float l, float r, float b, float t, float n, float f) => new Matrix4x4 {
    m00 = 2 / (r - l), m11 = 2 / (t - b), m22 = -2 / (f - n), m03 = -(r + l) / (r - l), m13 = -(t + b) / (t - b), m23 = -(f + n) / (f - n), m33 = 1 };
  static float Det(Matrix4x4 m) { float d = 0; for (int c = 0; c < 4; c++) d += (c % 2 == 0 ? 1 : -1) * m[0, c] * Minor(m, 0, c); return d; }
  static float Minor(Matrix4x4 m, int r, int c) { var a = new float[9]; int k = 0;
    for (int i = 0; i < 4; i++) if (i != r) for (int j = 0; j < 4; j++) if (j != c) a[k++] = m[i, j];
    return a[0] * (a[4] * a[8] - a[5] * a[7]) - a[1] * (a[3] * a[8] - a[5] * a[6]) + a[2] * (a[3] * a[7] - a[4] * a[6]); }
  public Matrix4x4 inverse { get { float d = Det(this); if (Math.Abs(d) < 1e-20f) return zero; var r = new Matrix4x4();
    for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[j, i] = ((i + j) % 2 == 0 ? 1 : -1) * Minor(this, i, j) / d; return r; } }
  public bool Equals(Matrix4x4 o) { for (int i = 0; i < 16; i++) if (this[i] != o[i]) return false; return true; }
  public override bool Equals(object o) => o is Matrix4x4 m && Equals(m);
  public override int GetHashCode() { int h = 0; for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode(); return h; }
  public override string ToString() => $"{m00:F5}\t{m01:F5}\t{m02:F5}\t{m03:F5}\n{m10:F5}\t{m11:F5}\t{m12:F5}\t{m13:F5}\n{m20:F5}\t{m21:F5}\t{m22:F5}\t{m23:F5}\n{m30:F5}\t{m31:F5}\t{m32:F5}\t{m33:F5}\n";
}

public struct Rect : IEquatable<Rect> {
  float m_x, m_y, m_w, m_h;
  public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
  public Rect(Vector2 pos, Vector2 size) : this(pos.x, pos.y, size.x, size.y) { }
  public Rect(Rect r) : this(r.x, r.y, r.width, r.height) { }
  public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
  public float x { get => m_x; set => m_x = value; } public float y { get => m_y; set => m_y = value; }
  public float width { get => m_w; set => m_w = value; } public float height { get => m_h; set => m_h = value; }
  public Vector2 position { get => new Vector2(m_x, m_y); set { m_x = value.x; m_y = value.y; } }
  public Vector2 size { get => new Vector2(m_w, m_h); set { m_w = value.x; m_h = value.y; } }
  public Vector2 center { get => new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
  public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
  public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
  /// <summary>
  /// For a negative width this getter returns the smaller of x and x + width, and xMax returns the
  /// larger, so min, max and Contains treat a flipped rect as its normal area; in Unity xMin is
  /// just x and xMax is x + width, so a flipped rect contains nothing.
  /// </summary>
  public float xMin { get => Math.Min(m_x, m_x + m_w); set { float o = xMax; m_x = value; m_w = o - m_x; } }
  public float yMin { get => Math.Min(m_y, m_y + m_h); set { float o = yMax; m_y = value; m_h = o - m_y; } }
  public float xMax { get => Math.Max(m_x, m_x + m_w); set => m_w = value - m_x; }
  public float yMax { get => Math.Max(m_y, m_y + m_h); set => m_h = value - m_y; }
  public void Set(float x, float y, float w, float h) { m_x = x; m_y = y; m_w = w; m_h = h; }
  public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
  public bool Contains(Vector3 p) => Contains((Vector2)p);
  public static bool operator ==(Rect a, Rect b) => a.Equals(b); public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
  public bool Equals(Rect o) => m_x == o.m_x && m_y == o.m_y && m_w == o.m_w && m_h == o.m_h;
  public override bool Equals(object o) => o is Rect r && Equals(r);
  public override int GetHashCode() => HashCode.Combine(m_x, m_y, m_w, m_h);
  public override string ToString() => $"(x:{m_x:F2}, y:{m_y:F2}, width:{m_w:F2}, height:{m_h:F2})";
}

public struct Bounds : IEquatable<Bounds> {
  Vector3 m_center, m_extents;
  public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }
  public Vector3 center { get => m_center; set => m_center = value; }
  public Vector3 extents { get => m_extents; set => m_extents = value; }
  public Vector3 size { get => m_extents * 2f; set => m_extents = value * 0.5f; }
  public Vector3 min { get => m_center - m_extents; set => SetMinMax(value, max); }
  public Vector3 max { get => m_center + m_extents; set => SetMinMax(min, value); }
  public void SetMinMax(Vector3 mn, Vector3 mx) { m_extents = (mx - mn) * 0.5f; m_center = mn + m_extents; }
  public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
  public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
  public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
  public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
  public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
  public bool IntersectRay(Ray r) => IntersectRay(r, out _);
  public bool IntersectRay(Ray r, out float dist) {
    float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; var a = min; var b = max; dist = 0;
    for (int i = 0; i < 3; i++) { float o = r.origin[i], d = r.direction[i];
      if (Math.Abs(d) < 1e-12f) { if (o < a[i] || o > b[i]) return false; continue; }
      float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d; if (t1 > t2) (t1, t2) = (t2, t1); tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2); if (tmin > tmax) return false; }
    if (tmax < 0) return false; dist = tmin < 0 ? 0 : tmin; return true; }
  public static bool operator ==(Bounds a, Bounds b) => a.m_center == b.m_center && a.m_extents == b.m_extents;
  public static bool operator !=(Bounds a, Bounds b) => !(a == b);
  public bool Equals(Bounds o) => m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
  public override bool Equals(object o) => o is Bounds b && Equals(b);
  public override int GetHashCode() => m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);
  public override string ToString() => $"Center: {m_center}, Extents: {m_extents}";
}

public struct Ray {
  Vector3 m_origin, m_dir;
  public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_dir = direction.normalized; }
  public Vector3 origin { get => m_origin; set => m_origin = value; }
  public Vector3 direction { get => m_dir; set => m_dir = value.normalized; }
  public Vector3 GetPoint(float d) => m_origin + m_dir * d;
  public override string ToString() => $"Origin: {m_origin}, Dir: {m_dir}";
}

public struct Plane {
  Vector3 m_normal; float m_distance;
  public Plane(Vector3 inNormal, Vector3 inPoint) { m_normal = inNormal.normalized; m_distance = -Vector3.Dot(m_normal, inPoint); }
  public Plane(Vector3 inNormal, float d) { m_normal = inNormal.normalized; m_distance = d; }
  public float distance { get => m_distance; set => m_distance = value; }
  public bool Raycast(Ray ray, out float enter) {
    float vd = Vector3.Dot(ray.direction, m_normal), nd = -Vector3.Dot(ray.origin, m_normal) - m_distance;
    if (Mathf.Approximately(vd, 0f)) { enter = 0f; return false; }
    enter = nd / vd; return enter > 0f; }
}

public static class Random {
  public struct State { internal uint s0, s1, s2, s3; }
  /// <summary>
  /// Seeded once from Environment.TickCount, with no InitState method or state property, so
  /// sequences can't be reseeded or saved and restored as Unity's Random allows.
  /// </summary>
  static State s_state = Seed(Environment.TickCount);
  static State Seed(int seed) { uint s = (uint)seed; var st = new State(); st.s0 = s; st.s1 = st.s0 * 1812433253u + 1; st.s2 = st.s1 * 1812433253u + 1; st.s3 = st.s2 * 1812433253u + 1; return st; }
  static uint Next() { unchecked { uint t = s_state.s0 ^ (s_state.s0 << 11); s_state.s0 = s_state.s1; s_state.s1 = s_state.s2; s_state.s2 = s_state.s3; s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8); return s_state.s3; } }
  public static float value => (Next() & 0x7FFFFF) / 8388607f;
  public static float Range(float min, float max) => min + (max - min) * value;
  public static int Range(int min, int max) => min >= max ? min : min + (int)(Next() % (uint)(max - min));
  public static Vector2 insideUnitCircle { get { float a = value * Mathf.PI * 2, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
  public static Vector3 onUnitSphere { get { float z = Range(-1f, 1f), a = value * Mathf.PI * 2, r = Mathf.Sqrt(1 - z * z); return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z); } }
  public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
}
}

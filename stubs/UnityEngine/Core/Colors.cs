// Stand-in for the engine's colour types (UnityEngine.Color, Color32).
using System;
namespace UnityEngine {
/// <summary>
/// The Json.NET attribute limits serialization to the four public fields; Unity's own Color and
/// Color32 carry no Json.NET attribute.
/// </summary>
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Color : IEquatable<Color> {
  public float r, g, b, a;
  public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  public Color(float r, float g, float b) : this(r, g, b, 1f) { }
  public static Color red => new Color(1, 0, 0); public static Color green => new Color(0, 1, 0); public static Color blue => new Color(0, 0, 1);
  public static Color white => new Color(1, 1, 1); public static Color black => new Color(0, 0, 0); public static Color clear => new Color(0, 0, 0, 0);
  public static Color yellow => new Color(1, 0.921568632f, 0.0156862754f); public static Color cyan => new Color(0, 1, 1); public static Color magenta => new Color(1, 0, 1);
  public static Color gray => new Color(0.5f, 0.5f, 0.5f); public static Color grey => gray;
  public float maxColorComponent => Math.Max(Math.Max(r, g), b);
  public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return LerpUnclamped(x, y, t); }
  public static Color LerpUnclamped(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
  public static void RGBToHSV(Color c, out float H, out float S, out float V) {
    float max = c.maxColorComponent, min = Math.Min(Math.Min(c.r, c.g), c.b), d = max - min; V = max; S = max > 0 ? d / max : 0; H = 0;
    if (d > 0) { if (max == c.r) H = (c.g - c.b) / d; else if (max == c.g) H = 2 + (c.b - c.r) / d; else H = 4 + (c.r - c.g) / d; H /= 6; if (H < 0) H += 1; } }
  public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);
  public static Color HSVToRGB(float H, float S, float V, bool hdr) {
    if (S == 0) return new Color(V, V, V);
    float h = Mathf.Repeat(H, 1f) * 6f; int i = (int)Math.Floor(h); float f = h - i, p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
    Color c = i switch { 0 => new Color(V, t, p), 1 => new Color(q, V, p), 2 => new Color(p, V, t), 3 => new Color(p, q, V), 4 => new Color(t, p, V), _ => new Color(V, p, q) };
    if (!hdr) { c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b); } return c; }
  public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
  public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
  public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
  public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
  public static Color operator *(float d, Color x) => x * d;
  public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
  public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
  public static bool operator !=(Color x, Color y) => !(x == y);
  public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
  public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
  public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
  public override bool Equals(object o) => o is Color c && Equals(c);
  public override int GetHashCode() => ((Vector4)this).GetHashCode();
  public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)] public struct Color32 : IEquatable<Color32> {
  public byte r, g, b, a;
  public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
  public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
  public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
  public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
  public override bool Equals(object o) => o is Color32 c && Equals(c);
  public override int GetHashCode() => r | g << 8 | b << 16 | a << 24;
  public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
}
}

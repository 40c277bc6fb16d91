/*
 * A colour as hue, saturation and brightness (each 0..1) and alpha, converted from and to RGB.
 */
using UnityEngine;

namespace Game.UI
{
	public struct HSBColor
	{
		public float h, s, b, a;

		public HSBColor(float h, float s, float b, float a = 1f)
		{
			this.h = h;
			this.s = s;
			this.b = b;
			this.a = a;
		}

		public HSBColor(Color color)
		{
			float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
			float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
			float d = max - min;
			h = 0f;
			if (d > 0f)
			{
				// Hue is found in sixths of the circle from the largest channel, and 6 is added
				// when green is below blue so it stays positive: (1, 0, 0.5) gives d = 1, h = (0 -
				// 0.5) + 6 = 5.5, then 5.5 / 6 ≈ 0.917.
				if (max == color.r) h = (color.g - color.b) / d + (color.g < color.b ? 6f : 0f);
				else if (max == color.g) h = (color.b - color.r) / d + 2f;
				else h = (color.r - color.g) / d + 4f;
				h /= 6f;
			}
			s = max > 0f ? d / max : 0f;
			b = max;
			a = color.a;
		}

		public Color ToColor()
		{
			// With no saturation the colour is grey and the hue is ignored.
			if (s <= 0f)
				return new Color(b, b, b, a);
			// Repeat wraps any hue into 0..1, so h = 1.2 gives hh = 1.2, sector 1.
			float hh = Mathf.Repeat(h, 1f) * 6f;
			int sector = (int)hh;
			float f = hh - sector;
			float p = b * (1f - s), q = b * (1f - s * f), t = b * (1f - s * (1f - f));
			switch (sector)
			{
				case 0: return new Color(b, t, p, a);
				case 1: return new Color(q, b, p, a);
				case 2: return new Color(p, b, t, a);
				case 3: return new Color(p, q, b, a);
				case 4: return new Color(t, p, b, a);
				default: return new Color(b, p, q, a);
			}
		}
	}
}

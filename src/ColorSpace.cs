/*
 * Converts between RGB and HSV with every HSV component in 0–1 and hue measured as a fraction of
 * the circle. The input alpha is ignored, and the output alpha is always 1.
 */
using UnityEngine;

public static class ColorSpace
{
	public static void HSVtoRGB(Vector3 colorHSV, out Color colorRGB)
	{
		float h = colorHSV.x;
		float s = colorHSV.y;
		float v = colorHSV.z;

		float r, g, b;

		// Zero saturation means grey, so hue is irrelevant.
		if (s == 0)
		{
			r = v;
			g = v;
			b = v;
		}
		else
		{
			// Hue × 6 selects one of six sectors. Example: h 0.5, s 1, v 1 gives sector 3, with sp
			// 0 and sp2 1, which yields (0, 1, 1).
			float h6 = (h * 6.0f) % 6.0f;
			float h6Floor = Mathf.Floor(h6);
			float sp = v * (1.0f - s);
			float sp2 = v * (1.0f - (s * (h6 - h6Floor)));
			float sp6 = v * (1.0f - (s * (1.0f - (h6 - h6Floor))));

			if (h6Floor == 0.0f)
			{
				r = v;
				g = sp6;
				b = sp;
			}
			else if (h6Floor == 1.0f)
			{
				r = sp2;
				g = v;
				b = sp;
			}
			else if (h6Floor == 2.0f)
			{
				r = sp;
				g = v;
				b = sp6;
			}
			else if (h6Floor == 3.0f)
			{
				r = sp;
				g = sp2;
				b = v;
			}
			else if (h6Floor == 4.0f)
			{
				r = sp6;
				g = sp;
				b = v;
			}
			else
			{
				r = v;
				g = sp;
				b = sp2;
			}
		}

		colorRGB.r = r;
		colorRGB.g = g;
		colorRGB.b = b;
		colorRGB.a = 1.0f;
	}

	public static void RGBtoHSV(Color colorRGB, out Vector3 colorHSV)
	{
		float red = colorRGB.r;
		float green = colorRGB.g;
		float blue = colorRGB.b;

		float min = Mathf.Min(red, Mathf.Min(green, blue));
		float max = Mathf.Max(red, Mathf.Max(green, blue));

		float chroma = max - min;

		float hue, sat;
		float value = max;

		if (chroma == 0.0f)
		{
			hue = 0.0f;
			sat = 0.0f;
		}
		else
		{
			float chromaOver2 = chroma / 2.0f;

			// These are per-channel distances from max scaled by chroma; their differences give
			// the hue offset inside the sector of the largest channel.
			float rh = ((max - red) / 6.0f + chromaOver2) / chroma;
			float rs = ((max - green) / 6.0f + chromaOver2) / chroma;
			float rv = ((max - blue) / 6.0f + chromaOver2) / chroma;

			sat = chroma / max;

			if (red == max)
			{
				hue = rv - rs;
			}
			else if (green == max)
			{
				hue = (1.0f / 3.0f) + rh - rv;
			}
			else
			{
				hue = (2.0f / 3.0f) + rs - rh;
			}

			// Wraps the hue back into the range 0 to 1.
			if (hue < 0.0f)
			{
				hue += 1.0f;
			}
			
			if (hue > 1.0f)
			{
				hue -= 1.0f;
			}
		}

		colorHSV.x = hue;
		colorHSV.y = sat;
		colorHSV.z = value;
	}
}

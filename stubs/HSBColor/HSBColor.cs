// Stand-in for the HSBColor helper: a colour as hue, saturation and brightness (HSV), each 0..1,
// with alpha; converts from and to RGB and blends.
using UnityEngine;

public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public static HSBColor FromColor(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float chroma = max - min;
		float hue = 0f;
		if (chroma > 0f)
		{
			// Sextant of the colour wheel: red at 0, green at 2, blue at 4.
			if (max == color.r)
				hue = (color.g - color.b) / chroma;
			else if (max == color.g)
				hue = 2f + (color.b - color.r) / chroma;
			else
				hue = 4f + (color.r - color.g) / chroma;
			hue /= 6f;
			if (hue < 0f)
				hue += 1f;
		}
		return new HSBColor(hue, max > 0f ? chroma / max : 0f, max, color.a);
	}

	public Color ToColor()
	{
		float chroma = b * s;
		float sector = (h - Mathf.Floor(h)) * 6f;
		float x = chroma * (1f - Mathf.Abs(sector % 2f - 1f));
		float r = 0f, g = 0f, bl = 0f;
		switch ((int)sector % 6)
		{
			case 0: r = chroma; g = x; break;
			case 1: r = x; g = chroma; break;
			case 2: g = chroma; bl = x; break;
			case 3: g = x; bl = chroma; break;
			case 4: r = x; bl = chroma; break;
			default: r = chroma; bl = x; break;
		}
		float m = b - chroma;
		return new Color(r + m, g + m, bl + m, a);
	}

	// Hue goes the short way round the wheel; a grey or black end has no hue of its own, so the other
	// end's hue (and, for black, saturation) is kept.
	public static HSBColor Lerp(HSBColor from, HSBColor to, float t)
	{
		float hue, sat;
		if (from.b == 0f || to.b == 0f)
		{
			HSBColor lit = from.b == 0f ? to : from;
			hue = lit.h;
			sat = lit.s;
		}
		else
		{
			if (from.s == 0f)
				hue = to.h;
			else if (to.s == 0f)
				hue = from.h;
			else
			{
				float delta = to.h - from.h;
				delta -= Mathf.Floor(delta + 0.5f);
				hue = from.h + delta * t;
				hue -= Mathf.Floor(hue);
			}
			sat = Mathf.Lerp(from.s, to.s, t);
		}
		return new HSBColor(hue, sat, Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
	}
}

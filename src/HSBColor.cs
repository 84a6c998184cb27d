using UnityEngine;

/// <summary>
/// A colour as hue, saturation, brightness and alpha, each 0 to 1, so that colours can be mixed
/// around the colour wheel rather than through grey.
/// </summary>
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a) {
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public static HSBColor FromColor(Color color) {
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float delta = max - min;

		float hue = 0f;
		if(delta > 0f) {
			if(max == color.r) {
				hue = (color.g - color.b) / delta;
			} else if(max == color.g) {
				hue = (color.b - color.r) / delta + 2f;
			} else {
				hue = (color.r - color.g) / delta + 4f;
			}
			hue /= 6f;
			if(hue < 0f) hue += 1f;
		}
		return new HSBColor(hue, max > 0f ? delta / max : 0f, max, color.a);
	}

	public Color ToColor() {
		float hue = (h - Mathf.Floor(h)) * 6f;
		int sector = Mathf.FloorToInt(hue) % 6;
		float f = hue - Mathf.Floor(hue);
		float p = b * (1f - s);
		float q = b * (1f - s * f);
		float t = b * (1f - s * (1f - f));
		switch(sector) {
			case 0: return new Color(b, t, p, a);
			case 1: return new Color(q, b, p, a);
			case 2: return new Color(p, b, t, a);
			case 3: return new Color(p, q, b, a);
			case 4: return new Color(t, p, b, a);
			default: return new Color(b, p, q, a);
		}
	}

	/// <summary>
	/// Hue turns the short way round the wheel. A colour with no hue of its own (grey, black or
	/// white) takes the other's hue, so mixing toward white or black does not swing the hue.
	/// </summary>
	public static HSBColor Lerp(HSBColor from, HSBColor to, float t) {
		t = Mathf.Clamp01(t);
		float hue;
		if(from.s == 0f || from.b == 0f) {
			hue = to.h;
		} else if(to.s == 0f || to.b == 0f) {
			hue = from.h;
		} else {
			float diff = to.h - from.h;
			if(diff > 0.5f) diff -= 1f;
			else if(diff < -0.5f) diff += 1f;
			hue = from.h + diff * t;
			hue -= Mathf.Floor(hue);
		}
		return new HSBColor(hue, Mathf.Lerp(from.s, to.s, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
	}
}

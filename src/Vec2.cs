using UnityEngine;

/// <summary>
/// Small Vector2 helpers.
/// </summary>
public static class Vec2
{
	public static Vector2 New(Vector3 v) {
		return new Vector2(v.x, v.y);
	}

	/// <summary>
	/// Each component drawn apart between min and max.
	/// </summary>
	public static Vector2 RandomRange(float min, float max) {
		return new Vector2(Random.Range(min, max), Random.Range(min, max));
	}

	/// <summary>
	/// A random direction with a length between inner and outer.
	/// </summary>
	public static Vector2 RandomRangeDonut(float outer, float inner) {
		float angle = Random.Range(0f, Mathf.PI * 2f);
		float length = Random.Range(inner, outer);
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * length;
	}

	/// <summary>
	/// Turns v counterclockwise by the given degrees.
	/// </summary>
	public static void Rotate(ref Vector2 v, float degrees) {
		float rad = degrees * Mathf.Deg2Rad;
		float cos = Mathf.Cos(rad);
		float sin = Mathf.Sin(rad);
		v = new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
	}
}

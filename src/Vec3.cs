using UnityEngine;

/// <summary>
/// Small Vector3 helpers.
/// </summary>
public static class Vec3
{
	public static Vector3 New(Vector2 v, float z) {
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 Uniform(float f) {
		return new Vector3(f, f, f);
	}

	/// <summary>
	/// Component by component product.
	/// </summary>
	public static Vector3 UnitaryMul(Vector3 a, Vector3 b) {
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}
}

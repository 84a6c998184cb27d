using UnityEngine;

/// <summary>
/// Draws a food's shadow as DrinkingShadow does the glass's: FoodController.ShadowMesh stretched
/// from above the food down past the surface below it (layer 13), fading with distance.
/// </summary>
public class FoodShadow : MonoBehaviour {
	private Material mat;
	private Color orgColor;

	public void Render(ref Bounds AABB) {
		FoodController fc = FoodController.Instance;
		if (mat == null) {
			mat = new Material(fc.ShadowMaterial);
			orgColor = mat.color;
		}
		Transform trans = transform;
		Vector3 pos = trans.TransformPoint(AABB.center);

		RaycastHit hit;
		if (!Physics.Raycast(pos, Vector3.down, out hit, 1000, 1 << 13)) {
			return;
		}
		Color color = orgColor;
		color.a = orgColor.a * Mathf.Clamp01(1f - ((hit.distance + 4f) / ToolRootController.Instance.ShadowDistance));
		if (color.a == 0f) {
			return;
		}

		// Width on screen: the x span of the bounds' four corners as the food is turned.
		Vector3 min = AABB.min, max = AABB.max;
		float left = float.MaxValue, right = float.MinValue;
		for (int i = 0; i < 4; i++) {
			float x = trans.TransformPoint(new Vector3(i < 2 ? min.x : max.x, i % 2 == 0 ? min.y : max.y, 0)).x;
			left = Mathf.Min(left, x);
			right = Mathf.Max(right, x);
		}

		pos.y += 2f;
		Vector3 size = new Vector3((right - left) * 1.5f, hit.distance + 4f, AABB.size.z * 0.75f);
		mat.color = color;
		Graphics.DrawMesh(fc.ShadowMesh, Matrix4x4.TRS(pos, Quaternion.identity, size), mat, fc.FoodLayer, GameCamera.Instance.camera);
	}
}

using UnityEngine;
using NativeBox2D;

/// <summary>
/// The root piece's physics shape: one polygon fixture per hull triangle, at Scale, on the
/// object's body. Start runs once (FoodGameObject.Init and FoodDrag call it too).
/// </summary>
public class FoodShape : B2DShape {
	[HideInInspector]
	public Vector2[] shapeTriangles;
	[HideInInspector]
	public Vector3 Scale = Vector3.one;
	[HideInInspector]
	public int FixtureCount;

	public override void Start() {
		if (made) {
			return;
		}
		made = true;
		Vector2[] triangles = new Vector2[shapeTriangles.Length];
		for (int i = 0; i < triangles.Length; i++) {
			triangles[i] = new Vector2(shapeTriangles[i].x * Scale.x, shapeTriangles[i].y * Scale.y);
		}
		ShapeDef def = MakeShapeDef();
		// The same tool-wide friction as the joined pieces get in FoodGameObject.InitAttachments.
		def.friction *= ToolRootController.Instance.FrictionMultiplier;
		FixtureCount = B2D.AddTriangleFixtures(GetComponent<B2DBody>().body, def, ref triangles[0], triangles.Length);
	}

	/// <summary>
	/// For a body that already has its fixtures: Start then makes none.
	/// </summary>
	public void StartFromB2D() {
		made = true;
	}

	public void MakeSensor() {
		B2D.SetSensor(GetComponent<B2DBody>().body, true);
	}
}

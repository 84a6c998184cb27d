using UnityEngine;

/// <summary>
/// Sits on the root of each tool and holds the tool's settings for the food and the other
/// controllers. The loaded tool's is the Instance.
/// </summary>
public class ToolRootController : SingleBehaviour<ToolRootController>
{
	public ToolType ToolType;

	// Food handling
	public bool AllowFoodDrag = true;
	public bool AllowFoodInnerCollision;
	public bool AttachingFoodEnabled;
	public bool AllowLiftOffset;
	public bool AllowFoodSmoke;
	public bool AbsorbExtraFoodPieces;
	/// <summary>
	/// How many food origins the tool holds before the oldest drop or go to the tray.
	/// </summary>
	public int MaxFoodOriginsOnTool = 10;
	public bool CountFoodOriginsPerSeparate;
	public float FrictionMultiplier = 1f;
	/// <summary>
	/// The z of the plane the food moves in, where touches are projected.
	/// </summary>
	public float GroundDepth;

	// Rendering
	public bool RenderFoodBacks;
	public bool ToolAllowShadows;
	public float ShadowDistance = 20f;

	/// <summary>
	/// How far the camera moves in y while the tray is open.
	/// </summary>
	public float TrayCameraOffset;

	// Air friction: velocities ease toward zero and snap to it below the thresholds.
	public bool UseAirFriction;
	public float airFriction;
	public float airFrictionThreshold;
	public float airRotationFriction;
	public float airRotationFrictionThreshold;

	/// <summary>
	/// Where food brought in by the tool loader appears (world space), spread along FoodSpawnLine
	/// around it.
	/// </summary>
	public Vector3 FoodSpawnPosition;
	public Vector3 FoodSpawnLine = new Vector3(10f, 0f, 0f);
}

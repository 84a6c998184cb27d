/*
 * A ScriptableObject asset that holds the per-food data: textures for each cooking state, colours
 * for boiled, sliced and liquid variants, display and hull meshes, squishiness, and trash
 * settings.
 */
using Assets.Scripts.PMode;
using UnityEngine;

public class FoodBlueprint : ScriptableObject {
	public ProxyTexture Texture;
	public ProxyTexture BakedTexture;
	public ProxyTexture FryedTexture;
	public ProxyTexture DeepFryedTexture;

	public Color BoiledColor;

	public float RimThreshold = 1.2f;
	public float RimStrength = -0.2f;

	/// <summary>
	/// These initialisers only fill newly created assets. Values saved in an existing asset
	/// override them.
	/// </summary>
	public Color BoilColor = Color.white;
	public Color SliceColor = Color.white;
	public Color SliceBoiledColor = Color.white;
	public Color SliceFryedColor = Color.red;
	public Color SliceBakedColor = Color.yellow;
	public Color SliceDeepFryedColor = Color.magenta;
	public Color LiquidColor = Color.cyan;
	public Color LiquidBoiledColor = Color.white;
	public Color LiquidFryedColor = Color.red;
	public Color LiquidBakedColor = Color.yellow;
	public Color LiquidDeepFryedColor = Color.magenta;

	public Mesh DisplayMesh;
	public Mesh HullMesh;

	public float Squishiness;
	public float PhysicalSquishiness;

	public float Fartability;

	public bool TrashObject;
	public bool InnerTrash;
	public Vector3 TrashOriginOffset;
	/// <summary>
	/// Other blueprints listed on this asset, one for each trash piece.
	/// </summary>
	public FoodBlueprint[] TrashBlueprints;
	public bool BoilColorless;

	public bool UseComplexSlice;
	public bool UseComplexLiquid;

	public Vector2 VerticalInsideOffset;
	public Vector2 VerticalInsideOffsetSize;
	public Vector2 HorizontalInsideOffset;
	public Vector2 HorizontalInsideOffsetSize;

	public FoodType Type;
}

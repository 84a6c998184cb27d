// The engine's part: the fridge and the shelf of the character view (see Scene.cs).
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The fridge on the left: closed at x = -20 (its right edge, FridgeHandle, shows at the
	/// view's left), it slides 17 to the right to open. Its spawners sit inside, one per blueprint,
	/// and a sausage (a mushroom in vegetarian mode).
	/// </summary>
	static void Fridge(GameObject tool)
	{
		GameObject fridge = Child(tool, "Fridge", -20, 5, 2);
		FridgeController controller = fridge.AddComponent<FridgeController>();
		Box(fridge, 16, 20, 4);
		Child(fridge, "FridgeHandle", 7.5f, 0, -2);
		controller.MaxScrollY = 10;
		controller.RubberCurve = Curve(0, 1);

		GameObject door = Child(fridge, "FridgeDoor", 8, 0, -2);
		controller.DoorTransform = door.transform;
		controller.FridgeDoor = Rend(door, "FridgeDoor");
		// Above the food in the fridge (from FoodController.RenderBase up), below food dragged out.
		controller.FridgeDoor.sharedMaterial.renderQueue = 2050;
		GameObject area = Child(fridge, "FridgeArea", 0, 0, -1);
		controller.FridgeArea = Box(area, 14, 18, 2);

		controller.FoodSpawnerRoot = Spawners(fridge, "FoodSpawnerRoot", Blueprint("Sausage", FoodType.SAUSAGE, 8));
		controller.VegFoodSpawnerRoot = Spawners(fridge, "VegFoodSpawnerRoot", Blueprint("Mushroom", FoodType.MUSHROOM, 5));
	}

	/// <summary>An inactive group (the fridge activates one) of a spawner per blueprint and one more.</summary>
	static GameObject Spawners(GameObject fridge, string name, FoodBlueprint extra)
	{
		GameObject root = Child(fridge, name);
		root.SetActive(false);
		for (int i = 0; i <= Blueprints.Length; i++) {
			FoodBlueprint blueprint = i < Blueprints.Length ? Blueprints[i] : extra;
			GameObject spawner = Child(root, "Fridge" + blueprint.name, -4 + 4 * (i % 3), 4 - 6 * (i % 2), -1);
			Box(spawner, 3, 3, 1);
			spawner.AddComponent<FridgeFoodSpawner>().Blueprint = blueprint;
		}
		return root;
	}

	/// <summary>
	/// The shelf on the right: closed at x = 18 (its left edge, ShelfHandle, shows at the view's
	/// right), it slides 12 to the left to open. It reaches past the view's right edge, so food
	/// held there stays over the open shelf.
	/// </summary>
	static void Shelf(GameObject tool)
	{
		GameObject shelf = Child(tool, "Shelf", 18, 7, 2);
		ShelfController controller = shelf.AddComponent<ShelfController>();
		Box(shelf, 32, 10, 4).center = new Vector3(8, 0, 0);
		Child(shelf, "ShelfHandle", -7.5f, 0, -2);
		controller.MaxDist = -12;
		controller.CameraScroll = 6;
		controller.ShelfLayer = ShelfLayer;
		controller.TouchDownToolCurve = Curve(0, 1);
		controller.ShelfArea = Box(Child(shelf, "ShelfArea", 0, 0, -1), 14, 8, 2);
		GameObject camera = Child(shelf, "ShelfCamera", -18, -2, -22);
		controller.ShelfCamera = camera.AddComponent<Camera>();
		controller.ShelfCamera.cullingMask = 1 << ShelfLayer;
	}
}

// The engine's part: the fridge and the shelf of the character view (see Scene.cs).
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The fridge on the left: closed at x = -20 (its right edge, FridgeHandle, shows at the
	/// view's left), it slides 17 to the right to open. Its spawners sit inside, one per blueprint.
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
		GameObject area = Child(fridge, "FridgeArea", 0, 0, -1);
		controller.FridgeArea = Box(area, 14, 18, 2);

		controller.FoodSpawnerRoot = Spawners(fridge, "FoodSpawnerRoot");
		controller.VegFoodSpawnerRoot = Spawners(fridge, "VegFoodSpawnerRoot");
	}

	/// <summary>An inactive group (the fridge activates one) of a spawner per blueprint.</summary>
	static GameObject Spawners(GameObject fridge, string name)
	{
		GameObject root = Child(fridge, name);
		root.SetActive(false);
		for (int i = 0; i < Blueprints.Length; i++) {
			GameObject spawner = Child(root, "Fridge" + Blueprints[i].name, -4 + 4 * i, 4 - 6 * (i % 2), -1);
			Box(spawner, 3, 3, 1);
			spawner.AddComponent<FridgeFoodSpawner>();
		}
		return root;
	}

	/// <summary>
	/// The shelf on the right: closed at x = 18 (its left edge, ShelfHandle, shows at the view's
	/// right), it slides 12 to the left to open.
	/// </summary>
	static void Shelf(GameObject tool)
	{
		GameObject shelf = Child(tool, "Shelf", 18, 7, 2);
		ShelfController controller = shelf.AddComponent<ShelfController>();
		Box(shelf, 16, 10, 4);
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

// The engine's part: the tray that the tray camera draws (see Scene.cs).
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The tray below the table, in front of it: open at y = -3 (z = -4), it hides 11 lower. Its
	/// plates and spots line up in the holders from the left.
	/// </summary>
	static void Tray()
	{
		GameObject tray = Root("Tray", 0, -3, -4);
		TrayController controller = tray.AddComponent<TrayController>();
		GameObject shelf = Child(tray, "TrayShelf");
		controller.TrayShelf = shelf.transform;
		controller.TrayCollider = Box(Child(shelf, "TrayCollider"), 34, 5, 1);
		GameObject holder = Child(shelf, "TrayStuffHolder", -12, 0, 0);
		controller.TrayStuffHolder = holder.transform;
		controller.PlateHolder = Child(holder, "PlateHolder").transform;
		controller.TempSpotHolder = Child(holder, "TempSpotHolder").transform;
		controller.ScreenLeftSide = Child(tray, "ScreenLeftSide", -14, 0, 0).transform;
		controller.FoodAbsorbCurve = Curve(0, 1);
		controller.RubberCurve = Curve(0, 1);
		controller.TrayLayer = TrayLayer;

		GameObject plate = Host.Prefab("Plate");
		plate.AddComponent<TrayPlate>();
		Box(plate, 7, 4, 1);
		Rend(plate, "Plate");
		Layer(plate, TrayLayer);
		controller.PlatePrefab = plate;

		GameObject spot = Host.Prefab("TempSpot");
		spot.AddComponent<TrayTemporarySpot>();
		Layer(spot, TrayLayer);
		controller.TempSpotPrefab = spot;

		GameObject food = Host.Prefab("TrayFood");
		food.AddComponent<TrayFood>();
		Rend(food, "TrayFood");
		Layer(food, TrayLayer);
		controller.TrayFoodPrefab = food;

		Layer(tray, TrayLayer);
	}
}

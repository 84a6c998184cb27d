// The engine's part: the tray that the tray camera draws (see Scene.cs).
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The tray below the table, in front of it: open at y = -3 (z = -4), it hides 11 lower. It is
	/// turned round (the tray scrolls its holder against the finger's x): its spots and plates line
	/// up from the right (the first at x = 10) toward the left, and a scroll brings the last ones in.
	/// </summary>
	static void Tray()
	{
		GameObject tray = Root("Tray", 0, -3, -4);
		tray.transform.localRotation = Quaternion.Euler(0, 180, 0);
		TrayController controller = tray.AddComponent<TrayController>();
		GameObject shelf = Child(tray, "TrayShelf");
		controller.TrayShelf = shelf.transform;
		controller.TrayCollider = Box(Child(shelf, "TrayCollider"), 34, 5, 1);
		GameObject holder = Child(shelf, "TrayStuffHolder", -10, 0, 0);
		controller.TrayStuffHolder = holder.transform;
		controller.PlateHolder = Child(holder, "PlateHolder").transform;
		controller.TempSpotHolder = Child(holder, "TempSpotHolder").transform;
		// Scrolled to its end, the tray's end reaches the screen's left side.
		controller.ScreenLeftSide = Child(tray, "ScreenLeftSide", 22, 0, 0).transform;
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
		Box(food, 4, 4, 1);
		Rend(food, "TrayFood");
		Layer(food, TrayLayer);
		controller.TrayFoodPrefab = food;

		Layer(tray, TrayLayer);
	}
}

// The tray: its plates, temp spots and tray foods.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every case starts a fresh run, often opens the tray with OpenTray, and places food with the
/// Table helpers before checking which spot holds which food.
/// </summary>
public class TrayTests
{
	static TrayController Tray { get { return TrayController.Instance; } }

	/// <summary>
	/// Taps the tray button after the scene settles, then waits a second so the tray has finished
	/// sliding up before the next step.
	/// </summary>
	static readonly string[] OpenTray = { "wait 0.5", "press 1 @TrayButton", "release 1", "wait 1" };

	/// <summary>The plates from the tray's start (the right) on.</summary>
	static TrayPlate[] Plates()
	{
		// Sorted by descending world x, so index 0 is the rightmost plate and each next index lies
		// further left.
		return UnityEngine.Object.FindObjectsOfType<TrayPlate>().OrderByDescending(p => p.transform.position.x).ToArray();
	}

	static string[] Foods(TraySpot spot)
	{
		// Names come in the spot's GetTrayFoods order, so array comparisons also check that order.
		return spot.GetTrayFoods().Select(f => f.Instance.OriginBlueprint.name).ToArray();
	}

	/// <summary>Drags the food from the table and lets it go at the world point.</summary>
	static string Drop(FoodGameObject food, Vector3 to)
	{
		string from = Table.At(food.transform.position);
		// Uses finger 2 and first moves one world unit straight up from the food before heading to
		// the target. It holds 0.3 s over the target, releases, waits 0.5 s, and returns the
		// output of those steps.
		return Play.More("press 2 " + from, "move 2 " + Table.At(food.transform.position + Vector3.up), "move 2 " + Table.At(to), "wait 0.3", "release 2", "wait 0.5");
	}

	[Fact]
	public void FoodHeldAtTheBottomOfTheScreenOpensTheTray()
	{
		Play.Run("wait 0.5", "press 1 @FridgeHandle", "release 1", "wait 1",
			"press 1 @FridgeTomato", "move 1 400 400", "move 1 500 300", "move 1 500 100", "wait 0.3");
		Assert.True(Tray.IsClosed);
		// Another 0.4 s, 0.7 s in all, opens the tray with its sound. The fridge the tomato came
		// from is closed in the same status.
		string output = Play.More("wait 0.4", "status");
		Assert.False(Tray.IsClosed);
		Assert.Contains("sound TrayOpen", output);
		Assert.Contains("fridge closed", output);
	}

	[Fact]
	public void TheTrayButtonOpensTheTrayAndATapOutsideClosesIt()
	{
		Play.Run("wait 0.5", "press 1 @TrayButton", "release 1", "wait 0.05", "press 1 512 600", "release 1");
		// Still sliding up: an outside tap does nothing yet.
		Assert.False(Tray.IsClosed);
		// A tap at y 150 lands on the tray, where the drag cases also press, so the tray stays
		// open; y 600 is outside it.
		Play.More("wait 1", "press 1 512 150", "release 1");
		Assert.False(Tray.IsClosed);
		string output = Play.More("press 1 512 600", "release 1");
		Assert.True(Tray.IsClosed);
		Assert.Contains("sound TrayClose", output);
		// Closing the tray shows the tray button again.
		Assert.True(GUIController.Instance.trayButton.gameObject.activeSelf);
	}

	[Fact]
	public void OpeningTheFridgeOrTheShelfClosesTheTray()
	{
		Play.Run(OpenTray);
		// The press alone, before its release, already closes the tray.
		Play.More("press 1 @FridgeHandle");
		Assert.True(Tray.IsClosed);
		Play.More("release 1", "wait 1", "press 1 @TrayButton", "release 1", "wait 1");
		Assert.False(Tray.IsClosed);
		Play.More("press 1 @ShelfHandle");
		Assert.True(Tray.IsClosed);
	}

	[Fact]
	public void ADragAcrossTheTrayScrollsItWithARubberBand()
	{
		Play.Run(OpenTray);
		Transform holder = Tray.TrayStuffHolder;
		float start = Plates()[0].transform.position.x;
		// Toward the start, the tray only stretches a little past its end and springs back.
		Play.More("press 1 600 150", "move 1 610 150", "move 1 100 150");
		Assert.InRange(Plates()[0].transform.position.x, start - 4f, start - 0.5f);
		Play.More("release 1", "wait 1");
		// After release the plate springs back to its start, to one decimal.
		Assert.Equal(start, Plates()[0].transform.position.x, 1);
		// The other way it follows the finger, to its other end.
		Play.More("press 1 100 150", "move 1 110 150", "move 1 400 150");
		// The other way, 290 pixels of movement carries the plate 5 to 15 units.
		Assert.InRange(Plates()[0].transform.position.x, start + 5f, start + 15f);
		Play.More("move 1 1020 150", "release 1", "wait 1");
		// Dragged to the screen's right edge, the holder settles at its other end, local x -29.
		Assert.Equal(-29f, holder.localPosition.x, 1);
	}

	[Fact]
	public void ASidewaysDragOnATrayFoodScrollsTheTrayUntilItGoesUp()
	{
		Play.Run(OpenTray);
		TrayFood food = Plates()[1].AddFood(Table.Whole(1));
		Play.More("wait 0.1");
		Vector3 p = food.transform.position;
		// Two sideways steps of 3 world units each keep the food Static, and the tray scrolls
		// instead, past -11.
		Play.More("press 1 " + Table.At(p), "move 1 " + Table.At(p + new Vector3(3, 0, 0)), "move 1 " + Table.At(p + new Vector3(6, 0, 0)), "wait 0.2");
		Assert.Equal(TrayFood.DraggedStates.Static, food.dragState);
		float scrolled = Tray.TrayStuffHolder.localPosition.x;
		Assert.True(scrolled < -11f);
		// Up: the food is lifted and the tray no longer follows the finger.
		Play.More("move 1 " + Table.At(p + new Vector3(6, 5, 0)), "move 1 " + Table.At(p + new Vector3(9, 5, 0)));
		Assert.Equal(TrayFood.DraggedStates.Dragged, food.dragState);
		// Once the food is lifted, a further 3 units sideways leaves the holder where it was.
		Assert.Equal(scrolled, Tray.TrayStuffHolder.localPosition.x, 1);
	}

	[Fact]
	public void FoodDroppedOnAPlateLandsThere()
	{
		Play.Run(OpenTray);
		FoodGameObject tomato = Table.Put(0, 0);
		Play.More("wait 0.5");
		FoodInstance instance = tomato.Instance;
		TrayPlate plate = Plates()[1];
		Drop(tomato, plate.transform.position);
		Assert.Equal(new[] { "Tomato" }, Foods(plate));
		// The same FoodInstance moves to the plate: the table and activeFood are emptied and the
		// tray counts one food.
		Assert.Same(instance, plate.GetTrayFoods()[0].Instance);
		Assert.Empty(FoodController.Instance.activeFood);
		Assert.Empty(FoodController.Instance.GetTableFood());
		Assert.Equal(1, Tray.FoodCount());
	}

	[Fact]
	public void SlicesOfOneFoodShareAPlateAndOtherFoodTakesTheNextFreeOne()
	{
		Play.Run(OpenTray);
		FoodGameObject tomato = Table.Put(-4, 0);
		FoodGameObject carrot = Table.Put(4, 1);
		Play.More("wait 0.5");
		// A vertical cut at x -4, where the tomato lies, from y 6 down to -2, leaves two pieces:
		// the old instance and the new one.
		NativeBox2D.FoodSlicerOutput cut = tomato.Instance.Cut(new Vector2(-4, 6), new Vector2(-4, -2), null);
		Assert.Equal(2, cut.CutCount);
		Play.More("wait 0.5");
		TrayPlate plate = Plates()[1];
		Drop(cut.oldFoodInstance.Object, plate.transform.position);
		Drop(cut.newFoodInstance.Object, plate.transform.position);
		// The carrot aimed at the same plate must go to a neighbour, and the next assertion
		// accepts either side.
		Drop(carrot, plate.transform.position);
		Assert.Equal(new[] { "Tomato", "Tomato" }, Foods(plate));
		// The closest free plate: the first or the third.
		Assert.Equal(new[] { "Carrot" }, Foods(Plates()[0]).Concat(Foods(Plates()[2])).ToArray());
	}

	[Fact]
	public void AWholeFoodOrAFullPlateSendsFoodToTheNextFreePlate()
	{
		Play.Run(OpenTray);
		TrayPlate[] plates = Plates();
		for (int i = 0; i < 15; i++) {
			// Fifteen slices built directly from the first blueprint, each with an empty mesh,
			// fill plate 0.
			FoodInstance slice = new FoodInstance(Scene.Blueprints[0], 999, true);
			slice.DisplayMesh = new Mesh();
			plates[0].AddFood(slice);
		}
		// Plate 1 gets a whole food, which takes no other food beside it.
		plates[1].AddFood(Table.Whole(0));
		FoodGameObject tomato = Table.Put(-4, 0);
		FoodGameObject whole = Table.Put(4, 0);
		Play.More("wait 0.5");
		NativeBox2D.FoodSlicerOutput cut = tomato.Instance.Cut(new Vector2(-4, 6), new Vector2(-4, -2), null);
		Play.More("wait 0.5");
		// A slice passes the full plate (15 slices) and the whole tomato for the next free one.
		Drop(cut.newFoodInstance.Object, plates[0].transform.position);
		Assert.Equal(15, plates[0].GetTrayFoods().Count);
		Assert.Single(plates[1].GetTrayFoods());
		// With plate 0 full and plate 1 holding a whole food, the slice lands on plate 2.
		Assert.Same(cut.newFoodInstance, plates[2].GetTrayFoods()[0].Instance);
		// A whole tomato shares with nothing, not even a whole tomato.
		Drop(whole, plates[1].transform.position);
		Assert.Single(plates[1].GetTrayFoods());
		Assert.Single(plates[2].GetTrayFoods());
		// The whole tomato aimed at plate 1 skips plate 1, then plate 2, which now holds a slice,
		// and lands on plate 3.
		Assert.Equal(new[] { "Tomato" }, Foods(plates[3]));
	}

	[Fact]
	public void AFullTraySendsFoodBackToTheTable()
	{
		Play.Run(OpenTray);
		foreach (TrayPlate plate in Plates()) {
			// Each plate gets a whole food, so no plate is free.
			plate.AddFood(Table.Whole(2));
		}
		FoodGameObject tomato = Table.Put(0, 0);
		Play.More("wait 0.5");
		Drop(tomato, Plates()[1].transform.position);
		Play.More("wait 1");
		// The tray holds five foods, the ones added per plate, so the tomato was refused. It is
		// back on the table, not floating, with y between 0 and 3.
		Assert.Equal(5, Tray.FoodCount());
		Assert.NotNull(tomato.Instance.Object);
		Assert.False(tomato.floating);
		Assert.InRange(tomato.transform.position.y, 0f, 3f);
	}

	[Fact]
	public void ATrayFoodDraggedUpComesBackAsFoodUnderTheFinger()
	{
		Play.Run(OpenTray);
		TrayPlate plate = Plates()[1];
		FoodInstance instance = Table.Whole(1);
		TrayFood food = plate.AddFood(instance);
		Play.More("wait 0.1");
		Vector3 p = food.transform.position;
		// A small move does not lift it; a drag up does, and off the tray it is food again.
		Play.More("press 1 " + Table.At(p), "move 1 " + Table.At(p + new Vector3(0, 0.1f, 0)));
		// A move of 0.1 world units up keeps the food Static, while 1.5 units lifts it.
		Assert.Equal(TrayFood.DraggedStates.Static, food.dragState);
		Play.More("move 1 " + Table.At(p + new Vector3(0, 1.5f, 0)));
		Assert.Equal(TrayFood.DraggedStates.Dragged, food.dragState);
		// Dragged 5 up and 2 toward -z, then to world (0, 6, 0), the food leaves the plate and is
		// table food again. The finger still holds it, at x 0 to the nearest unit.
		Play.More("move 1 " + Table.At(p + new Vector3(0, 5f, -2f)), "move 1 " + Table.At(new Vector3(0, 6, 0)), "wait 0.5");
		Assert.Empty(plate.GetTrayFoods());
		Assert.NotNull(instance.Object);
		Assert.True(instance.Object.drag.Dragging());
		Assert.Equal(0f, instance.Object.transform.position.x, 0);
		Assert.Contains(instance, FoodController.Instance.GetTableFood());
	}

	[Fact]
	public void ATrayFoodLetGoOnAPlateMovesThereElseGoesBackToItsSpot()
	{
		Play.Run(OpenTray);
		TrayPlate[] plates = Plates();
		TrayFood food = plates[1].AddFood(Table.Whole(1));
		Play.More("wait 0.1");
		Vector3 p = food.transform.position;
		// Between two plates: back to its own.
		Play.More(Table.Lift(p));
		Assert.Empty(plates[1].GetTrayFoods());
		// Moving 4.1 units right and 1.5 up ends between plates. On release the food returns to
		// plate 1 and settles at the spot's centre to one decimal.
		Play.More("move 1 " + Table.At(p + new Vector3(4.1f, 1.5f, 0)), "release 1", "wait 1");
		Assert.Equal(TrayFood.DraggedStates.Static, food.dragState);
		Assert.Equal(new[] { food }, plates[1].GetTrayFoods());
		Assert.Equal(0f, food.transform.localPosition.magnitude, 1);
		// On a plate: it moves there.
		Play.More(Table.Lift(p, plates[0].transform.position));
		Play.More("release 1", "wait 1");
		Assert.Empty(plates[1].GetTrayFoods());
		Assert.Same(plates[0], food.Spot);
		Assert.Equal(new[] { food }, plates[0].GetTrayFoods());
	}

	[Fact]
	public void FoodPastAToolsLimitIsAbsorbedIntoATempSpot()
	{
		Play.Start(() => {
			// The root controller on Tools[1] is limited to one food origin, counted per separate
			// piece, with extra pieces absorbed into temp spots.
			ToolRootController juicer = ToolLoader.Instance.Tools[1].GetComponent<ToolRootController>();
			juicer.MaxFoodOriginsOnTool = 1;
			juicer.CountFoodOriginsPerSeparate = true;
			juicer.AbsorbExtraFoodPieces = true;
		});
		Play.More("wait 0.5");
		FoodGameObject tomato = Table.Put(-3, 0);
		FoodGameObject carrot = Table.Put(3, 1);
		FoodInstance tomatoInstance = tomato.Instance, carrotInstance = carrot.Instance;
		Play.More("wait 0.5");
		// The tomato is selected, so the carrot is the extra one.
		FoodController.Instance.SelectFood(tomatoInstance);
		Play.More("tool Juicer", "wait 1");
		// The table's other food waits on a temp spot in the tool.
		TrayTemporarySpot spot = UnityEngine.Object.FindObjectOfType<TrayTemporarySpot>();
		Assert.Equal(new[] { "Carrot" }, Foods(spot));
		Play.More(OpenTray);
		Vector3 p = spot.transform.position;
		// The carrot is lifted from the temp spot and carried up to world (0, 8, 0).
		Play.More(Table.Lift(p, p + Vector3.up * 5, new Vector3(0, 8, 0)));
		Play.More("wait 0.5");
		// Taking the carrot put the tomato past the juicer's one food: it flies to a new temp spot.
		TrayTemporarySpot[] spots = UnityEngine.Object.FindObjectsOfType<TrayTemporarySpot>();
		Assert.Equal(new[] { "Tomato" }, spots.SelectMany(Foods).ToArray());
		Assert.Equal(new[] { carrotInstance }, FoodController.Instance.activeFood);
		// While the finger is still down, the tomato is more than one unit from its new spot;
		// after release it has settled there.
		Assert.True(spots[0].GetTrayFoods()[0].transform.localPosition.magnitude > 1f);
		Play.More("release 1", "wait 1");
		Assert.Equal(0f, spots[0].GetTrayFoods()[0].transform.localPosition.magnitude, 1);
		// Back at the table both come back, once each.
		Play.More("tool CharacterView", "wait 1");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<TrayTemporarySpot>());
		Assert.Equal(2, FoodController.Instance.activeFood.Count);
		// Going back to CharacterView removes every temp spot and brings both foods back, with no
		// duplicate in activeFood.
		Assert.Equal(2, FoodController.Instance.activeFood.Distinct().Count());
	}
}

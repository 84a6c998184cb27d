// The fridge, the food in it (FridgeFoodSpawner) and the shelf.
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives a scene with Play's script lines (press, move, release, wait, tool) and then
/// checks the controllers' singletons; Play.Run starts a new scene and Play.More continues it, and
/// both return the printed output, where a sound shows as a "sound Name" line.
/// </summary>
public class FridgeTests
{
	/// <summary>
	/// These read Instance on each use rather than caching it, so after a later Play.Run they give
	/// whatever instance is current then.
	/// </summary>
	static FridgeController Fridge { get { return FridgeController.Instance; } }
	static ShelfController Shelf { get { return ShelfController.Instance; } }

	// A new scene whose fridge has opened by itself (its first delay is 1 s).
	static void Opened()
	{
		Play.Run("wait 1.5");
		Assert.False(Fridge.IsClosed);
	}

	// Finger 1 to the screen point of that object, moved by dx, dy pixels.
	static string Move(string name, float dx, float dy)
	{
		// The object's screen point is read when the line is built, so a line built after the
		// fridge has scrolled aims at where the object is now.
		Vector2 p = Script.ScreenPoint(name);
		return "move 1 " + Table.Screen(p.x + dx, p.y + dy);
	}

	static int FoodCount()
	{
		// Counts only food that has left the fridge: a fridge tomato moved 20 px aside still
		// counts 0, one moved 45 px counts 1.
		return FoodController.Instance.activeFood.Count;
	}

	// Press the tomato of the open fridge and pull it out sideways.
	static void PullTomato()
	{
		// 45 px sideways is far enough to take the food out; the count is 1 because a new scene
		// starts with none.
		Play.More("press 1 @FridgeTomato", Move("FridgeTomato", 45, 0));
		Assert.Equal(1, FoodCount());
	}

	[Fact]
	public void ATapOpensAndClosesTheFridgeWithItsSoundsAndTheCameraPans()
	{
		// Press and release in one frame stay under the 0.2 s tap time. Open, both the fridge and
		// the camera sit at x -3; closed, the fridge is at -20 and the camera at 0.
		string opening = Play.Run("wait 0.3", "press 1 @FridgeHandle", "release 1", "wait 1");
		Assert.False(Fridge.IsClosed);
		Assert.Contains("sound FridgeOpen", opening);
		Assert.Contains("sound FridgeAmbiace", opening);
		Assert.Equal(-3f, Fridge.transform.position.x, 1);
		Assert.Equal(-3f, GameCamera.Instance.transform.position.x, 1);

		int closedEvents = 0;
		// Subscribed only after opening, so the single event counted comes from this close.
		Fridge.OnFridgeClosed += () => closedEvents++;
		string closing = Play.More("press 1 @FridgeArea", "release 1", "wait 0.8");
		Assert.True(Fridge.IsClosed);
		Assert.Contains("sound FridgeClose", closing);
		Assert.Equal(1, closedEvents);
		Assert.Equal(-20f, Fridge.transform.position.x, 1);
		Assert.Equal(0f, GameCamera.Instance.transform.position.x, 1);
	}

	[Fact]
	public void ASlideOpensOrClosesTheFridgeByItsDirection()
	{
		// Longer than a tap (0.2 s): the side the finger went decides.
		Play.Run("wait 0.3", "press 1 @FridgeHandle", "move 1 250 384", "move 1 400 384", "wait 0.3", "move 1 450 384", "release 1", "wait 1");
		// The first slide ends rightward (250 to 450) and opens the fridge; the next one goes
		// leftward (450 to 330) and closes it.
		Assert.False(Fridge.IsClosed);
		Assert.Equal(-3f, Fridge.transform.position.x, 1);

		Play.More("press 1 @FridgeArea", "move 1 450 384", "move 1 350 384", "wait 0.3", "move 1 330 384", "release 1", "wait 0.8");
		Assert.True(Fridge.IsClosed);
		Assert.Equal(-20f, Fridge.transform.position.x, 1);
	}

	[Fact]
	public void AVerticalDragScrollsTheFridgeWithARubberBandAndTheScrollOutlivesATool()
	{
		Opened();
		// Up past the end at 15 (y 5 plus MaxScrollY 10): the band lets it go a little further.
		Play.More("press 1 @FridgeArea", "move 1 512 500", "move 1 512 650", "move 1 512 767", "wait 0.1");
		// The finger reaches the screen's top row (767 of 768), so the band carries the fridge
		// past 15 but less than a unit beyond it.
		Assert.InRange(Fridge.transform.position.y, 15.1f, 16f);
		Play.More("release 1", "wait 1");
		// Once released, it settles back to the end at 15.
		Assert.Equal(15f, Fridge.transform.position.y, 2);
		Assert.False(Fridge.IsClosed);

		// Switching to the Juicer and back leaves the scroll where it was.
		Play.More("tool Juicer", "wait 0.5", "tool CharacterView", "wait 0.5");
		Assert.Equal(15f, Fridge.transform.position.y, 2);
	}

	[Fact]
	public void TheFridgeOpensByItselfWhenAllIsIdleAndTheTableEmpty()
	{
		Play.Run("wait 0.9");
		// At 0.9 s the fridge is still closed; at 1.1 s it is open, which brackets the first 1 s
		// delay.
		Assert.True(Fridge.IsClosed);
		Play.More("wait 0.2");
		Assert.False(Fridge.IsClosed);
		Assert.True(GameController.Instance.FridgeHasAutoOpen);

		// Later it waits AutoOpenDelay (3 s).
		Play.More("wait 0.5", "press 1 @FridgeArea", "release 1", "wait 2.8");
		// 2.8 s after the close it is still shut and at 3.1 s it is open, which brackets the 3 s
		// delay.
		Assert.True(Fridge.IsClosed);
		Play.More("wait 0.3");
		Assert.False(Fridge.IsClosed);
	}

	[Fact]
	public void TheFridgeStaysClosedWhileFoodIsOnTheTable()
	{
		Opened();
		PullTomato();
		// The tomato is dropped on the table and the fridge is closed by a tap. The 4 s wait is
		// longer than the 3 s delay, yet the fridge stays shut because food lies on the table.
		Play.More("move 1 600 300", "wait 0.5", "release 1", "wait 1", "press 1 @FridgeArea", "release 1", "wait 4");
		Assert.Equal(1, FoodCount());
		Assert.True(Fridge.IsClosed);
	}

	[Fact]
	public void TheFridgeClosesWhenTheShelfOrTheTrayOpens()
	{
		Opened();
		Play.More("press 1 @ShelfHandle", "release 1", "wait 0.5");
		Assert.False(Shelf.IsClosed);
		Assert.True(Fridge.IsClosed);

		// A new scene; 1.5 s lets its fridge open by itself before the tray button is pressed.
		Play.Run("wait 1.5", "press 1 @TrayButton", "release 1", "wait 0.5");
		Assert.False(TrayController.Instance.IsClosed);
		Assert.True(Fridge.IsClosed);
	}

	[Fact]
	public void FoodDraggedToTheRightEdgeClosesTheFridge()
	{
		Opened();
		PullTomato();
		// 1000 is near the right edge of the 1024 px view; the food stays held while the fridge
		// closes.
		Play.More("move 1 700 150", "move 1 1000 150", "wait 0.5");
		Assert.True(Fridge.IsClosed);
		Assert.True(FoodController.Instance.activeFood[0].Object.drag.Dragging());
	}

	[Fact]
	public void FoodInTheRightTenthClosesTheFridgeEvenOverIt()
	{
		Opened();
		// A fridge as wide as the view: only the edge rule can close it.
		((BoxCollider)Fridge.collider).size = new Vector3(80, 40, 4);
		PullTomato();
		// Low, away from the shelf's edge (food over it opens the shelf, which closes the fridge).
		Play.More("move 1 870 100", "wait 0.3");
		Assert.False(Fridge.IsClosed);
		// 940 is past 921.6, nine tenths of 1024, while 870 is not.
		Play.More("move 1 940 100");
		Assert.True(Fridge.IsClosed);
	}

	[Fact]
	public void FoodComesOutOfTheFridgeOntoTheTable()
	{
		Opened();
		Play.More("press 1 @FridgeTomato", Move("FridgeTomato", 20, 0));
		Assert.Equal(0, FoodCount());
		// The finger moves on to 45 px, which takes the tomato out, and then to the table.
		Play.More(Move("FridgeTomato", 45, 0), "move 1 600 300", "wait 0.3");
		FoodGameObject food = FoodController.Instance.activeFood[0].Object;
		Assert.Equal(FoodType.TOMATO, food.Instance.OriginBlueprint.Type);
		Assert.True(food.drag.Dragging());
		Assert.Contains(food.Instance, FoodController.Instance.GetTableFood());
		// Dragged out of the open fridge, it is drawn above the door.
		Assert.True(food.LastRenderQueue > Fridge.FridgeDoor.material.renderQueue);

		Play.More("release 1", "wait 1.5");
		Assert.False(food.drag.Dragging());
		Assert.InRange(food.transform.position.y, 1f, 2f);
		Assert.True(food.LastRenderQueue < Fridge.FridgeDoor.material.renderQueue);
	}

	[Fact]
	public void AVerticalDragOnAFoodScrollsTheFridgeUntilAPullTakesTheTouchBack()
	{
		Opened();
		// Vertical moves on a fridge food scroll the fridge instead of taking the food.
		Play.More("press 1 @FridgeTomato", Move("FridgeTomato", 0, 60), Move("FridgeTomato", 0, 120));
		Assert.Equal(0, FoodCount());
		float y = Fridge.transform.position.y;
		Assert.True(y > 6f);

		// The fridge followed the finger, so the tomato is still under it.
		Play.More(Move("FridgeTomato", 45, 0));
		Assert.Equal(1, FoodCount());
		// Once the pull has taken the touch, moving 100 px up no longer scrolls the fridge.
		Play.More(Move("FridgeTomato", 45, 100), "wait 0.2");
		Assert.Equal(y, Fridge.transform.position.y, 2);
	}

	[Fact]
	public void FoodBehindAClosedDoorCantBeTaken()
	{
		// The bread shows at the view's left while the fridge is closed: the press slides it.
		Play.Run("wait 0.3", "press 1 @FridgeBread");
		Play.More(Move("FridgeBread", 45, 0), "wait 0.1");
		Assert.Equal(0, FoodCount());
		// Closed, the fridge sits at -20, so any x above -19 shows the press slid it.
		Assert.True(Fridge.transform.position.x > -19f);
	}

	[Fact]
	public void ClosingTheFridgeDropsTheTouchOfAFood()
	{
		Opened();
		// Finger 2 opens the shelf while finger 1 still holds the tomato; the fridge closes.
		Play.More("press 1 @FridgeTomato", "press 2 @ShelfHandle", "release 2", "wait 0.1");
		Assert.True(Fridge.IsClosed);
		Play.More(Move("FridgeTomato", 45, 0), "wait 0.1");
		Assert.Equal(0, FoodCount());
	}

	[Fact]
	public void TheVegetarianModeFillsTheFridgeWithTheOtherFoods()
	{
		Play.Run("wait 0.1");
		Assert.NotNull(Script.Find("FridgeSausage"));
		// Script.Find throws ArgumentException for a name with no object, as the asserts here rely
		// on.
		Assert.Throws<System.ArgumentException>(() => Script.Find("FridgeMushroom"));

		// The setting is made in the setup, before the new scene fills its fridge.
		Play.Start(() => PlayerPrefs.SetInt("vegetarian_mode", 1));
		Play.More("wait 0.1");
		Assert.NotNull(Script.Find("FridgeMushroom"));
		Assert.Throws<System.ArgumentException>(() => Script.Find("FridgeSausage"));
	}

	[Fact]
	public void ATapOrASlideOpensAndClosesTheShelf()
	{
		string opening = Play.Run("wait 0.3", "press 1 @ShelfHandle", "release 1", "wait 1");
		Assert.False(Shelf.IsClosed);
		Assert.Contains("sound ShelfOpen", opening);
		// The shelf is at x 6 when open and at 18 when closed.
		Assert.Equal(6f, Shelf.transform.position.x, 1);
		string closing = Play.More("press 1 @ShelfArea", "release 1", "wait 0.5");
		Assert.True(Shelf.IsClosed);
		Assert.Contains("sound ShelfClose", closing);

		// Held longer than a tap: leftward opens, rightward closes.
		Play.Run("wait 0.3", "press 1 @ShelfHandle", "move 1 700 450", "move 1 500 450", "wait 0.3", "release 1", "wait 1");
		Assert.False(Shelf.IsClosed);
		Play.More("press 1 @ShelfArea", "move 1 700 450", "move 1 900 450", "wait 0.3", "release 1", "wait 1");
		Assert.True(Shelf.IsClosed);
		Assert.Equal(18f, Shelf.transform.position.x, 1);
	}

	[Fact]
	public void FoodOverTheShelfFloatsAndDropsWhenLetGoOrMovedOff()
	{
		Opened();
		PullTomato();
		// Dragged over the shelf, the food opens it and floats on the shelf layer.
		Play.More("move 1 600 450", "move 1 800 450", "move 1 900 450", "wait 0.3");
		FoodGameObject food = FoodController.Instance.activeFood[0].Object;
		Assert.False(Shelf.IsClosed);
		Assert.True(food.floating);
		Assert.Equal(Scene.ShelfLayer, food.gameObject.layer);

		// Moving it off to the view's left drops the float and closes the shelf again.
		Play.More("move 1 100 200");
		Assert.False(food.floating);
		Assert.True(Shelf.IsClosed);

		Play.More("move 1 900 450", "wait 0.3");
		Assert.True(food.floating);
		Play.More("release 1", "wait 0.5");
		Assert.False(food.floating);
		Assert.True(Shelf.IsClosed);
	}

	[Fact]
	public void TheShelfOpensByItselfFiveSecondsAfterTheFirstFoodWhileNeverOpened()
	{
		// HasBeenOpened is static, so it outlives scenes; it is reset so that openings in earlier
		// tests don't count.
		FieldInfo opened = typeof(ShelfController).GetField("HasBeenOpened", BindingFlags.NonPublic | BindingFlags.Static);
		opened.SetValue(null, false);
		Opened();
		PullTomato();
		// 4.8 s after the drop the shelf is shut and by 5.3 s it has opened, which brackets the
		// five seconds; the fridge closes with it.
		Play.More("move 1 500 300", "wait 0.3", "release 1", "wait 4.5");
		Assert.True(Shelf.IsClosed);
		Play.More("wait 0.5");
		Assert.False(Shelf.IsClosed);
		Assert.True(Fridge.IsClosed);

		// Once opened, never again.
		Play.Run("wait 1.5");
		// The flag is still set from the scene above, so in this new scene the shelf stays shut
		// even after 6 s.
		PullTomato();
		Play.More("move 1 500 300", "wait 0.3", "release 1", "wait 6");
		Assert.True(Shelf.IsClosed);
	}

	[Fact]
	public void TheShelfClosesWhenTheFridgeOrTheTrayOpens()
	{
		Play.Run("wait 0.3", "press 1 @ShelfHandle", "release 1", "wait 1");
		// The closed fridge's back edge still shows at the view's left.
		Play.More("press 1 4 384", "release 1", "wait 0.5");
		Assert.True(Shelf.IsClosed);
		Assert.False(Fridge.IsClosed);

		// A new scene: the shelf is opened, then the tray button opens the tray and the shelf
		// closes.
		Play.Run("wait 0.3", "press 1 @ShelfHandle", "release 1", "wait 1", "press 1 @TrayButton", "release 1", "wait 0.5");
		Assert.True(Shelf.IsClosed);
		Assert.False(TrayController.Instance.IsClosed);
	}
}

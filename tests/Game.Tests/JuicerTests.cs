// The juicer: food in, the mix, the juice into the glass.
using UnityEngine;
using Xunit;

public class JuicerTests
{
	/// <summary>
	/// Read through JuicerController.Instance on every use, so each check sees the juicer of the
	/// scene that is running now.
	/// </summary>
	static JuicerController Juicer { get { return JuicerController.Instance; } }

	/// <summary>A food of the fridge (Tomato, Carrot, Bread) pulled out onto the table and taken to the juicer.</summary>
	public static string[] ToJuicer(string food)
	{
		// Returns the script lines without playing them, so a caller can play them on a new scene
		// with Play.Run or, after its own Play.Start setup, with Play.More. "@Fridge" + food names
		// the fridge item that is pressed and dragged.
		return new[] { "wait 0.5", "press 1 @FridgeHandle", "release 1", "wait 1", "press 1 @Fridge" + food,
			"move 1 500 400", "move 1 600 300", "wait 0.3", "release 1", "wait 1", "tool Juicer", "wait 1.5" };
	}

	/// <summary>
	/// Press and release come in one batch with no wait, so the state checked right after is the
	/// one the button set at once.
	/// </summary>
	static readonly string[] Press = { "press 1 @JuicerButton", "release 1" };

	static float Fill { get { return LiquidStream.Instance.liquid.state.filledPercent; } }

	[Fact]
	public void TheMixShakesAndPoursTheFoodsJuiceIntoTheGlassThenOpensTheLid()
	{
		Play.Start(() => Scene.Blueprints[0].LiquidColor = Color.red);
		Play.More(ToJuicer("Tomato"));
		FoodInstance tomato = FoodController.Instance.activeFood[0];
		// Brought in by the tool loader, it came down from the spawner into the chamber.
		Vector3 p = tomato.Object.transform.position;
		Assert.InRange(p.x, -5f, 5f);
		Assert.InRange(p.y, 5f, 9f);
		Assert.Equal(1f, tomato.Object.transform.localScale.x);

		// The state is checked straight after the press, before the lid has finished closing.
		string output = Play.More(Press);
		Assert.Equal(JuicerController.State.ClosingLid, Juicer.state);
		// Both sounds must be printed next to each other, button first.
		Assert.Contains("sound JuicerButton\nsound JuicerCloseLid", output);
		Assert.True(Juicer.LidAnimator.IsPlaying("LidCloseAnimation"));

		// A second into the mix, it shakes and pours at once, so the glass is already part full.
		output = Play.More("wait 1");
		Assert.Equal(JuicerController.State.Mixing, Juicer.state);
		Assert.NotEqual(0f, Quaternion.Angle(Quaternion.identity, Juicer.JuiceMachineShakePart.localRotation));
		Assert.Contains("sound BlendingFoodLoop", output);
		Assert.Contains("sound JuicerPourLoop", output);
		Assert.InRange(Fill, 0.2f, 0.6f);
		// The stream carries the red set on Scene.Blueprints[0] before the first frame.
		Assert.Equal(Color.red, LiquidStream.Instance.liquid.GetColor());

		// Four seconds after the press in all, the mix has ended.
		Play.More("wait 3");
		Assert.Equal(JuicerController.State.Default, Juicer.state);
		Assert.True(Juicer.LidAnimator.IsPlaying("LidOpenAnimation"));
		Assert.Empty(FoodController.Instance.activeFood);
		Assert.True(tomato.IsLiquid);
		// The same instance has moved from activeFood to liquidFood, now marked liquid.
		Assert.Equal(new[] { tomato }, FoodController.Instance.liquidFood);
		Assert.InRange(Fill, 0.6f, 1f);
	}

	[Fact]
	public void AnEmptyPressPuffs()
	{
		// The juicer is loaded with nothing in it, so the press finds no food.
		Play.Run("wait 0.5", "tool Juicer", "wait 1");
		string output = Play.More(Press);
		Assert.Equal(JuicerController.State.EmptyMixing, Juicer.state);
		Assert.Contains("sound JuicerButton", output);
		output = Play.More("wait 0.7");
		Assert.Equal(JuicerController.State.Default, Juicer.state);
		Assert.True(Juicer.PuffPS.isPlaying);
		Assert.Contains("sound PuffEffect", output);
		// A puff pours nothing into the glass.
		Assert.Equal(0f, Fill);
	}

	[Fact]
	public void AMixLeftWithNoFoodEnds()
	{
		Play.Run(ToJuicer("Tomato"));
		Play.More(Press);
		// The only food is destroyed by name through Table.Call while the mix runs.
		Table.Call(FoodController.Instance, "DestroyFoodGameObject", FoodController.Instance.activeFood[0].Object);
		Play.More("wait 1.5");
		Assert.Equal(JuicerController.State.Default, Juicer.state);
		Assert.True(ToolRootController.Instance.AllowFoodDrag);
	}

	/// <summary>A carrot put on the open tray and dragged up from it into the juicer (held there).</summary>
	static FoodInstance CarrotFromTray()
	{
		TrayPlate plate = Object.FindObjectsOfType<TrayPlate>()[0];
		FoodInstance carrot = Table.Whole(1);
		Vector3 p = plate.AddFood(carrot).transform.position;
		// Lets 0.1 s pass before the lift starts from where the plate put the food.
		Play.More("wait 0.1");
		// The finger is not lifted, so callers release it themselves once their checks are done.
		Play.More(Table.Lift(p, new Vector3(0, 12, 0)));
		return carrot;
	}

	[Fact]
	public void FoodPutInMidMixStopsItAndStays()
	{
		Play.Run(ToJuicer("Tomato"));
		FoodInstance tomato = FoodController.Instance.activeFood[0];
		Play.More(Press);
		// The tray is opened 0.8 s into the mix, and the mix keeps going.
		Play.More("wait 0.8", "press 1 @TrayButton", "release 1", "wait 0.3");
		Assert.Equal(JuicerController.State.Mixing, Juicer.state);

		FoodInstance carrot = CarrotFromTray();
		// Food coming in stops the mix at once, and the lid opens at four times its speed.
		Assert.Equal(JuicerController.State.Default, Juicer.state);
		Assert.Equal(4f, Juicer.LidAnimator["LidOpenAnimation"].speed);
		Play.More("wait 0.3", "release 1", "wait 1");
		Assert.Null(tomato.Object);
		Assert.Equal(new[] { carrot }, FoodController.Instance.activeFood);
	}

	[Fact]
	public void FoodComingInOverTheFullLineSendsTheHighestToTheTray()
	{
		Play.Run(ToJuicer("Tomato"));
		FoodInstance tomato = FoodController.Instance.activeFood[0];
		// A full line below the top of the tomato (y = 8).
		Juicer.FullLimit.position = new Vector3(0, 7.5f, 0);
		Play.More("press 1 @TrayButton", "release 1", "wait 1");
		FoodInstance carrot = CarrotFromTray();
		// The tomato is still in place the moment the carrot comes in, and is gone 0.4 s later.
		Assert.NotNull(tomato.Object);
		Play.More("wait 0.4");
		Assert.Null(tomato.Object);
		Assert.Contains(Object.FindObjectsOfType<TrayFood>(), f => f.Instance == tomato);
		Assert.Equal(new[] { carrot }, FoodController.Instance.activeFood);
	}
}

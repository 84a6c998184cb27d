// The character eats and reacts (CharacterController with its mouth, eyes and taste).
// The character loves tomato (0), hates carrot (1) too much to take it, finds bread (2) so-so.
using UnityEngine;
using Xunit;

public class CharacterTests
{
	static CharacterController Character { get { return CharacterController.Instance; } }
	static CharacterEyesController Eyes { get { return CharacterEyesController.Instance; } }

	/// <summary>Finger F takes the food (a frame old at least) and holds it at the mouth, dx aside.</summary>
	internal static string ToMouth(FoodGameObject food, int finger = 1, float dx = 0)
	{
		Vector3 p = food.transform.position, m = CharacterMouth.Instance.transform.position;
		return Play.More("press " + finger + " " + Table.At(p), "move " + finger + " " + Table.At(p + Vector3.up), "move " + finger + " " + Table.At(new Vector3(m.x + dx, m.y, 0)), "wait 0.3");
	}

	/// <summary>The character's state and clip, as the status gives them.</summary>
	static string Shows()
	{
		return Play.Shown("character");
	}

	/// <summary>Plays frames till the character shows that (or at most max seconds); what was printed.</summary>
	internal static string Until(string shows, float max = 3)
	{
		string printed = "";
		for (float t = 0; t < max && !Shows().StartsWith(shows); t += 0.05f) {
			printed += Play.More("wait 0.05");
		}
		Assert.StartsWith(shows, Shows());
		return printed;
	}

	/// <summary>A new scene with a food of those blueprints held at the mouth till the bite.</summary>
	static string Feed(int[] blueprints, System.Action<FoodInstance> prepare = null)
	{
		Play.Run("wait 0.5");
		FoodGameObject food = Table.Put(-8, blueprints);
		if (prepare != null) prepare(food.Instance);
		return Play.More("wait 0.1") + ToMouth(food) + Until("EATING Chewing", 5);
	}

	[Fact]
	public void FoodHeldAtTheMouthOpensItAndIsEatenChewedAndRated()
	{
		Play.Run("wait 0.5");
		FoodGameObject tomato = Table.Put(-8, 0);
		string sounds = Play.More("wait 0.1") + ToMouth(tomato) + Play.More("wait 0.5");
		Assert.Contains("sound GapingEffect", sounds);
		Assert.StartsWith("GAPEING", Shows());
		Assert.True(tomato != null);
		sounds = Play.More("wait 3");
		Assert.Contains("sound BiteEffect\nsound ChewSmallEffect", sounds);
		Assert.Equal("EATING ChewingSmall", Shows());
		Assert.True(tomato == null);
		sounds = Play.More("wait 1.5");
		Assert.Contains("sound LoveFoodEffect", sounds);
		Assert.Equal("REACTING LoveFoodClip", Shows());
		Play.More("wait 1");
		Assert.Equal("IDLE IdleClip", Shows());
	}

	[Theory]
	[InlineData(new[] { 0, 2 }, "Medium", "LikeFood")]
	[InlineData(new[] { 2 }, "Small", "NeutralFood")]
	[InlineData(new[] { 0, 1 }, "Medium", "DislikeFood")]
	[InlineData(new[] { 2, 1 }, "Medium", "HateFood")]
	[InlineData(new[] { 0, 0, 2 }, "Big", "LikeFood")]
	public void TheBiteGoesByTheFoodsAreaAndTheReactionByItsScore(int[] blueprints, string chew, string reaction)
	{
		string sounds = Feed(blueprints);
		Assert.Contains("sound Chew" + chew + "Effect", sounds);
		Assert.Equal("EATING Chewing" + chew, Shows());
		sounds = Until("REACTING " + reaction + "Clip");
		Assert.Contains("sound " + reaction + "Effect", sounds);
	}

	[Fact]
	public void FoodItHatesIsIgnoredWithTheEyesTurnedAway()
	{
		Play.Run("wait 0.5");
		FoodGameObject carrot = Table.Put(-8, 1);
		string sounds = Play.More("wait 0.1") + ToMouth(carrot) + Until("GAPEING IgnoreFoodIdleClip");
		Assert.Contains("sound IgnoreFoodEffect", sounds);
		Assert.True(Eyes.reversed);
		Assert.Equal(-Eyes.MaxAngle, Eyes.angles.x, 1);
		Play.More("wait 2");
		Assert.Single(FoodController.Instance.activeFood);

		Play.More("move 1 512 150", "wait 1.5");
		Assert.Equal("IDLE IgnoreFoodOutClip", Shows());
		Assert.False(Eyes.reversed);
	}

	[Fact]
	public void ThreeQuickBitesBurp()
	{
		Play.Run("wait 0.5");
		FoodGameObject a = Table.Put(0, 0), b = Table.Put(-6, 0), c = Table.Put(6, 0);
		Play.More("wait 0.1");
		// Held there together, they are eaten one after the other at once.
		ToMouth(b, 2, -4);
		ToMouth(c, 3, 4);
		ToMouth(a, 1);
		Play.More("wait 3.5");
		Assert.Empty(FoodController.Instance.activeFood);
		string sounds = Play.More("wait 1.5");
		Assert.Contains("sound BurpReactionEffect", sounds);
		Assert.Equal("BUSY BurpFoodClip", Shows());
	}

	[Fact]
	public void AnOverSpicedFoodGetsItsSpiceReaction()
	{
		Play.Run("wait 0.5");
		FoodGameObject tomato = Table.Put(-8, 0);
		Play.More("wait 0.1");
		tomato.Instance.RootAddSpiceTaste(SpiceTaste.SALT, 100);
		Until("REACTING ReatToOverSpiceClip");

		Until("IDLE IdleClip");
		string sounds = ToMouth(tomato) + Until("REACTING SaltyFoodClip", 6);
		Assert.Contains("sound SaltyFoodEffect", sounds);
	}

	[Fact]
	public void ALovedFoodWithSomeSpiceIsSuperLoved()
	{
		Feed(new[] { 0 }, i => i.RootAddSpiceTaste(SpiceTaste.PEPPER, 10));
		Assert.Contains("sound SuperLoveFoodEffect", Until("REACTING SuperLoveFoodClip"));
	}

	[Fact]
	public void TheCharacterGlancesAtFoodNowAndThen()
	{
		Play.Run("wait 0.5");
		FoodGameObject bread = Table.Put(-8, 2);
		string sounds = Play.More("wait 7");
		Assert.DoesNotContain("sound IdleLookingEffect", sounds);
		sounds = Play.More("wait 1");
		Assert.Contains("sound IdleLookingEffect", sounds);
		Assert.Equal(bread, Eyes.lookAtFood);
		// Bread lies to the left (the eyes' right), below them.
		Assert.True(Eyes.angles.y > 10 && Eyes.angles.x > 10);

		// The next glance finds the same food: only the idle sound, the eyes at rest.
		sounds = Play.More("wait 8");
		Assert.Contains("sound IdleEffect", sounds);
		Assert.Equal(0, Eyes.angles.x, 1);
	}

	/// <summary>In the oven, the food is taken from the tray onto the table; then back to the view.</summary>
	static string FromTheOven(int blueprint, System.Action<FoodInstance> cook)
	{
		Play.Run("wait 0.5", "tool Oven", "wait 1", "press 1 @TrayButton", "release 1", "wait 1");
		TrayFood food = Object.FindObjectsOfType<TrayPlate>()[0].AddFood(Table.Whole(blueprint));
		Play.More("wait 0.1");
		Vector3 p = food.transform.position;
		Play.More(Table.Lift(p, new Vector3(0, 10, 0)));
		Play.More("wait 0.3", "release 1", "wait 1");
		cook(FoodController.Instance.activeFood[0]);
		return Play.More("tool CharacterView");
	}

	// A tomato as it was gets the happy reaction; bread, neutral to him, baked gets the heat one.
	[Theory]
	[InlineData(0, 0f, "HappyReaction")]
	[InlineData(2, 0.5f, "HotFood")]
	public void FoodBackFromAToolGetsAReactionAndHotFoodAHeatOne(int blueprint, float baked, string reaction)
	{
		FromTheOven(blueprint, i => { if (baked > 0) i.ApplyToolEffect(baked, ToolEffect.BAKEING, null); });
		Assert.Contains("sound " + reaction + "Effect", Until("REACTING " + reaction + "Clip"));
	}

	[Fact]
	public void ACombinationOfFivePiecesGetsAReactionAndOfEightAnother()
	{
		Play.Run("wait 0.5");
		FoodGameObject food = Table.Put(-8, 2, 2, 2, 2);
		Assert.Equal(CharacterState.IDLE, Character.state);
		for (int pieces = 5; pieces <= 8; pieces++) {
			FoodInstance piece = Table.Put(8, 2).Instance;
			FoodController.Instance.AttachFoodToFood(food.Instance, piece, new Vector2(-8, 2), 0);
			if (pieces == 5 || pieces == 8) {
				Until("REACTING HappyReactionClip" + (pieces == 5 ? 1 : 2));
			} else {
				Assert.Equal(CharacterState.IDLE, Character.state);
			}
			Until("IDLE IdleClip");
		}
	}

	[Fact]
	public void EvaluateScoreGoesDownTheThresholds()
	{
		Play.Run("wait 0.5");
		FoodInstance tomato = Table.Put(-8, 0).Instance;
		float[] scores = { 0.8f, 0.79f, 0.5f, 0.49f, 0.2f, 0.19f, -0.1f, -0.11f, -0.6f, -0.61f };
		FoodValue[] values = { FoodValue.LOVE, FoodValue.LIKE, FoodValue.LIKE, FoodValue.NEUTRAL, FoodValue.NEUTRAL,
			FoodValue.DISLIKE, FoodValue.DISLIKE, FoodValue.HATE, FoodValue.HATE, FoodValue.IGNORE };
		for (int i = 0; i < scores.Length; i++) {
			Assert.Equal(values[i], (FoodValue)Table.Call(Character, "EvaluateScore", tomato, scores[i]));
		}
		// Loved with one to three spices at their thresholds: super loved; with four, loved.
		SpiceTaste[] spices = { SpiceTaste.SALT, SpiceTaste.PEPPER, SpiceTaste.HOT_SAUCE, SpiceTaste.LEMON };
		for (int i = 0; i < spices.Length; i++) {
			tomato.AddSpiceTaste(spices[i], spices[i] == SpiceTaste.SALT ? 50 : 10, null);
			Assert.Equal(i < 3 ? FoodValue.SUPER_LOVE : FoodValue.LOVE, (FoodValue)Table.Call(Character, "EvaluateScore", tomato, 1f));
		}
	}

	[Fact]
	public void ADrinkIsRatedByItsJuiceAndWater()
	{
		Play.Run("wait 0.5");
		FoodController.Instance.liquidFood.Add(Table.Whole(0));
		Assert.Equal(FoodValue.LOVE, (FoodValue)Table.Call(Character, "EvaluateDrink"));
		FoodController.Instance.LiquidState.waterPercent = 0.6f;
		Assert.Equal(FoodValue.NEUTRAL, (FoodValue)Table.Call(Character, "EvaluateDrink"));
	}
}

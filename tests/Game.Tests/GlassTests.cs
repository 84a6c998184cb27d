// The glass, the hose and the drink (the juicer: JuicerTests).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class GlassTests
{
	static DrinkingGlass Glass { get { return DrinkingGlass.Instance; } }
	static Liquid Liquid { get { return DrinkingGlass.Instance.liquid; } }

	static readonly string[] Water = { "wait 0.5", "press 2 @Nozzle", "wait 2", "release 2", "wait 0.5" };

	static string Juice(string food)
	{
		Play.Run(JuicerTests.ToJuicer(food));
		return Play.More("press 1 @JuicerButton", "release 1", "wait 4", "tool CharacterView", "wait 0.1");
	}

	static readonly string[] LetGo = { "release 1", "wait 0.5" };

	/// <summary>Takes the glass by its middle to the character's mouth (x = 0) and holds it there that long.</summary>
	static string Hold(float seconds)
	{
		Vector2 at = Script.ScreenPoint("LiquidCollider");
		return Play.More("press 1 " + Table.Screen(at.x, at.y), "move 1 " + Table.Screen(600, at.y), "move 1 " + Table.Screen(512, at.y), "wait " + seconds.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>Holds the glass at the character's mouth for that long, then lets it go.</summary>
	static string Drink(float seconds)
	{
		return Hold(seconds) + Play.More(LetGo);
	}

	[Fact]
	public void TheHoseHeldGrowsItsJetAndFillsTheHiddenGlassWithWater()
	{
		Play.Run("wait 0.5");
		Assert.False(Glass.gameObject.activeSelf);
		WaterEndPoint jet = UnityEngine.Object.FindObjectOfType<WaterEndPoint>();
		Assert.InRange(jet.AllJoints[3].localScale.x, 0f, 0.01f);

		string output = Play.More("press 1 @Nozzle", "wait 1");
		Assert.True(Glass.gameObject.activeSelf);
		Assert.InRange(jet.AllJoints[3].localScale.x, 0.95f, 1f);
		Assert.True(jet.ParticleEffect.isPlaying);
		Assert.Contains("sound WaterTapLoop", output);
		Assert.InRange(Liquid.state.filledPercent, 0.4f, 0.5f);
		Assert.Equal(1f, Liquid.state.waterPercent);

		float fill = Liquid.state.filledPercent;
		Play.More("release 1", "wait 1");
		Assert.InRange(jet.AllJoints[3].localScale.x, 0f, 0.01f);
		Assert.False(jet.ParticleEffect.isPlaying);
		Assert.Equal(fill, Liquid.state.filledPercent, 2);
	}

	[Fact]
	public void TheHeldJetEndsInTheGlassPlaneThoughItsTipIsNot()
	{
		Play.Run("wait 0.5");
		// The tip 2 in front of the jet's plane, as an inspector value would set it.
		Script.Find("WaterTip").transform.localPosition = new Vector3(0, -8, 2);
		Transform end = UnityEngine.Object.FindObjectOfType<WaterEndPoint>().transform;
		Play.More("press 1 @Nozzle", "wait 1");
		Assert.Equal(0f, end.localPosition.z, 2);
		Assert.Equal(-8f, end.localPosition.y, 2);
	}

	[Fact]
	public void TheDraggedGlassFollowsWithinItsLimitsTiltsSpillsAndFallsBackWithAClink()
	{
		Play.Run("wait 0.5", "press 2 @Nozzle", "wait 3", "release 2", "wait 0.5");
		Assert.Equal(1f, Liquid.state.filledPercent);
		Transform glass = Glass.transform;
		Vector2 at = Script.ScreenPoint("LiquidCollider");

		Play.More("press 1 " + Table.Screen(at.x, at.y), "move 1 " + Table.Screen(at.x - 100, at.y + 150), "move 1 " + Table.Screen(at.x - 200, at.y + 200));
		// Swung left and up: it tilts with the swing, and the full glass spills over the left.
		Assert.InRange(Mathf.DeltaAngle(0f, glass.eulerAngles.z), -25f, -1f);
		Assert.Equal(Liquid.GetColor(), Glass.slipLeft.startColor);
		Assert.Equal(Color.white, Glass.slipRight.startColor);

		Play.More("move 1 " + Table.Screen(0, at.y + 200), "wait 1");
		Assert.True(glass.position.y > 3f);
		// The left limit (x = -14) seen on the glass's plane, less 2.
		Assert.Equal(-11.3f, glass.position.x, 1);

		Play.More("release 1");
		float lowest = glass.position.y, bounce = 0f;
		string output = "";
		for (int i = 0; i < 120; i++) {
			output += Play.More("wait 0.017");
			if (lowest == 0f) bounce = Mathf.Max(bounce, glass.position.y);
			lowest = Mathf.Min(lowest, glass.position.y);
		}
		Assert.Equal(0f, lowest);
		Assert.True(bounce > 0f);
		Assert.Contains("sound GlassHitTable", output);
		Assert.Equal(0f, glass.position.y);
		Assert.Equal(0f, Mathf.DeltaAngle(0f, glass.eulerAngles.z), 1);
		Assert.Equal(-11.3f, glass.position.x, 1);
	}

	[Fact]
	public void JuiceComesBackInTheGlassAndTheCharacterDrinksItAndRatesItByItsFood()
	{
		Juice("Tomato");
		// The glass drops in with the juice and the character looks at it and takes to it.
		Assert.True(Glass.transform.position.y > 0f);
		float fill = Liquid.state.filledPercent;
		Assert.InRange(fill, 0.6f, 1f);
		Assert.Contains("sound HappyReactionEffect", Play.More("wait 2.5"));
		Assert.Equal(0f, Glass.transform.position.y);

		// Held at the mouth: the straw reaches into it and the character sips.
		string output = Hold(0.8f);
		Vector3 mouth = CharacterEyesController.Instance.MouthCenter;
		Assert.Equal(0f, Vector3.Distance(DrinkingStraw.Instance.transform.position, mouth), 0);
		Assert.Contains("sound DrinkingEffect", output);
		Assert.InRange(Liquid.state.filledPercent, 0.1f, fill - 0.05f);
		output += Play.More(LetGo) + Drink(4);
		Assert.Equal(0f, Liquid.state.filledPercent);
		Assert.Empty(FoodController.Instance.liquidFood);
		Assert.Contains("sound LoveFoodEffect", output);
	}

	[Theory]
	[InlineData(null, 0f, "NeutralFoodEffect")]
	[InlineData(null, 100f, "SaltyFoodEffect")]
	[InlineData("Tomato", 50f, "SuperLoveFoodEffect")]
	public void DrinksAreRatedByWaterAndSpices(string juice, float salt, string sound)
	{
		if (juice == null) {
			Play.Run(Water);
		} else {
			Juice(juice);
			Play.More("wait 2.5");
		}
		Spice(SpiceTaste.SALT, salt);
		Play.More("wait 2");
		Assert.Contains("sound " + sound, Drink(2));
	}

	/// <summary>A shake of a spice into the glass (the shakers are not in this code), then 0.3 s.</summary>
	static string Spice(SpiceTaste taste, float amount)
	{
		return Play.Printed(output => Liquid.AddSpiceTaste(taste, amount)) + Play.More("wait 0.3", "status");
	}

	[Fact]
	public void ASpiceAddedToFullRaisesTheOverSpiceReactionOnce()
	{
		Play.Run("wait 0.5");
		// An empty glass takes no spice.
		Spice(SpiceTaste.PEPPER, 20);
		Assert.Equal(0f, FoodController.Instance.LiquidState.Peppery);

		Play.More(Water);
		Assert.Contains("character IDLE", Spice(SpiceTaste.PEPPER, 10));
		Assert.Equal(0.5f, FoodController.Instance.LiquidState.Peppery, 3);

		string output = Spice(SpiceTaste.PEPPER, 10);
		Assert.Equal(1f, FoodController.Instance.LiquidState.Peppery);
		Assert.Contains("sound ReatToOverSpiceEffect", output);
		Assert.Contains("character REACTING", output);

		Play.More("wait 2");
		Assert.DoesNotContain("OverSpice", Spice(SpiceTaste.PEPPER, 10));
	}
}

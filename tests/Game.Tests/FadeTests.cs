// The GUI's fade.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts each fade of the GUI's FadeQuad, plays script frames, and checks the colour on its first
/// fade transform's material, the events raised, GUIController.IsFadeing, and that the fridge waits
/// out a fade.
/// </summary>
public class FadeTests
{
	/// <summary>
	/// renderer.material copies the shared materials only on its first read in the stub, so each
	/// later read gives the same material.
	/// </summary>
	static Color Shown(FadeQuad fade)
	{
		return fade.FadeTransforms[0].renderer.material.color;
	}

	[Fact]
	public void EachFadeReachesItsColourOverLerpTimeAndRaisesItsEvent()
	{
		Play.Run("wait 0.1");
		FadeQuad fade = GUIController.Instance.FadeQuad;
		List<string> events = new List<string>();
		fade.FadedToBlack += () => events.Add("black");
		fade.FadedToClear += () => events.Add("clear");
		fade.FadedToWhite += () => events.Add("white");

		// LerpTime is 0.5 s: half way after a quarter second, there after half a second.
		var fades = new (System.Action start, Color half, Color end, string raised)[] {
			(fade.FadeToBlack, new Color(0, 0, 0, 0.5f), Color.black, "black"),
			(fade.FadeToClear, new Color(0, 0, 0, 0.5f), new Color(0, 0, 0, 0), "clear"),
			(fade.FadeToWhite, new Color(1, 1, 1, 0.5f), Color.white, "white"),
			(fade.FadeToClearFromWhite, new Color(1, 1, 1, 0.5f), new Color(1, 1, 1, 0), "clear"),
		};
		foreach (var f in fades) {
			events.Clear();
			f.start();
			Play.More("wait 0.25");
			Assert.True(GUIController.Instance.IsFadeing());
			Color shown = Shown(fade);
			Assert.Equal(new[] { f.half.r, f.half.g, f.half.b, f.half.a }, new[] { shown.r, shown.g, shown.b, shown.a }, (x, y) => Mathf.Abs(x - y) < 0.05f);
			Assert.Empty(events);
			// 0.25 + 0.27 = 0.52 s, just past the 0.5 s LerpTime, so the fade has ended.
			Play.More("wait 0.27");
			Assert.False(GUIController.Instance.IsFadeing());
			Assert.Equal(f.end, Shown(fade));
			Assert.Equal(new[] { f.raised }, events);
		}
	}

	[Fact]
	public void WhileAFadeRunsTheFridgeDoesNotOpenByItself()
	{
		Play.Run("wait 0.1");
		FadeQuad fade = GUIController.Instance.FadeQuad;
		// Three seconds: the waits reach 2.9, 3.1, 4.0 and 4.2 s, so the fridge stays closed till
		// about a second after the fade ends.
		fade.LerpTime = 3;
		fade.FadeToBlack();
		// Without the fade the fridge opens after a second of quiet.
		Play.More("wait 2.9");
		Assert.True(FridgeController.Instance.IsClosed);
		Play.More("wait 0.2");
		Assert.False(GUIController.Instance.IsFadeing());
		Play.More("wait 0.9");
		Assert.True(FridgeController.Instance.IsClosed);
		Play.More("wait 0.2");
		Assert.False(FridgeController.Instance.IsClosed);
	}
}

// The start: the scene, the script and the services that everything goes through.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each case starts a fresh run with Play.Run or Play.Start, feeds more script lines with
/// Play.More, and checks the result in the output text and in the controllers' Instance singletons.
/// </summary>
public class StartTests
{
	[Fact]
	public void TheWalkthroughPrintsTheStatusItReaches()
	{
		// The walkthrough is read from the build output folder, so walkthrough.txt must be copied
		// next to the test assembly.
		string output = Play.Run(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "walkthrough.txt")));
		string[] status = output.Split("time ");
		// Seven pieces means "time " appears six times. Piece 0 is everything before the first
		// status, and pieces 1 to 6 are the six statuses in order.
		Assert.Equal(7, status.Length);
		Assert.Contains("tool CharacterView\nfridge closed\nshelf closed\ntray closed\ncharacter IDLE IdleClip", status[1]);
		Assert.Contains("fridge open\nshelf closed", status[2]);
		Assert.Contains("fridge closed\nshelf open\ntray closed", status[3]);
		Assert.Contains("shelf closed\ntray open", status[4]);
		Assert.Contains("tool Juicer\ntray open", status[5]);
		Assert.Contains("juicer Default", status[5]);
		Assert.Contains("tool CharacterView\nfridge closed", status[6]);
		// The tray's open sound is looked for in the whole output, since it is not tied to one
		// status.
		Assert.Contains("sound TrayOpen", output);
	}

	[Fact]
	public void APressGoesToTheFirstHandlerThatClaimsIt()
	{
		Play.Run("wait 0.2");
		// The tray button is drawn over the closed shelf's edge: the shelf would take the press.
		STTouch under = new STTouch();
		under.position = Script.ScreenPoint("TrayButton");
		// TouchFilter returns true here, so the closed shelf would claim the tray button's point.
		// The tray still opens below only because the tray is asked first.
		Assert.True(ShelfController.Instance.TouchFilter(under));

		Play.More("press 1 @TrayButton", "release 1", "wait 0.5");
		Assert.False(TrayController.Instance.IsClosed);
		Assert.True(ShelfController.Instance.IsClosed);
		Assert.False(GUIController.Instance.trayButton.gameObject.activeSelf);
	}

	[Fact]
	public void LoadingAToolFiresItsEventsInOrder()
	{
		Play.Run("wait 0.1");
		List<string> events = new List<string>();
		ToolLoader loader = ToolLoader.Instance;
		// Each handler reads ToolType when its event fires. The recorded names therefore show
		// which tool is current at each step: the old one before destruction and the new one once
		// loaded.
		loader.OnToolWillBeDestroyed += () => events.Add("will be destroyed " + ToolRootController.Instance.ToolType);
		loader.OnToolDestroyed += () => events.Add("destroyed");
		loader.OnToolLoaded += () => events.Add("loaded " + ToolRootController.Instance.ToolType);
		Play.More("tool Juicer", "wait 0.1");
		Assert.Equal(new[] { "will be destroyed CharacterView", "destroyed", "loaded Juicer" }, events);
		// After the switch the fridge's singleton is null and the juicer's is set.
		Assert.Null(FridgeController.Instance);
		Assert.NotNull(JuicerController.Instance);
	}

	[Fact]
	public void FoodControllersLimitsComeFromTheLimiter()
	{
		// The expected 3, 4, 5 are the second filter's MaxFoodAmount, MaxCombinedFood and
		// MaxSlices. The limiter must therefore pick the 1024 by 768 filter over the 800 by 600
		// one on this screen.
		Play.Start(() => SimplyLimiter.Instance.Filters = new DeviceLockFilter[] {
			new DeviceLockFilter { MaxScreenWidth = 800, MaxScreenHeight = 600, MaxFoodAmount = 1 },
			new DeviceLockFilter { MaxScreenWidth = 1024, MaxScreenHeight = 768, MaxFoodAmount = 3, MaxCombinedFood = 4, MaxSlices = 5 },
		});
		Play.More("wait 0.1");
		FoodController food = FoodController.Instance;
		Assert.Equal(new[] { 3, 4, 5 }, new[] { food.MaxTableFood, food.MaxPiecesPerCombination, food.MaxSlicesPerFood });
	}

	[Fact]
	public void TheCamerasFollowTheFridgeTheShelfAndTheTray()
	{
		Play.Run("wait 0.5", "press 1 @FridgeHandle", "release 1", "wait 0.1");
		Transform game = GameCamera.Instance.transform, tray = TrayCamera.Instance.transform;
		// Easing: on its way after a few frames, there after a second.
		Assert.InRange(game.position.x, -2.9f, -0.1f);
		Play.More("wait 1");
		Assert.Equal(-3f, game.position.x, 1);
		// The tray camera sits where the game camera is, to four decimals.
		Assert.Equal(0f, Vector3.Distance(game.position, tray.position), 4);

		Play.More("press 1 @ShelfHandle", "release 1", "wait 1");
		Assert.Equal(6f, game.position.x, 1);

		Play.More("press 1 @TrayButton", "release 1", "wait 1");
		Assert.Equal(0f, game.position.x, 1);
		Assert.Equal(2f, game.position.y, 1);
		Assert.Equal(0f, Vector3.Distance(game.position, tray.position), 4);
	}

	[Fact]
	public void TheGameCameraMapsAScreenPointOntoAPlane()
	{
		Play.Run("wait 0.1");
		Vector3 onPlane = new Vector3(1, 5.5f, 0);
		// Round trip: the world point goes to the screen through Camera.main and back onto the
		// plane through Vector3.zero. Its x and y must match to two decimals.
		Vector2 mapped = GameCamera.Instance.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(onPlane), Vector3.zero);
		Assert.Equal(onPlane.x, mapped.x, 2);
		Assert.Equal(onPlane.y, mapped.y, 2);
	}

	[Fact]
	public void CullableCameraAnswersForPointsInAndOutOfView()
	{
		Play.Run("wait 0.1");
		CullableCamera cull = TrayCamera.Instance.cullable;
		Assert.True(cull.CullSphere(new Vector3(0, 0, 0), 0.5f));
		// CullSphere answers true while a sphere is in view. At y 5 a unit sphere at x 16 is in,
		// while one at x 18, or at z -30, is out.
		Assert.True(cull.CullSphere(new Vector3(16, 5, 0), 1f));
		Assert.False(cull.CullSphere(new Vector3(18, 5, 0), 1f));
		Assert.False(cull.CullSphere(new Vector3(0, 5, -30), 1f));
		// Boxes follow the same rule: a unit box at height 14 is in view, and at height 20 it is
		// out.
		Assert.True(cull.CullTestBounds(new Bounds(new Vector3(0, 14, 0), Vector3.one)));
		Assert.False(cull.CullTestBounds(new Bounds(new Vector3(0, 20, 0), Vector3.one)));
		// A circle on the ground at the camera's height: x is world x, y is world z.
		Assert.True(cull.CullCircle(new Vector2(0, 10), 1f));
		Assert.True(cull.CullCircle(new Vector2(16.5f, 0), 1f));
		Assert.False(cull.CullCircle(new Vector2(30, 0), 1f));
		Vector3 towardCamera = new Vector3(0, 0, -1), away = new Vector3(0, 0, 1);
		// The plane test takes the normal by ref. A normal along -z passes and one along +z fails.
		Assert.True(cull.CullTestPlane(ref towardCamera));
		Assert.False(cull.CullTestPlane(ref away));
	}
}

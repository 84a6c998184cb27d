// The oven's door and its egg clock.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OvenTests
{
	// The oven loaded, its door open; the times the clock rang are collected.
	static List<float> OvenWithClock()
	{
		Play.Run("wait 0.2", "tool Oven", "wait 0.5");
		List<float> rings = new List<float>();
		Object.FindObjectOfType<EggClock>().RingDelegate += () => rings.Add(Time.time);
		return rings;
	}

	// The egg clock's clip playing ("still" when none), as the status gives it.
	static string Clip()
	{
		return Play.Shown("eggclock");
	}

	[Fact]
	public void ClosingTheOvenWindsTheClockWhichCountsAndRings()
	{
		List<float> rings = OvenWithClock();
		string sounds = Play.More("press 1 @OvenDoor", "release 1");
		float closed = Time.time - 1f / 60f;
		Assert.False(OvenController.Instance.IsOpen);
		Assert.Contains("sound EggClockWind", sounds);
		Assert.Equal("StartClip", Clip());

		// The wind-up lasts 1.7 times the wind sound (0.5 s), then the count EggClockTime (3 s).
		sounds = Play.More("wait 0.9");
		Assert.Equal("CountDownClip", Clip());
		Assert.Contains("sound TickingNoiseLoop", sounds);
		Play.More("wait 2.9");
		Assert.Empty(rings);
		sounds = Play.More("wait 0.1");
		Assert.Contains("sound EggClockRing", sounds);
		Assert.Equal("RingClip", Clip());
		Assert.Single(rings);
		Assert.Equal(closed + 0.85f + 3f, rings[0], 1);
	}

	[Fact]
	public void OpeningTheOvenDuringTheWindUpUnwindsTheClockWithoutARing()
	{
		List<float> rings = OvenWithClock();
		Play.More("press 1 @OvenDoor", "release 1", "wait 0.4", "press 1 @OvenDoor", "release 1");
		Assert.True(OvenController.Instance.IsOpen);
		Assert.True(Object.FindObjectOfType<EggClock>().animation["StartClip"].speed < 0);
		string sounds = Play.More("wait 6");
		Assert.Equal("still", Clip());
		Assert.DoesNotContain("sound TickingNoiseLoop", sounds);
		Assert.DoesNotContain("sound EggClockRing", sounds);
		Assert.Empty(rings);
	}

	[Fact]
	public void OpeningTheOvenDuringTheCountStopsItWithoutARing()
	{
		List<float> rings = OvenWithClock();
		Play.More("press 1 @OvenDoor", "release 1", "wait 2", "press 1 @OvenDoor", "release 1");
		string sounds = Play.More("wait 0.5");
		// The count runs out ten times faster, and nothing follows it.
		Assert.Equal("still", Clip());
		Assert.DoesNotContain("sound TickingNoiseLoop", sounds);
		sounds = Play.More("wait 4");
		Assert.DoesNotContain("sound EggClockRing", sounds);
		Assert.Empty(rings);

		// Closed again, it winds up anew and rings.
		Play.More("press 1 @OvenDoor", "release 1", "wait 4");
		Assert.Single(rings);
	}

	[Fact]
	public void ATapOnTheDoorWhileTheTrayIsOpenOnlyClosesTheTray()
	{
		OvenWithClock();
		Play.More("press 1 @TrayButton", "release 1", "wait 1");
		Assert.False(TrayController.Instance.IsClosed);
		Play.More("press 1 @OvenDoor", "release 1", "wait 0.1");
		Assert.True(TrayController.Instance.IsClosed);
		Assert.True(OvenController.Instance.IsOpen);
	}
}

// The sounds the controllers play through SimplyAudio: heard once, loops kept alive by
// their callers, stops and fades by play id.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AudioTests
{
	const string Frame = "wait 0.0167";

	static bool Playing(string clip)
	{
		foreach (AudioSource source in SimplyAudio.Instance.GetComponents<AudioSource>()) {
			if (source.isPlaying && source.clip.name == clip) return true;
		}
		return false;
	}

	[Fact]
	public void TheEggClocksTickingIsHeardOnceAndStopsAFrameAfterItsCallsStop()
	{
		Play.Run("wait 0.5", "tool Oven", "wait 1");
		int ringFrame = -1;
		Object.FindObjectOfType<EggClock>().RingDelegate += () => ringFrame = Time.frameCount;
		string counting = Play.More("press 1 @OvenDoor", "release 1");
		while (ringFrame < 0) counting += Play.More(Frame);
		Assert.Single(Regex.Matches(counting, "sound TickingNoiseLoop\n"));
		Assert.True(Playing("TickingNoiseLoop"));
		// The ring's frame was the last to call PlayLoop; the next one has no call.
		Play.More(Frame);
		Assert.True(Playing("TickingNoiseLoop"));
		Play.More(Frame);
		Assert.False(Playing("TickingNoiseLoop"));
		Assert.True(Playing("EggClockRing"));
	}

	[Fact]
	public void OpeningTheMouthEndsOnlyTheReactionSoundByItsPlayId()
	{
		// Long sounds, so that only a stop ends them.
		Play.Start(() => {
			CharacterController character = ToolLoader.Instance.Tools[0].GetComponentInChildren<CharacterController>();
			character.LoveFoodEffect.Clips = new AudioClip[] { new AudioClip("LoveFoodEffect", 30f) };
			character.ChewSmallEffect.Clips = new AudioClip[] { new AudioClip("ChewSmallEffect", 30f) };
		});
		Play.More("wait 0.5");
		CharacterTests.ToMouth(Table.Put(-8, 0));
		CharacterTests.Until("REACTING LoveFoodClip", 5);
		Play.More("release 1");
		CharacterTests.Until("IDLE", 5);
		Assert.True(Playing("LoveFoodEffect"));
		FoodGameObject next = Table.Put(-8, 0);
		Play.More("wait 0.1");
		Assert.Contains("sound GapingEffect", CharacterTests.ToMouth(next, 2));
		Play.More("wait 0.2");
		Assert.False(Playing("LoveFoodEffect"));
		Assert.True(Playing("ChewSmallEffect"));
		Assert.True(Playing("GapingEffect"));
	}
}

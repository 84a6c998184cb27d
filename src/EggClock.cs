/*
 * Runs an oven egg-timer sequence. Closing the oven plays the wind-up clip with a wind sound, then
 * the countdown clip with a ticking loop, then the ring clip, which raises RingDelegate. Each
 * stage queues the next in postAnimationDelegate, and AnimationCoroutine calls it once the clip's
 * scaled length has passed. Opening the oven stops the ticking and clears the queued stage, so the
 * ring never fires. Start subscribes to OvenController.Instance, so that instance must exist by
 * then.
 */
using System.Collections;
using UnityEngine;

public class EggClock : MonoBehaviour
{
	public AnimationClip StartClip;
	public AnimationClip CountDownClip;
	public AnimationClip RingClip;

	private delegate void AnimationDelegate();

	private AnimationDelegate postAnimationDelegate;

	public delegate void EggClockDelegate();

	public event EggClockDelegate RingDelegate;

	private bool playTickingNoise = false;

	private SASource tickingNoiseSource;

	public float EggClockTime;
	private AnimationClip activeClip;

	private SASource clockWindSource;

	void Start()
	{
		OvenController.Instance.OnOvenClose += OnOvenClose;
		OvenController.Instance.OnOvenOpen += OnOvenOpen;
	}

	void Update()
	{
		if (playTickingNoise)
		{
			// The returned source is passed back in on the next frame, so each frame reuses the
			// source from the last call.
			tickingNoiseSource = SimplyAudio.Instance.PlayLoop(GameAudioHub.Instance.TickingNoiseLoop,tickingNoiseSource);
		}
	}

	private void OnOvenOpen()
	{
		playTickingNoise = false;

		if (activeClip == CountDownClip)
		{
			// The coroutine's wait was fixed when the countdown began, so this only speeds the
			// visible dial; clearing the delegate is what prevents the ring.
			animation[CountDownClip.name].speed *= 10f;
			postAnimationDelegate = null;
		}

		if (activeClip == StartClip)
		{
			SimplyAudio.Instance.StopSource(clockWindSource,1f);
			// The wind-up plays backwards, and stopping the coroutines drops its pending switch to
			// the countdown.
			animation[StartClip.name].speed *= -1f;
			StopAllCoroutines();
			postAnimationDelegate = null;
		}
		
	}

	void OnOvenClose()
	{
		// Stretches the wind-up to 1.7 times the wind sound. For example, a 2 s sound gives speed
		// 1/3.4, so a 1 s clip lasts 3.4 s.
		animation[StartClip.name].speed = 1f/(GameAudioHub.Instance.EggClockWind.Clips[0].length*1.7f);
		// A countdown clip of length L then lasts L × EggClockTime seconds.
		animation[CountDownClip.name].speed = 1f / (EggClockTime);

		clockWindSource = SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.EggClockWind,1f, -1f);
		postAnimationDelegate = AnimateCountDown;
		StartAnimationCoroutine(StartClip);
	}

	private void AnimateCountDown()
	{
		postAnimationDelegate = Ring;
		playTickingNoise = true;

		StartAnimationCoroutine(CountDownClip);
	}

	void Ring()
	{
		playTickingNoise = false;
		SimplyAudio.Instance.PlayEffect(GameAudioHub.Instance.EggClockRing,1f,-1f);
		postAnimationDelegate = null;
		StartAnimationCoroutine(RingClip);
		if (RingDelegate != null)
		{
			RingDelegate();
		}
	}

	private void StartAnimationCoroutine(AnimationClip clip)
	{
		// Unity's string form of StopCoroutine only stops coroutines started by name, so both
		// calls must use the same string. This keeps a single pending stage.
		StopCoroutine("AnimationCoroutine");
		StartCoroutine("AnimationCoroutine", clip);
	}


	private IEnumerator AnimationCoroutine(AnimationClip clip)
	{
		animation.Play(clip.name);
		activeClip = clip;

		// Real time for the clip at its set speed. For example, 1 s at speed 0.25 waits 4 s.
		yield return new WaitForSeconds(clip.length / animation[clip.name].speed);

		if (postAnimationDelegate != null)
		{
			postAnimationDelegate();
		}
	}
}

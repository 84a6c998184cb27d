/*
 * Plays a slice splash animation at a given pose and shows the slice mesh only while that clip
 * runs.
 */
using UnityEngine;
using System.Collections;

public class SliceSplashEffect : ParticleEffect {

	public Animation animation;// the animation to play
	public Transform SliceRoot;// the transform to scale and switch off
	public AnimationClip AnimationClip;

	private bool listenToChanges;

	public void Start() {
		base.Start ();
		animation [AnimationClip.name].speed *= 2f;
	}

	public override IEnumerator Fire(Vector3 pos, Color startColor, Quaternion rot) {
		this.trans.position = pos;
		// A yaw of 270 degrees turns a further 180, to 90, so the splash faces the other way.
		if (Mathf.Approximately(rot.eulerAngles.y, 270f)) {
			rot *= Quaternion.Euler(0f, 180f, 0f);
		}
		this.trans.rotation = rot;
		animation.Stop(AnimationClip.name);
		animation.Play (AnimationClip.name);
		listenToChanges = true;
		yield return new WaitForEndOfFrame();
	}

	public void Update() {
		if (listenToChanges) {
			SliceRoot.localScale = Vector3.one;
			// Once the clip stops, zero scale hides the slice and polling ends.
			if (!animation.isPlaying) {
				SliceRoot.localScale = Vector3.zero;
				listenToChanges = false;
			}
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The gate in front of the parents' links. It asks (in words a small child can't read) to hold
/// two fingers on the screen for three seconds. Holding them that long passes; lifting one sooner
/// or putting down a third fails. Either way the gate goes away and the callback gets the result,
/// once. While it is up it takes the touches that reach it, so the game under it stays still.
/// </summary>
public class ParentalLock {

	public delegate void ParentalLockDelegate(bool success);

	public static bool visible;

	private const int FINGERS = 2;
	private const float HOLD_TIME = 3f;

	private static ParentalLockDelegate callback;
	// The fingers put down since the gate came up; a touch that was down before is not one.
	private static List<STTouch> fingers = new List<STTouch>();
	private static float holdStartTime;

	public static void Show (ParentalLockDelegate callback) {
		ParentalLock.callback = callback;
		fingers.Clear();
		visible = true;
		Debug.Log("for parents: hold two fingers on the screen for three seconds");
		SimplyTouch.Instance.AddTouchDelegate(OnTouch, TouchPriority.GUI);
	}

	static void OnTouch(List<STTouch> touches) {
		foreach(STTouch touch in touches) {
			if(touch.State == STTouchState.Press) {
				fingers.Add(touch);
				if(fingers.Count == FINGERS) holdStartTime = Time.time;
			} else if(touch.State == STTouchState.Release && fingers.Contains(touch)) {
				Close(false);
				return;
			}
			touch.Used = true;
		}

		if(fingers.Count > FINGERS) {
			Close(false);
		} else if(fingers.Count == FINGERS && Time.time - holdStartTime >= HOLD_TIME) {
			Close(true);
		}
	}

	static void Close(bool success) {
		visible = false;
		SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
		ParentalLockDelegate done = callback;
		callback = null;
		done(success);
	}
}

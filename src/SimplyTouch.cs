using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads the engine's touches each frame and keeps one STTouch per finger for the finger's life:
/// Press on its first frame, Hold while down, Release on the frame it lifts, then gone. Each frame
/// that has touches, the touch delegates run in TouchPriority order, and in registration order
/// within one priority.
/// </summary>
public class SimplyTouch : SingleBehaviour<SimplyTouch>
{
	public delegate void TouchDelegate(List<STTouch> touches);
	public delegate bool TouchCondition(STTouch touch);

	/// <summary>
	/// The camera that touches' rays and screen-to-world points use unless one is given. GameCamera
	/// sets it.
	/// </summary>
	[HideInInspector]
	public Camera MainCamera;

	private List<STTouch> touches = new List<STTouch>();
	private List<TouchHandler> handlers = new List<TouchHandler>();

	private class TouchHandler {
		public TouchDelegate handler;
		public TouchPriority priority;
		public bool removed;
	}

	public void AddTouchDelegate(TouchDelegate handler, TouchPriority priority) {
		// After every handler of the same or a lower priority, so registration order holds within
		// one priority.
		int i = handlers.Count;
		while(i > 0 && handlers[i - 1].priority > priority) {
			i--;
		}
		TouchHandler entry = new TouchHandler();
		entry.handler = handler;
		entry.priority = priority;
		handlers.Insert(i, entry);
	}

	public void RemoveTouchDelegate(TouchDelegate handler) {
		for(int i = handlers.Count - 1; i >= 0; i--) {
			if(handlers[i].handler == handler) {
				// Marked as well, so a dispatch that is running skips it.
				handlers[i].removed = true;
				handlers.RemoveAt(i);
			}
		}
	}

	void Update() {
		// A touch released last frame is gone.
		for(int i = touches.Count - 1; i >= 0; i--) {
			if(touches[i].State == STTouchState.Release) {
				touches.RemoveAt(i);
			}
		}

		for(int i = 0; i < Input.touchCount; i++) {
			Touch t = Input.GetTouch(i);
			STTouch touch = FindFinger(t.fingerId);
			if(touch == null) {
				// A finger that lifts on its first frame is still a Press here, and a Release on the
				// next.
				touch = new STTouch();
				touch.fingerId = t.fingerId;
				touch.State = STTouchState.Press;
				touches.Add(touch);
			} else if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				touch.State = STTouchState.Release;
			} else {
				touch.State = STTouchState.Hold;
			}
			touch.position = t.position;
		}

		if(touches.Count == 0) return;

		// A copy, so that handlers can add or remove delegates while they run.
		TouchHandler[] current = handlers.ToArray();
		foreach(TouchHandler entry in current) {
			if(!entry.removed) {
				entry.handler(touches);
			}
		}
	}

	STTouch FindFinger(int fingerId) {
		foreach(STTouch touch in touches) {
			if(touch.fingerId == fingerId) return touch;
		}
		return null;
	}

	/// <summary>
	/// Claims a fresh touch: the first in that state, not Used, that passes the condition.
	/// </summary>
	public static STTouch FilterTouch(List<STTouch> touches, STTouchState state, TouchCondition condition) {
		foreach(STTouch touch in touches) {
			if(touch.State == state && !touch.Used && condition(touch)) return touch;
		}
		return null;
	}

	/// <summary>
	/// The first touch in any state that passes the condition; Used ones only with includeUsed.
	/// </summary>
	public static STTouch FilterTouch(List<STTouch> touches, TouchCondition condition, bool includeUsed) {
		foreach(STTouch touch in touches) {
			if((includeUsed || !touch.Used) && condition(touch)) return touch;
		}
		return null;
	}

	/// <summary>
	/// The first of the current touches in that state that passes the condition. Used ones count
	/// unless includeUsed is false.
	/// </summary>
	public static STTouch FilterTouch(STTouchState state, TouchCondition condition, bool includeUsed = true) {
		foreach(STTouch touch in SimplyTouch.Instance.touches) {
			if(touch.State == state && (includeUsed || !touch.Used) && condition(touch)) return touch;
		}
		return null;
	}
}

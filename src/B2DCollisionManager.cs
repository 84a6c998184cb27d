using System;
using System.Collections.Generic;
using UnityEngine;
using NativeBox2D;

/// <summary>
/// Reports contacts to the listeners of either body's layer (a body's user data), each from its
/// own body's side, as the step finds them: a begin sees the bodies' speeds before the contact is
/// solved, and a post-solve's impulse is valid only then.
/// </summary>
public static class B2DCollisionManager {

	static Dictionary<long, List<B2DCollisionListener>> listeners = new Dictionary<long, List<B2DCollisionListener>>();
	// Kept in static fields so the native side's pointers stay valid.
	static B2D.ContactCallback onBegin = OnBegin, onEnd = OnEnd;
	static B2D.PostSolveCallback onPostSolve = OnPostSolve;

	public static void AddOnCollisionListener(long layer, B2DCollisionListener listener) {
		List<B2DCollisionListener> list;
		if (!listeners.TryGetValue(layer, out list)) {
			listeners[layer] = list = new List<B2DCollisionListener>();
		}
		if (!list.Contains(listener)) {
			list.Add(listener);
		}
	}

	public static void RemoveOnCollisionListener(long layer, B2DCollisionListener listener) {
		List<B2DCollisionListener> list;
		if (listeners.TryGetValue(layer, out list)) {
			list.Remove(listener);
		}
	}

	internal static void Register() {
		B2D.SetContactListener(onBegin, onEnd, onPostSolve);
	}

	static void OnBegin(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB) {
		Report(layerA, listener => listener.OnCollisionBegin(layerA, layerB, bodyA, bodyB));
		Report(layerB, listener => listener.OnCollisionBegin(layerB, layerA, bodyB, bodyA));
	}

	static void OnEnd(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB) {
		Report(layerA, listener => listener.OnCollisionEnd(layerA, layerB));
		Report(layerB, listener => listener.OnCollisionEnd(layerB, layerA));
	}

	static void OnPostSolve(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB, IntPtr impulse) {
		Report(layerA, listener => listener.OnPostSolveCollision(layerA, layerB, impulse));
		Report(layerB, listener => listener.OnPostSolveCollision(layerB, layerA, impulse));
	}

	// Each listener of the layer, from a copy of the list, so that a listener may leave meanwhile.
	static void Report(long layer, Action<B2DCollisionListener> call) {
		List<B2DCollisionListener> list;
		if (!listeners.TryGetValue(layer, out list)) {
			return;
		}
		foreach (B2DCollisionListener listener in list.ToArray()) {
			try {
				call(listener);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}
}

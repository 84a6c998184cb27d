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
		foreach (B2DCollisionListener listener in Listeners(layerA)) {
			Call(() => listener.OnCollisionBegin(layerA, layerB, bodyA, bodyB));
		}
		foreach (B2DCollisionListener listener in Listeners(layerB)) {
			Call(() => listener.OnCollisionBegin(layerB, layerA, bodyB, bodyA));
		}
	}

	static void OnEnd(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB) {
		foreach (B2DCollisionListener listener in Listeners(layerA)) {
			Call(() => listener.OnCollisionEnd(layerA, layerB));
		}
		foreach (B2DCollisionListener listener in Listeners(layerB)) {
			Call(() => listener.OnCollisionEnd(layerB, layerA));
		}
	}

	static void OnPostSolve(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB, IntPtr impulse) {
		foreach (B2DCollisionListener listener in Listeners(layerA)) {
			Call(() => listener.OnPostSolveCollision(layerA, layerB, impulse));
		}
		foreach (B2DCollisionListener listener in Listeners(layerB)) {
			Call(() => listener.OnPostSolveCollision(layerB, layerA, impulse));
		}
	}

	static B2DCollisionListener[] Listeners(long layer) {
		List<B2DCollisionListener> list;
		return listeners.TryGetValue(layer, out list) ? list.ToArray() : new B2DCollisionListener[0];
	}

	static void Call(Action call) {
		try {
			call();
		} catch (Exception e) {
			Debug.LogException(e);
		}
	}
}

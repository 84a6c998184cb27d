using System;
using System.Collections.Generic;
using UnityEngine;
using NativeBox2D;

/// <summary>
/// Reports contacts to the listeners of either body's layer (a body's user data), each from its
/// own body's side. Begin and end are collected during a step and dispatched after it, so that
/// listeners may destroy bodies; post-solve is reported inside the step, while its impulse is valid.
/// </summary>
public static class B2DCollisionManager {

	struct Contact {
		public bool begin;
		public IntPtr bodyA, bodyB;
		public int layerA, layerB;
	}

	static Dictionary<long, List<B2DCollisionListener>> listeners = new Dictionary<long, List<B2DCollisionListener>>();
	static List<Contact> contacts = new List<Contact>();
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
		contacts.Add(new Contact { begin = true, bodyA = bodyA, bodyB = bodyB, layerA = layerA, layerB = layerB });
	}

	static void OnEnd(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB) {
		contacts.Add(new Contact { begin = false, bodyA = bodyA, bodyB = bodyB, layerA = layerA, layerB = layerB });
	}

	static void OnPostSolve(IntPtr bodyA, IntPtr bodyB, int layerA, int layerB, IntPtr impulse) {
		foreach (B2DCollisionListener listener in Listeners(layerA)) {
			Call(() => listener.OnPostSolveCollision(layerA, layerB, impulse));
		}
		foreach (B2DCollisionListener listener in Listeners(layerB)) {
			Call(() => listener.OnPostSolveCollision(layerB, layerA, impulse));
		}
	}

	/// <summary>
	/// Reports the contacts collected since the last call, including those that listeners cause.
	/// </summary>
	internal static void Dispatch() {
		for (int i = 0; i < contacts.Count; i++) {
			Contact c = contacts[i];
			foreach (B2DCollisionListener listener in Listeners(c.layerA)) {
				if (c.begin) {
					Call(() => listener.OnCollisionBegin(c.layerA, c.layerB, c.bodyA, c.bodyB));
				} else {
					Call(() => listener.OnCollisionEnd(c.layerA, c.layerB));
				}
			}
			foreach (B2DCollisionListener listener in Listeners(c.layerB)) {
				if (c.begin) {
					Call(() => listener.OnCollisionBegin(c.layerB, c.layerA, c.bodyB, c.bodyA));
				} else {
					Call(() => listener.OnCollisionEnd(c.layerB, c.layerA));
				}
			}
		}
		contacts.Clear();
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

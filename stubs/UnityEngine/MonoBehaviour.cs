// The engine stand-in: scripts and their coroutines. The host loop calls a script's Awake, Start,
// Update, FixedUpdate, LateUpdate, OnEnable, OnDisable and OnDestroy by name, the most derived one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.Find(GetType(), methodName, value == null ? 0 : 1);
			// A name that matches no method leaves m null, so Invoke throws here, whereas the
			// engine logs an error and returns null.
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			// Unlike the engine, which refuses with an error to start a coroutine on an inactive
			// object, this starts the routine and runs its first step anyway.
			Coroutine c = new Coroutine(this, routine, methodName);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop();
		}

		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A running coroutine: it steps when what it yielded is done.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		object waitingOn;
		float resumeTime;
		int steppedFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		/// <summary>Whether what it waits on lets it step in this phase of the frame.</summary>
		internal bool Ready(Host.Phase phase)
		{
			if (done || steppedFrame == Time.frameCount && phase == Host.Phase.Update) return false;
			switch (waitingOn)
			{
				case WaitForFixedUpdate _: return phase == Host.Phase.Fixed;
				case WaitForEndOfFrame _: return phase == Host.Phase.EndOfFrame;
				case WaitForSeconds _: return phase == Host.Phase.Update && Time.time >= resumeTime;
				case Coroutine c: return phase == Host.Phase.Update && c.done;
				default: return phase == Host.Phase.Update;
			}
		}

		internal void Step()
		{
			steppedFrame = Time.frameCount;
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Host.Report(e); more = false; }
			if (!more) { Stop(); return; }
			waitingOn = routine.Current;
			if (waitingOn is WaitForSeconds w) resumeTime = Time.time + w.seconds;
		}
	}
}

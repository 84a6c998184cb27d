// The engine stand-in's host loop: the part of the engine that runs a scene. The program that
// hosts the game (the example, the tests) builds the scene, sets the screen and the touches, and
// calls Frame once per frame. Not an engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal enum Phase { Fixed, Update, EndOfFrame }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static float fixedTime;

		/// <summary>Every exception a script threw in a callback or coroutine, printed as it happened.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>A new object kept out of the running scene, to be copied by Instantiate.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.prefab = true;
			return go;
		}

		public static void SetTouches(params Touch[] touches) { Input.current = touches; }

		/// <summary>Runs one frame of dt seconds: fixed steps, Start, Update, coroutines, the engine's
		/// own work, LateUpdate, end-of-frame coroutines, then the destroys.</summary>
		public static void Frame(float dt)
		{
			Time.frameCount++;
			float frameTime = Time.time + dt;
			// Unlike the engine, which caps the time one frame may cover with
			// Time.maximumDeltaTime, this loop runs every fixed step that dt covers; for example,
			// dt 1 with fixedDeltaTime 0.02 gives 50 FixedUpdate passes in one frame.
			while (fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.time = fixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				StartPass();
				Send("FixedUpdate");
				RunCoroutines(Phase.Fixed);
			}
			Time.time = frameTime;
			Time.deltaTime = dt;
			StartPass();
			Send("Update");
			RunCoroutines(Phase.Update);
			foreach (Behaviour b in Live<Behaviour>())
				if (b.enabled) b.EngineUpdate();
			Send("LateUpdate");
			RunCoroutines(Phase.EndOfFrame);
			DestroyPending();
		}

		/// <summary>Ends the running scene at once and starts time and settings anew.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			pendingDestroy.Clear();
			Exceptions.Clear();
			Time.time = Time.deltaTime = fixedTime = 0;
			Time.frameCount = 0;
			Input.current = new Touch[0];
			PlayerPrefs.DeleteAll();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		/// <summary>Components of active objects in the running scene, in creation order.</summary>
		internal static IEnumerable<T> Live<T>() where T : class
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.inScene || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is T t && !c.destroyed) yield return t;
			}
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static MethodInfo Find(Type type, string name, int parameterCount)
		{
			string key = type.FullName + "." + name + "/" + parameterCount;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == parameterCount) { found = m; break; }
			methods[key] = found;
			return found;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name, 0);
			if (m == null) return;
			try
			{
				object result = m.Invoke(mb, null);
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (Exception e) { Report(e); }
		}

		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				if (nowActive) { if (!mb.awoken) Awaken(mb); else if (mb.enabled) Call(mb, "OnEnable"); }
				else if (mb.awoken) { if (mb.enabled) Call(mb, "OnDisable"); mb.StopAllCoroutines(); }
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
		}

		static void StartPass()
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.awoken && !mb.started && mb.enabled) { mb.started = true; Call(mb, "Start"); }
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.started && mb.enabled) Call(mb, message);
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.coroutines.Count > 0)
					foreach (Coroutine c in mb.coroutines.ToArray())
						if (c.Ready(phase)) c.Step();
		}

		internal static void ScheduleDestroy(Object obj, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		static void DestroyPending()
		{
			for (int i = 0; i < pendingDestroy.Count; i++)
			{
				KeyValuePair<Object, float> p = pendingDestroy[i];
				if (p.Value > Time.time + 1e-5f) continue;
				pendingDestroy.RemoveAt(i--);
				if (p.Key.destroyed) continue;
				if (p.Key is GameObject go) DestroyNow(go);
				else if (p.Key is Component c) DestroyComponent(c);
				else p.Key.destroyed = true;
			}
		}

		static void DestroyNow(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			if (go.transform.parent != null) go.transform.parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
			go.destroyed = true;
			objects.RemoveAll(o => ReferenceEquals(o, go));
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken)
			{
				if (mb.enabled && c.gameObject.activeInHierarchy && c.gameObject.inScene) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
				mb.StopAllCoroutines();
			}
			c.destroyed = true;
			if (!(c is Transform)) c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
		}
	}
}

// Part of the engine stand-in (UnityEngine replacement written from the game's calls): clips
// played by name. Nothing moves; only the states' timing is kept, advanced once a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;

		// For the scene built in code: a clip of that name and length.
		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
		}
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode;
		internal float fadeOut;
		internal float fadeLength;

		public float length { get { return clip.length; } }

		public float normalizedTime { get { return length > 0f ? time / length : 0f; } }

		internal bool looping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

		// Seconds until the clip (for a looping clip, its current cycle) reaches its end at this speed.
		internal float remaining
		{
			get {
				float len = length;
				if (len <= 0f) return 0f;
				if (speed == 0f) return float.PositiveInfinity;
				float t = looping ? time - Mathf.Floor(time / len) * len : time;
				return speed > 0f ? (len - t) / speed : t / -speed;
			}
		}

		internal void Stop()
		{
			enabled = false;
			time = 0f;
			weight = 0f;
			fadeOut = 0f;
		}
	}

	/// <summary>
	/// Play and CrossFade start a clip now (a stopped clip starts from its time, 0 unless set).
	/// CrossFadeQueued queues: CompleteOthers starts once every other playing clip is within the fade
	/// of its end (a looping clip at the end of its cycle); PlayNow starts as soon as the clip queued
	/// just before it ends, or now when that one is not playing or waiting. A queued clip starts from
	/// its beginning; the others fade out over the fade time and stop. A Once clip stops at its end and
	/// rewinds, Loop repeats, ClampForever holds at its end and keeps playing.
	/// </summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		List<string> m_Names = new List<string>();

		class Queued
		{
			public AnimationState state, after;
			public float fade;
			public QueueMode mode;
		}

		[NonSerialized] Dictionary<string, AnimationState> m_States;
		[NonSerialized] List<Queued> m_Queue = new List<Queued>();
		[NonSerialized] AnimationState m_LastQueued;
		[NonSerialized] bool m_Started;

		Dictionary<string, AnimationState> states
		{
			get {
				if (m_States == null) {
					m_States = new Dictionary<string, AnimationState>();
					if (clip != null) MakeState(clip, clip.name);
					for (int i = 0; i < m_Clips.Count; i++) MakeState(m_Clips[i], m_Names[i]);
				}
				return m_States;
			}
		}

		void MakeState(AnimationClip c, string stateName)
		{
			if (c == null) return;
			m_States[stateName] = new AnimationState { clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
		}

		public AnimationState this[string name]
		{
			get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_Clips.Add(clip);
			m_Names.Add(newName);
			if (m_States != null) MakeState(clip, newName);
		}

		public bool isPlaying
		{
			get {
				foreach (AnimationState s in states.Values) if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in states.Values) if (o != s) o.Stop();
			Start(s);
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			AnimationState s = this[animation];
			if (s != null) StartFade(s, fadeLength);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			m_Queue.Add(new Queued { state = s, after = m_LastQueued, fade = fadeLength, mode = queue });
			m_LastQueued = s;
			RunQueue();
			return s;
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.Stop();
		}

		static void Start(AnimationState s)
		{
			s.enabled = true;
			s.weight = 1f;
			s.fadeOut = 0f;
		}

		void StartFade(AnimationState s, float fadeLength)
		{
			foreach (AnimationState o in states.Values) {
				if (o == s || !o.enabled) continue;
				if (fadeLength <= 0f) o.Stop();
				else if (o.fadeOut <= 0f) { o.fadeOut = o.fadeLength = fadeLength; }
			}
			Start(s);
		}

		bool Ready(Queued q)
		{
			if (q.mode == QueueMode.PlayNow)
				return q.after == null || !q.after.enabled || q.after.fadeOut > 0f || q.after.remaining <= q.fade;
			foreach (AnimationState o in states.Values)
				if (o != q.state && o.enabled && o.fadeOut <= 0f && o.remaining > q.fade) return false;
			return true;
		}

		void RunQueue()
		{
			while (m_Queue.Count > 0 && Ready(m_Queue[0])) {
				Queued q = m_Queue[0];
				m_Queue.RemoveAt(0);
				q.state.time = 0f;
				StartFade(q.state, q.fade);
			}
		}

		internal override void EngineUpdate()
		{
			if (!m_Started) {
				m_Started = true;
				if (playAutomatically && clip != null && !isPlaying) Play();
			}
			float dt = Time.deltaTime;
			foreach (AnimationState s in states.Values) {
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.fadeOut > 0f) {
					s.fadeOut -= dt;
					s.weight = Mathf.Max(0f, s.fadeOut / s.fadeLength);
					if (s.fadeOut <= 0f) { s.Stop(); continue; }
				}
				bool atEnd = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
				if (atEnd && !s.looping && s.wrapMode != WrapMode.ClampForever) s.Stop();
			}
			RunQueue();
		}
	}
}

// Part of the engine stand-in (UnityEngine replacement written from the game's calls): nothing is
// heard. A clip that starts prints "sound NAME"; a source plays for its clip's length.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		// For the scene built in code: a silent clip of that name and length.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float time;
		[NonSerialized] bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		public void Play()
		{
			if (clip == null) return;
			Console.WriteLine("sound " + clip.name);
			time = 0f;
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
			time = 0f;
		}

		// The clip ends once its length has passed at this pitch, unless it loops.
		internal override void EngineUpdate()
		{
			if (!m_Playing || clip == null) return;
			time += Time.deltaTime * Mathf.Abs(pitch);
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}
	}
}

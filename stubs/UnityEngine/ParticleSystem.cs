// Part of the engine stand-in (UnityEngine replacement written from the game's calls): particle
// systems emit nothing; they keep the state the game sets.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }

		// As in the engine, Play and Stop reach the systems below this one too.
		public void Play()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true;
		}

		public void Stop()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false;
		}

		public void Emit(int count) { }
	}
}

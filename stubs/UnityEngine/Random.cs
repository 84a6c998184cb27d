// Part of the engine stand-in (UnityEngine replacement written from the game's calls): Random.
namespace UnityEngine {
	// Backed by System.Random; InitState to repeat a run.
	public static class Random {
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }

		// In [0, 1], both ends included.
		public static float value { get { return (float)(s_Rng.Next(0x1000001) / (double)0x1000000); } }

		// min inclusive, max inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min inclusive, max exclusive; min when the range is empty.
		public static int Range(int min, int max) { return max > min ? s_Rng.Next(min, max) : min; }
	}
}

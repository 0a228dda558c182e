// Stand-in for the Unity engine (not rebuilt): Random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_rng = new System.Random();
		public static float value => s_rng.Next(0, 16777217) / 16777216f;
		public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
		public static float Range(float min, float max) => min + (max - min) * value;
	}
}

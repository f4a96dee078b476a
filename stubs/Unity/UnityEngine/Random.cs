// Stand-in for UnityEngine: Random, random numbers from a System.Random (seeded from the clock, or by InitState).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();
		static int s_Seed;

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Random = new System.Random(seed);
		}

		/// <summary>
		/// NextDouble never returns 1, so value always stays below 1 here, while Unity's value can
		/// be exactly 1.
		/// </summary>
		public static float value { get { return (float)s_Random.NextDouble(); } }

		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }

		public static int Range(int min, int max) { return max > min ? s_Random.Next(min, max) : min; }

		public static float RandomRange(float min, float max) { return Range(min, max); }
		public static int RandomRange(int min, int max) { return Range(min, max); }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}

// Stand-in for UnityEngine.Random (Unity 4): a xorshift128 generator; the same seed gives the same numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static int s_nSeed;
		private static uint s_nX, s_nY, s_nZ, s_nW;

		static Random()
		{
			seed = 0;
		}

		public static int seed
		{
			get { return s_nSeed; }
			set
			{
				s_nSeed = value;
				s_nX = (uint)value;
				s_nY = s_nX * 1812433253u + 1u;
				s_nZ = s_nY * 1812433253u + 1u;
				s_nW = s_nZ * 1812433253u + 1u;
			}
		}

		private static uint Next()
		{
			uint t = s_nX ^ (s_nX << 11);
			s_nX = s_nY;
			s_nY = s_nZ;
			s_nZ = s_nW;
			s_nW = s_nW ^ (s_nW >> 19) ^ t ^ (t >> 8);
			return s_nW;
		}

		// 0 to 1, both included
		public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

		// min and max included
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded (min when they are equal)
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + Next() % (long)((long)max - min));
			if (min > max)
				return (int)(min - Next() % (long)((long)min - max));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					float mag = v.magnitude;
					if (mag > 0.001f)
						return v / mag;
				}
			}
		}
	}
}

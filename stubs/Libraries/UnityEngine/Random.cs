// Stands in for the Unity engine (UnityEngine), headless: Random, a System.Random that setting seed restarts.
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed;
		static System.Random s_Random = new System.Random();

		/// <summary>Setting the seed restarts the sequence, so the same seed gives the same numbers.</summary>
		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Random = new System.Random(value);
			}
		}

		/// <summary>A number between 0 and 1.</summary>
		public static float value { get { return (float)s_Random.NextDouble(); } }

		/// <summary>A float between min and max.</summary>
		public static float Range(float min, float max)
		{
			return min + (float)s_Random.NextDouble() * (max - min);
		}

		/// <summary>An int from min up to, not including, max (min if max is not above it).</summary>
		public static int Range(int min, int max)
		{
			return max > min ? s_Random.Next(min, max) : min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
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

		internal static void Reset()
		{
			s_Seed = 0;
			s_Random = new System.Random();
		}
	}
}

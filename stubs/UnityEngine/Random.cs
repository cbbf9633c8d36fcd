// Stands in for UnityEngine.Random: seeded, so every run draws the same numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);
		static int seedValue;

		public static void InitState(int seed)
		{
			seedValue = seed;
			rng = new System.Random(seed);
		}

		public static int seed
		{
			get { return seedValue; }
			set { InitState(value); }
		}

		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max) { return min < max ? rng.Next(min, max) : min; }
		/// <summary>
		/// Never returns max, as NextDouble is below 1; Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}
	}
}

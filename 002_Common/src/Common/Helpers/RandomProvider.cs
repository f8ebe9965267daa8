using System;

namespace Common.Helpers
{
	/// <summary>
	/// A seeded random source: the same seed gives the same sequence.
	/// </summary>
	public class RandomProvider
	{
		private Random random;

		/// <summary>
		/// Seeded from the clock.
		/// </summary>
		public RandomProvider()
		{
			random = new Random();
		}

		public RandomProvider(int seed)
		{
			random = new Random(seed);
		}

		/// <summary>
		/// A number from min up to, not including, max.
		/// </summary>
		public int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}
}

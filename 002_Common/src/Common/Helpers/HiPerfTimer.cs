using System.Diagnostics;

namespace Common.Helpers
{
	/// <summary>
	/// Measures the time between Start and Stop with the high-resolution clock.
	/// </summary>
	public class HiPerfTimer
	{
		private Stopwatch watch = new Stopwatch();

		public void Start()
		{
			watch.Reset();
			watch.Start();
		}

		public void Stop()
		{
			watch.Stop();
		}

		/// <summary>
		/// Milliseconds from the last Start to the last Stop.
		/// </summary>
		public double Duration
		{
			get { return watch.Elapsed.TotalMilliseconds; }
		}
	}
}

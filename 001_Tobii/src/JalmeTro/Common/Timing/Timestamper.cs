using System.Diagnostics;

namespace Tobii.JalmeTro.Common.Timing
{
	/// <summary>
	/// Gives timestamps in milliseconds from a monotonic clock.
	/// </summary>
	public class Timestamper
	{
		public double GetTimestampMs()
		{
			return Stopwatch.GetTimestamp() * 1000.0 / Stopwatch.Frequency;
		}
	}
}

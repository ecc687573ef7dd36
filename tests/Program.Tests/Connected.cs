using System;
using System.Threading;
using Tobii.JalmeTro.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
	/// <summary>
	/// Helpers of the tests: a context connected to the engine stand-in, and waiting for what the
	/// engine's thread delivers.
	/// </summary>
	internal static class Connected
	{
		public static Context CreateContext()
		{
			var context = new Context(false);
			using (var connected = new ManualResetEventSlim())
			{
				context.ConnectionStateChanged += (sender, e) =>
				{
					if (e.State == ConnectionState.Connected)
					{
						connected.Set();
					}
				};
				context.EnableConnection();
				Assert.True(connected.Wait(5000));
			}

			return context;
		}

		public static void WaitUntil(Func<bool> condition, int seconds = 5)
		{
			var deadline = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.UtcNow < deadline, "timed out");
				Thread.Sleep(10);
			}
		}
	}
}

using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.States;
using Tobii.JalmeTro.Client.Foundation.Streaming;
using Tobii.JalmeTro.Client.Interop;
using Tobii.JalmeTro.Framework;

namespace ClientExample
{
    /// <summary>
    /// Uses the client library as a program would: a context, an agent with the lightly filtered
    /// gaze point and eye position streams, and the eye tracker's state. The engine stand-in plays
    /// its input from the text file named on the command line.
    /// </summary>
    public static class Program
    {
        private class ExampleAgent : LocatorBasedInteractionAgentBase
        {
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ClientExample.exe INPUT_FILE");
                return 2;
            }

            using (Tobii.JalmeTro.Client.Environment.Initialize((level, scope, message) => { }))
            using (var context = new Context(false))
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
                connected.Wait();

                // The engine's states at start are set at once; its samples follow.
                Thread player = JalmeTroEngine.Play(args[0]);

                var device = new EyeTrackingDeviceStateObserver(context);
                Console.WriteLine("eye tracker: {0}", device.EyeTrackingDeviceStatus);
                device.EyeTrackingDeviceStatusChanged += (sender, e) => Console.WriteLine("eye tracker: {0}", e.DeviceStatus);

                var agent = new ExampleAgent();
                using (new InteractionAgentHost(context, agent, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture)))
                using (var gaze = new LightlyFilteredGazePointDataProvider(agent))
                using (var eyes = new EyePositionDataProvider(agent))
                {
                    gaze.Data += (sender, e) => Console.WriteLine("gaze point ({0}, {1}) at {2} ms", e.Data.Vector2.X, e.Data.Vector2.Y, e.Data.Timestamp);
                    eyes.Data += (sender, e) =>
                    {
                        EyePosition eyePosition = e.Data.Data;
                        Console.WriteLine("eyes left ({0}, {1}, {2}) right ({3}, {4}, {5}) at {6} ms",
                            eyePosition.LeftEyePosition.X, eyePosition.LeftEyePosition.Y, eyePosition.LeftEyePosition.Z,
                            eyePosition.RightEyePosition.X, eyePosition.RightEyePosition.Y, eyePosition.RightEyePosition.Z, e.Data.Timestamp);
                    };
                    gaze.IsDataStreamEnabled = true;
                    eyes.IsDataStreamEnabled = true;

                    player.Join();
                    // Shutting down waits for what the engine sent before.
                    context.Shutdown(1000, false);
                }
            }

            return 0;
        }
    }
}

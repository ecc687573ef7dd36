using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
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
    /// gaze point and eye position streams, and the eye tracker's state. The engine input comes
    /// from the text file named on the command line and goes to the engine stand-in's device side.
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

            List<string[]> input = File.ReadAllLines(args[0])
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .ToList();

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

                // The engine's states at start.
                int firstSample = input.FindIndex(line => line[0] != "state");
                foreach (string[] line in input.Take(firstSample < 0 ? input.Count : firstSample))
                {
                    HandToDevice(line);
                }

                var agent = new ExampleAgent();
                using (new InteractionAgentHost(context, agent, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture)))
                using (var gaze = new LightlyFilteredGazePointDataProvider(agent))
                using (var eyes = new EyePositionDataProvider(agent))
                {
                    var delivered = new SemaphoreSlim(0);
                    gaze.Data += (sender, e) =>
                    {
                        Console.WriteLine("gaze point ({0}, {1}) at {2} ms", e.Data.Vector2.X, e.Data.Vector2.Y, e.Data.Timestamp);
                        delivered.Release();
                    };
                    eyes.Data += (sender, e) =>
                    {
                        EyePosition eyePosition = e.Data.Data;
                        Console.WriteLine("eyes left ({0}, {1}, {2}) right ({3}, {4}, {5}) at {6} ms",
                            eyePosition.LeftEyePosition.X, eyePosition.LeftEyePosition.Y, eyePosition.LeftEyePosition.Z,
                            eyePosition.RightEyePosition.X, eyePosition.RightEyePosition.Y, eyePosition.RightEyePosition.Z, e.Data.Timestamp);
                        delivered.Release();
                    };
                    gaze.IsDataStreamEnabled = true;
                    eyes.IsDataStreamEnabled = true;

                    var device = new EyeTrackingDeviceStateObserver(context);
                    Console.WriteLine("eye tracker: {0}", device.EyeTrackingDeviceStatus);
                    device.EyeTrackingDeviceStatusChanged += (sender, e) => Console.WriteLine("eye tracker: {0}", e.DeviceStatus);

                    // Samples go to the interactors that the engine holds: wait for both streams'.
                    while (JalmeTroEngine.Interactors.Count(i => i.Behaviors.ContainsKey(BehaviorType.GazePointData) || i.Behaviors.ContainsKey(BehaviorType.EyePositionData)) < 2)
                    {
                        Thread.Sleep(10);
                    }

                    foreach (string[] line in input.Skip(firstSample < 0 ? input.Count : firstSample))
                    {
                        // A device gives its input over time; a sample is waited for before the next line.
                        Thread.Sleep(50);
                        if (HandToDevice(line) > 0)
                        {
                            delivered.Wait(2000);
                        }
                    }

                    // Shutting down waits for what the engine sent before.
                    context.Shutdown(1000, false);
                }
            }

            return 0;
        }

        /// <returns>The number of interactors that a sample was sent to.</returns>
        private static int HandToDevice(string[] line)
        {
            double[] numbers = line.Skip(1).Select(Number).ToArray();
            switch (line[0])
            {
                case "state":
                    int value;
                    JalmeTroEngine.SetState(line[1], int.TryParse(line[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? (object)value : line[2]);
                    return 0;
                case "gaze":
                    return JalmeTroEngine.SendEvent(BehaviorType.GazePointData, numbers[2], new Dictionary<string, object> { { "X", numbers[0] }, { "Y", numbers[1] } });
                case "eyes":
                    return JalmeTroEngine.SendEvent(BehaviorType.EyePositionData, numbers[6], new Dictionary<string, object>
                    {
                        { "LeftEyePosition", Position(numbers, 0) },
                        { "RightEyePosition", Position(numbers, 3) },
                        { "HasLeftEyePosition", true },
                        { "HasRightEyePosition", true }
                    });
                default:
                    throw new InvalidDataException("Unknown engine input: " + string.Join(" ", line));
            }
        }

        private static double Number(string text)
        {
            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : double.NaN;
        }

        private static Dictionary<string, object> Position(double[] numbers, int first)
        {
            return new Dictionary<string, object> { { "X", numbers[first] }, { "Y", numbers[first + 1] }, { "Z", numbers[first + 2] } };
        }
    }
}

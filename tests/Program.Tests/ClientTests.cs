/*
 * Exercises the client Context against JalmeTroEngine: connection state events, writing and
 * reading states by dotted paths, observer notifications, snapshot commits, recorded commands and
 * result-code validation. Most tests take a connected context from Connected.CreateContext and
 * then inspect what the engine holds through JalmeTroEngine.Interactors or
 * JalmeTroEngine.Commands. Callbacks that may arrive on other threads are collected in
 * BlockingCollections and read with 5000 ms timeouts, so a missing callback fails an assertion
 * instead of hanging the run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Client.Interop;
using Tobii.JalmeTro.Common.Exceptions;
using Tobii.JalmeTro.Framework;
using Xunit;

namespace Program.Tests
{
	public class ClientTests
	{
		/// <summary>
		/// Stored as a state value. X is a public field and Name a property, so the round trip
		/// below checks that both kinds of member come back.
		/// </summary>
		public class Point
		{
			public int X;
			public string Name { get; set; }
		}

		[Fact]
		public void Connecting_reports_connecting_then_connected()
		{
			// Filled from the ConnectionStateChanged handler. TryTake with a timeout then reads
			// the states in arrival order.
			var states = new BlockingCollection<ConnectionState>();
			using (var context = new Context(false))
			{
				context.ConnectionStateChanged += (sender, e) => states.Add(e.State);
				context.EnableConnection();

				Assert.True(states.TryTake(out var first, 5000));
				Assert.True(states.TryTake(out var second, 5000));
				Assert.Equal(new[] { ConnectionState.Connecting, ConnectionState.Connected }, new[] { first, second });
				Assert.Equal(ConnectionState.Connected, context.ConnectionState);
			}

			// Disposing the context at the end of the using block raises one more change,
			// Disconnected, which is still queued here after the block.
			Assert.True(states.TryTake(out var last, 5000));
			Assert.Equal(ConnectionState.Disconnected, last);
		}

		[Fact]
		public void A_state_set_through_one_context_is_read_back_and_notified_to_an_observer()
		{
			// Two separate contexts show that a value written through one reaches an observer
			// registered on the other.
			using (var writer = Connected.CreateContext())
			using (var observer = Connected.CreateContext())
			{
				var notified = new BlockingCollection<StateBag>();
				observer.RegisterStateObserver("test.profile");
				// The notification's Data is a StateBag whose StatePath is the observed parent
				// "test.profile", so the written leaf is read from it with the relative path
				// "name".
				observer.RegisterNotificationHandler(notification => notified.Add((StateBag)notification.Data));

				writer.SetStateAsync("test.profile.name", "Anna").Wait(5000);

				// The bag read back for the full path is queried with that same full path, unlike
				// the notified bag.
				Assert.Equal("Anna", writer.GetStateAsync("test.profile.name").Result.GetStateValueOrDefault<string>("test.profile.name"));
				Assert.True(notified.TryTake(out var stateBag, 5000));
				Assert.Equal("test.profile", stateBag.StatePath);
				Assert.Equal("Anna", stateBag.GetStateValueOrDefault<string>("name"));
			}
		}

		[Fact]
		public void A_missing_state_path_gives_null_and_false()
		{
			using (var context = Connected.CreateContext())
			{
				// A path that was never set gives a null StateBag rather than an empty one.
				Assert.Null(context.GetStateAsync("test.nothing.here").Result);

				context.SetStateAsync("test.screen", new Point { X = 3 }).Wait(5000);
				StateBag screen = context.GetStateAsync("test.screen").Result;
				// The stored Point has no Y, so TryGetStateValue gives false. The absent
				// "test.screen.Height" gives the int default 0, and the relative "X" gives the
				// stored 3.
				Assert.False(screen.TryGetStateValue(out int missing, "Y"));
				Assert.Equal(0, screen.GetStateValueOrDefault<int>("test.screen.Height"));
				Assert.Equal(3, screen.GetStateValueOrDefault<int>("X"));
			}
		}

		[Fact]
		public void Property_values_round_trip_through_a_state()
		{
			using (var context = Connected.CreateContext())
			{
				// Writes value at path, waits up to 5 s, reads the bag back and converts the value
				// at the bag's own path (no sub-path) to T.
				T RoundTrip<T>(string path, object value)
				{
					context.SetStateAsync(path, value).Wait(5000);
					return context.GetStateAsync(path).Result.GetStateValueOrDefault<T>();
				}

				Assert.Equal(42, RoundTrip<int>("test.values.int", 42));
				Assert.Equal(1.5, RoundTrip<double>("test.values.double", 1.5));
				Assert.Equal("text", RoundTrip<string>("test.values.string", "text"));
				Assert.Equal(new byte[] { 1, 2, 3 }, RoundTrip<byte[]>("test.values.blob", new byte[] { 1, 2, 3 }));
				Assert.True(RoundTrip<bool>("test.values.bool", true));
				// Written as the string "Left" and read back as TrackedEyes.Left, so a string
				// state converts to an enum.
				Assert.Equal(TrackedEyes.Left, RoundTrip<TrackedEyes>("test.values.enum", "Left"));
				Point point = RoundTrip<Point>("test.values.bag", new Point { X = 7, Name = "seven" });
				Assert.Equal(7, point.X);
				Assert.Equal("seven", point.Name);

				context.SetStateAsync("test.values.array", new[] { 4, 5, 6 }).Wait(5000);
				StateBag array = context.GetStateAsync("test.values.array").Result;
				// The int array comes back as an enumerable at the bag's own path. A path this bag
				// does not hold gives false.
				Assert.True(array.TryGetStateValueAsEnumerable(out IEnumerable<int> values));
				Assert.Equal(new[] { 4, 5, 6 }, values);
				Assert.False(array.TryGetStateValueAsEnumerable(out IEnumerable<int> _, "test.values.int"));
			}
		}

		[Fact]
		public void A_committed_snapshot_brings_its_interactor_behavior_and_bounds_to_the_engine()
		{
			using (var context = Connected.CreateContext())
			{
				// One window, snapshot bounds, and an interactor under "_RootId" with its own
				// bounds, Z and a lightly filtered gaze point behavior. The engine's copy is
				// checked only after CommitAsync completes.
				Snapshot snapshot = context.CreateSnapshot();
				snapshot.AddWindowId("test-window");
				snapshot.CreateBounds(BoundsType.Rectangular).SetRectangularData(0, 0, 100, 100);
				Interactor interactor = snapshot.CreateInteractor("test/1", "_RootId", "test-window");
				interactor.Z = 2;
				interactor.CreateBounds(BoundsType.Rectangular).SetRectangularData(10, 20, 30, 40);
				var parameters = new GazePointDataParams { GazePointDataMode = GazePointDataMode.LightlyFiltered };
				interactor.CreateBehavior(BehaviorType.GazePointData).SetGazePointDataParams(ref parameters);

				Assert.True(snapshot.CommitAsync().Wait(5000));

				EngineInteractor stored = JalmeTroEngine.Interactors.Single(i => i.Id == "test/1");
				Assert.Equal("test-window", stored.WindowId);
				Assert.Equal(2, stored.Z);
				// The rectangle 10, 20, 30, 40 is stored as a four-number array in the same order,
				// and the behavior parameter as the enum's int value.
				Assert.Equal(new double[] { 10, 20, 30, 40 }, stored.Bounds);
				Assert.Equal((int)GazePointDataMode.LightlyFiltered, stored.Behaviors[BehaviorType.GazePointData]["GazePointDataMode"]);

				// Deletion is a second snapshot holding an interactor with the same id and
				// IsDeleted set. Committing it removes the engine's entry.
				Snapshot deletion = context.CreateSnapshot();
				deletion.CreateInteractor("test/1", "_RootId", "test-window").IsDeleted = true;
				Assert.True(deletion.CommitAsync().Wait(5000));
				Assert.DoesNotContain(JalmeTroEngine.Interactors, i => i.Id == "test/1");
			}
		}

		[Fact]
		public void An_executed_command_completes_and_is_recorded()
		{
			using (var context = Connected.CreateContext())
			{
				var completed = new ManualResetEventSlim();
				// The configuration-tool launch reports completion through a callback, so a
				// ManualResetEventSlim waits for it. The action command returns a task instead.
				context.LaunchConfigurationTool(ConfigurationTool.RecalibrateUser, asyncData => completed.Set());
				Assert.True(completed.Wait(5000));
				Assert.True(context.CreateActionCommand(ActionType.Activation).ExecuteAsync().Wait(5000));

				// Reverse puts the newest command first: the activation action at index 0, the
				// earlier tool launch at index 1. Both payloads hold their enum values as ints.
				List<EngineCommand> commands = JalmeTroEngine.Commands.Reverse().Take(2).ToList();
				Assert.Equal(CommandType.Action, commands[0].CommandType);
				Assert.Equal((int)ActionType.Activation, commands[0].Data["ActionType"]);
				Assert.Equal(CommandType.LaunchConfigurationTool, commands[1].CommandType);
				Assert.Equal((int)ConfigurationTool.RecalibrateUser, commands[1].Data["ConfigurationTool"]);
			}
		}

		[Fact]
		public void A_gaze_aware_behavior_outside_a_gaze_aware_event_gives_no_event_parameters()
		{
			using (var context = Connected.CreateContext())
			{
				// The snapshot is never committed; the behavior only has to exist to show it
				// carries no gaze-aware event parameters.
				Interactor interactor = context.CreateSnapshot().CreateInteractor("test/2", "_RootId", "test-window");
				Behavior gazeAware = interactor.CreateBehavior(BehaviorType.GazeAware);
				Assert.False(gazeAware.TryGetGazeAwareEventParams(out GazeAwareEventParams _));
			}
		}

		[Fact]
		public void InteropHelper_accepts_the_given_codes_and_refuses_the_others()
		{
			// Ok gives true. A code listed among the accepted ones gives false. A code that is
			// neither, InvalidParameter here, throws InteractionApiException.
			Assert.True(InteropHelper.Validate(ResultCode.Ok));
			Assert.False(InteropHelper.Validate(ResultCode.NotFound, ResultCode.ParentMismatch, ResultCode.NotFound));
			Assert.Throws<InteractionApiException>(() => InteropHelper.Validate(ResultCode.InvalidParameter, ResultCode.NotFound));
		}
	}
}

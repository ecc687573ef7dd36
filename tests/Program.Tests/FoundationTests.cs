/*
 * Tests the foundation layer through which an in-process agent answers the engine: locator-based
 * agents, interactor repositories, streaming data providers, state observers, QueryResult and
 * query handling. A TestRepository of TestInteractors is wrapped in a TestAgent and hosted with
 * InteractionAgentHost under this process id. JalmeTroEngine then sends queries and events, and
 * the tests check what it stores and what reaches the interactors. Providers and observers work on
 * a connected context, and their results arrive on other threads, so tests poll with
 * Connected.WaitUntil or take from BlockingCollections with timeouts. The last tests drive an
 * agent or repository directly without the engine.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.States;
using Tobii.JalmeTro.Client.Foundation.Streaming;
using Tobii.JalmeTro.Client.Interop;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Framework;
using Xunit;

namespace Program.Tests
{
	public class FoundationTests
	{
		/// <summary>
		/// The current process id as invariant text. It registers every agent host and is also the
		/// process id inside every query the tests build, so both sides name the same process.
		/// </summary>
		private static readonly string ProcessId = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// An agent as its callers write one: a locator-based agent with a repository of its own.
		/// </summary>
		private class TestAgent : LocatorBasedInteractionAgentBase
		{
			/// <summary>
			/// The constructor adds the first locator; a TestAgent always starts with one.
			/// </summary>
			public TestAgent(IInteractorLocator locator)
			{
				AddLocator(locator);
			}

			/// <summary>
			/// Adds a further locator after construction; A_locator_id_can_be_added_only_once uses
			/// it with a repository whose id is already taken.
			/// </summary>
			public void Add(IInteractorLocator locator)
			{
				AddLocator(locator);
			}
		}

		/// <summary>
		/// Exposes the protected members of InteractorRepositoryBase to the tests. The id passed to
		/// the base is the locator id, which an agent accepts only once.
		/// </summary>
		private class TestRepository : InteractorRepositoryBase
		{
			public TestRepository(string id) : base(id)
			{
			}

			public void Add(params IInteractor[] interactors)
			{
				AddInteractors(interactors);
			}

			public void Remove(string interactorId)
			{
				RemoveInteractor(interactorId);
			}

			public QueryResult Find(IQuery query)
			{
				// Blocks on the asynchronous search so tests can assert on its result directly.
				return FindInteractorsAsync(query).Result;
			}
		}

		/// <summary>
		/// A fixed interactor in window "test-window" at Z 0, always enabled, carrying one
		/// Activatable behavior. Activation events go to onActivation, or to a handler that does
		/// nothing when none is given.
		/// </summary>
		private class TestInteractor : EventHandlingInteractorBase
		{
			private readonly string _id;
			private readonly string _parentId;
			private readonly Rectangle _rectangle;

			public TestInteractor(string id, string parentId, Rectangle rectangle, Action<IBehavior> onActivation = null)
			{
				_id = id;
				_parentId = parentId;
				_rectangle = rectangle;
				SetEventBehaviorHandler(BehaviorType.Activatable, onActivation ?? (behavior => { }));
			}

			public override string Id { get { return _id; } }
			public override string ParentId { get { return _parentId; } }
			public override string WindowId { get { return "test-window"; } }
			public override double Z { get { return 0; } }
			public override bool IsEnabled { get { return true; } }
			/// <summary>
			/// Each read creates a new behavior and a new bounds object from the stored rectangle.
			/// </summary>
			public override IEnumerable<IBehavior> Behaviors { get { return new[] { Tobii.JalmeTro.Foundation.Behavior.Create(BehaviorType.Activatable) }; } }
			public override IBounds Bounds { get { return Tobii.JalmeTro.Foundation.Bounds.CreateRectangular(_rectangle); } }
		}

		/// <summary>
		/// Builds a rectangular query in this process's name, carrying the given window ids.
		/// </summary>
		private static Tobii.JalmeTro.Foundation.Query Query(double x, double y, double width, double height, params string[] windowIds)
		{
			return Tobii.JalmeTro.Foundation.Query.Create(
				Tobii.JalmeTro.Foundation.Bounds.CreateRectangular(new Rectangle(x, y, width, height)), ProcessId, windowIds);
		}

		[Fact]
		public void A_query_is_answered_by_the_locators_and_an_event_reaches_its_interactor()
		{
			var activations = new BlockingCollection<IBehavior>();
			var repository = new TestRepository("test-repo");
			// The rectangle 10, 10, 50, 50 lies inside the engine's query rectangle 0, 0, 100,
			// 100, and the test expects the engine to store it with exactly those bounds.
			repository.Add(new TestInteractor("test-repo/1", "_RootId", new Rectangle(10, 10, 50, 50), activations.Add));
			var agent = new TestAgent(repository);
			using (var context = Connected.CreateContext())
			using (new InteractionAgentHost(context, agent, ProcessId))
			{
				// The agent answers the engine's query on another thread, hence the wait until the
				// interactor appears.
				JalmeTroEngine.SendQuery(0, 0, 100, 100, ProcessId, "test-window");

				Connected.WaitUntil(() => JalmeTroEngine.Interactors.Any(i => i.Id == "test-repo/1"));
				EngineInteractor stored = JalmeTroEngine.Interactors.Single(i => i.Id == "test-repo/1");
				Assert.Equal(new double[] { 10, 10, 50, 50 }, stored.Bounds);
				Assert.Contains(BehaviorType.Activatable, stored.Behaviors.Keys);

				var data = new Dictionary<string, object> { { "EventType", ActivatableEventType.Activated } };
				// Aimed at "test-repo/1", SendEvent returns 1 for this one interactor. The
				// Activatable handler then receives the behavior, whose EventType property holds
				// the enum as an int.
				Assert.Equal(1, JalmeTroEngine.SendEvent(BehaviorType.Activatable, 1, data, "test-repo/1"));
				Assert.True(activations.TryTake(out IBehavior activation, 5000));
				Assert.Equal((int)ActivatableEventType.Activated, activation.Data.Properties.Single(p => p.Name == "EventType").Value);
			}
		}

		[Fact]
		public void A_streaming_provider_puts_a_global_interactor_at_the_engine_and_delivers_its_samples()
		{
			// An empty locator is enough here: the provider itself, not a query answer, puts the
			// interactor at the engine.
			var agent = new TestAgent(new EmptyInteractorLocator());
			using (var context = Connected.CreateContext())
			using (new InteractionAgentHost(context, agent, ProcessId))
			{
				var provider = new LightlyFilteredGazePointDataProvider(agent);
				var samples = new BlockingCollection<ITimestampedVector2>();
				provider.Data += (sender, e) => samples.Add(e.Data);
				// Enabling the stream adds the interactor whose id starts with "global/" and whose
				// behavior asks for lightly filtered gaze points.
				provider.IsDataStreamEnabled = true;

				Connected.WaitUntil(() => JalmeTroEngine.Interactors.Any(i => i.Id.StartsWith("global/") && i.Behaviors.ContainsKey(BehaviorType.GazePointData)));
				EngineInteractor global = JalmeTroEngine.Interactors.Single(i => i.Behaviors.ContainsKey(BehaviorType.GazePointData));
				Assert.Equal((int)GazePointDataMode.LightlyFiltered, global.Behaviors[BehaviorType.GazePointData]["GazePointDataMode"]);

				// Timestamp 12.5 and the X, Y values 100 and 200 arrive unchanged in the sample,
				// and Current then holds that same sample object.
				JalmeTroEngine.SendEvent(BehaviorType.GazePointData, 12.5, new Dictionary<string, object> { { "X", 100.0 }, { "Y", 200.0 } });
				Assert.True(samples.TryTake(out ITimestampedVector2 sample, 5000));
				Assert.Equal(100, sample.Vector2.X);
				Assert.Equal(200, sample.Vector2.Y);
				Assert.Equal(12.5, sample.Timestamp);
				Assert.Same(sample, provider.Current);

				// Disabling the stream removes the interactor. The provider is disposed
				// afterwards, while the host is still alive.
				provider.IsDataStreamEnabled = false;
				Connected.WaitUntil(() => !JalmeTroEngine.Interactors.Any(i => i.Behaviors.ContainsKey(BehaviorType.GazePointData)));
				provider.Dispose();
			}
		}

		[Fact]
		public void GetNextDataAsync_completes_with_the_next_sample_or_is_canceled_after_its_timeout()
		{
			var agent = new TestAgent(new EmptyInteractorLocator());
			using (var context = Connected.CreateContext())
			using (new InteractionAgentHost(context, agent, ProcessId))
			using (var provider = new EyePositionDataProvider(agent))
			{
				// Asking for the next sample turns streaming on without setting
				// IsDataStreamEnabled: the eye position interactor appears, and it is removed
				// again once the sample has come.
				Task<TimestampedEyePosition> next = provider.GetNextDataAsync(TimeSpan.FromSeconds(5));
				Connected.WaitUntil(() => JalmeTroEngine.Interactors.Any(i => i.Behaviors.ContainsKey(BehaviorType.EyePositionData)));
				var position = new Dictionary<string, object> { { "X", 1.0 }, { "Y", 2.0 }, { "Z", 600.0 } };
				JalmeTroEngine.SendEvent(BehaviorType.EyePositionData, 3, new Dictionary<string, object>
				{
					{ "LeftEyePosition", position }, { "RightEyePosition", position },
					{ "HasLeftEyePosition", true }, { "HasRightEyePosition", false }
				});

				Assert.True(next.Wait(5000));
				Assert.True(next.Result.Data.HasLeftEyePosition);
				// HasRightEyePosition false in the event shows up as RightEyeTracked false.
				Assert.False(next.Result.Data.RightEyeTracked);
				Assert.Equal(600, next.Result.Data.LeftEyePosition.Z);
				Assert.Equal(3, next.Result.Timestamp);
				// The event carries no normalized coordinates, and the normalized vector stays
				// NaN.
				Assert.True(double.IsNaN(next.Result.Data.LeftEyePositionNormalized.X));
				Connected.WaitUntil(() => !JalmeTroEngine.Interactors.Any(i => i.Behaviors.ContainsKey(BehaviorType.EyePositionData)));

				// With no event sent, the 50 ms timeout cancels the task, so Wait throws
				// AggregateException and the task ends Canceled rather than Faulted.
				Task<TimestampedEyePosition> timedOut = provider.GetNextDataAsync(TimeSpan.FromMilliseconds(50));
				Assert.Throws<AggregateException>(() => timedOut.Wait(5000));
				Assert.True(timedOut.IsCanceled);
			}
		}

		[Fact]
		public void State_observers_read_initial_values_and_follow_notifications()
		{
			// These states are set at the engine before the context connects, so the observers
			// read them as initial values. With these bindings KeyboardControlType is MultiKey,
			// and after Pan also becomes "A" it is JalmeTroButton.
			JalmeTroEngine.SetState("keybindings", new Dictionary<string, object>
			{
				{ "Activate", "A" }, { "Pan", "P" }, { "PanStep", "P" }, { "PanLock", "L" }, { "Zoom", "A" }
			});
			JalmeTroEngine.SetState("eyeTracking.state", EyeTrackingDeviceStatus.Tracking);
			JalmeTroEngine.SetState("eyeTracking.profileName", "first");
			JalmeTroEngine.SetState("smallitemsselect.enabled", false);
			using (var context = Connected.CreateContext())
			{
				var keyBindings = new EngineKeyBindings(context);
				var device = new EyeTrackingDeviceStateObserver(context);
				var failedActions = new FailedActionStateObserver(context);
				var profileName = new ProfileNameStateObserver(context);
				var globalStates = new GlobalEngineStates(context);
				var changes = new BlockingCollection<KeyBindingEventArgs>();
				var statuses = new BlockingCollection<EyeTrackingDeviceStatus>();
				var failures = new BlockingCollection<FailedActionType>();
				keyBindings.KeyBindingChanged += (sender, e) => changes.Add(e);
				device.EyeTrackingDeviceStatusChanged += (sender, e) => statuses.Add(e.DeviceStatus);
				failedActions.FailedActionReceived += (sender, e) => failures.Add(e);

				Assert.Equal("A", keyBindings.ActivationKeyBinding);
				Assert.Equal(KeyboardControlType.MultiKey, keyBindings.KeyboardControlType);
				Assert.Equal("first", profileName.ProfileName);

				// The observers register with the engine on a task of their own; the engine's
				// states are set until the first notification arrives.
				Connected.WaitUntil(() =>
				{
					JalmeTroEngine.SetState("keybindings.Pan", "A");
					JalmeTroEngine.SetState("eyeTracking.state", EyeTrackingDeviceStatus.DeviceNotConnected);
					JalmeTroEngine.SetState("failedAction", FailedActionType.Activation);
					JalmeTroEngine.SetState("eyeTracking.profileName", "second");
					JalmeTroEngine.SetState("smallitemsselect.enabled", true);
					// The same values are set on every pass, yet only one status change arrives,
					// as Assert.Empty(statuses) later confirms. Failed actions, by contrast, must
					// be notified at least twice before the loop ends.
					return changes.Count > 0 && statuses.Count > 0 && failures.Count > 1
						&& profileName.ProfileName == "second" && globalStates.IsSmallItemClickEnabled;
				});
				Assert.Equal(KeyBindingKey.Pan, changes.Take().Key);
				Assert.Equal(KeyboardControlType.JalmeTroButton, keyBindings.KeyboardControlType);
				Assert.Equal(EyeTrackingDeviceStatus.DeviceNotConnected, statuses.Take());
				Assert.Empty(statuses);

				// Setting the activation binding writes "B" to both Activate and Zoom, which held
				// the same key.
				keyBindings.ActivationKeyBinding = "B";
				Assert.Equal("B", context.GetStateAsync("keybindings.Activate").Result.GetStateValueOrDefault<string>());
				Assert.Equal("B", context.GetStateAsync("keybindings.Zoom").Result.GetStateValueOrDefault<string>());
				Assert.True(keyBindings.Reset().Wait(5000));
				foreach (string key in new[] { "Activate", "Pan", "PanStep", "Zoom" })
				{
					Assert.Equal("reset", context.GetStateAsync("keybindings." + key).Result.GetStateValueOrDefault<string>("reset"));
				}
			}
		}

		[Fact]
		public void An_observer_made_before_the_connection_reads_its_initial_values_off_the_context_s_callback_thread()
		{
			// The state is set before the context exists. The observer, made before
			// EnableConnection, still reads DeviceNotConnected once the connection comes up.
			JalmeTroEngine.SetState("eyeTracking.state", EyeTrackingDeviceStatus.DeviceNotConnected);
			using (var context = new Context(false))
			{
				var device = new EyeTrackingDeviceStateObserver(context);
				var readThreads = new BlockingCollection<int>();
				var callbackThreads = new BlockingCollection<int>();
				device.EyeTrackingDeviceStatusChanged += (sender, e) => readThreads.Add(Thread.CurrentThread.ManagedThreadId);
				context.ConnectionStateChanged += (sender, e) => callbackThreads.Add(Thread.CurrentThread.ManagedThreadId);
				context.EnableConnection();

				Assert.True(readThreads.TryTake(out int readThread, 5000));
				Assert.Equal(EyeTrackingDeviceStatus.DeviceNotConnected, device.EyeTrackingDeviceStatus);
				Assert.True(callbackThreads.TryTake(out int callbackThread, 5000));
				// The status event must be raised on a thread other than the one raising
				// ConnectionStateChanged.
				Assert.NotEqual(callbackThread, readThread);
			}
		}

		[Fact]
		public void QueryResult_lists_each_window_once_with_the_interactors_windows_first()
		{
			// Three interactors with ids "0", "1", "2" in windows a, a and b, each with empty
			// bounds and no behaviors.
			var interactors = new[] { "a", "a", "b" }.Select((window, i) => Tobii.JalmeTro.Foundation.Interactor.Create(
				i.ToString(CultureInfo.InvariantCulture), "", window, 0, Tobii.JalmeTro.Foundation.Bounds.Empty, new IBehavior[0], true, false));

			// The interactors' windows come first, each once (a, b), then the extra ids not yet
			// listed (c). A null interactor list leaves only the extra ids.
			Assert.Equal(new[] { "a", "b", "c" }, new QueryResult(interactors, new[] { "b", "c" }).WindowIds);
			Assert.Equal(new[] { "c" }, new QueryResult(null, new[] { "c" }).WindowIds);
		}

		[Fact]
		public void A_repository_finds_the_interactors_in_a_rectangle_with_their_parents_and_forgets_removed_ones()
		{
			var repository = new TestRepository("test-rect");
			// The child's rectangle 200, 200, 10, 10 overlaps the search rectangle 195, 195, 10,
			// 10, while its parent at 0, 0, 100, 100 and the outside one at 500, 500 do not.
			repository.Add(
				new TestInteractor("test-rect/parent", "_RootId", new Rectangle(0, 0, 100, 100)),
				new TestInteractor("test-rect/inside", "test-rect/parent", new Rectangle(200, 200, 10, 10)),
				new TestInteractor("test-rect/outside", "_RootId", new Rectangle(500, 500, 10, 10)));

			// FindInteractorsInRect returns only the overlapping interactor, whereas a query also
			// brings its parent, listed first.
			Assert.Equal(new[] { "test-rect/inside" }, repository.FindInteractorsInRect(new System.Windows.Rect(195, 195, 10, 10)).Select(i => i.Id));
			QueryResult result = repository.Find(Query(195, 195, 10, 10, "other-window"));
			Assert.Equal(new[] { "test-rect/parent", "test-rect/inside" }, result.Interactors.Select(i => i.Id).Where(id => id.StartsWith("test-rect")));
			// The query's own window id is kept in the result's WindowIds.
			Assert.Contains("other-window", result.WindowIds);

			repository.Remove("test-rect/inside");
			// After removal the interactor is gone from both the lookup by id and the search by
			// rectangle.
			Assert.False(repository.TryFindInteractor(out IInteractor removed, "test-rect/inside"));
			Assert.Empty(repository.FindInteractorsInRect(new System.Windows.Rect(195, 195, 10, 10)));
		}

		/// <summary>
		/// Records every query that reaches FindInteractorsFromQueryAsync. The first one gets a
		/// task the test completes by hand, so it stays unfinished; later ones get a completed null
		/// result.
		/// </summary>
		private class BlockingAgent : LocatorBasedInteractionAgentBase
		{
			public readonly BlockingCollection<IQuery> Queries = new BlockingCollection<IQuery>();
			public readonly TaskCompletionSource<QueryResult> FirstResult = new TaskCompletionSource<QueryResult>();

			protected override Task<QueryResult> FindInteractorsFromQueryAsync(IQuery query)
			{
				Queries.Add(query);
				return Queries.Count == 1 ? FirstResult.Task : Task.FromResult<QueryResult>(null);
			}
		}

		[Fact]
		public void HandleQuery_keeps_only_the_latest_query_that_arrives_while_one_runs()
		{
			var agent = new BlockingAgent();
			// The second and third queries arrive while the first is still unfinished, so only the
			// first has reached FindInteractorsFromQueryAsync.
			agent.HandleQuery(Query(0, 0, 1, 1, "first"));
			agent.HandleQuery(Query(0, 0, 1, 1, "second"));
			agent.HandleQuery(Query(0, 0, 1, 1, "third"));
			Assert.Single(agent.Queries);

			// Completing the first result lets the agent run one waiting query, the third; the
			// second was replaced and never runs.
			agent.FirstResult.SetResult(new QueryResult());
			Connected.WaitUntil(() => agent.Queries.Count == 2);
			Assert.Equal(new[] { "first", "third" }, agent.Queries.Select(query => query.WindowIds.Single()));
		}

		[Fact]
		public void A_locator_id_can_be_added_only_once()
		{
			var agent = new TestAgent(new TestRepository("test-twice"));
			// Both repositories have the id "test-twice", so adding the second throws
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => agent.Add(new TestRepository("test-twice")));
		}
	}
}

/*
 * Checks configuration code against JalmeTroEngine: TestTrackingAgent streaming gaze points and
 * eye positions, the engine replaying an input file, EyesPositioningParametersCalculator placing
 * eyes in a track box, profile-name parsing, the settings file and the single-instance guard.
 * Agent tests host the agent with InteractionAgentHost under the current process id and turn its
 * streams on. They wait with Connected.WaitUntil until the engine holds interactors with the
 * matching behaviors, and only then send events and take the results from BlockingCollections with
 * timeouts.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.States;
using Tobii.JalmeTro.Client.Foundation.Streaming;
using Tobii.JalmeTro.Client.Interop;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Configuration.Common;
using Tobii.JalmeTro.Configuration.Common.CalibrationProfile;
using Tobii.JalmeTro.Configuration.Common.EyePositioning;
using Tobii.JalmeTro.Configuration.Common.Settings;
using Tobii.JalmeTro.Framework;
using Tobii.JalmeTro.TestEyeTracking;
using Xunit;

namespace Program.Tests
{
	public class ConfigurationTests
	{
		/// <summary>
		/// True while any interactor stored at the engine carries the given behavior. The streaming
		/// tests poll it to see when the agent's streams are set up or torn down.
		/// </summary>
		private static bool HasInteractorWith(BehaviorType behaviorType)
		{
			return JalmeTroEngine.Interactors.Any(i => i.Behaviors.ContainsKey(behaviorType));
		}

		[Fact]
		public void The_test_tracking_agent_streams_gaze_and_eyes_and_its_uninitialize_removes_its_interactors()
		{
			var agent = new TestTrackingAgent();
			using (var context = Connected.CreateContext())
			using (new InteractionAgentHost(context, agent, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture)))
			{
				var gaze = new BlockingCollection<ITimestampedVector2>();
				var eyes = new BlockingCollection<TimestampedEyePosition>();
				agent.GazeDataEvent += (sender, e) => gaze.Add(e.Data);
				agent.EyePosEvent += (sender, e) => eyes.Add(e.Data);
				agent.InitializeLightlyFilteredStreamingData();
				agent.InitializeEyePosStreamingData();
				// Events are sent only after both streaming interactors exist at the engine.
				Connected.WaitUntil(() => HasInteractorWith(BehaviorType.GazePointData) && HasInteractorWith(BehaviorType.EyePositionData));

				// The number after the behavior type is the event's timestamp, here 5 and then 6.
				JalmeTroEngine.SendEvent(BehaviorType.GazePointData, 5, new Dictionary<string, object> { { "X", 10.0 }, { "Y", 20.0 } });
				var position = new Dictionary<string, object> { { "X", 0.0 }, { "Y", 0.0 }, { "Z", 650.0 } };
				// Both eyes share a position with Z 650, but only the right one is flagged
				// present; the test reads the right eye's flag and Z.
				JalmeTroEngine.SendEvent(BehaviorType.EyePositionData, 6, new Dictionary<string, object>
				{
					{ "LeftEyePosition", position }, { "RightEyePosition", position },
					{ "HasLeftEyePosition", false }, { "HasRightEyePosition", true }
				});

				Assert.True(gaze.TryTake(out ITimestampedVector2 gazePoint, 5000));
				Assert.Equal(20, gazePoint.Vector2.Y);
				Assert.True(eyes.TryTake(out TimestampedEyePosition eyePosition, 5000));
				Assert.True(eyePosition.Data.HasRightEyePosition);
				Assert.Equal(650, eyePosition.Data.RightEyePosition.Z);

				// Uninitializing both streams has to remove the agent's interactors from the
				// engine, which the wait below checks.
				agent.UninitializeStreamingGazeData();
				agent.UninitializeStreamingEyePosData();
				Connected.WaitUntil(() => !HasInteractorWith(BehaviorType.GazePointData) && !HasInteractorWith(BehaviorType.EyePositionData));
			}
		}

		[Fact]
		public void The_engine_plays_the_test_programs_input_its_states_at_once_then_gaze_and_eyes_to_its_agent()
		{
			var agent = new TestTrackingAgent();
			using (var context = Connected.CreateContext())
			{
				// Play replays EngineInput.txt from the output directory on the thread it returns.
				// The file's states are readable right away, before the thread is joined.
				Thread player = JalmeTroEngine.Play(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "EngineInput.txt"));
				Assert.Equal(1920, context.GetStateAsync("eyeTracking.screenBounds").Result.GetStateValueOrDefault<int>("Width"));
				// An observer created after the states were played reads Tracking at once from its
				// constructor.
				Assert.Equal(EyeTrackingDeviceStatus.Tracking, new EyeTrackingDeviceStateObserver(context).EyeTrackingDeviceStatus);

				var gaze = new BlockingCollection<ITimestampedVector2>();
				var eyes = new BlockingCollection<TimestampedEyePosition>();
				agent.GazeDataEvent += (sender, e) => gaze.Add(e.Data);
				agent.EyePosEvent += (sender, e) => eyes.Add(e.Data);
				using (new InteractionAgentHost(context, agent, Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture)))
				{
					agent.InitializeLightlyFilteredStreamingData();
					agent.InitializeEyePosStreamingData();
					// Join waits for the whole file to be played; the gaze and eye samples it sent
					// are already queued for TryTake.
					Assert.True(player.Join(5000));
					Assert.True(gaze.TryTake(out ITimestampedVector2 gazePoint, 5000));
					Assert.Equal(960, gazePoint.Vector2.X);
					Assert.True(eyes.TryTake(out TimestampedEyePosition eyePosition, 5000));

					// A calculator never given InitNormalized still places the played left eye, at
					// X 0.45.
					var calculator = new EyesPositioningParametersCalculator();
					calculator.ReceiveGazeData(eyePosition.Data);
					Assert.Equal(0.45, calculator.LeftEyePosition.Value.X, 6);
				}
			}
		}

		/// <summary>
		/// Only the third and fourth vectors and the flags vary between calls. The first two
		/// vectors are default Vector3 values, and each has-flag is passed twice.
		/// </summary>
		private static EyePosition Eyes(Vector3 left, Vector3 right, bool hasLeft, bool hasRight)
		{
			var unused = new Vector3();
			return new EyePosition(unused, unused, left, right, hasLeft, hasRight, hasLeft, hasRight);
		}

		[Fact]
		public void Eye_positions_are_placed_in_the_valid_part_of_the_track_box_and_grow_as_they_come_closer()
		{
			var calculator = new EyesPositioningParametersCalculator();
			calculator.InitNormalized(0.15, 0.1, 0.8);

			// Eyes at X 0.1 and 0.9 come out at 0 and 1, the edges of the valid part, while Y 0.5
			// stays 0.5. At Z 0.85 the size is MinValidEyeSize.
			calculator.ReceiveGazeData(Eyes(new Vector3(0.1, 0.5, 0.85), new Vector3(0.9, 0.5, 0.85), true, true));
			Assert.Equal(0, calculator.LeftEyePosition.Value.X, 6);
			Assert.Equal(0.5, calculator.LeftEyePosition.Value.Y, 6);
			Assert.Equal(1, calculator.RightEyePosition.Value.X, 6);
			Assert.Equal(EyePositioningUtils.MinValidEyeSize, calculator.EyeSize);

			// Only the left eye is tracked and the right vector is NaN, so the right position is
			// null. At Z 0.1 the size is MaxValidEyeSize, the nearer eye being larger.
			calculator.ReceiveGazeData(Eyes(new Vector3(0.5, 0.5, 0.1), new Vector3(double.NaN, double.NaN, double.NaN), true, false));
			Assert.Null(calculator.RightEyePosition);
			Assert.Equal(EyePositioningUtils.MaxValidEyeSize, calculator.EyeSize);

			// With neither eye tracked both positions are null and the size drops to 0.
			calculator.ReceiveGazeData(Eyes(new Vector3(0.5, 0.5, 0.5), new Vector3(0.5, 0.5, 0.5), false, false));
			Assert.Null(calculator.LeftEyePosition);
			Assert.Equal(0, calculator.EyeSize);
		}

		[Fact]
		public void A_full_profile_name_gives_the_name_and_the_corrective_lens()
		{
			// Name and lens are joined by '|'. Without '|' the lens is None, and an unknown lens
			// word such as "Monocle" also gives None.
			Assert.Equal("Anna", NameAndCorrectiveLens.ParseName("Anna|Glasses"));
			Assert.Equal(CorrectiveLens.Glasses, NameAndCorrectiveLens.ParseCorrectiveLens("Anna|Glasses"));
			Assert.Equal("Bo", NameAndCorrectiveLens.ParseName("Bo"));
			Assert.Equal(CorrectiveLens.None, NameAndCorrectiveLens.ParseCorrectiveLens("Bo"));
			Assert.Equal(CorrectiveLens.None, NameAndCorrectiveLens.ParseCorrectiveLens("Bo|Monocle"));
		}

		[Fact]
		public void The_settings_file_gives_the_culture_or_nothing()
		{
			// The test overwrites and deletes the file at the real settings path, so its earlier
			// text, when there was one, is kept and written back in finally.
			string original = File.Exists(SettingsStorageHandler.SettingsFilePath) ? File.ReadAllText(SettingsStorageHandler.SettingsFilePath) : null;
			try
			{
				// The '#' line is skipped and the spaces around '=' are not kept, so the value
				// read is "sv-SE".
				File.WriteAllText(SettingsStorageHandler.SettingsFilePath, "# comment\nCultureInfo = sv-SE\n");
				SettingsStorageHandler.ReadSettingsFromFile(SettingsStore.Instance);
				Assert.Equal("sv-SE", SettingsStore.Instance.GetValueOrDefault<string>(CommonSettings.CultureInfo));

				// An empty value after '=' is read as an empty string. Reading after the file is
				// deleted gives null, so the earlier value does not survive a read of a missing
				// file.
				File.WriteAllText(SettingsStorageHandler.SettingsFilePath, "CultureInfo=\n");
				SettingsStorageHandler.ReadSettingsFromFile(SettingsStore.Instance);
				Assert.Equal("", SettingsStore.Instance.GetValueOrDefault<string>(CommonSettings.CultureInfo));

				File.Delete(SettingsStorageHandler.SettingsFilePath);
				SettingsStorageHandler.ReadSettingsFromFile(SettingsStore.Instance);
				Assert.Null(SettingsStore.Instance.GetValueOrDefault<string>(CommonSettings.CultureInfo));
			}
			finally
			{
				if (original != null)
				{
					File.WriteAllText(SettingsStorageHandler.SettingsFilePath, original);
				}
			}
		}

		[Fact]
		public void A_second_instance_is_refused_and_signals_the_first()
		{
			// Both guards use the same name. The first registration succeeds, and the refused
			// second one raises ExistingInstanceWasSignaledFromAnotherProcess on the first.
			using (var first = new SingleInstanceGuard("9F1C3A52-test"))
			using (var second = new SingleInstanceGuard("9F1C3A52-test"))
			using (var signaled = new ManualResetEventSlim())
			{
				first.ExistingInstanceWasSignaledFromAnotherProcess += (sender, e) => signaled.Set();
				Assert.True(first.TryRegisterNewInstance());
				Assert.False(second.TryRegisterNewInstance());
				Assert.True(signaled.Wait(5000));
			}
		}
	}
}

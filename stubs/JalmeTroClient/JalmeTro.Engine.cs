// Stand-in for the eye-tracking engine that the native client talks to (a service with an eye tracker
// behind it), which can't be had here. It keeps what the clients give it: connections, states,
// state observers, committed interactors and executed commands. It computes nothing of its own:
// connections always succeed, and operations complete with Ok. JalmeTroEngine is its device side:
// the engine's own input (state values, gaze and eye samples, queries), as the tests give it or as
// it plays from a file (Play; when the environment variable JALMETRO_ENGINE_INPUT names a file, that
// file is played when the first context is created). The engine calls the clients back on a thread
// of its own, one message after another, and completes asynchronous operations on the thread pool.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Interop
{
	internal sealed class NativeContext
	{
		public IntPtr Handle;
		public ConnectionState State = ConnectionState.Disconnected;
		public ConnectionStateChangedCallback ConnectionStateChanged;
		public MessageCallback QueryHandler;
		public MessageCallback EventHandler;
		public MessageCallback NotificationHandler;
		public readonly List<string> ObservedStates = new List<string>();
	}

	public static partial class JalmeTro
	{
		private static readonly List<NativeContext> Contexts = new List<NativeContext>();
		private static readonly NativeProperty StateRoot = new NativeProperty();
		internal static readonly List<NativeObject> StoredInteractors = new List<NativeObject>();
		internal static readonly List<NativeObject> ExecutedCommands = new List<NativeObject>();
		private static readonly BlockingCollection<Action> Messages = new BlockingCollection<Action>();
		private static LogHandler _logHandler;
		private static bool _hasHadContext;

		static JalmeTro()
		{
			var engineThread = new Thread(() =>
			{
				foreach (Action message in Messages.GetConsumingEnumerable())
				{
					try
					{
						message();
					}
					catch (Exception e)
					{
						Log(TraceEventType.Error, "A client callback threw: " + e);
					}
				}
			});
			engineThread.IsBackground = true;
			engineThread.Name = "JalmeTro engine";
			engineThread.Start();
		}

		internal static void Post(Action message)
		{
			Messages.Add(message);
		}

		private static void Log(TraceEventType level, string message)
		{
			LogHandler logHandler = _logHandler;
			if (logHandler != null)
			{
				logHandler(level, "JalmeTro", message);
			}
		}

		private static ResultCode Complete(AsyncDataCallback completionCallback, IntPtr userParam, NativeObject data)
		{
			NativeObject asyncData = New(InteractionObjectType.AsyncData);
			asyncData.Data = data;
			ThreadPool.QueueUserWorkItem(_ => completionCallback(asyncData.Handle, userParam));
			return ResultCode.Ok;
		}

		#region Environment and contexts

		public static ResultCode InitializeEnvironment(LogHandler logHandler)
		{
			_logHandler = logHandler;
			return ResultCode.Ok;
		}

		public static ResultCode ReleaseEnvironment()
		{
			_logHandler = null;
			return ResultCode.Ok;
		}

		private static NativeContext ContextOf(HandleWrapper context)
		{
			lock (Sync)
			{
				return (NativeContext)Handles[context.Handle];
			}
		}

		public static ResultCode CreateContext(out IntPtr hContext, bool trackObjects)
		{
			var context = new NativeContext();
			context.Handle = hContext = Register(context);
			bool isFirst;
			lock (Sync)
			{
				isFirst = !_hasHadContext;
				_hasHadContext = true;
				Contexts.Add(context);
			}

			string input = System.Environment.GetEnvironmentVariable("JALMETRO_ENGINE_INPUT");
			if (isFirst && !string.IsNullOrEmpty(input))
			{
				JalmeTroEngine.Play(input);
			}

			return ResultCode.Ok;
		}

		public static ResultCode RegisterContextCallbacks(HandleWrapper context, ConnectionStateChangedCallback connectionStateChanged,
			MessageCallback queryHandler, MessageCallback eventHandler, MessageCallback notificationHandler)
		{
			NativeContext nativeContext = ContextOf(context);
			nativeContext.ConnectionStateChanged = connectionStateChanged;
			nativeContext.QueryHandler = queryHandler;
			nativeContext.EventHandler = eventHandler;
			nativeContext.NotificationHandler = notificationHandler;
			return ResultCode.Ok;
		}

		private static void SetConnectionState(NativeContext context, ConnectionState state)
		{
			context.State = state;
			context.ConnectionStateChanged(state, IntPtr.Zero);
		}

		public static ResultCode EnableConnection(HandleWrapper context)
		{
			NativeContext nativeContext = ContextOf(context);
			Post(() =>
			{
				SetConnectionState(nativeContext, ConnectionState.Connecting);
				SetConnectionState(nativeContext, ConnectionState.Connected);
				Log(TraceEventType.Information, "A client connected.");
			});
			return ResultCode.Ok;
		}

		/// <summary>
		/// Disconnects the client, drops its interactors, and waits up to the timeout for the
		/// messages sent to it before.
		/// </summary>
		public static ResultCode ShutdownContext(HandleWrapper context, int timeoutMilliseconds, bool logLeakedObjects)
		{
			NativeContext nativeContext = ContextOf(context);
			lock (Sync)
			{
				StoredInteractors.RemoveAll(interactor => interactor.Context == nativeContext);
			}

			using (var done = new ManualResetEvent(false))
			{
				Post(() =>
				{
					if (nativeContext.State != ConnectionState.Disconnected)
					{
						SetConnectionState(nativeContext, ConnectionState.Disconnected);
					}

					done.Set();
				});
				done.WaitOne(timeoutMilliseconds);
			}

			return ResultCode.Ok;
		}

		public static ResultCode ReleaseContext(HandleWrapper context)
		{
			ShutdownContext(context, Timeout.Infinite, false);
			lock (Sync)
			{
				Contexts.Remove(ContextOf(context));
			}

			return ResultCode.Ok;
		}

		internal static List<NativeContext> ConnectedContexts()
		{
			lock (Sync)
			{
				return Contexts.Where(context => context.State == ConnectionState.Connected).ToList();
			}
		}

		#endregion

		#region States

		public static ResultCode RegisterStateObserver(HandleWrapper context, string statePath)
		{
			lock (Sync)
			{
				ContextOf(context).ObservedStates.Add(statePath);
			}

			return ResultCode.Ok;
		}

		public static ResultCode UnregisterStateObserver(HandleWrapper context, string statePath)
		{
			lock (Sync)
			{
				ContextOf(context).ObservedStates.Remove(statePath);
			}

			return ResultCode.Ok;
		}

		/// <summary>
		/// A state bag holds the path of a state ("StatePath") and its value ("Data").
		/// </summary>
		private static NativeObject NewStateBag(string statePath)
		{
			NativeObject stateBag = New(InteractionObjectType.StateBag);
			SetValue(FindProperty(stateBag, Names.StatePath, true), PropertyValueType.String, statePath);
			return stateBag;
		}

		public static ResultCode CreateStateBag(HandleWrapper context, out IntPtr hStateBag, string statePath)
		{
			hStateBag = NewStateBag(statePath).Handle;
			return ResultCode.Ok;
		}

		public static ResultCode GetStateBagPath(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			return CopyString((string)FindProperty(Object(handle), Names.StatePath, false).Value, stringBuilder, ref size);
		}

		/// <summary>
		/// Follows a dotted path through nested property bags; with create, missing bags and
		/// properties are added on the way.
		/// </summary>
		private static NativeProperty Navigate(NativeProperty property, string path, bool create)
		{
			if (path.Length == 0)
			{
				return property;
			}

			foreach (string name in path.Split('.'))
			{
				var bag = property.Value as NativeObject;
				if (bag == null || bag.Type != InteractionObjectType.PropertyBag)
				{
					if (!create)
					{
						return null;
					}

					bag = New(InteractionObjectType.PropertyBag);
					SetValue(property, PropertyValueType.Object, bag);
				}

				property = FindProperty(bag, name, create);
				if (property == null)
				{
					return null;
				}
			}

			return property;
		}

		/// <summary>
		/// Finds the property of a state value. The path may be the full path of the value, a path
		/// relative to the bag's own path, or empty for the bag's own value.
		/// </summary>
		public static ResultCode GetPropertyForStateValue(HandleWrapper handle, out IntPtr hValue, string statePath, int flags)
		{
			NativeObject stateBag = Object(handle);
			var ownPath = (string)FindProperty(stateBag, Names.StatePath, false).Value;
			string relativePath = statePath.Length == 0 || statePath == ownPath
				? ""
				: statePath.StartsWith(ownPath + ".", StringComparison.Ordinal) ? statePath.Substring(ownPath.Length + 1) : statePath;
			bool create = (flags & (int)GetStateValueFlags.Set) != 0;

			NativeProperty data = FindProperty(stateBag, Names.Data, create);
			NativeProperty value = data == null ? null : Navigate(data, relativePath, create);
			bool found = value != null && (create || value.ValueType != PropertyValueType.Null);
			hValue = found ? value.Handle : IntPtr.Zero;
			return found ? ResultCode.Ok : ResultCode.NotFound;
		}

		/// <summary>
		/// A state bag with a copy of the state at the path, or null when nothing is stored at or
		/// under it.
		/// </summary>
		private static NativeObject GetEngineState(string statePath)
		{
			lock (Sync)
			{
				NativeProperty value = Navigate(StateRoot, statePath, false);
				if (value == null || value.ValueType == PropertyValueType.Null)
				{
					return null;
				}

				NativeObject stateBag = NewStateBag(statePath);
				CopyValue(value, FindProperty(stateBag, Names.Data, true));
				return stateBag;
			}
		}

		/// <summary>
		/// Stores a state and notifies each connected client that observes the path, a path above
		/// it or a path below it, with the state of the observed path.
		/// </summary>
		internal static void SetEngineState(string statePath, NativeProperty value)
		{
			var notifications = new List<Tuple<NativeContext, NativeObject>>();
			lock (Sync)
			{
				CopyValue(value, Navigate(StateRoot, statePath, true));
				foreach (NativeContext context in ConnectedContexts())
				{
					foreach (string observedPath in context.ObservedStates.Distinct())
					{
						bool isRelated = observedPath == statePath
							|| statePath.StartsWith(observedPath + ".", StringComparison.Ordinal)
							|| observedPath.StartsWith(statePath + ".", StringComparison.Ordinal);
						NativeObject stateBag = isRelated ? GetEngineState(observedPath) : null;
						if (stateBag != null)
						{
							NativeObject notification = New(InteractionObjectType.Notification, context);
							notification.NotificationType = NotificationType.StateChanged;
							notification.Data = stateBag;
							notifications.Add(Tuple.Create(context, notification));
						}
					}
				}
			}

			foreach (var notification in notifications)
			{
				Post(() => notification.Item1.NotificationHandler(notification.Item2.Handle, IntPtr.Zero));
			}
		}

		public static ResultCode SetStateAsync(HandleWrapper handle, AsyncDataCallback completionCallback, IntPtr userParam)
		{
			NativeObject stateBag = Object(handle);
			var statePath = (string)FindProperty(stateBag, Names.StatePath, false).Value;
			SetEngineState(statePath, FindProperty(stateBag, Names.Data, true));
			return Complete(completionCallback, userParam, null);
		}

		public static ResultCode GetStateAsync(HandleWrapper context, string statePath, AsyncDataCallback completionCallback, IntPtr userParam)
		{
			return Complete(completionCallback, userParam, GetEngineState(statePath));
		}

		#endregion

		#region Snapshots and commands

		/// <summary>
		/// Stores the interactors of a snapshot. The client's interactors in the snapshot's windows
		/// that lie in the snapshot's bounds are replaced; an interactor marked deleted is removed.
		/// </summary>
		public static ResultCode CommitSnapshotAsync(HandleWrapper handle, AsyncDataCallback completionCallback, IntPtr userParam)
		{
			NativeObject snapshot = Object(handle);
			lock (Sync)
			{
				double[] area = GetRectangle(snapshot.Bounds);
				StoredInteractors.RemoveAll(interactor => interactor.Context == snapshot.Context
					&& snapshot.WindowIds.Contains(interactor.WindowId)
					&& Intersects(GetRectangle(interactor.Bounds), area));
				foreach (NativeObject interactor in snapshot.Children)
				{
					StoredInteractors.RemoveAll(stored => stored.Context == snapshot.Context && stored.Id == interactor.Id);
					if (interactor.IsDeleted == 0)
					{
						interactor.Context = snapshot.Context;
						StoredInteractors.Add(interactor);
					}
				}
			}

			return Complete(completionCallback, userParam, null);
		}

		public static ResultCode ExecuteCommandAsync(HandleWrapper handle, AsyncDataCallback completionCallback, IntPtr userParam)
		{
			NativeObject command = Object(handle);
			lock (Sync)
			{
				ExecutedCommands.Add(command);
			}

			Log(TraceEventType.Information, "Command executed: " + command.CommandType);
			return Complete(completionCallback, userParam, null);
		}

		#endregion
	}

	/// <summary>
	/// An interactor as the engine stores it.
	/// </summary>
	public sealed class EngineInteractor
	{
		public string Id { get; internal set; }
		public string ParentId { get; internal set; }
		public string WindowId { get; internal set; }
		public double Z { get; internal set; }
		public bool IsEnabled { get; internal set; }

		/// <summary>X, Y, width and height; null for bounds that are not rectangular.</summary>
		public double[] Bounds { get; internal set; }

		/// <summary>The parameters of each behavior, by the behavior's type.</summary>
		public IDictionary<BehaviorType, IDictionary<string, object>> Behaviors { get; internal set; }
	}

	/// <summary>
	/// A command as the engine executed it.
	/// </summary>
	public sealed class EngineCommand
	{
		public CommandType CommandType { get; internal set; }

		/// <summary>The command's data; empty when it has none.</summary>
		public IDictionary<string, object> Data { get; internal set; }
	}

	/// <summary>
	/// The device side of the engine stand-in: what the eye tracker and the engine itself would give.
	/// </summary>
	public static class JalmeTroEngine
	{
		/// <summary>
		/// Sets a state as the engine does: stored, and notified to the observers. Dictionaries
		/// become property bags.
		/// </summary>
		public static void SetState(string statePath, object value)
		{
			var property = new NativeProperty();
			JalmeTro.SetPlainValue(property, value);
			JalmeTro.SetEngineState(statePath, property);
		}

		/// <summary>
		/// Sends a sample of the given behavior type as an event to each stored interactor that is
		/// enabled and has that behavior (or only to the given interactor): a behavior with the
		/// interactor's parameters, and under "Data" the values with the timestamp as "Timestamp".
		/// </summary>
		/// <returns>The number of interactors that the event was sent to.</returns>
		public static int SendEvent(BehaviorType behaviorType, double timestamp, IDictionary<string, object> data, string interactorId = null)
		{
			var events = new List<Tuple<NativeContext, NativeObject>>();
			var values = new Dictionary<string, object>(data) { [Names.Timestamp] = timestamp };
			lock (JalmeTro.Sync)
			{
				foreach (NativeObject interactor in Stored().Where(i => i.IsEnabled != 0 && (interactorId == null || i.Id == interactorId)))
				{
					NativeObject behavior = interactor.Children.FirstOrDefault(b => b.BehaviorType == behaviorType);
					if (behavior == null || interactor.Context.State != ConnectionState.Connected)
					{
						continue;
					}

					NativeObject interactionEvent = JalmeTro.New(InteractionObjectType.InteractionEvent, interactor.Context);
					interactionEvent.Id = interactor.Id;
					NativeObject eventBehavior = JalmeTro.New(InteractionObjectType.Behavior);
					eventBehavior.BehaviorType = behaviorType;
					foreach (NativeProperty parameter in behavior.Properties.ToList())
					{
						JalmeTro.CopyValue(parameter, JalmeTro.FindProperty(eventBehavior, parameter.Name, true));
					}

					JalmeTro.SetPlainValue(JalmeTro.FindProperty(eventBehavior, Names.Data, true), values);
					interactionEvent.Children.Add(eventBehavior);
					events.Add(Tuple.Create(interactor.Context, interactionEvent));
				}
			}

			foreach (var interactionEvent in events)
			{
				JalmeTro.Post(() => interactionEvent.Item1.EventHandler(interactionEvent.Item2.Handle, IntPtr.Zero));
			}

			return events.Count;
		}

		/// <summary>
		/// Sends a query for a region and windows of a process to each connected client.
		/// </summary>
		public static void SendQuery(double x, double y, double width, double height, string processId, params string[] windowIds)
		{
			foreach (NativeContext context in JalmeTro.ConnectedContexts())
			{
				NativeObject query = JalmeTro.New(InteractionObjectType.Query, context);
				query.Bounds = JalmeTro.NewBounds(BoundsType.Rectangular);
				JalmeTro.SetRectangularBoundsData(new HandleWrapper(query.Bounds.Handle), x, y, width, height);
				query.WindowIds.AddRange(windowIds);
				JalmeTro.SetPlainValue(JalmeTro.FindProperty(query, "ProcessId", true), processId);
				JalmeTro.Post(() => context.QueryHandler(query.Handle, IntPtr.Zero));
			}
		}

		/// <summary>
		/// Gets the interactors that the engine holds now.
		/// </summary>
		public static IList<EngineInteractor> Interactors
		{
			get
			{
				return Stored().Select(interactor => new EngineInteractor
				{
					Id = interactor.Id,
					ParentId = interactor.ParentId,
					WindowId = interactor.WindowId,
					Z = interactor.Z,
					IsEnabled = interactor.IsEnabled != 0,
					Bounds = JalmeTro.GetRectangle(interactor.Bounds),
					Behaviors = interactor.Children.ToDictionary(behavior => behavior.BehaviorType, JalmeTro.ToDictionary)
				}).ToList();
			}
		}

		/// <summary>
		/// Gets the commands that the engine executed, in order.
		/// </summary>
		public static IList<EngineCommand> Commands
		{
			get
			{
				lock (JalmeTro.Sync)
				{
					return JalmeTro.ExecutedCommands.Select(command => new EngineCommand
					{
						CommandType = command.CommandType,
						Data = command.Data == null ? new Dictionary<string, object>() : JalmeTro.ToDictionary(command.Data)
					}).ToList();
				}
			}
		}

		/// <summary>
		/// Plays engine input from a file, one line each: "state PATH VALUE" (a whole number or a
		/// word; a bag's members one line each, under the bag's path), "gaze X Y TIMESTAMP" or "eyes
		/// LEFT_X LEFT_Y LEFT_Z RIGHT_X RIGHT_Y RIGHT_Z TIMESTAMP", in millimetres, and then, if given,
		/// the six positions normalized to the track box. Empty lines and lines starting with '#' are
		/// skipped. The states before the first sample are set at once; the rest follows in
		/// order on a thread of its own, a line each 50 ms, and each sample waits until a stored
		/// interactor has its behavior.
		/// </summary>
		/// <returns>The thread that plays the lines after the first sample.</returns>
		public static Thread Play(string path)
		{
			List<string[]> input = File.ReadAllLines(path)
				.Where(line => line.Trim().Length > 0 && !line.StartsWith("#", StringComparison.Ordinal))
				.Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				.ToList();
			int firstSample = input.FindIndex(line => line[0] != "state");
			if (firstSample < 0)
			{
				firstSample = input.Count;
			}

			foreach (string[] line in input.Take(firstSample))
			{
				HandToDevice(line);
			}

			var player = new Thread(() =>
			{
				foreach (string[] line in input.Skip(firstSample))
				{
					// A device gives its input over time.
					Thread.Sleep(50);
					HandToDevice(line);
				}
			});
			player.IsBackground = true;
			player.Name = "JalmeTro engine input";
			player.Start();
			return player;
		}

		private static void HandToDevice(string[] line)
		{
			double[] numbers = line.Skip(1).Select(Number).ToArray();
			switch (line[0])
			{
				case "state":
					int value;
					SetState(line[1], int.TryParse(line[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? (object)value : line[2]);
					break;
				case "gaze":
					SendSample(BehaviorType.GazePointData, numbers[2], new Dictionary<string, object> { { "X", numbers[0] }, { "Y", numbers[1] } });
					break;
				case "eyes":
					var eyes = new Dictionary<string, object>
					{
						{ "LeftEyePosition", Position(numbers, 0) },
						{ "RightEyePosition", Position(numbers, 3) },
						{ "HasLeftEyePosition", true },
						{ "HasRightEyePosition", true }
					};
					if (numbers.Length >= 13)
					{
						eyes.Add("LeftEyePositionNormalized", Position(numbers, 7));
						eyes.Add("RightEyePositionNormalized", Position(numbers, 10));
					}

					SendSample(BehaviorType.EyePositionData, numbers[6], eyes);
					break;
				default:
					throw new InvalidDataException("Unknown engine input: " + string.Join(" ", line));
			}
		}

		/// <summary>
		/// Samples go to the interactors that the engine holds: waits until one has the behavior.
		/// </summary>
		private static void SendSample(BehaviorType behaviorType, double timestamp, IDictionary<string, object> data)
		{
			while (!Interactors.Any(interactor => interactor.Behaviors.ContainsKey(behaviorType)))
			{
				Thread.Sleep(10);
			}

			SendEvent(behaviorType, timestamp, data);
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

		private static List<NativeObject> Stored()
		{
			lock (JalmeTro.Sync)
			{
				return JalmeTro.StoredInteractors.ToList();
			}
		}
	}
}

/*
 * Wraps one native client context: the constructor creates and registers it, and then four
 * callbacks held in fields route what the engine sends. Query, event and notification handlers are
 * kept in dictionaries keyed by tickets from one shared counter, all guarded by _handlersLock, and
 * Dispatch copies the matching handlers under that lock before running them. Asynchronous state
 * operations turn native completion callbacks into tasks through CompleteAsyncOperation, and each
 * one-shot callback is held in _keptAlive until it has run. Each piece of client code the native
 * client calls goes through SafeInvokeClientCode, which logs its exceptions instead of letting
 * them reach native code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common.Exceptions;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// A client's connection to the engine. The engine calls the handlers on a thread of its own.
	/// </summary>
	public class Context : HandleWrapper, IContext
	{
		/// <summary>
		/// Guards the four handler dictionaries and _nextTicket. Dispatch reads the dictionaries on
		/// the engine's thread while client threads register and unregister.
		/// </summary>
		private readonly object _handlersLock = new object();
		private readonly Dictionary<int, Action<Query>> _queryHandlers = new Dictionary<int, Action<Query>>();
		/// <summary>
		/// Holds the process id for each query-handler ticket. It has the same keys as
		/// _queryHandlers, and entries are added and removed together.
		/// </summary>
		private readonly Dictionary<int, string> _queryHandlerProcessIds = new Dictionary<int, string>();
		private readonly Dictionary<int, Action<InteractionEvent>> _eventHandlers = new Dictionary<int, Action<InteractionEvent>>();
		private readonly Dictionary<int, Action<Notification>> _notificationHandlers = new Dictionary<int, Action<Notification>>();
		/// <summary>
		/// Holds the completion callbacks passed to native calls until they have run, so the
		/// collector cannot free a delegate whose pointer the native client still holds.
		/// </summary>
		private readonly HashSet<Delegate> _keptAlive = new HashSet<Delegate>();
		private readonly ConnectionStateChangedCallback _connectionStateChangedCallback;
		private readonly MessageCallback _queryCallback;
		private readonly MessageCallback _eventCallback;
		private readonly MessageCallback _notificationCallback;
		/// <summary>
		/// One counter serves all three handler kinds, so a ticket names one handler in one
		/// dictionary and UnregisterMessageHandler can remove it without knowing its kind.
		/// </summary>
		private int _nextTicket = 1;
		private ConnectionState _connectionState = ConnectionState.Disconnected;

		/// <param name="trackObjects">Whether the native client keeps track of the objects it hands out, to report leaks on shutdown.</param>
		public Context(bool trackObjects) : base(IntPtr.Zero)
		{
			// The callbacks are kept in fields, since the native client holds only their pointers.
			_connectionStateChangedCallback = OnConnectionStateChanged;
			// Each handle is wrapped once, and the same wrapper goes to every matching handler.
			_queryCallback = (hQuery, userParam) => Dispatch(_queryHandlers, new Query(this, hQuery));
			_eventCallback = (hEvent, userParam) => Dispatch(_eventHandlers, new InteractionEvent(this, hEvent));
			_notificationCallback = (hNotification, userParam) => Dispatch(_notificationHandlers, new Notification(this, hNotification));

			IntPtr hContext;
			// The base starts with the empty handle because the native context only exists after
			// this call; Handle is set once it does.
			InteropHelper.Validate(JalmeTro.CreateContext(out hContext, trackObjects));
			Handle = hContext;
			// This call comes after Handle is set because it passes this context's handle.
			InteropHelper.Validate(JalmeTro.RegisterContextCallbacks(this, _connectionStateChangedCallback, _queryCallback, _eventCallback, _notificationCallback));
		}

		public ConnectionState ConnectionState
		{
			get { return _connectionState; }
		}

		public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

		public void EnableConnection()
		{
			InteropHelper.Validate(JalmeTro.EnableConnection(this));
		}

		public void Shutdown(int timeoutMilliseconds, bool logLeakedObjects)
		{
			InteropHelper.Validate(JalmeTro.ShutdownContext(this, timeoutMilliseconds, logLeakedObjects));
		}

		public void Dispose()
		{
			InteropHelper.Validate(JalmeTro.ReleaseContext(this));
		}

		public Task<StateBag> GetStateAsync(string statePath)
		{
			// When the operation failed, reading task.Result in the continuation rethrows, so the
			// returned task faults as well. A null result stays null after the cast.
			return new TaskCompletionSource<InteractionObject>()
				.Work(source => GetStateAsync(statePath, asyncData => CompleteAsyncOperation(source, asyncData)))
				.ContinueWith(task => (StateBag)task.Result, TaskContinuationOptions.ExecuteSynchronously);
		}

		internal void GetStateAsync(string statePath, AsyncDataHandler completionHandler)
		{
			// The variable is declared as null first so the lambda can refer to itself and remove
			// its own keep-alive entry once it has run.
			AsyncDataCallback completionCallback = null;
			completionCallback = (hAsyncData, userParam) =>
			{
				SafeInvokeClientCode(() => completionHandler(new AsyncData(this, hAsyncData)));
				DontKeepAlive(completionCallback);
			};

			// The callback is added before the native call, so the delegate is already reachable
			// when the native client may call it.
			KeepAlive(completionCallback);
			InteropHelper.Validate(JalmeTro.GetStateAsync(this, statePath, completionCallback, IntPtr.Zero));
		}

		public Task SetStateAsync(string statePath, object value)
		{
			// The bag is created for the path, and the value is written at that path before
			// SetAsync sends it.
			StateBag stateBag = CreateStateBag(statePath);
			stateBag.SetStateValue(value, statePath);
			return new TaskCompletionSource<InteractionObject>()
				.Work(source => stateBag.SetAsync(asyncData => CompleteAsyncOperation(source, asyncData)));
		}

		internal StateBag CreateStateBag(string statePath)
		{
			IntPtr hStateBag;
			InteropHelper.Validate(JalmeTro.CreateStateBag(this, out hStateBag, statePath));
			return new StateBag(this, hStateBag);
		}

		public void RegisterStateObserver(string statePath)
		{
			InteropHelper.Validate(JalmeTro.RegisterStateObserver(this, statePath));
		}

		public void UnregisterStateObserver(string statePath)
		{
			InteropHelper.Validate(JalmeTro.UnregisterStateObserver(this, statePath));
		}

		/// <summary>
		/// Registers a handler for the engine's queries about the windows of the given process.
		/// </summary>
		public int RegisterQueryHandler(string processId, Action<Query> handler)
		{
			lock (_handlersLock)
			{
				// _nextTicket is read here before AddHandler increments it, so the process id is
				// stored under the ticket the handler gets. For example, with _nextTicket at 4
				// both entries go under 4 and the counter becomes 5. The lock keeps the two steps
				// together.
				_queryHandlerProcessIds[_nextTicket] = processId;
				return AddHandler(_queryHandlers, handler);
			}
		}

		public int RegisterEventHandler(Action<InteractionEvent> handler)
		{
			lock (_handlersLock)
			{
				return AddHandler(_eventHandlers, handler);
			}
		}

		public int RegisterNotificationHandler(Action<Notification> handler)
		{
			lock (_handlersLock)
			{
				return AddHandler(_notificationHandlers, handler);
			}
		}

		public void UnregisterMessageHandler(int ticket)
		{
			lock (_handlersLock)
			{
				// A ticket is in at most one handler dictionary, so removing it from each
				// dictionary covers every kind; an unknown ticket changes nothing.
				_queryHandlers.Remove(ticket);
				_queryHandlerProcessIds.Remove(ticket);
				_eventHandlers.Remove(ticket);
				_notificationHandlers.Remove(ticket);
			}
		}

		public Snapshot CreateSnapshot()
		{
			return Snapshot.Create(this);
		}

		public Command CreateCommand(CommandType commandType)
		{
			return Command.Create(this, commandType);
		}

		/// <summary>
		/// Creates the command that performs an action, as the activation keys do.
		/// </summary>
		public Command CreateActionCommand(ActionType actionType)
		{
			Command command = CreateCommand(CommandType.Action);
			command.Data = CreatePropertyBagFromObject(new { ActionType = actionType });
			return command;
		}

		public void LaunchConfigurationTool(ConfigurationTool configurationTool, AsyncDataHandler completionHandler)
		{
			Command command = CreateCommand(CommandType.LaunchConfigurationTool);
			command.Data = CreatePropertyBagFromObject(new { ConfigurationTool = configurationTool });
			command.ExecuteAsync(completionHandler);
		}

		internal void KeepAlive(Delegate callback)
		{
			// The set is locked on itself because completion callbacks remove their entries on the
			// engine's thread.
			lock (_keptAlive)
			{
				_keptAlive.Add(callback);
			}
		}

		internal void DontKeepAlive(Delegate callback)
		{
			lock (_keptAlive)
			{
				_keptAlive.Remove(callback);
			}
		}

		/// <summary>
		/// Runs client code called from the native client: an exception is logged, never thrown
		/// back into the native client.
		/// </summary>
		internal void SafeInvokeClientCode(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				this.LogError("Client code threw an exception: " + e);
			}
		}

		/// <summary>
		/// Completes the task of an asynchronous operation with its data, or with an exception when
		/// the operation failed.
		/// </summary>
		internal void CompleteAsyncOperation(TaskCompletionSource<InteractionObject> source, AsyncData asyncData)
		{
			ResultCode resultCode;
			// A missing result code counts as success; only a code that is present and not Ok
			// fails the task. For example, NotFound with no error message faults the task with the
			// text "NotFound". The TrySet calls ignore a source that is already completed.
			if (asyncData.TryGetResultCode(out resultCode) && resultCode != ResultCode.Ok)
			{
				source.TrySetException(new InteractionApiException(asyncData.ErrorMessage ?? resultCode.ToString()));
				return;
			}

			source.TrySetResult(asyncData.Data);
		}

		/// <summary>
		/// Wraps a native handle in the class of its object type; the empty handle gives null.
		/// </summary>
		internal InteractionObject CreateInteractionObject(IntPtr handle)
		{
			// The empty handle gives null without asking the native client for a type.
			if (handle == IntPtr.Zero)
			{
				return null;
			}

			InteractionObjectType objectType;
			// A temporary HandleWrapper is enough to ask for the type. Any type without a case
			// below comes back as a plain PropertyBag.
			InteropHelper.Validate(JalmeTro.GetInteractionObjectType(new HandleWrapper(handle), out objectType));
			switch (objectType)
			{
				case InteractionObjectType.Snapshot: return new Snapshot(this, handle);
				case InteractionObjectType.Interactor: return new Interactor(this, handle);
				case InteractionObjectType.Query: return new Query(this, handle);
				case InteractionObjectType.Command: return new Command(this, handle);
				case InteractionObjectType.Behavior: return new Behavior(this, handle);
				case InteractionObjectType.Bounds: return new Bounds(this, handle);
				case InteractionObjectType.StateBag: return new StateBag(this, handle);
				case InteractionObjectType.Notification: return new Notification(this, handle);
				case InteractionObjectType.InteractionEvent: return new InteractionEvent(this, handle);
				case InteractionObjectType.AsyncData: return new AsyncData(this, handle);
				default: return new PropertyBag(this, handle);
			}
		}

		/// <summary>
		/// Gives a native object with the content of the property bag: the bag itself when it is one
		/// of this context, a copy otherwise.
		/// </summary>
		internal InteractionObject CreateInteractionObject(IPropertyBag propertyBag)
		{
			var interactionObject = propertyBag as InteractionObject;
			// The object is returned as is only when it belongs to this context. A bag of another
			// context, or any other IPropertyBag, is copied by name and value into a new object
			// bag.
			if (interactionObject != null && interactionObject.Context == this)
			{
				return interactionObject;
			}

			PropertyBag copy = CreatePropertyBag(PropertyBagType.Object);
			foreach (IProperty property in propertyBag.Properties)
			{
				copy.SetPropertyValue(property.Name, property.Value);
			}

			return copy;
		}

		internal PropertyBag CreatePropertyBag(PropertyBagType propertyBagType)
		{
			IntPtr hPropertyBag;
			InteropHelper.Validate(JalmeTro.CreatePropertyBag(this, out hPropertyBag, propertyBagType));
			return new PropertyBag(this, hPropertyBag);
		}

		internal PropertyBag CreatePropertyBagFromObject(object source)
		{
			PropertyBag propertyBag = CreatePropertyBag(PropertyBagType.Object);
			propertyBag.Populate(source);
			return propertyBag;
		}

		private int AddHandler<T>(Dictionary<int, Action<T>> handlers, Action<T> handler)
		{
			// Callers hold _handlersLock. Tickets start at 1 and grow by one per registration of
			// any kind, so three registrations get 1, 2 and 3.
			int ticket = _nextTicket++;
			handlers[ticket] = handler;
			return ticket;
		}

		private void Dispatch<T>(Dictionary<int, Action<T>> handlers, T message)
		{
			List<Action<T>> receivers;
			// Handlers are copied under the lock and called outside it, so a handler can register
			// or unregister during the loop without changing the list being walked.
			lock (_handlersLock)
			{
				// A query reaches only the handlers registered for its process id. Events and
				// notifications go to every handler of their kind.
				var query = message as Query;
				receivers = handlers
					.Where(handler => query == null || _queryHandlerProcessIds[handler.Key] == query.ProcessId)
					.Select(handler => handler.Value)
					.ToList();
			}

			foreach (Action<T> receiver in receivers)
			{
				SafeInvokeClientCode(() => receiver(message));
			}
		}

		private void OnConnectionStateChanged(ConnectionState state, IntPtr userParam)
		{
			// The state is stored before the event is raised, so handlers that read
			// ConnectionState see the new state.
			_connectionState = state;
			SafeInvokeClientCode(() => ConnectionStateChanged.Raise(this, new ConnectionStateChangedEventArgs(state)));
		}
	}
}

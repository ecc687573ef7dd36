using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Base class for classes that observe engine state values.
    /// </summary>
    public abstract class EngineStateObserver
    {
        private readonly IContext _context;
        private readonly bool _getInitialValuesOnConnect;
        private readonly List<string> _observedStates;

        /// <summary>
        /// Called when a notification is received for an observed property.
        /// </summary>
        /// <param name="notification">The notification of the property that has changed.</param>
        protected abstract void OnStateNotification(StateBag notification);

        private IReadOnlyList<string> ObservedStates { get { return _observedStates; } }
        private bool RegisteredObservers { get; set; }

        /// <summary>
        /// Initializes the EngineStateObserver.
        /// </summary>
        /// <param name="context">TX Context that will be used to query engine states.</param>
        /// <param name="getInitialValuesOnConnect">
        /// If value is true, the current values of all state will
        /// be queried as soon as the client is connected to the engine. This is usually
        /// what should be done for value states, but not for ephermeral or event states for
        /// example.
        /// </param>
        protected internal EngineStateObserver(IContext context, bool getInitialValuesOnConnect)
        {
            _context = context;
            _getInitialValuesOnConnect = getInitialValuesOnConnect;
            _observedStates = new List<string>();
        }

        /// <summary>
        /// Registers for state changes. Should be called in derived classes constructor.
        /// </summary>
        /// <param name="observedStates">Collection of observed state strings.</param>
        protected void RegisterForStates(params string[] observedStates)
        {
            _observedStates.Clear();
            // The observed list is replaced, not merged, so a second call drops the names from the
            // first.
            _observedStates.AddRange(observedStates);

            // If already connected, initial values are read and observers registered at once;
            // otherwise the work waits for the first Connected change.
            if (_context.ConnectionState == ConnectionState.Connected)
            {
                OnConnected();
            }
            else
            {
                _context.ConnectionStateChanged += OnConnected;
            }
        }

        private void GetStates(IContext context)
        {
            foreach (var stateName in ObservedStates)
            {
                // Blocks the calling thread on each state read in turn, so initial notifications
                // arrive in list order before this returns.
                OnStateNotification(context.GetStateAsync(stateName).Result);
            }
        }

        private void RegisterStateObservers(IContext context)
        {
            foreach (var stateName in ObservedStates)
            {
                context.RegisterStateObserver(stateName);
            }
            // One handler receives every notification from the context; DoOnStateNotification
            // filters by type and path.
            context.RegisterNotificationHandler(DoOnStateNotification);
        }

        private void DoOnStateNotification(Notification notification)
        {
            // Non-state notifications are ignored here because Data is cast to StateBag below.
            if (notification.NotificationType != NotificationType.State)
            {
                return;
            }

            var stateBag = (StateBag) notification.Data;
            // Only paths in the observed list reach the derived class, which lets one handler
            // serve all observers on a shared context.
            if (ObservedStates.Contains(stateBag.StatePath))
            {
                OnStateNotification(stateBag);
            }
        }

        // Context did connect. Get initial values if _getInitialValuesOnConnect is true.
        // Also, register state observers if it has not been done before.
        private void OnConnected(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.State != ConnectionState.Connected)
            {
                return;
            }
            // Unsubscribes once connected, so later reconnects do not re-run initial reads through
            // this path.
            _context.ConnectionStateChanged -= OnConnected;
            // The initial reads block with .Result, which might deadlock on the context's callback
            // thread, so they run on a spawned thread.
            Task.Run(() => OnConnected());
        }

        private void OnConnected()
        {
            if (_getInitialValuesOnConnect)
            {
                GetStates(_context);
            }
            // RegisteredObservers is set only after the spawned work finishes, so two quick
            // connects could both start registration.
            if (!RegisteredObservers)
            {
                // Hands the rest of the work to a spawned thread since .Result might deadlock.
                Task.Run(() =>
                {
                    RegisterStateObservers(_context);
                    RegisteredObservers = true;
                });
            }
        }
    }
}

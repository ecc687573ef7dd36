/*
 * Connects an interaction agent to a context. The constructor registers handlers that forward
 * queries for one process id, plus events and notifications, to the agent. It also hands itself to
 * the agent as state provider and subscribes to connection changes and to the agent's
 * InteractorsUpdated. Each agent snapshot is then copied into a context snapshot and committed.
 * Disposal undoes each registration using the tickets returned at construction.
 */
using System.Threading.Tasks;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    public class InteractionAgentHost : DisposableBase, IClientStateProvider
    {
        protected readonly IContext _context;
        protected readonly IInteractionAgent _agent;

        /// <summary>
        /// These tickets are returned by the context's Register calls, and UnregisterMessageHandler
        /// needs them on disposal.
        /// </summary>
        private readonly int _queryHandlerTicket;
        private readonly int _eventHandlerTicket;
        private readonly int _notificationHandlerTicket;

        public InteractionAgentHost(IContext context, IInteractionAgent agent, string processId)
        {
            _context = context;
            _agent = agent;

            _queryHandlerTicket = _context.RegisterQueryHandler(processId, query => _agent.HandleQuery(query));
            _eventHandlerTicket = _context.RegisterEventHandler(@event => _agent.HandleEvent(@event));
            // Notifications reach the agent only through its INotificationTarget view.
            _notificationHandlerTicket = _context.RegisterNotificationHandler(notification => _agent.As<INotificationTarget>(target => target.HandleNotification(notification)));

            _agent.As<IClientStateConsumer>(stateConsumer => stateConsumer.SetStateProvider(this));
            _context.ConnectionStateChanged += ContextOnConnectionStateChanged;
            // Observes the "eyeTracking" state path; the same path is unregistered on disposal.
            _context.RegisterStateObserver("eyeTracking");
            _agent.InteractorsUpdated += AgentOnInteractorsUpdated;
        }

        protected override void DisposeManagedResources()
        {
            _context.UnregisterMessageHandler(_queryHandlerTicket);
            _context.UnregisterMessageHandler(_eventHandlerTicket);
            _context.UnregisterMessageHandler(_notificationHandlerTicket);
            // Clearing the state provider stops the agent from reaching this host after disposal.
            _agent.As<IClientStateConsumer>(stateConsumer => stateConsumer.SetStateProvider(null));
            _agent.InteractorsUpdated -= AgentOnInteractorsUpdated;
            _context.ConnectionStateChanged -= ContextOnConnectionStateChanged;
            _context.UnregisterStateObserver("eyeTracking");

            base.DisposeManagedResources();
        }

        private void PushSnapshot(ISnapshot sourceSnapshot)
        {
            var snapshot = _context.CreateSnapshot();
            // The agent's snapshot is copied into one created by the context. The commit task is
            // not awaited, so this handler returns before the commit finishes.
            snapshot.CopyContentFrom(sourceSnapshot);
            snapshot.CommitAsync();
        }

        private void AgentOnInteractorsUpdated(object sender, InteractorsUpdatedEventArgs args)
        {
            PushSnapshot(args.Snapshot);
        }

        private void ContextOnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs args)
        {
            // Connection changes are passed on through the agent's IClientInteractionAgent view.
            _agent.As<IClientInteractionAgent>(clientAgent => clientAgent.HandleConnectionStateChanged(args.State));
        }

        public Task<StateBag> GetStateAsync(string statePath)
        {
            return _context.GetStateAsync(statePath);
        }
    }
}

using System;

namespace Tobii.JalmeTro.Framework
{
    /// <summary>
    /// Takes the engine's events for an interactor or an agent.
    /// </summary>
    public interface IInteractionEventTarget
    {
        void HandleEvent(IInteractionEvent @event);
    }

    /// <summary>
    /// Takes the engine's notifications.
    /// </summary>
    public interface INotificationTarget
    {
        void HandleNotification(INotification notification);
    }

    /// <summary>
    /// Answers the engine's queries with interactors, and takes the events and notifications for
    /// them.
    /// </summary>
    public interface IInteractionAgent : IInteractionEventTarget, INotificationTarget
    {
        void HandleQuery(IQuery query);

        /// <summary>
        /// Raised with a snapshot of interactors that the engine should have.
        /// </summary>
        event EventHandler<InteractorsUpdatedEventArgs> InteractorsUpdated;
    }

    public class InteractorsUpdatedEventArgs : EventArgs
    {
        public InteractorsUpdatedEventArgs(ISnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public ISnapshot Snapshot { get; private set; }
    }
}

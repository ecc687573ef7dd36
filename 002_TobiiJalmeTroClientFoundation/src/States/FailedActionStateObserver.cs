using System;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Notifies when an action failed.
    /// </summary>
    public class FailedActionStateObserver : EngineEventStateObserver
    {
        /// <summary>
        /// An action failed.
        /// </summary>
        public event EventHandler<FailedActionType> FailedActionReceived = (d,e) =>  { };

        /// <summary>
        /// FailedActionStateObserver constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        public FailedActionStateObserver(IContext context) : base(context)
        {
            // Event-state observer base: no initial value is read, only notifications after
            // connect are raised.
            RegisterForStates(new[] {"failedAction"});
        }

        /// <summary>
        /// Notifies that a state has changed.
        /// </summary>
        /// <param name="notification"></param>
        protected override void OnStateNotification(StateBag notification)
        {
            if ("failedAction" == notification.StatePath)
            {
                FailedActionType failedActionType;
                // The return value is ignored, so when the value is missing the event still fires
                // with the default FailedActionType.
                notification
                    .TryGetStateValue(out failedActionType, "failedAction");

                // Fires on every notification, including repeats of the same type, since failures
                // are events rather than values.
                FailedActionReceived(this, failedActionType);
            }
        }
    }
}

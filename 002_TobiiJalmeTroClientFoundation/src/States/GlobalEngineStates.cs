using System;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Tracks the global, system level states associated with activation and other jalmetro functionality.
    /// </summary>
    public class GlobalEngineStates : EngineValueStateObserver
    {
        /// <summary>
        /// GlobalEngineStates constructor.
        /// </summary>
        /// <param name="context">Context.</param>
        public GlobalEngineStates(IContext context) : base(context)
        {
            RegisterForStates(new[] { "smallitemsselect.enabled" });
        }

        /// <summary>
        /// Notifies that a state have changed.
        /// </summary>
        /// <param name="notification"></param>
        protected override void OnStateNotification(StateBag notification)
        {
            if (notification.StatePath == "smallitemsselect.enabled")
            {
                // A missing or unreadable value yields false, which may raise a change from true
                // to false.
                IsSmallItemClickEnabled = notification.GetStateValueOrDefault<bool>();
            }
        }

        /// <summary>
        /// Starts false, so an initial engine value of false raises no event.
        /// </summary>
        private bool _isSmallItemClickEnabled;

        
        /// <summary>
        /// Is activating small items enabled?
        /// </summary>
        public bool IsSmallItemClickEnabled
        {
            get { return _isSmallItemClickEnabled; }
            private set
            {
                if (_isSmallItemClickEnabled == value)
                {
                    return;
                }

                _isSmallItemClickEnabled = value;
                // The event has no empty default handler; Raise is used so a missing subscriber is
                // not invoked.
                IsSmallItemEnabledChanged.Raise(this, value);
            }
        }

        /// <summary>
        /// Is small item enabled changed event.
        /// </summary>
        public event EventHandler<bool> IsSmallItemEnabledChanged;
    }
}

using System;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Exposes the eye tracking device state.
    /// </summary>
    public class EyeTrackingDeviceStateObserver : EngineValueStateObserver
    {
        /// <summary>
        /// EyeTrackingDeviceStatus changed event.
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public event EventHandler<EyeTrackingDeviceStatusChangedEventArgs> EyeTrackingDeviceStatusChanged = (d, e) => {};

        /// <summary>
        /// Starts as Tracking, so a first reported status of Tracking raises no change event.
        /// </summary>
        private EyeTrackingDeviceStatus _eyeTrackingDeviceStatus = EyeTrackingDeviceStatus.Tracking;
    
        /// <summary>
        /// Tracks the global engine states associated with the eye tracking device.
        /// </summary>
        /// <param name="context">Context.</param>
        public EyeTrackingDeviceStateObserver(IContext context) : base(context)
        {
            RegisterForStates(new []{"eyeTracking.state"});
        }

        /// <summary>
        /// Eye tracking device status.
        /// </summary>
        public EyeTrackingDeviceStatus EyeTrackingDeviceStatus
        {
            get { return _eyeTrackingDeviceStatus; }
            private set
            {
                // Only real changes raise the event; repeated notifications with the same status
                // are dropped.
                if (_eyeTrackingDeviceStatus == value)
                {
                    return;
                }
                _eyeTrackingDeviceStatus = value;
                EyeTrackingDeviceStatusChanged(this, new EyeTrackingDeviceStatusChangedEventArgs(value));
            }
        }

        /// <summary>
        /// State has changed notification.
        /// </summary>
        /// <param name="notification"></param>
        protected override void OnStateNotification(StateBag notification)
        {
            var path = notification.StatePath;
            if (path == "eyeTracking.state")
            {
                EyeTrackingDeviceStatus status;
                // The return value is ignored, so a missing value sets the status to the enum
                // default and may raise a change.
                notification.TryGetStateValue(out status, "eyeTracking.state");
                EyeTrackingDeviceStatus = status;
            }
        }
    }
}

using System;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// EyeTrackingDeviceStatus changed event args.
    /// </summary>
    public class EyeTrackingDeviceStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// EyeTrackingDeviceStatusChanged event args.
        /// </summary>
        /// <param name="state"></param>
        public EyeTrackingDeviceStatusChangedEventArgs(Framework.EyeTrackingDeviceStatus state)
        {
            // The setter is public, so a handler can alter the value other handlers later see.
            DeviceStatus = state;
        }

        /// <summary>
        /// EyeTrackingDeviceStatus.
        /// </summary>
        public Framework.EyeTrackingDeviceStatus DeviceStatus { get; set; }
    }
}

namespace Tobii.JalmeTro.Framework
{
    /// <summary>
    /// The state of the eye tracker, as the engine's state "eyeTracking.state" holds it.
    /// </summary>
    public enum EyeTrackingDeviceStatus
    {
        Initializing = 0,
        NotAvailable,
        InvalidConfiguration,
        DeviceNotConnected,
        Tracking,
        TrackingPaused,
        ConfigurationTool,
        Failed
    }

    /// <summary>
    /// An action of the user that the engine could not carry out, as the state "failedAction"
    /// tells it.
    /// </summary>
    public enum FailedActionType
    {
        None = 0,
        Activation,
        Pan,
        Zoom
    }
}

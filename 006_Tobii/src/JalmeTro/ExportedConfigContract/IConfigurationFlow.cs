namespace Tobii.JalmeTro.ExportedConfigContract
{
    using System;

    /// <summary>
    /// Enumeration of the different flow types.
    /// </summary>
    public enum FlowType
    {
        /// <summary>
        /// Creates a new profile.
        /// </summary>
        CreateNewProfile,

        /// <summary>
        /// Performs a calibration.
        /// </summary>
        Calibrate,

        /// <summary>
        /// Shows the settings window without starting a calibration.
        /// </summary>
        SetupDisplay,

        /// <summary>
        /// Resolves configuration - but does not start any flows nor show any GUI.
        /// </summary>
        ResolveConfiguration,

        /// <summary>
        /// Shows gui that pulsates a circle where the user is
        /// </summary>
        EyePosition,

        /// <summary>
        /// The flow type "guest calibration" directs the user to an anonymous guest profile created for the occational user.
        /// </summary>
        GuestCalibration,

        /// <summary>
        /// Capture eyes.
        /// </summary>
        EyeCapture,

        /// <summary>
        /// Launch the diagnostics tool.
        /// </summary>
        Diagnostics,

        /// <summary>
        /// Launch the firmware upgrade tool.
        /// </summary>
        FirmwareUpgrade,

        /// <summary>
        /// Launch the hardware test tool.
        /// </summary>
        HardwareTest,

        /// <summary>
        /// Launch the hardware test and start monitor verification immediately.
        /// </summary>
        HardwareTestWithMonitorVerification,

        /// <summary>
        /// Performs a quick calibration.
        /// </summary>
        QuickCalibration,
    }

    /// <summary>
    /// Interface for a configuration flow step.
    /// </summary>
    public interface IConfigurationFlow : IDisposable
    {
        /// <summary>
        /// Signals that the flow has finished.
        /// </summary>
        event EventHandler<ConfigurationResultEventArgs> Done;

        /// <summary>
        /// Gets the flow type.
        /// </summary>
        FlowType Type { get; }

        /// <summary>
        /// Runs the flow step.
        /// </summary>
        void Run();

        /// <summary>
        /// Stops the flow step.
        /// </summary>
        void StopFlow();
    }
}

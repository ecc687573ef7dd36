namespace Tobii.JalmeTro.ExportedConfigContract
{
    using System;

    /// <summary>
    /// Configuration result type.
    /// </summary>
    public enum ConfigurationResult
    {
        /// <summary>
        /// No error occurred.
        /// </summary>
        NoError,

        /// <summary>
        /// The arguments was incorrect.
        /// </summary>
        ArgumentError,

        /// <summary>
        /// The new profile was incorrect.
        /// </summary>
        CreateProfileError,

        /// <summary>
        /// The calibration process had error.
        /// </summary>
        CalibrationError,

        /// <summary>
        /// The storing process of the calibration had error.
        /// </summary>
        SaveCalibrationError,

        /// <summary>
        /// The user or system aborted the configuration.
        /// </summary>
        Aborted,

        /// <summary>
        /// An error while trying to setup the calibration area for the yet to be configured display(s).
        /// </summary>
        SetupDisplayError,

        /// <summary>
        /// An error while trying to connect the configuration to an eye tracker.
        /// </summary>
        ConnectionError,

        /// <summary>
        /// An unspecified error occurred.
        /// </summary>
        UnspecifiedError,

        Canceled,

        Completed,

        UnhandledException,

        TestEyeTrackingFailed,
    }

    /// <summary>
    /// Extends System.EventArgs to include a <see cref="ConfigurationResult" />.
    /// </summary>
    public class ConfigurationResultEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationResultEventArgs" /> class.
        /// </summary>
        /// <param name="result">the <see cref="ConfigurationResult" />.</param>
        public ConfigurationResultEventArgs(ConfigurationResult result)
        {
            // The setter is private, so the result cannot change after construction and every
            // handler of Done reads the same value.
            this.ConfigurationResult = result;
        }

        /// <summary>
        /// Gets the <see cref="ConfigurationResult" />.
        /// </summary>
        public ConfigurationResult ConfigurationResult { get; private set; }
    }
}

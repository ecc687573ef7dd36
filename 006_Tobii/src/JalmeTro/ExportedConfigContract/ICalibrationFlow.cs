/*
 * Extends the configuration flow contract with settable calibration inputs: a storage target for
 * calibration data, the eye tracker address, the profile name and tracked eye, WPF screen and
 * calibration area rectangles, and the target stimulus size.
 */
namespace Tobii.JalmeTro.ExportedConfigContract
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interface for the calibration flow
    /// </summary>
    public interface ICalibrationFlow : IConfigurationFlow
    {
        ICalibrationDataStorage CalibrationDataStorage { get; set; }

        Uri EyeTrackerUrl { get; set; }

        string ProfileFullName { get; set; }
        
        string ProfileTrackedEye { get; set; }

        Rect ScreenBounds { get; set; }

        Rect CalibrationAreaBounds { get; set; }

        double TargetStimuliSize { get; set; }
    }
}

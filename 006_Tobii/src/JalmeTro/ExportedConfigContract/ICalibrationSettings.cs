namespace Tobii.JalmeTro.ExportedConfigContract
{
    using System.Windows;

    /// <summary>
    /// Exposes methods for the calibration settings.
    /// </summary>
    public interface ICalibrationSettings
    {
        /// <summary>
        /// Shows the calibration settings.
        /// </summary>
        /// <param name="ownerWindow">The owner window of the calibration settings window.</param>
        /// <param name="screenBounds">The screen bounds of the screen that the owner window is currently on.</param>
        void Show(Window ownerWindow, Rect screenBounds);
    }
}

namespace Tobii.JalmeTro.ExportedConfigContract
{
    /// <summary>
    /// Exposes methods for storing calibration data.
    /// </summary>
    public interface ICalibrationDataStorage
    {
        /// <summary>
        /// Stores calibration data.
        /// </summary>
        /// <param name="profileName">The profile name.</param>
        /// <param name="trackedEyes">The tracked eyes.</param>
        /// <param name="numberOfCalibrationPoints">The number of calibration points.</param>
        /// <param name="dataBytes">The data bytes to store.</param>
        void SetCalibrationData(string profileName, string trackedEyes, int numberOfCalibrationPoints, byte[] dataBytes);
    }
}

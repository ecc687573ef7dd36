namespace Tobii.JalmeTro.ExportedConfigContract
{
    using System.Windows;

    /// <summary>
    /// Interface for creating calibration flow.
    /// </summary>
    public interface ICalibrationFlowFactory
    {
        /// <summary>
        /// Creates the <see cref="ICalibrationFlow"/>. 
        /// </summary>
        ICalibrationFlow CreateCalibrationFlow();
    }
}

namespace Frontend.ViewModels
{
    /// <summary>
    /// A simple model for controlling the display of a spinning wheel.
    /// </summary>
    public class SpinnerViewModel
    {
        /// <summary>
        /// Initializes a new instance of the spinner view model.
        /// </summary>
        public SpinnerViewModel()
        {
        }
    }
}

using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;
using System;
using System.ComponentModel;
using System.Linq;

namespace Frontend.ViewModels
{
    /// <summary>
    /// ViewModel for the error page.
    /// </summary>
    public sealed class ErrorPageViewModel : IVisualFlowPage, INotifyPropertyChanged
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private readonly IBurnOrchestrator _burnOrchestrator;
        private string _errorText;

        /// <summary>
        /// Setup all dependencies for the ErrorPageViewModel.
        /// </summary>
        public ErrorPageViewModel(IEventAggregator events, IAppOrchestrator appOrchestrator, IBurnOrchestrator burnOrchestrator)
        {
            _events = events;
            _appOrchestrator = appOrchestrator;
            _burnOrchestrator = burnOrchestrator;
            // The default text depends on the current action and the update flag. BeforeActivation
            // replaces it only when it receives a non-empty string as its first argument.
            ErrorText = new ViewModels.Helpers.TextHelper(_burnOrchestrator.CurrentInstallerGuideAction, _burnOrchestrator.IsUpdate).GetErrorPageText();
            // The working status is cleared when the page is built, so the busy state from the
            // install run does not stay on the error page.
            _events.PublishOnUIThread(new WorkingStatusMessage(false));
        }

        /// <summary>
        /// The text displayed to the user.
        /// </summary>
        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                // The ordinal comparison means equal text, including null to null, raises no
                // PropertyChanged.
                if (_errorText == value || String.Equals(_errorText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Called before the ViewModel gets activated.
        /// </summary>
        public void BeforeActivation(object[] args)
        {
            // Only the first argument is read. A non-string, null or empty first argument keeps
            // the default text.
            if (args != null && args.Any())
            {
                var errorText = args.First() as string;
                if (!string.IsNullOrEmpty(errorText))
                {
                    ErrorText = errorText;
                }
            }
        }

        /// <summary>
        /// Called when ever the user clicks support link.
        /// </summary>
        public void GoToSupport()
        {
            _appOrchestrator.OpenSupportLink();
        }

        /// <summary>
        /// Called when ever the user clicks the next button.
        /// </summary>
        public void NextButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Next));
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// INotifyPropertyChanged event. Used to inform the view that something in the viewModel changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Trigger the PropertyChanged event. Either parameterless or with a parameter if the view only wants to update the changed property.
        /// </summary>
        /// <param name="propertyName">Name of changed property</param>
        public void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged
    }
}

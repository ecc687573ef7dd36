using Caliburn.Micro;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Extensions;
using Frontend.Services;
using Frontend.VisualFlow;
using System;

namespace Frontend.ViewModels
{
    /// <summary>
    /// The viewModel that takes controle of the SuccessPage view.
    /// </summary>
    public sealed class SuccessPageViewModel : PropertyChangedBase
    {
        #region Member variables

        private string _endInstallationActionText;
        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;
        private string _successCaption;
        private string _successMessage;

        #endregion Member variables

        /// <summary>
        /// A localized caption explaining the result of the installation.
        /// </summary>
        public string SuccessCaption
        {
            get { return _successCaption; }
            private set
            {
                // Ordinal comparison, so values that differ only in culture or case still count as
                // a change.
                if (_successCaption == value || String.Equals(_successCaption, value, StringComparison.Ordinal))
                {
                    return;
                }
                _successCaption = value;
                NotifyOfPropertyChange("SuccessCaption");
            }
        }

        /// <summary>
        /// A localized message explaing the result of the installation.
        /// </summary>
        public string SuccessMessage
        {
            get { return _successMessage; }
            private set
            {
                if (_successMessage == value || String.Equals(_successMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _successMessage = value;
                NotifyOfPropertyChange("SuccessMessage");
            }
        }

        /// <summary>
        /// A localized text which is displayed to the user on the button for closing the installer.
        /// </summary>
        private string _endInstallationAction
        {
            get { return _endInstallationActionText; }
            set
            {
                if (_endInstallationActionText == value || String.Equals(_endInstallationActionText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _endInstallationActionText = value;

                // The private property raises the public EndInstallationAction name, so a view
                // bound to the public property refreshes when the backing text changes.
                NotifyOfPropertyChange("EndInstallationAction");
                NotifyOfPropertyChange("_endInstallationAction");
            }
        }

        /// <summary>
        /// Initializers a new instance of the SuccessPageViewModel.
        /// </summary>
        /// <param name="events">Handles event dispatching.</param>
        /// <param name="burnOrchestrator">Orchestrates bootstrapper interactions.</param>
        public SuccessPageViewModel(IEventAggregator events, IBurnOrchestrator burnOrchestrator)
        {
            _events = events;
            _orchestrator = burnOrchestrator;
            // The working status is cleared before any text is set.
            _events.PublishOnUIThread(new WorkingStatusMessage(false));
            // All three texts come from the same action and update flag, read once each at
            // construction. They do not follow later changes in the orchestrator.
            EndInstallationAction = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, _orchestrator.IsUpdate).GetSuccessEndInstallationButtonText();
            SuccessCaption = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, _orchestrator.IsUpdate).GetSuccessHeader();
            SuccessMessage = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, _orchestrator.IsUpdate).GetSuccessMessageText();
        }

        /// <summary>
        /// A localized text which is displayed to the user on the button for closing the installer.
        /// </summary>
        public string EndInstallationAction
        {
            get
            {
                return _endInstallationAction;
            }

            set
            {
                // EndInstallationAction is announced even when the value is unchanged, so every
                // assignment makes bound views re-read it.
                if (value != _endInstallationAction)
                {
                    _endInstallationAction = value;
                    NotifyOfPropertyChange(() => EndInstallationAction);
                }

                NotifyOfPropertyChange("EndInstallationAction");
            }
        }

        /// <summary>
        /// An event handling the user's click on the button leading to the end of the installation process.
        /// </summary>
        public void EndInstallationButton()
        {
            // Only the Remove action leads to the Remove transition. Install, update and every
            // other action end with Finish.
            StateTransition transition = _orchestrator.CurrentInstallerGuideAction == InstallerGuideActions.Remove ? StateTransition.Remove : StateTransition.Finish;
            _events.PublishOnUIThread(new ChangePageMessage(transition));
        }
    }
}

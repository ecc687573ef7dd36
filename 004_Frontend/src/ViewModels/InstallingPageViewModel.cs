using Caliburn.Micro;
using Frontend.Domain;
using Frontend.Domain.Messages;
using Frontend.Extensions;
using Frontend.Services;
using Frontend.VisualFlow;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;

namespace Frontend.ViewModels
{
    /// <summary>
    /// This class contains the logic behind the installation page view.
    /// </summary>
    public class InstallingPageViewModel : Screen, IHandle<BurnProgressMessage>, IHandle<PlanCompletedMessage>, IHandle<BurnDoneMessage>
    {
        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;
        /// <summary>
        /// The bar starts indeterminate and stays so until the first progress value above zero.
        /// </summary>
        private bool _isProgressIndeterminate = true;
        private int _progressPercentage;
        private bool _installationProgressIsVisible;
        private string _installationPhaseName;
        private string _progressMessage;
        private bool _installationPhaseNameChangePending;

        /// <summary>
        /// The percentage count for the installation up to 1 digit.
        /// </summary>
        public int ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                if (_progressPercentage == value)
                {
                    return;
                }
                _progressPercentage = value;
                NotifyOfPropertyChange("ProgressPercentage");
            }
        }

        /// <summary>
        /// A localized phase name to show to the user.
        /// </summary>
        public string InstallationPhaseName
        {
            get { return _installationPhaseName; }
            set
            {
                if (_installationPhaseName == value || String.Equals(_installationPhaseName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _installationPhaseName = value;
                NotifyOfPropertyChange("InstallationPhaseName");
            }
        }

        /// <summary>
        /// A message for updating the user on the installation progress.
        /// </summary>
        public string ProgressMessage
        {
            get { return _progressMessage; }
            set
            {
                if (_progressMessage == value || String.Equals(_progressMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _progressMessage = value;
                NotifyOfPropertyChange("ProgressMessage");
            }
        }

        /// <summary>
        /// Whether or not to show the text progress of the installation.
        /// </summary>
        public bool InstallationProgressIsVisible
        {
            get { return _installationProgressIsVisible; }
            set
            {
                if (_installationProgressIsVisible == value)
                {
                    return;
                }
                _installationProgressIsVisible = value;
                NotifyOfPropertyChange("InstallationProgressIsVisible");
            }
        }

        /// <summary>
        /// Bool to determine if progress should indeterminate mode or not.
        /// </summary>
        public bool IsProgressIndeterminate
        {
            get { return _isProgressIndeterminate; }
            set
            {
                if (_isProgressIndeterminate == value)
                {
                    return;
                }
                _isProgressIndeterminate = value;
                NotifyOfPropertyChange("IsProgressIndeterminate");
            }
        }

        /// <summary>
        /// Initialize the InstallingPageViewModel.
        /// </summary>
        /// <param name="events">Handles event dispatching.</param>
        /// <param name="burnOrchestrator">Orchestrates bootstrapper interactions.</param>
        public InstallingPageViewModel(IEventAggregator events, IBurnOrchestrator burnOrchestrator)
        {
            _events = events;
            _orchestrator = burnOrchestrator;
            // Subscribing happens only here. After the first deactivation this instance no longer
            // receives progress, plan or done messages.
            _events.Subscribe(this);

            Deactivated += (sender, e) =>
            {
                _events.Unsubscribe(this);
            };
        }

        /// <summary>
        /// Based on which action is present in the orchestrator the type of installation is determined.
        /// Then the launch action is published.
        /// </summary>
        public void StartInstallation()
        {
            // Working status is published as true before the launch message, so the busy state is
            // set before the engine starts.
            _events.PublishOnUIThread(new WorkingStatusMessage(true));
            InstallationProgressIsVisible = true;
            // The preparing header shows until planning has completed and a later progress message
            // arrives.
            InstallationPhaseName = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, _orchestrator.IsUpdate).GetPreparingHeader();
            // The flag is cleared before the start is published, so only a PlanCompletedMessage
            // arriving after this point switches the header.
            _installationPhaseNameChangePending = false;
            // An update always launches with the Install action, whatever
            // CurrentInstallerGuideAction holds.
            if (_orchestrator.IsUpdate)
            {
                _events.PublishOnUIThread(new BurnStartMessage(InstallerGuideActions.Install.ToLaunchAction()));
            }
            else
            {
                _events.PublishOnUIThread(new BurnStartMessage(_orchestrator.CurrentInstallerGuideAction.ToLaunchAction()));
            }
        }

        /// <summary>
        /// Called whenever the page is activated.
        /// </summary>
        protected override void OnActivate()
        {
            // Every activation starts a new run, after the base activation has finished.
            base.OnActivate();
            // Start installation
            this.StartInstallation();
        }

        #region Handlers

        /// <summary>
        /// Update the progress UI based on the progress message.
        /// </summary>
        /// <param name="message">Progress message.</param>
        public void Handle(BurnProgressMessage message)
        {
            ProgressPercentage = message.Progress;
            // Once the bar is determinate it stays so. A later value of 0 does not switch it back
            // to indeterminate.
            if (ProgressPercentage > 0)
            {
                IsProgressIndeterminate = false;
            }

            // The status text is rebuilt on every progress message from the current percentage,
            // for example 42 gives the text for 42.
            ProgressMessage = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, _orchestrator.IsUpdate).GetProgressStatusText(ProgressPercentage);

            // The header switches to in-progress on the first progress message after planning, not
            // on PlanCompletedMessage itself. The flag is cleared so this happens once per run.
            if (_installationPhaseNameChangePending)
            {
                InstallationPhaseName = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, _orchestrator.IsUpdate).GetInProgressHeader();
                _installationPhaseNameChangePending = false;
            }
        }

        /// <summary>
        /// Called when the burn end message is published.
        /// </summary>
        /// <param name="message">BurnDoneMessage.</param>
        public void Handle(BurnDoneMessage message)
        {
            // The progress text is cleared and hidden before the page change is published.
            ProgressMessage = String.Empty;
            InstallationProgressIsVisible = false;
            switch (message.Result)
            {
                // Ok and None both count as success. RestartInitiated is checked before
                // RestartRequired to choose among three success transitions. Any other result goes
                // to the error page.
                case Result.Ok:
                case Result.None:
                    StateTransition transition = StateTransition.InstallationSuccess;
                    if (message.Restart == ApplyRestart.RestartInitiated)
                    {
                        transition = StateTransition.InstallationSuccessRestartInitiated;
                    }
                    else if (message.Restart == ApplyRestart.RestartRequired)
                    {
                        transition = StateTransition.InstallationSuccessRestartRequired;
                    }
                    _events.PublishOnUIThread(new ChangePageMessage(transition));
                    break;

                default:
                    _events.PublishOnUIThread(new ChangePageMessage(StateTransition.InstallationError));
                    break;
            }
        }

        /// <summary>
        /// Called when the burn process has completed detection and planning.
        /// </summary>
        /// <param name="message"></param>
        public void Handle(PlanCompletedMessage message)
        {
            // This only marks the header change. It is applied by the next progress message.
            _installationPhaseNameChangePending = true;
        }
        #endregion Handlers            
    }
}

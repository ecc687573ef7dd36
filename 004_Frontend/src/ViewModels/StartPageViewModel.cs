using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;
using System;

namespace Frontend.ViewModels
{
    /// <summary>
    /// This class contains the logic behind the StartPageView.
    /// </summary>
    public sealed class StartPageViewModel : PropertyChangedBase, IHandle<BurnInitializedMessage>
    {
        #region Member variables

        private readonly IEventAggregator _events;
        private readonly IBurnOrchestrator _orchestrator;
        private SpinnerViewModel _spinnerViewModel;
        private bool _nextButtonIsVisible;
        private string _headerText;
        private string _actionText;

        #endregion Member variables

        /// <summary>
        /// The model used to control the appearance of the spinning wheel.
        /// </summary>
        public SpinnerViewModel SpinnerViewModel
        {
            get { return _spinnerViewModel; }
            set
            {
                // SpinnerViewModel does not override Equals, so this is a reference comparison
                // that also treats null to null as equal.
                if (Equals(_spinnerViewModel, value))
                {
                    return;
                }
                _spinnerViewModel = value;
                NotifyOfPropertyChange("SpinnerViewModel");
            }
        }

        /// <summary>
        /// Indicates wether the next button is visible or not.
        /// </summary>
        public bool NextButtonIsVisible
        {
            get { return _nextButtonIsVisible; }
            set
            {
                if (_nextButtonIsVisible == value)
                {
                    return;
                }
                _nextButtonIsVisible = value;
                // SpinnerIsVisible has no setter and is derived from this flag, so its change has
                // to be announced here as well.
                NotifyOfPropertyChange("SpinnerIsVisible");
                NotifyOfPropertyChange("NextButtonIsVisible");
            }
        }

        /// <summary>
        /// A localized text which is displayed on the start page.
        /// </summary>
        public string HeaderText
        {
            get { return _headerText; }
            private set
            {
                if (_headerText == value || String.Equals(_headerText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _headerText = value;
                NotifyOfPropertyChange("HeaderText");
            }
        }

        /// <summary>
        /// A localized message for the end user about the activity they are agreeing to.
        /// </summary>
        public string ActionText
        {
            get { return _actionText; }
            private set
            {
                if (_actionText == value || String.Equals(_actionText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _actionText = value;
                NotifyOfPropertyChange("ActionText");
            }
        }

        /// <summary>
        /// Not visible if the next button is visible.
        /// </summary>
        public bool SpinnerIsVisible
        {
            // Exactly one of the spinner and the next button is shown at any time.
            get { return !NextButtonIsVisible; }
        }

        /// <summary>
        /// Initialize a new instance of the StartPageViewModel.
        /// </summary>
        /// <param name="events">Handles event dispatching.</param>
        /// <param name="orchestrator">Orchestrator for the burn process.</param>
        public StartPageViewModel(IEventAggregator events, IBurnOrchestrator orchestrator)
        {
            _events = events;
            // Subscribing in the constructor lets a BurnInitializedMessage published after
            // construction reach Handle.
            _events.Subscribe(this);
            _orchestrator = orchestrator;
            this.SpinnerViewModel = new SpinnerViewModel();
            // The field already starts false, so the setter returns early and raises nothing. The
            // page opens with the spinner shown and the next button hidden.
            NextButtonIsVisible = false;
        }

        /// <summary>
        /// Action to move to NotInstalled after clicking the next button.
        /// </summary>
        public void NextButton()
        {
            // Next always leads to the NotInstalled transition, whatever the current action is.
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.NotInstalled));
        }

        /// <summary>
        /// Called when Burn orchestrator is initialized after start page view activation.
        /// </summary>
        /// <param name="message"></param>
        public void Handle(BurnInitializedMessage message)
        {
            // The next button appears only once the engine reports it is initialized, because the
            // action texts depend on CurrentInstallerGuideAction at that point.
            NextButtonIsVisible = true;
            // The update flag is passed as false, so the start page texts never vary with
            // IsUpdate.
            ActionText = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, false).GetStartPageText();
            HeaderText = new ViewModels.Helpers.TextHelper(_orchestrator.CurrentInstallerGuideAction, false).GetStartPageHeadline();
        }
    }
}

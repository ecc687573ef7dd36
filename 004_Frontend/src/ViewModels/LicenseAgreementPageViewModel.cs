using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    /// <summary>
    /// ViewModel for the LicenseAgreementPageView.
    /// </summary>
    public sealed class LicenseAgreementPageViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;
        private readonly IAppOrchestrator _appOrchestrator;
        private bool _agree;
        private bool _isExplanationVisible;

        /// <summary>
        /// Indicates that the user agrees (true) or does not (false).
        /// </summary>
        public bool Agree
        {
            get { return _agree; }
            set
            {
                if (_agree == value)
                {
                    return;
                }
                _agree = value;
                NotifyOfPropertyChange("Agree");
                // Any change of the checkbox hides the explanation, so it shows only right after
                // Next was pressed without agreement.
                IsExplanationVisible = false;
            }
        }

        /// <summary>
        /// Indicates wether the user needs to check the agreement checkbox or not.
        /// </summary>
        public bool IsExplanationVisible
        {
            get { return _isExplanationVisible; }
            set
            {
                if (_isExplanationVisible == value)
                {
                    return;
                }
                _isExplanationVisible = value;
                NotifyOfPropertyChange("IsExplanationVisible");
            }
        }

        /// <summary>
        /// Initialize the LicenseAgreementPageViewModel.
        /// </summary>
        public LicenseAgreementPageViewModel(IEventAggregator events, IAppOrchestrator appOrchestrator)
        {
            _events = events;
            _appOrchestrator = appOrchestrator;
            // The field already starts false, so this raises no notification.
            IsExplanationVisible = false;
        }

        /// <summary>
        /// Called when the user clicks the link to the terms.
        /// </summary>
        public void ViewTerms()
        {
            _appOrchestrator.OpenEulaLink();
        }

        /// <summary>
        /// Called when the user clicks the next button.
        /// </summary>
        public void NextButton()
        {
            // The page advances only when Agree is true. Otherwise it stays on the page and shows
            // the explanation.
            if (Agree)
            {
                IsExplanationVisible = false;
                _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Next));
            }
            else
            {
                IsExplanationVisible = true;
            }
        }
    }
}

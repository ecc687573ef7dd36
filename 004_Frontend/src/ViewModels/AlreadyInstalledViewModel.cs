using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    /// <summary>
    /// The page for a bundle that is installed already: go on to the configuration, uninstall,
    /// repair or quit.
    /// </summary>
    public sealed class AlreadyInstalledViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;

        public AlreadyInstalledViewModel(IEventAggregator events)
        {
            _events = events;
        }

        public void NextButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Next));
        }

        public void UninstallButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Uninstall));
        }

        public void RepairButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Repair));
        }

        public void QuitButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }
    }
}

/*
 * Page model whose two buttons publish the Next or Quit transition; the shell's flow decides what
 * follows, and the page itself does no uninstall work.
 */
using Caliburn.Micro;
using Frontend.Domain.Messages;
using Frontend.VisualFlow;

namespace Frontend.ViewModels
{
    /// <summary>
    /// The page that asks whether to uninstall.
    /// </summary>
    public sealed class ConfirmUninstallViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _events;

        public ConfirmUninstallViewModel(IEventAggregator events)
        {
            _events = events;
        }

        public void NextButton()
        {
            // Next is the same value as Finish.
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Next));
        }

        public void QuitButton()
        {
            _events.PublishOnUIThread(new ChangePageMessage(StateTransition.Quit));
        }
    }
}

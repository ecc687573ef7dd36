/*
 * Forwards installer engine apply events to the UI as messages. The constructor subscribes to the
 * context's Progress and ApplyComplete events, so an instance must exist before Apply starts the
 * engine. Each event is published on the UI thread.
 */
using Caliburn.Micro;
using Frontend.Domain;
using Frontend.Domain.Messages;

namespace Frontend.Services
{
    public class BurnApplier
    {
        private readonly IBurnContext _context;
        private readonly IEventAggregator _events;

        public BurnApplier(IBurnContext context, IEventAggregator events)
        {
            _context = context;
            _events = events;

            _context.Progress += ContextProgress;
            _context.ApplyComplete += ContextApplyComplete;
        }

        public void Apply()
        {
            _context.Engine.Apply(System.IntPtr.Zero);
        }

        private void ContextApplyComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs e)
        {
            // A negative status is reported as an Error result with the code in its text; for
            // example, status -5 yields "completed with error code -5.". Restart is not passed on
            // in that case.
            if (e.Status >= 0)
            {
                _events.PublishOnUIThread(new BurnDoneMessage { Result = e.Result, Status = e.Status, Restart = e.Restart });
            }
            else
            {
                _events.PublishOnUIThread(new BurnDoneMessage
                {
                    Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Error, ErrorMessage = string.Format("Installation apply phase completed with error code {0}.", e.Status)
                });
            }
        }

        private void ContextProgress(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ProgressEventArgs e)
        {
            _events.PublishOnUIThread(new BurnProgressMessage { Progress = e.OverallPercentage });
        }
    }
}

/*
 * Runs detection on a worker thread and turns its result into the wizard's action and its first
 * page change. Later, when a BurnStartMessage arrives, it asks Burn's engine to plan. The
 * PlanComplete handler then either reports a failed plan as a BurnDoneMessage or hands over to the
 * applier. Messages to the pages are published on the UI thread because detection runs off it.
 * CurrentInstallerGuideAction and IsUpdate are set by detection and read by the pages afterwards.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Domain;
using Frontend.Domain.Manifest;
using Frontend.Domain.Messages;
using Frontend.VisualFlow;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Services
{
    /// <summary>
    /// Leads Burn: detects what is installed and decides the action, then plans and applies it
    /// when a page asks.
    /// </summary>
    public class BurnOrchestrator : IBurnOrchestrator, IHandle<BurnStartMessage>
    {
        private readonly IBurnContext _context;
        private readonly IEventAggregator _events;
        private readonly ILogger _logger;
        private readonly BurnApplier _applier;

        public BurnOrchestrator(IBurnContext context, IEventAggregator events, ILogger logger)
        {
            _context = context;
            _events = events;
            _logger = logger;
            _applier = new BurnApplier(context, events);
            // Subscribed once, here, so every plan started by a later BurnStartMessage ends in
            // OnPlanComplete.
            _context.PlanComplete += OnPlanComplete;
            // Registers Handle(BurnStartMessage); without this no page could start planning.
            _events.Subscribe(this);
        }

        public InstallerGuideActions CurrentInstallerGuideAction { get; set; }

        public bool IsUpdate { get; private set; }

        public void StartDetection()
        {
            // The caller returns at once; Detect reports its results only through published
            // messages.
            Task.Run(() => Detect());
        }

        /// <summary>
        /// Detects; then the start page learns the action, and the page of an uninstall, an
        /// installed or an older bundle follows. A failed detection leads to the error page.
        /// </summary>
        private void Detect()
        {
            DetectionResult result = new BurnDetector(_context).Detect(BundleManifest.Load());
            // The action of Burn's command comes first, so that a failed detection shows its text.
            CurrentInstallerGuideAction = _context.Command.Action == LaunchAction.Uninstall ? InstallerGuideActions.Uninstall : InstallerGuideActions.Install;
            // A negative status is a failure; it becomes the exit code that Burn quits with.
            if (result.Status < 0)
            {
                _logger.Write(Frontend.Diagnostics.LogLevel.Error, "Detection failed with status {0}.", result.Status);
                _context.ExitCode = result.Status;
                _events.PublishOnUIThread(new SetStateMessage("GENERIC ERROR"));
                return;
            }

            // Stays null for a fresh install, so only BurnInitializedMessage is sent and the page
            // does not change.
            StateTransition? transition = null;
            // An uninstall command takes precedence over any detected version.
            if (CurrentInstallerGuideAction == InstallerGuideActions.Uninstall)
            {
                transition = StateTransition.ConfirmUninstall;
            }
            else if (result.InstalledVersion != null)
            {
                // A detected installed version makes this an update, which still maps to Burn's
                // Install action.
                IsUpdate = true;
                CurrentInstallerGuideAction = InstallerGuideActions.Update;
                transition = StateTransition.Update;
            }
            else if (result.Installed)
            {
                transition = StateTransition.AlreadyInstalled;
            }

            _logger.Write(Frontend.Diagnostics.LogLevel.Information, "Detected {0} of {1} packages installed; the action is {2}.",
                result.InstalledCount, result.PackageCount, CurrentInstallerGuideAction);
            _events.PublishOnUIThread(new BurnInitializedMessage());
            if (transition.HasValue)
            {
                _events.PublishOnUIThread(new ChangePageMessage(transition.Value));
            }
        }

        public void Handle(BurnStartMessage message)
        {
            _context.Engine.Plan(message.Action);
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // A failed plan never reaches the applier; the pages get a BurnDoneMessage with
            // Result.Error instead.
            if (e.Status < 0)
            {
                _context.ExitCode = e.Status;
                _events.PublishOnUIThread(new BurnDoneMessage
                {
                    Result = Result.Error, Status = e.Status, ErrorMessage = string.Format("Planning failed with error code {0}.", e.Status)
                });
                return;
            }

            // Published before the apply starts.
            _events.PublishOnUIThread(new PlanCompletedMessage());
            _applier.Apply();
        }
    }
}

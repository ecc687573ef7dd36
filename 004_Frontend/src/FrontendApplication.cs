using System.Windows;
using Caliburn.Micro;
using Frontend;
using Frontend.Diagnostics;
using Frontend.Domain.Messages;
using Frontend.Services;
using Frontend.ViewModels;
using Frontend.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(FrontendApplication))]

namespace Frontend
{
    /// <summary>
    /// The bootstrapper application that Burn loads: the wizard, and the context that its services
    /// lead Burn through.
    /// </summary>
    public class FrontendApplication : BootstrapperApplication, IBurnContext
    {
        public FrontendApplication()
        {
            ApplyComplete += (sender, e) => ExitCode = e.Status;
        }

        public int ExitCode { get; set; }

        /// <summary>
        /// Set by the bundle's numeric variable SkipConfigurationFlow.
        /// </summary>
        public bool SkipConfigurationFlow
        {
            get { return Engine.NumericVariables.Contains("SkipConfigurationFlow") && Engine.NumericVariables["SkipConfigurationFlow"] != 0; }
        }

        /// <summary>
        /// Shows the wizard on this thread and runs its dispatcher until its window closes; then
        /// Burn quits with the status of the apply, or of the step that failed.
        /// </summary>
        protected override void Run()
        {
            Execute.InitializeWithDispatcher();
            var application = new Application();
            var events = new EventAggregator();
            var logger = new BurnLogger(Engine);
            var appOrchestrator = new AppOrchestrator(application, this, logger);
            var burnOrchestrator = new BurnOrchestrator(this, events, logger);
            var shell = new ShellViewModel(events, appOrchestrator, new ViewModelProvider(events, appOrchestrator, burnOrchestrator), burnOrchestrator);

            var window = new ShellView { DataContext = shell };
            application.MainWindow = window;
            window.Show();
            ((IActivate)shell).Activate();
            events.PublishOnUIThread(new SetStateMessage("START"));
            burnOrchestrator.StartDetection();
            application.Run();

            Engine.Quit(ExitCode);
        }
    }
}

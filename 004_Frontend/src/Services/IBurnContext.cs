using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Services
{
    /// <summary>
    /// The bootstrapper application as the services see it: Burn's engine and its events.
    /// </summary>
    public interface IBurnContext
    {
        Engine Engine { get; }

        Command Command { get; }

        /// <summary>Whether the wizard ends after an install instead of starting the configuration flow.</summary>
        bool SkipConfigurationFlow { get; }

        event EventHandler<DetectBeginEventArgs> DetectBegin;

        event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

        event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        event EventHandler<DetectCompleteEventArgs> DetectComplete;

        event EventHandler<PlanCompleteEventArgs> PlanComplete;

        event EventHandler<ProgressEventArgs> Progress;

        event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
    }

    /// <summary>
    /// What the wizard asks of the program around it.
    /// </summary>
    public interface IAppOrchestrator
    {
        void InitializeMainWindow();

        void OpenEulaLink();

        void OpenSupportLink();

        void Quit();

        void StartConfigurationFlow();
    }

    /// <summary>
    /// What the wizard asks of Burn.
    /// </summary>
    public interface IBurnOrchestrator
    {
        Frontend.Domain.InstallerGuideActions CurrentInstallerGuideAction { get; set; }

        /// <summary>Whether an older bundle is installed, which this one updates.</summary>
        bool IsUpdate { get; }

        /// <summary>Detects what is installed, on a thread of its own.</summary>
        void StartDetection();
    }

    /// <summary>
    /// Creates the view model of a page.
    /// </summary>
    public interface IViewModelProvider
    {
        object GetView(Type viewModelType);
    }

    /// <summary>
    /// The view model of the wizard's window.
    /// </summary>
    public interface IShell
    {
    }
}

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

        /// <summary>The status that Burn quits with: the apply's, or that of the step that failed.</summary>
        int ExitCode { get; set; }

        event EventHandler<DetectBeginEventArgs> DetectBegin;

        event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

        event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        event EventHandler<DetectCompleteEventArgs> DetectComplete;

        event EventHandler<PlanCompleteEventArgs> PlanComplete;

        event EventHandler<ProgressEventArgs> Progress;

        event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
    }
}

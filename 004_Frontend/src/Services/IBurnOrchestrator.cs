namespace Frontend.Services
{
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
}

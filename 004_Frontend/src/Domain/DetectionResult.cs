using System;
using Frontend.Domain.Manifest;

namespace Frontend.Domain
{
    /// <summary>
    /// What Burn detected: the bundle, its packages and a related bundle.
    /// </summary>
    public class DetectionResult
    {
        /// <summary>The status of the detection; negative for a failure, -1 when it timed out.</summary>
        public int Status { get; set; }

        /// <summary>Whether this bundle is installed.</summary>
        public bool Installed { get; set; }

        public int PackageCount { get; set; }

        public int InstalledCount { get; set; }

        /// <summary>The version of an older bundle that this one upgrades, or null.</summary>
        public Version InstalledVersion { get; set; }

        /// <summary>The bundle's packages, with the states that Burn detected.</summary>
        public BundleManifest Manifest { get; set; }
    }
}

/*
 * Collects the results of a Burn detection pass from the context's detect events, then signals a
 * wait handle when detection completes. The constructor subscribes to all four events, so the
 * object must exist before detection starts. The handlers fill the properties as events arrive,
 * and a waiting thread reads them once Handle is set. Dispose unsubscribes and releases the
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Frontend.Services;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Domain
{
    /// <summary>
    /// Gathers Burn's detect events until detection completes, when <see cref="Handle"/> is set.
    /// </summary>
    public sealed class BurnDetectorSentinel : IDisposable
    {
        private readonly IBurnContext _context;
        private readonly ManualResetEvent _handle = new ManualResetEvent(false);
        /// <summary>
        /// Keyed by package id, so a package reported twice keeps only its last state.
        /// </summary>
        private readonly Dictionary<string, PackageState> _packages = new Dictionary<string, PackageState>();

        public BurnDetectorSentinel(IBurnContext context)
        {
            _context = context;
            _context.DetectBegin += OnDetectBegin;
            _context.DetectRelatedBundle += OnDetectRelatedBundle;
            _context.DetectPackageComplete += OnDetectPackageComplete;
            _context.DetectComplete += OnDetectComplete;
        }

        public WaitHandle Handle
        {
            get { return _handle; }
        }

        public int Status { get; private set; }

        public bool Installed { get; private set; }

        public int PackageCount { get; private set; }

        public Version InstalledVersion { get; private set; }

        /// <summary>The detected state of each package, by package id.</summary>
        public IDictionary<string, PackageState> Packages
        {
            get { return _packages; }
        }

        private void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            Installed = e.Installed;
            PackageCount = e.PackageCount;
        }

        private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // Only major-upgrade bundles set the version. If several are reported the last one
            // wins, and if none are it stays null.
            if (e.Operation == RelatedOperation.MajorUpgrade)
            {
                InstalledVersion = e.Version;
            }
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            _packages[e.PackageId] = e.State;
        }

        private void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Status is written before Set, so a thread released by the handle reads the final
            // status.
            Status = e.Status;
            _handle.Set();
        }

        public void Dispose()
        {
            _context.DetectBegin -= OnDetectBegin;
            _context.DetectRelatedBundle -= OnDetectRelatedBundle;
            _context.DetectPackageComplete -= OnDetectPackageComplete;
            _context.DetectComplete -= OnDetectComplete;
            // The handle is disposed here, so Handle must not be waited on after Dispose.
            _handle.Dispose();
        }
    }
}

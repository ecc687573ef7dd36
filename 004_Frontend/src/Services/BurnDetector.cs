/*
 * Runs the installer engine's detection synchronously and gathers its results. A sentinel collects
 * the engine's detection events and signals its handle when they are complete. Detect waits on
 * that handle, then copies the status, counts and version into a DetectionResult. It also writes
 * each detected package state onto the matching package of the given manifest.
 */
using System;
using System.Linq;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Frontend.Domain;
using Frontend.Domain.Manifest;
using Frontend.Diagnostics;
using Frontend.Helpers;
using Frontend.ViewModels;

namespace Frontend.Services
{
    public sealed class BurnDetector
    {
        private const int detectTimeoutMs = 10000;
        private readonly IBurnContext _context;

        public BurnDetector(IBurnContext context)
        {
            _context = context;
        }

        public DetectionResult Detect(BundleManifest manifest)
        {
            // The sentinel exists before Engine.Detect runs, so no event is missed, and it is
            // disposed on both the success and timeout paths.
            using (var sentinel = new BurnDetectorSentinel(_context))
            {
                _context.Engine.Detect();

                if (sentinel.Handle.WaitOne(detectTimeoutMs)) // Waiting for up to 10sec to have the package states updated.
                {
                    var detectionResult = new DetectionResult();
                    detectionResult.Status = sentinel.Status;
                    detectionResult.Installed = sentinel.Installed;
                    detectionResult.PackageCount = sentinel.PackageCount;
                    detectionResult.Manifest = manifest;
                    foreach (var package in sentinel.Packages)
                    {
                        // Manifest packages are changed in place; detected packages with no
                        // manifest entry are ignored.
                        var bundlePackage = manifest.Packages.FirstOrDefault(x => x.Package == package.Key);
                        if (bundlePackage != null)
                        {
                            bundlePackage.State = package.Value;
                        }
                    }

                    detectionResult.InstalledCount = sentinel.Packages.Count(x => x.Value == PackageState.Present);
                    detectionResult.InstalledVersion = sentinel.InstalledVersion;

                    return detectionResult;
                }
                // On timeout only Status is set, to -1, and the manifest is left untouched.
                return new DetectionResult { Status = -1 };
            }
        }
    }
}

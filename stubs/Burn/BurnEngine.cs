// Stand-in for the Burn engine, the installer host program that loads the bootstrapper application,
// which can't be had here. It answers Detect, Plan and Apply by calling the bootstrapper application
// back in Burn's order, on a thread of its own, with the package states, progress and results it was
// given; it keeps its numeric variables and logs what it is told. The bundle counts as installed when
// all its packages are present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public sealed class BurnEngine : IBootstrapperEngine
    {
        private const int NotFound = unchecked((int)0x80070490);

        private readonly Dictionary<string, long> _variables = new Dictionary<string, long>();
        private readonly ManualResetEventSlim _quit = new ManualResetEventSlim();

        /// <param name="packages">The bundle's packages and the states that detection finds them in.</param>
        public BurnEngine(IDictionary<string, PackageState> packages)
        {
            Packages = packages;
            Log = new List<string>();
            Progress = new[] { 0, 50, 100 };
            DetectCompletes = true;
        }

        public IBootstrapperApplication Application { get; set; }

        public IDictionary<string, PackageState> Packages { get; private set; }

        /// <summary>Whether this bundle is installed: all its packages are present.</summary>
        public bool Installed
        {
            get { return Packages.Values.All(state => state == PackageState.Present); }
        }

        /// <summary>An older bundle that this one upgrades, or null.</summary>
        public Version UpgradedBundleVersion { get; set; }

        /// <summary>Whether detection completes; a hung engine never completes it.</summary>
        public bool DetectCompletes { get; set; }

        public int PlanStatus { get; set; }

        /// <summary>The overall percentages that the apply reports.</summary>
        public int[] Progress { get; set; }

        public int ApplyStatus { get; set; }

        public ApplyRestart ApplyRestart { get; set; }

        public List<string> Log { get; private set; }

        public int? ExitCode { get; private set; }

        /// <summary>
        /// Writes the bootstrapper application data file with the packages beside the application's
        /// assembly, as Burn does.
        /// </summary>
        public void WriteApplicationData(Assembly applicationAssembly)
        {
            XNamespace data = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";
            new XDocument(new XElement(data + "BootstrapperApplicationData",
                Packages.Keys.Select(id => new XElement(data + "WixPackageProperties", new XAttribute("Package", id), new XAttribute("DisplayName", id)))))
                .Save(Path.Combine(Path.GetDirectoryName(applicationAssembly.Location), "BootstrapperApplicationData.xml"));
        }

        /// <summary>
        /// A command line of Burn that asks for the action.
        /// </summary>
        public static Command CommandFor(LaunchAction action)
        {
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, action);
            return (Command)command;
        }

        /// <summary>
        /// Waits until the application asks Burn to quit.
        /// </summary>
        public bool WaitForQuit(TimeSpan timeout)
        {
            return _quit.Wait(timeout);
        }

        public void Detect(IntPtr hwndParent)
        {
            Task.Run(() =>
            {
                Application.OnDetectBegin(Installed, Packages.Count);
                if (UpgradedBundleVersion != null)
                {
                    Application.OnDetectRelatedBundle("{older-bundle}", RelationType.Upgrade, "", true, Engine.VersionToLong(UpgradedBundleVersion), RelatedOperation.MajorUpgrade);
                }

                foreach (var package in Packages)
                {
                    Application.OnDetectPackageBegin(package.Key);
                    Application.OnDetectPackageComplete(package.Key, 0, package.Value);
                }

                if (DetectCompletes)
                {
                    Application.OnDetectComplete(0);
                }
            });
        }

        public void Plan(LaunchAction action)
        {
            ((IBootstrapperEngine)this).Log(LogLevel.Standard, "Plan " + action);
            Task.Run(() =>
            {
                Application.OnPlanBegin(Packages.Count);
                Application.OnPlanComplete(PlanStatus);
            });
        }

        public void Apply(IntPtr hwndParent)
        {
            Task.Run(() =>
            {
                Application.OnApplyBegin();
                foreach (int percentage in Progress)
                {
                    Application.OnProgress(percentage, percentage);
                }

                Application.OnApplyComplete(ApplyStatus, ApplyRestart);
            });
        }

        public void Quit(int dwExitCode)
        {
            ExitCode = dwExitCode;
            _quit.Set();
        }

        void IBootstrapperEngine.Log(LogLevel level, string wzMessage)
        {
            lock (Log)
            {
                Log.Add(level + ": " + wzMessage);
            }
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            _variables[wzVariable] = llValue;
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            return _variables.TryGetValue(wzVariable, out pllValue) ? 0 : NotFound;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            throw new NotSupportedException();
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            throw new NotSupportedException();
        }

        public void SetVariableVersion(string wzVariable, long qwValue)
        {
            throw new NotSupportedException();
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            throw new NotSupportedException();
        }

        public void GetPackageCount(out int pcPackages)
        {
            throw new NotSupportedException();
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            throw new NotSupportedException();
        }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            throw new NotSupportedException();
        }

        public void EvaluateCondition(string wzCondition, out bool pf)
        {
            throw new NotSupportedException();
        }

        public void CloseSplashScreen()
        {
        }

        public int Elevate(IntPtr hwndParent)
        {
            throw new NotSupportedException();
        }

        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout)
        {
            throw new NotSupportedException();
        }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult)
        {
            throw new NotSupportedException();
        }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult)
        {
            throw new NotSupportedException();
        }

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
        {
            throw new NotSupportedException();
        }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
            throw new NotSupportedException();
        }

        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash)
        {
            throw new NotSupportedException();
        }
    }
}

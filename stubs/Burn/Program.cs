// Stand-in for the part of the Burn engine that starts the bootstrapper application: it creates the
// application through BootstrapperCore's factory, with the configuration beside it naming the
// Frontend assembly, starts it, and ends when the application asks Burn to quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the bundle's packages as ID=STATE (a PackageState), numeric bundle variables as
        /// NAME=NUMBER, /older=VERSION for an older bundle that this one upgrades, and /uninstall
        /// for Burn's uninstall command.
        /// </summary>
        public static int Main(string[] args)
        {
            var engine = new BurnEngine(new Dictionary<string, PackageState>());
            foreach (string[] pair in args.Where(arg => arg.Contains("=")).Select(arg => arg.Split('=')))
            {
                long number;
                if (pair[0] == "/older")
                {
                    engine.UpgradedBundleVersion = new Version(pair[1]);
                }
                else if (long.TryParse(pair[1], out number))
                {
                    engine.SetVariableNumeric(pair[0], number);
                }
                else
                {
                    engine.Packages.Add(pair[0], (PackageState)Enum.Parse(typeof(PackageState), pair[1]));
                }
            }

            Command command = BurnEngine.CommandFor(args.Contains("/uninstall") ? LaunchAction.Uninstall : LaunchAction.Install);

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                Console.Error.WriteLine("The bootstrapper application stopped: " + ((Exception)e.ExceptionObject).Message);
                Environment.Exit(1);
            };

            IBootstrapperApplication application = new BootstrapperApplicationFactory().Create(engine, ref command);
            engine.Application = application;
            engine.WriteApplicationData(application.GetType().Assembly);
            application.OnStartup();
            engine.WaitForQuit(Timeout.InfiniteTimeSpan);
            engine.Log.ForEach(Console.WriteLine);
            return engine.ExitCode.Value;
        }
    }
}

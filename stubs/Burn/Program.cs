// Stand-in for the part of the Burn engine that starts the bootstrapper application: it creates the
// application through BootstrapperCore's factory, with the configuration beside it naming the
// Frontend assembly, starts it, and ends when the application asks Burn to quit.
using System;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Burn
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the bundle's packages as ID=STATE (a PackageState), and /uninstall for Burn's
        /// uninstall command.
        /// </summary>
        public static int Main(string[] args)
        {
            var engine = new BurnEngine(args.Where(arg => arg.Contains("="))
                .ToDictionary(arg => arg.Split('=')[0], arg => (PackageState)Enum.Parse(typeof(PackageState), arg.Split('=')[1])));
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
            engine.WaitForQuit(TimeSpan.FromMilliseconds(-1));
            engine.Log.ForEach(Console.WriteLine);
            return engine.ExitCode.Value;
        }
    }
}

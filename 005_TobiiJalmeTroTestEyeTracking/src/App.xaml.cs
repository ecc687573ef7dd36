/*
 * Starts the eye tracking test as a single-instance WPF application and ends the process with a
 * ConfigurationResult exit code. Main runs RunApplication, which reads settings, sets the culture,
 * starts logging and the client environment, builds the App, the shared context and the
 * TestEyeTrackingModel, then blocks in app.Run. OnStartup enables the connection, and the
 * Connected state starts the model. The model's Done event, a failed connection or an incompatible
 * server version all lead to CloseApplication. State sits in static fields so the static startup
 * path and the instance handlers share one context and model, which OnExit disposes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Configuration.Common;
using Tobii.JalmeTro.Configuration.Common.EyePositioning;
using Tobii.JalmeTro.Configuration.Common.Logging;
using Tobii.JalmeTro.Configuration.Common.Presentation;
using Tobii.JalmeTro.Configuration.Common.Settings;
using Tobii.JalmeTro.ExportedConfigContract;

namespace Tobii.JalmeTro.TestEyeTracking
{
    public class App : Application
    {
        private static readonly Type _self = typeof(App);

        /// <summary>
        /// Key handed to SingleInstanceGuard; a second process using the same key gets false from
        /// TryRegisterNewInstance and returns without starting anything.
        /// </summary>
        private const string AppInstanceGuid = "1863ABC3-E6A6-44F7-B6E8-13DD0C4C44A1";

        private static SingleInstanceGuard _singleInstanceGuard;
        private static TestEyeTrackingModel _testEyeTrackingModel;
        private static string _productVersion;
        private static Client.Environment _environment;
        private static IContext _context;

        [STAThread]
        public static void Main()
        {
            RunApplication();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            LoggingHelper.AddWpfHandler(this);
            HockeyAppHelper.Init(this, "YOUR_HOCKEYAPP_APP_ID");

            // Subscribed before EnableConnection so the first state change, such as Connecting,
            // already reaches the handler.
            _context.ConnectionStateChanged += ContextOnConnectionStateChanged;
            _context.EnableConnection();

            base.OnStartup(e);
        }

        /// <summary>
        /// Runs the model only once the server reports Connected. ConnectionFailed and either
        /// version mismatch show a message box and shut down with UnhandledException as the exit
        /// code.
        /// </summary>
        private void ContextOnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs connectionStateChangedEventArgs)
        {
            switch (connectionStateChangedEventArgs.State)
            {
                case ConnectionState.Connecting:
                    this.LogInfo("Trying to connect to server..");
                    break;

                case ConnectionState.Connected:
                    this.LogInfo("Connected to server!");
                    _testEyeTrackingModel.Run();
                    break;

                case ConnectionState.ConnectionFailed:
                    HandleError("Lost connection to server", null);
                    CloseApplication(ConfigurationResult.UnhandledException);
                    break;

                case ConnectionState.TooOldServerVersion:
                case ConnectionState.TooNewServerVersion:
                    HandleError("Can not connect to server due to incompatible versions", null);
                    CloseApplication(ConfigurationResult.UnhandledException);
                    break;
            }
        }

        /// <summary>
        /// Disposes what RunApplication created; any exception during cleanup is swallowed so that
        /// exiting is not interrupted.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                base.OnExit(e);

                // CLEAN UP ALL ACTIVITIES
                if (_context != null)
                {
                    _context.ConnectionStateChanged -= ContextOnConnectionStateChanged;
                    _context.Shutdown(1000, false);

                    _context.Dispose();
                    // The environment is disposed inside the same null check as the context, right
                    // after it.
                    _environment.Dispose();
                }

                if (_testEyeTrackingModel != null)
                {
                    _testEyeTrackingModel.Dispose();
                }

                DisposeLogging();
            }
            catch
            {
                // Ignore all errors when closing
            }
        }

        private static void InitializeLogging()
        {
            try
            {
                LoggingHelper.Init(HandleUnhandledException);

                _self.LogInfo("******************************* Starting Tobii TestEyeTracking **************************************");
            }
            catch
            {
                // Ignore if logging initialization fails
            }
        }

        /// <summary>
        /// Callback handed to LoggingHelper.Init; shows the exception message, or a generic text
        /// when the exception is null.
        /// </summary>
        private static void HandleUnhandledException(Exception e)
        {
            if (e != null)
            {
                MessageBox.Show("Tobii.TestEyeTracking Application Unhandled exception. \n" + e.Message);
            }
            else
            {
                MessageBox.Show("Tobii.TestEyeTracking Application Unhandled exception with no exception information");
            }
        }

        /// <summary>
        /// Logs the message, with the exception when one is given, then shows it. The exception
        /// text is added only to the dialog, so with a null exception the dialog shows just "Lost
        /// connection to server".
        /// </summary>
        private static void HandleError(string message, Exception e)
        {
            if (e != null)
            {
                _self.LogError(message, e);
                message = message + " \n" + e.Message;
            }
            else
            {
                _self.LogError(message);
            }

            MessageBox.Show(message);
        }

        /// <summary>
        /// Does all startup work only when this process wins the single-instance registration; the
        /// guard is disposed when app.Run returns or on the early return after a model failure.
        /// </summary>
        private static void RunApplication()
        {
            using (_singleInstanceGuard = new SingleInstanceGuard(AppInstanceGuid))
            {
                if (_singleInstanceGuard.TryRegisterNewInstance())
                {
                    SettingsStorageHandler.ReadSettingsFromFile(SettingsStore.Instance);

                    string cultureInfo = SettingsStore.Instance.GetValueOrDefault<string>(CommonSettings.CultureInfo);
                    if (!String.IsNullOrWhiteSpace(cultureInfo))
                    {
                        // Only a non-blank setting overrides the UI culture; otherwise the
                        // operating system's UI culture stays in place.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureInfo);
                    }

                    // Both defaults copy the UI culture, so with a setting of sv-SE, threads
                    // created later use sv-SE for formatting as well as for resources.
                    CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                    InitializeLogging();
                    GetProductVersion();

                    _self.LogInfo("Start Tobii TestEyeTracking Application version " + _productVersion);
                    _environment = Client.Environment.Initialize(LogHelper.LogFromContext);

                    var app = new App();
                    // With explicit shutdown, closing the test window does not end the process;
                    // only the Shutdown call in CloseApplication does.
                    app.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                    _context = new Context(true);

                    WindowPresenter.Initialize(new DefWindowPresenter());

                    try
                    {
                        // Built after new App() because TestTrackingAgentFactory reads
                        // Application.Current.Dispatcher in its constructor.
                        _testEyeTrackingModel = new TestEyeTrackingModel(
                            new ApplicationDispatcherInvoker(),
                            _context,
                            new TestTrackingAgentFactory(),
                            new EyesPositioningParametersCalculator());

                        _testEyeTrackingModel.Done += (sender, e) =>
                        {
                            CloseApplication(e.ConfigurationResult);
                        };
                    }
                    catch (Exception e)
                    {
                        //The test agent couldn't start. Nothing to worry about, just exit app
                        _self.LogError("Tobii.TestEyeTracking failed creating TestEyeTrackingModel" + e);
                        // Returning here skips app.Run, and ExitCode already holds
                        // TestEyeTrackingFailed.
                        CloseApplication(ConfigurationResult.TestEyeTrackingFailed);
                        return;
                    }

                    // A signal from a second process is marshalled onto the UI thread, where the
                    // main window, if one is shown, is brought to the front.
                    _singleInstanceGuard.ExistingInstanceWasSignaledFromAnotherProcess +=
                        (s, e) => app.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                _self.LogInfo("Tobii.TestEyeTracking instance already active. Switch to existing instance.");
                                if (Current != null && Current.MainWindow != null)
                                {
                                    Current.MainWindow.Activate();
                                }
                            }));

                    app.Run();
                }
            }
        }

        private static void DisposeLogging()
        {
        }

        private static void GetProductVersion()
        {
            // Tobii.JalmeTro.Configuration.dll does not have same version numbers as parent product
            // Should only use major.minor.patch part for code updater to work
            try
            {
                var productVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                _productVersion = string.Format(CultureInfo.CurrentCulture, "{0}.{1}.{2}", productVersion.FileMajorPart, productVersion.FileMinorPart, productVersion.FileBuildPart);
            }
            catch (Exception)
            {
                _productVersion = "N/A";
            }
        }

        private static void CloseApplication(ConfigurationResult errorCode)
        {
            // ExitCode is set first so the result still reaches the process exit when no
            // Application exists; otherwise Shutdown passes the same code.
            System.Environment.ExitCode = (int)errorCode;

            if (Current != null)
            {
                Current.Shutdown((int)errorCode);
            }
        }
    }
}

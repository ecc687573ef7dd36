/*
 * Drives the installer window and the hand-off after installation. InitializeMainWindow makes the
 * main window fixed-size, borderless and centred, and tries to start a JalmeTro host agent.
 * StartConfigurationFlow later reuses that host, or creates one, through ConnectEt. ConnectEt
 * subscribes to connection changes and blocks until the first change or a timeout. After that, a
 * background task signals a named system-wide wait handle and then quits on the UI thread. The
 * license and support actions open external targets through the shell, and Quit either closes the
 * main window or shuts the application down.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Frontend.Diagnostics;
using Frontend.Helpers;
using Tobii.JalmeTro;
using Tobii.JalmeTro.Client;
using Tobii.JalmeTro.Framework;

namespace Frontend.Services
{
    /// <summary>
    /// Owns the main window, the JalmeTro host and connection, opening the license document and support
    /// page, launching the configuration flow, and quitting.
    /// </summary>
    public class AppOrchestrator : IAppOrchestrator
    {
        /// <summary>
        /// Used only by Quit, as the fallback when InitializeMainWindow has not captured a main
        /// window.
        /// </summary>
        private Application _application;
        private Window _mainWindow;
        /// <summary>
        /// Created in InitializeMainWindow, or on demand in ConnectEt when it is still null.
        /// </summary>
        private Host _jalmeTroHost;
        private IBurnContext _burnContext;
        private Tobii.JalmeTro.Client.IContext _jalmeTroContext;
        /// <summary>
        /// _connectionState and _contextEvent are shared between the connection-change handler,
        /// which writes the state and then signals, and ConnectEt, which waits for the signal and
        /// then reads the state.
        /// </summary>
        private ConnectionState _connectionState;
        private readonly AutoResetEvent _contextEvent;
        private ILogger _logger;
        /// <summary>
        /// Its string form is the name of a system-wide wait handle that StartConfigurationFlow
        /// opens by name and signals, so it must match whatever creates that handle.
        /// </summary>
        private static readonly Guid OpenTrayPanelGuid = new Guid("DE0B5195-D2EA-41AC-9CD8-BE3067676611");

        public AppOrchestrator(Application application, IBurnContext burnContext, ILogger logger)
        {
            _application = application;
            _burnContext = burnContext;
            _logger = logger;
            // Starts unsignaled, so ConnectEt blocks until a connection change arrives; as an
            // auto-reset event, each Set releases one wait.
            _contextEvent = new AutoResetEvent(false);
        }

        public void InitializeMainWindow()
        {
            // Reads the window from Application.Current, not from the injected application.
            _mainWindow = Application.Current.MainWindow;
            _mainWindow.WindowState = WindowState.Normal;
            _mainWindow.WindowStyle = WindowStyle.None;
            _mainWindow.ResizeMode = ResizeMode.NoResize;
            _mainWindow.ShowInTaskbar = true; 
            _mainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // A failure to start the JalmeTro agent is only logged, so the wizard can still run
            // without the eye-tracking runtime.
            try
            {
                _jalmeTroHost = new Host();
                _jalmeTroHost.InitializeWpfAgent();
            }
            catch (Exception exception)
            {
                _logger.Write(LogLevel.Error, exception.ToString());
            }
        }

        public void OpenEulaLink()
        {
            // Lookup runs from the most specific name to the least and stops at the first file
            // found. For a UI culture of fr-CA it tries the name suffixed .fr-CA, then .fr, then
            // no suffix, and it only logs an error if none exists.
            var cultureInfo = CultureInfo.CurrentUICulture;
            if (!TryOpenEulaLinkWithLanguageTag(string.Format(".{0}", cultureInfo.IetfLanguageTag)) &&
                !TryOpenEulaLinkWithLanguageTag(string.Format(".{0}", cultureInfo.TwoLetterISOLanguageName)) &&
                !TryOpenEulaLinkWithLanguageTag(""))
            {
                _logger.Write(LogLevel.Error, "Could not open the EULA document.");
            }
        }

        private bool TryOpenEulaLinkWithLanguageTag(string eulaLanguageTag)
        {
            // The document is looked for next to the executing assembly. If that directory is
            // null, an empty base makes Path.Combine return the bare file name, which is resolved
            // against the current directory.
            var assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (assemblyLocation == null)
            {
                assemblyLocation = "";
            }
            string documentName = string.Format("Tobii Eye Tracking Core SW End-User License Agreement{0}.rtf", 
                eulaLanguageTag);
            var eula = Path.Combine(assemblyLocation, documentName);

            if (!File.Exists(eula))
                return false;

            // Starting the .rtf path through the shell opens it in the application associated with
            // that extension.
            Process.Start(new ProcessStartInfo(eula));
            return true;
        }

        public void OpenSupportLink()
        {
            Process.Start(new ProcessStartInfo(SupportLinkHelper.GetSupportLink()));
        }

        public void Quit()
        {
            // Closing the captured main window is preferred; an explicit Shutdown is used only
            // when no window was captured.
            if (_mainWindow == null) _application.Shutdown();
            else _mainWindow.Close();
        }

        public void StartConfigurationFlow()
        {
            // When the bundle asks to skip the configuration flow, the app quits at once without
            // connecting.
            if (_burnContext.SkipConfigurationFlow)
            {
                Quit();
                return;
            }

            _logger.Write(LogLevel.Information, "Waiting for the engine to initialize...");

            // Connect ET.
            ConnectEt();

            // ConnectEt has already blocked this thread for up to five seconds, and the launch
            // goes ahead whatever connection state it returned.
            _logger.Write(LogLevel.Information, "Initialized. Preparing to launch the configuration flow.");

            // Launch the configuration flow.
            Task.Run(() =>
            {
                // The task polls every 500 ms until the named wait handle exists, then signals it
                // once, releases its own handle and leaves the loop. While the handle is absent,
                // the loop keeps polling.
                var performingTask = false;

                try
                {
                    while (!performingTask)
                    {
                        EventWaitHandle autoResetEvent;
                        if (EventWaitHandle.TryOpenExisting(OpenTrayPanelGuid.ToString(), out autoResetEvent))
                        {
                            try
                            {
                                autoResetEvent.Set();
                            }
                            finally
                            {
                                autoResetEvent.Dispose();
                            }
                            performingTask = true;
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
                catch (ArgumentException argumentException)
                {
                    // Each of these exceptions from opening or signalling the handle is logged,
                    // then falls through to the same completion log and Quit as a successful
                    // signal.
                    _logger.Write(LogLevel.Error, "Failed to start a configuration flow, argument is invalid (?!): {0}",
                        argumentException.Message);
                }
                catch (IOException ioException)
                {
                    _logger.Write(LogLevel.Error, "Failed to start a configuration flow, Win32 error: {0}",
                        ioException.Message);
                }
                catch (UnauthorizedAccessException unauthorizedAccessException)
                {
                    _logger.Write(LogLevel.Error,
                        "Failed to start a configuration flow, the installer does not have the desired security access somehow: {0}",
                        unauthorizedAccessException.Message);
                }

                _logger.Write(LogLevel.Information, "Configuration flow launch completed.");

                // Quit touches the window, so it is marshalled back to the UI thread from this
                // background task.
                Execute.OnUIThreadAsync(Quit);
            });
        }

        /// <summary>
        /// Runs whenever the JalmeTro connection state changes. It stores the new state before
        /// releasing ConnectEt, so the waiting side reads the new value.
        /// </summary>
        private void ContextOnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            _connectionState = e.State;
            _contextEvent.Set();
        }

        public ConnectionState ConnectEt()
        {
            // Reuses the host from InitializeMainWindow when one exists.
            _jalmeTroHost = _jalmeTroHost ?? new Host();
            _jalmeTroContext = _jalmeTroHost.Context;
            // The handler is attached before the handshake command is sent, so a state change
            // caused by that command is not missed.
            _jalmeTroContext.ConnectionStateChanged += ContextOnConnectionStateChanged;

            // The command is not awaited; its effect is observed only through the connection-state
            // event.
            _jalmeTroContext.CreateCommand(CommandType.HandshakeSuspend).ExecuteAsync();

            // Waits up to 5000 ms for a signal. On timeout the result is Disconnected, whatever
            // _connectionState holds.
            return _contextEvent.WaitOne(5000) ? _connectionState : ConnectionState.Disconnected;
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace Tobii.JalmeTro.Configuration.Common.Logging
{
    /// <summary>
    /// Sets up the log of the program, a file in the temporary folder named after the process, and
    /// the handling of unhandled exceptions.
    /// </summary>
    public static class LoggingHelper
    {
        private static Action<Exception> _unhandledExceptionHandler;

        public static string LogFilePath
        {
            get { return Path.Combine(Path.GetTempPath(), Process.GetCurrentProcess().ProcessName + ".log"); }
        }

        /// <summary>
        /// Writes the trace log to the log file and hands unhandled exceptions to the handler.
        /// </summary>
        public static void Init(Action<Exception> unhandledExceptionHandler)
        {
            _unhandledExceptionHandler = unhandledExceptionHandler;
            Trace.Listeners.Add(new TextWriterTraceListener(LogFilePath));
            Trace.AutoFlush = true;
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => _unhandledExceptionHandler(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Hands the exceptions that the application's dispatcher doesn't handle to the handler given
        /// to <see cref="Init"/>.
        /// </summary>
        public static void AddWpfHandler(Application application)
        {
            application.DispatcherUnhandledException += (sender, e) =>
            {
                if (_unhandledExceptionHandler != null)
                {
                    _unhandledExceptionHandler(e.Exception);
                }
            };
        }
    }

    public static class LogHelper
    {
        /// <summary>
        /// Writes a message of the client library into the log.
        /// </summary>
        public static void LogFromContext(TraceEventType level, string scope, string message)
        {
            Trace.WriteLine(string.Format("{0} [{1}] {2}", level, scope, message));
        }
    }
}

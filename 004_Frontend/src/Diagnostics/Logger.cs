/*
 * Defines a two-level logging interface and a writer for Burn's log. The writer formats each
 * message with the invariant culture, then logs Error at Burn's error level and Information at its
 * standard level.
 */
using System.Globalization;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Frontend.Diagnostics
{
    public enum LogLevel
    {
        Error,
        Information
    }

    public interface ILogger
    {
        void Write(LogLevel level, string format, params object[] args);
    }

    /// <summary>
    /// Writes into Burn's log.
    /// </summary>
    public class BurnLogger : ILogger
    {
        private readonly Engine _engine;

        public BurnLogger(Engine engine)
        {
            _engine = engine;
        }

        public void Write(LogLevel level, string format, params object[] args)
        {
            // With no arguments the format string is written as is, so braces in a plain message
            // cannot make string.Format throw.
            string message = args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            _engine.Log(level == LogLevel.Error ? Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error : Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, message);
        }
    }
}

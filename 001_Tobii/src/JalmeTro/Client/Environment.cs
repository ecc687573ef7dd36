using System;
using System.Diagnostics;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// Receives the log messages of the native client.
	/// </summary>
	public delegate void LogHandler(TraceEventType level, string scope, string message);

	/// <summary>
	/// The process-wide setup of the native client: initialize it before the first context, dispose
	/// it after the last.
	/// </summary>
	public sealed class Environment : IDisposable
	{
		private readonly LogHandler _logHandler;

		private Environment(LogHandler logHandler)
		{
			// The native client holds only a function pointer, so the delegate is kept here.
			_logHandler = logHandler;
		}

		public static Environment Initialize(LogHandler logHandler)
		{
			InteropHelper.Validate(JalmeTro.InitializeEnvironment(logHandler));
			return new Environment(logHandler);
		}

		public void Dispose()
		{
			InteropHelper.Validate(JalmeTro.ReleaseEnvironment());
		}
	}
}

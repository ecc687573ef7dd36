using System;

namespace Tobii.JalmeTro.Client
{
	/// <summary>
	/// The state of a context's connection to the engine.
	/// </summary>
	public enum ConnectionState
	{
		Disconnected = 1,
		Connecting,
		Connected,
		ConnectionFailed,
		TooOldServerVersion,
		TooNewServerVersion
	}

	public class ConnectionStateChangedEventArgs : EventArgs
	{
		public ConnectionStateChangedEventArgs(ConnectionState state)
		{
			State = state;
		}

		public ConnectionState State { get; private set; }
	}
}

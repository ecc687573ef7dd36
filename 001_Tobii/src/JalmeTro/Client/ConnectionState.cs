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
		ServerVersionTooLow,
		ServerVersionTooHigh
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

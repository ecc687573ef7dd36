using System;
using System.Threading.Tasks;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	/// <summary>
	/// A client's connection to the engine: states, interactors, commands and the handlers of what
	/// the engine sends.
	/// </summary>
	public interface IContext : IDisposable
	{
		ConnectionState ConnectionState { get; }

		event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

		void EnableConnection();

		void Shutdown(int timeoutMilliseconds, bool logLeakedObjects);

		/// <summary>
		/// Gets a state; the task gives null when the engine holds nothing at or under the path.
		/// </summary>
		Task<StateBag> GetStateAsync(string statePath);

		Task SetStateAsync(string statePath, object value);

		void RegisterStateObserver(string statePath);

		void UnregisterStateObserver(string statePath);

		int RegisterQueryHandler(string processId, Action<Query> handler);

		int RegisterEventHandler(Action<InteractionEvent> handler);

		int RegisterNotificationHandler(Action<Notification> handler);

		void UnregisterMessageHandler(int ticket);

		Snapshot CreateSnapshot();

		Command CreateCommand(CommandType commandType);

		Command CreateActionCommand(ActionType actionType);

		void LaunchConfigurationTool(ConfigurationTool configurationTool, AsyncDataHandler completionHandler);
	}
}

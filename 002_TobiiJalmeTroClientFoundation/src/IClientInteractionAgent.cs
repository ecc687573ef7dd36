using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Defines the combination of services provided by the client implementation of the
    /// Tobii JalmeTro Interaction API framework.
    /// </summary>
    public interface IClientInteractionAgent : IInteractionAgent, IClientStateConsumer
    {
        /// <summary>
        /// Indicate that the connection state of the client has changed.
        /// </summary>
        /// <param name="state">Connection state.</param>
        void HandleConnectionStateChanged(ConnectionState state);
    }
}

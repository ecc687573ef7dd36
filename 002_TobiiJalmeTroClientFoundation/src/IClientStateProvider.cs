using System.Threading.Tasks;
using Tobii.JalmeTro.Common.PropertyBag;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Class supporting this interface can retrieve information about states in the client.
    /// </summary>
    public interface IClientStateProvider
    {
        /// <summary>
        /// Retrieves the state information from the current context.
        /// </summary>
        /// <param name="statePath">The hierarchical state path.</param>
        Task<StateBag> GetStateAsync(string statePath);
    }
}

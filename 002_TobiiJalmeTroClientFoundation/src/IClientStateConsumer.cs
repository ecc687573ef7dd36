using Tobii.JalmeTro.Common.PropertyBag;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// IClientStateConsumer.
    /// </summary>
    public interface IClientStateConsumer
    {
        /// <summary>
        /// SetStateProvider.
        /// </summary>
        /// <param name="stateProvider">StateProvider.</param>
        void SetStateProvider(IClientStateProvider stateProvider);
    }
}

using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Represents a client representation of a global interactor that is owned by the interactor system.
    /// </summary>
    public interface IGlobalInteractor : IInteractor
    {
        /// <summary>
        /// Update the enabled state of the global interactor.
        /// </summary>
        /// <param name="isEnabled">New value of the enabled state.</param>
        void SetEnabled(bool isEnabled);

        /// <summary>
        /// Update the delete state of the global interactor.
        /// </summary>
        /// <param name="isDeleted">New value of the delete state.</param>
        void SetDeleted(bool isDeleted);
    }
}

using System;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Creates and deletes global interactors.
    /// </summary>
    public interface IGlobalInteractorManager
    {
        /// <summary>
        /// Creates a global interactor using the given factory.
        /// </summary>
        /// <param name="factory">Factory that creates the interactor from an identifier.</param>
        IGlobalInteractor CreateGlobalInteractor(Func<string, IGlobalInteractor> factory);

        /// <summary>
        /// Deletes a global interactor.
        /// </summary>
        /// <param name="globalInteractor">The interactor to delete.</param>
        void DeleteGlobalInteractor(IGlobalInteractor globalInteractor);
    }
}

using System.Collections.Generic;
using System.Windows;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Represents a subset of interactors in the interactor system.
    /// </summary>
    public interface IRectBasedInteractorLocator : IInteractorLocator
    {
        /// <summary>
        /// Return the collection of interactors that overlaps a rectangle.
        /// </summary>
        /// <param name="rect">Defines the area to look for interactors.</param>
        /// <returns>A collection of found interactors.</returns>
        IEnumerable<IInteractor> FindInteractorsInRect(Rect rect);
    }
}

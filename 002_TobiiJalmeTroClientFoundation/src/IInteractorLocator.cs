using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Represents a subset of interactors in the interactor system.
    /// </summary>
    public interface IInteractorLocator
    {
        /// <summary>
        /// Gets the identifier of the interactor locator.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Invokes a query to return the identifiers of the interactors in the subset
        /// of the interactor system that match the criteria specified by the query.
        /// </summary>
        /// <param name="query">The query specifying the constraints.</param>
        /// <returns>An asynchronous operation that completes with the query result.</returns>
        Task<QueryResult> FindInteractorsAsync(IQuery query);

        /// <summary>
        /// Attempts to look up an interactor by its interactor identifier.
        /// Note that there is a good chance that the local cache doesn't have the requested
        /// interactor in it.
        /// </summary>
        /// <param name="interactor">Will be set to the interactor if found.</param>
        /// <param name="interactorId">Wanted interactor's id.</param>
        /// <returns>True if the interactor was found in the cache.</returns>
        bool TryFindInteractor(out IInteractor interactor, string interactorId);

        /// <summary>
        /// Event announcing that the local cache has been updated.
        /// </summary>
        event EventHandler<IEnumerable<IInteractor>> CacheFilled;
    }
}

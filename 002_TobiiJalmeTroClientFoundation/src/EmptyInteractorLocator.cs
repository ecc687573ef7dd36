/*
 * Null-object locator: every query completes at once with an empty QueryResult, every id lookup
 * fails, and CacheFilled subscriptions are discarded, so callers can hold a locator without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    public class EmptyInteractorLocator : IInteractorLocator
    {
        public EmptyInteractorLocator()
        {
            Id = Guid.Empty.ToString();
        }

        public Task<QueryResult> FindInteractorsAsync(IQuery query)
        {
            return Task.FromResult(new QueryResult());
        }

        public bool TryFindInteractor(out IInteractor interactor, string interactorId)
        {
            interactor = null;
            return false;
        }

        public string Id { get; private set; }

        /// <summary>
        /// The accessors are empty, so handlers added here are dropped and the event is never
        /// raised.
        /// </summary>
        event EventHandler<IEnumerable<IInteractor>> IInteractorLocator.CacheFilled
        {
            add { }
            remove { }
        }
    }
}

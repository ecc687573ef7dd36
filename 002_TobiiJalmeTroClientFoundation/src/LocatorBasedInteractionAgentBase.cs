using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Tobii.JalmeTro.Client.Net;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Foundation;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation
{
    /// <summary>
    /// Base class for interaction agents.
    /// <para>Encapsulates most of the logic for handling creation, deletion, lifetime management and locator management
    /// of global and window associated interactors. This class is sufficient for handling of window associated interactors. 
    /// To support creation of global interactors, an implementation must be written that creates the appropriate type
    /// of global interactors and manipulation of them from the client namespace.</para></summary>
    /// <inheritdoc cref="IGlobalInteractorManager" />
    /// <threadsafety static="true" instance="true" />
    public abstract class LocatorBasedInteractionAgentBase : InteractionAgentBase, IGlobalInteractorManager
    {
        /// <summary>
        /// Locator for global interactors. Its ids come from GenerateInteractorId in the base,
        /// created with the "global" prefix, so they route back here through
        /// GetLocatorIdFromInteractorId.
        /// </summary>
        private class GlobalInteractorRepository : CommonInteractorRepositoryBase
        {
            /// <summary>
            /// Keyed by interactor id. Concurrent because creation, deletion and lookups from
            /// engine events can happen on different threads.
            /// </summary>
            private readonly ConcurrentDictionary<string, IInteractor> _interactors = new ConcurrentDictionary<string, IInteractor>();

            public GlobalInteractorRepository() :
                base("global")
            {
            }

            /// <summary>
            /// The factory receives the generated id and must build an interactor with that same
            /// id. AddInteractor keys by interactor.Id, so a different id would make the interactor
            /// unfindable by the generated one.
            /// </summary>
            public IGlobalInteractor CreateInteractor(Func<string, IGlobalInteractor> factory)
            {
                string interactorId = GenerateInteractorId();
                IGlobalInteractor interactor = factory(interactorId);
                AddInteractor(interactor);
                return interactor;
            }

            /// <summary>
            /// This is a live view over the concurrent dictionary. Enumerating it while interactors
            /// are added or removed does not throw.
            /// </summary>
            public IEnumerable<IInteractor> Interactors { get { return _interactors.Values; } }

            public void AddInteractor(IInteractor interactor)
            {
                // A duplicate id is silently ignored, and the first interactor registered under
                // that id stays.
                _interactors.TryAdd(interactor.Id, interactor);
            }

            public void RemoveInteractor(string interactorId)
            {
                // Removing an unknown id is a no-op.
                _interactors.TryRemove(interactorId, out _);
            }

            public override bool TryFindInteractor(out IInteractor interactor, string interactorId)
            {
                return _interactors.TryGetValue(interactorId, out interactor);
            }

            public void DeleteInteractor(IInteractor interactor)
            {
                RemoveInteractor(interactor.Id);
            }

            /// <summary>
            /// Global interactors are never returned from queries. They are pushed to the engine
            /// directly, so queries yield no interactors and no window ids.
            /// </summary>
            protected override QueryResult FindInteractors(IQuery query)
            {
                return new QueryResult(null, null);
            }
        }

        /// <summary>
        /// Packed interactor ids have the form "locatorId/rest". The part before the first
        /// separator selects the locator.
        /// </summary>
        internal const char PackedInteractorIdSeparator = '/';
        private readonly GlobalInteractorRepository _globalInteractors = new GlobalInteractorRepository();
        private readonly ConcurrentDictionary<string, IInteractorLocator> _locators = new ConcurrentDictionary<string, IInteractorLocator>();

        /// <summary>Constructor.</summary>
        protected LocatorBasedInteractionAgentBase()
        {
            // The global repository is registered like any other locator, so ids with its prefix
            // resolve through the same path as window interactors.
            AddLocator(_globalInteractors);
        }

        /// <summary>Adds a locator to the list of locators, using its <see cref="IInteractorLocator.Id">id</see> as key.</summary>
        /// <remarks><para>For part of an interactor id to be recognized as a valid locator id by the LocatorBasedInteractionAgentBase class, 
        /// it must have been added using this method.</para></remarks>
        /// <param name="locator">The locator to add.</param>
        protected void AddLocator(IInteractorLocator locator)
        {
            // Two locators with the same id are rejected, because routing by id prefix needs a
            // unique key.
            if (!_locators.TryAdd(locator.Id, locator))
                throw new InvalidOperationException("The locator could not be added.");
        }

        /// <summary>Removes a locator with the specified id from the list.</summary>
        /// <remarks><para>If the object identified by <paramref name="locatorId">locatorId</paramref> is a class with a common base class, DisposableBase,
        /// its Dispose() method is called to ensure orderly shutdown. 
        /// <para>The call may fail if an invalid id is specified or the locator was not added using LocatorBasedInteractionAgentBase.AddLocator().</para></para>
        /// <para>Will never fail due to the inability to remove the given locator, e.g. because it was already removed.</para></remarks>
        /// <param name="locatorId">The id of the locator to remove.</param>
        protected void RemoveLocator(string locatorId)
        {
            IInteractorLocator locator;
            if (!TryGetLocator(locatorId, out locator))
                return;

            // The locator is removed before it is disposed, so a concurrent lookup cannot reach a
            // locator that is shutting down.
            _locators.Remove(locatorId);

            // Clean up, if locator implements our disposable base class.
            var disposable = locator as DisposableBase;
            if (disposable != null)
                disposable.Dispose();
        }

        /// <summary>Removes all locators that was added using LocatorBasedInteractionAgentBase.AddLocator().</summary>
        protected void ClearLocators()
        {
            // Keys are snapshotted first, so RemoveLocator can mutate the dictionary while this
            // loops.
            _locators.Keys.ToList().ForEach(RemoveLocator);
        }

        /// <summary>Gets a locator with the specified id from the list of locators.</summary>
        /// <param name="locatorId">The id of the locator to find.</param>
        /// <param name="locator">The locator object, or null if the call did not succeed.</param>
        /// <returns>true if the locator could be found, else false</returns>
        protected bool TryGetLocator(string locatorId, out IInteractorLocator locator)
        {
            return _locators.TryGetValue(locatorId, out locator);
        }

        /// <inheritdoc />
        /// <remarks>The query is passed to every registered locator and the interactors they find are combined into one result.</remarks>
        protected override Task<QueryResult> FindInteractorsFromQueryAsync(IQuery query)
        {
            // All locators are queried concurrently and the results are merged once every task
            // finishes. If any locator task faults, reading task.Result rethrows inside the
            // continuation and the returned task faults.
            return Task.Factory.ContinueWhenAll(
                _locators.Values.Select(locator => locator.FindInteractorsAsync(query)).ToArray(),
                tasks =>
                {
                    List<QueryResult> queryResultList = tasks.Select(task => task.Result).ToList();
                    IEnumerable<string> candidateWindowIds = query.WindowIds;
                    // Candidate window ids are taken from the query, not from the locators'
                    // results.
                    return new QueryResult(queryResultList.SelectMany(x => x.Interactors), candidateWindowIds);
                });
        }

        /// <inheritdoc />
        /// <remarks>This method is used when Engine requests that events be sent to an interactor in a window created by an JalmeTro-enabled application. The method uses 
        /// the interaction id encoded with the locator id to direct the call to the correct locator.</remarks>
        protected override bool TryFindInteractorFromEvent(out IInteractor interactor, IInteractionEvent interactionEvent)
        {
            string interactorId = interactionEvent.InteractorId;
            return TryFindInteractorFromInteractorId(out interactor, interactorId);
        }

        /// <summary>Finds the interactor with the prepended id.</summary>
        /// <remarks>Use this method to find an interactor object from an interactor id that incorporates 
        /// a prefix indication what interaction agent or type of interactor creates it. The prefix is
        /// added when calling InteractorCreateInteractor and can be accessed by calling InteractorGetId().</remarks>
        /// <param name="interactor">[out] The interactor found, or null if not found.</param>
        /// <param name="interactorId">The interactor id.</param>
        /// <returns>true if the call succeeded, else false.</returns>
        protected bool TryFindInteractorFromInteractorId(out IInteractor interactor, string interactorId)
        {
            // For example, "global/12" gives locator id "global". An id without a separator is
            // used whole as the locator id.
            string locatorId = GetLocatorIdFromInteractorId(interactorId);

            IInteractorLocator locator;
            if (!TryGetLocator(locatorId, out locator))
            {
                interactor = default(IInteractor);
                return false;
            }

            return locator.TryFindInteractor(out interactor, interactorId);
        }

        /// <inheritdoc />
        /// <remarks>The client meant to create a global interactor is responsible for notifying the InteractionAgent of lifetime changes and 
        /// deletion of a global interactor by calling GlobalInteractors_DeleteGlobalInteractor when the interactor is to be deleted.</remarks>
        /// <returns>A global interactor with the specified id. If the call fails, instead null is returned.</returns>
        /// <param name="interactorId">The same interactor id. For global interactors it must be identical to to the interactor id, 
        /// regardless of whether the interactor id is optional or mandatory.</param>
        public IInteractor FindInteractor(string interactorId)
        {
            IInteractor interactor;
            if (TryFindInteractorFromInteractorId(out interactor, interactorId))
                return interactor;

            return null;
        }

        /// <inheritdoc />
        /// <remarks>On connection, pushes all locally registered global interactors to the engine.</remarks>
        public override void HandleConnectionStateChanged(ConnectionState state)
        {
            // On reconnect the engine has no knowledge of earlier global interactors, so all of
            // them are pushed again before base handling runs.
            if (state == ConnectionState.Connected)
                PushInteractors(_globalInteractors.Interactors, new[] { "GlobalInteractorWindowId" }, Tobii.JalmeTro.Foundation.Bounds.Empty);

            base.HandleConnectionStateChanged(state);
        }

        /// <summary>Finds interactors which have some intersection with the given rect.</summary>
        /// <param name="constrainingRect">The constraining rect.</param>
        /// <returns>An enumerator to the returned interactors</returns>
        public IEnumerable<IInteractor> FindInteractorsInRect(Rect constrainingRect)
        {
            // Only locators that support rectangle lookup take part. The list is materialized so
            // callers get a snapshot.
            return
                _locators.Values
                    .OfType<IRectBasedInteractorLocator>()
                    .SelectMany(l => l.FindInteractorsInRect(constrainingRect))
                    .ToList();
        }

        IGlobalInteractor IGlobalInteractorManager.CreateGlobalInteractor(Func<string, IGlobalInteractor> factory)
        {
            IGlobalInteractor interactor = _globalInteractors.CreateInteractor(factory);
            // The interactor is pushed immediately so the engine learns about it without waiting
            // for a reconnect.
            PushInteractors(new[] { interactor }, new[] { "GlobalInteractorWindowId" }, Tobii.JalmeTro.Foundation.Bounds.Empty);

            return interactor;
        }

        void IGlobalInteractorManager.DeleteGlobalInteractor(IGlobalInteractor interactor)
        {
            // The deleted flag must be set before the push, so the engine receives a deletion for
            // this interactor. The local entry is removed only after that push.
            interactor.SetDeleted(true);

            PushInteractors(new[] { interactor }, new[] { "GlobalInteractorWindowId" }, Tobii.JalmeTro.Foundation.Bounds.Empty);

            _globalInteractors.DeleteInteractor(interactor);
        }

        /// <summary>Gets locator id part from interactor id.</summary>
        /// <remarks>Use this method to distinguish what interaction agent or type of interactor created a certain interactor id.</remarks>
        /// <param name="interactorId">The interactor id.</param>
        /// <returns>The locator id part of the interactor id.</returns>
        protected static string GetLocatorIdFromInteractorId(string interactorId)
        {
            // Split always returns at least one element, so First() cannot fail on a non-null id.
            return interactorId.Split(PackedInteractorIdSeparator).First();
        }
    }
}

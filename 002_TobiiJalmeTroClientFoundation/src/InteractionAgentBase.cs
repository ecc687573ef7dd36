/*
 * Base for client agents that answer bounds queries with interactor snapshots and pass interaction
 * events and notifications on to interactors. Subclasses supply the two lookups. HandleQuery lets
 * only one query run at a time and keeps just the newest waiting one. PushInteractors turns a
 * result into a snapshot that is raised through InteractorsUpdated. State-change notifications are
 * unpacked into a StateBag for OnStateChanged, and StateProvider is set by a host through
 * IClientStateConsumer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;
using Tobii.JalmeTro.Framework.States;
using Tobii.JalmeTro.Foundation;

namespace Tobii.JalmeTro.Client.Foundation
{
    public abstract class InteractionAgentBase : DisposableBase, IClientInteractionAgent, IClientStateConsumer
    {
        /// <summary>
        /// In this class _isProcessingQuery and _storedQuery are read and written only under
        /// _queryLock, in HandleQuery.
        /// </summary>
        public bool _isProcessingQuery;
        public IQuery _storedQuery;
        public object _queryLock = new object();

        public IClientStateProvider StateProvider { get; private set; }



        protected abstract Task<QueryResult> FindInteractorsFromQueryAsync(IQuery query);
        protected abstract bool TryFindInteractorFromEvent(out IInteractor interactor, IInteractionEvent interactionEvent);
        public event EventHandler<InteractorsUpdatedEventArgs> InteractorsUpdated;

        protected virtual void ApplyEvent(IInteractionEvent interactionEvent, IInteractor interactor)
        {
            interactor.As<IInteractionEventTarget>(target => target.HandleEvent(interactionEvent));
        }

        protected virtual void OnInteractorsUpdated(ISnapshot snapshot)
        {
            InteractorsUpdated.Raise(this, new InteractorsUpdatedEventArgs(snapshot));
        }

        protected virtual void PushInteractors(IEnumerable<IInteractor> interactors, IEnumerable<string> windowIds, IBounds bounds)
        {
            var snapshot = Tobii.JalmeTro.Foundation.Snapshot.Create();
            // The as-cast gives null bounds when the supplied IBounds is not a Foundation Bounds.
            snapshot.Bounds = bounds as Tobii.JalmeTro.Foundation.Bounds;
            snapshot.AddInteractors(interactors);
            snapshot.SetWindowIds(windowIds);
            OnInteractorsUpdated(snapshot);
        }

        /// <summary>
        /// Because the method is async void, callers get no task and cannot observe completion;
        /// failures in the lookup or the push are logged rather than thrown.
        /// </summary>
        public async void HandleQuery(IQuery query)
        {
            // The query is copied first, so the copy, not the caller's object, is what gets stored
            // or processed later.
            Tobii.JalmeTro.Foundation.Query queryCopy = Tobii.JalmeTro.Foundation.Query.Create(Tobii.JalmeTro.Foundation.Bounds.Create(query.Bounds), query.ProcessId, query.WindowIds);
            query = null;
            lock (_queryLock)
            {
                // While one query is in flight, a new one overwrites any stored query: if Q2 and
                // Q3 arrive during Q1, only Q3 runs afterwards and Q2 is dropped.
                if (_isProcessingQuery)
                {
                    _storedQuery = queryCopy;
                    return;
                }

                _isProcessingQuery = true;
            }

            try
            {
                var queryResult = await FindInteractorsFromQueryAsync(queryCopy);

                // A null result pushes nothing. The bounds sent with the snapshot are the query's
                // bounds, not those of the found interactors.
                if (queryResult != null)
                {
                    Tobii.JalmeTro.Foundation.Bounds queryCopyBounds = queryCopy.Bounds;
                    PushInteractors(queryResult.Interactors, queryResult.WindowIds, queryCopyBounds);
                }
            }
            catch (Exception e)
            {
                this.LogWarning(string.Format("Exception: {0}  when handling query: {1}", e, queryCopy));
            }

            // This point is reached after both success and a logged exception, so the busy flag is
            // always cleared.
            lock (_queryLock)
            {
                _isProcessingQuery = false;
                if (_storedQuery != null)
                {
                    IQuery storedQuery = _storedQuery;
                    _storedQuery = null;
                    // The nested call runs on this thread while the lock is held. Monitor locks
                    // are re-entrant, so it enters, sets the busy flag again and returns here once
                    // it first awaits an unfinished task.
                    HandleQuery(storedQuery);
                }
            }
        }

        void IInteractionEventTarget.HandleEvent(IInteractionEvent @event)
        {
            HandleEventOverride(@event);
        }

        protected virtual void HandleEventOverride(IInteractionEvent @event)
        {
            IInteractor interactor;
            // The subclass maps the event to an interactor; ApplyEvent then hands the event to
            // that interactor's IInteractionEventTarget side.
            if (!TryFindInteractorFromEvent(out interactor, @event))
            {
                // The event could not be matched to an interactor.
                return;
            }

            ApplyEvent(@event, interactor);
        }

        public virtual void HandleConnectionStateChanged(ConnectionState state)
        {
        }

        void INotificationTarget.HandleNotification(INotification notification)
        {
            OnNotification(notification);
        }

        void IClientStateConsumer.SetStateProvider(IClientStateProvider stateProvider)
        {
            StateProvider = stateProvider;
        }

        protected virtual void OnNotification(INotification notification)
        {
            if (notification.NotificationType == NotificationType.StateChanged)
            {
                var notificationData = notification.Data;
                // A state-change notification carries its path under "StatePath" and its payload
                // under "Data"; the path string is converted to a PropertyPath for the StateBag.
                string statePath = notificationData.GetValue<string>("StatePath");
                IPropertyBag data = notificationData.GetValue<IPropertyBag>("Data");
                var stateBag = new Tobii.JalmeTro.Framework.States.StateBag((PropertyPath)statePath, data);      
                OnStateChanged(stateBag);
            }
        }

        protected virtual void OnStateChanged(IStateBag stateBag)
        {
        }

        protected override void DisposeManagedResources()
        {
            // Disposes a still-pending stored query when it is disposable.
            _storedQuery.As<IDisposable>(d => d.Dispose());

            base.DisposeManagedResources();
        }
    }
}

/*
 * Stores a client's interactors per window and answers queries from them.
 * CommonInteractorRepositoryBase wraps the synchronous FindInteractors in a task run through
 * InvokeOnDomainThread and hands out ids of the form Id plus "/" plus a counter.
 * InteractorRepositoryBase keeps one InteractorTree per window id. Each public mutator or reader
 * takes _interactorsMutex and then calls a virtual Do* method, so overrides of those methods run
 * with the lock held. Queries return the nodes inside the query bounds plus window ids, and
 * clearing commits an empty snapshot for the windows that had interactors.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Framework;
using Tobii.JalmeTro.Foundation;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace Tobii.JalmeTro.Client.Foundation
{
    public abstract class CommonInteractorRepositoryBase : IInteractorLocator
    {
        private int _idCounter = 1;

        protected CommonInteractorRepositoryBase(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }

        public Task<QueryResult> FindInteractorsAsync(IQuery query)
        {
            // The task completes when FindInteractors returns or throws on the worker. It is
            // cancelled if the invocation reports failure through onFailed.
            var completionSource = new TaskCompletionSource<QueryResult>();

            this.InvokeOnDomainThread(() =>
            {
                try
                {
                    var queryResult = FindInteractors(query);
                    completionSource.SetResult(queryResult);
                }
                catch (Exception e)
                {
                    completionSource.SetException(e);
                }
            },
            () => completionSource.SetCanceled());

            return completionSource.Task;
        }

        public abstract bool TryFindInteractor(out IInteractor interactor, string interactorId);
        protected abstract QueryResult FindInteractors(IQuery query);

        public event EventHandler<IEnumerable<IInteractor>> CacheFilled;

        protected virtual void InvokeOnDomainThread(Action action, Action onFailed)
        {
            // The default runs the action on the thread pool and does not call onFailed; overrides
            // can marshal the action to another thread.
            ThreadPool.QueueUserWorkItem(_ => action());
        }

        protected void OnCacheFilled(object sender, IEnumerable<IInteractor> args)
        {
            if (CacheFilled != null)
            {
                CacheFilled(this, args);
            }
        }

        protected string GenerateInteractorId()
        {
            // The counter starts at 1, so a repository with Id "repo" issues "repo/1", then
            // "repo/2".
            int counter = _idCounter++;
            return Id + '/' + counter;
        }
    }

    public abstract class InteractorRepositoryBase : CommonInteractorRepositoryBase, IRectBasedInteractorLocator
    {
        /// <summary>
        /// Keyed by interactor WindowId; a tree is created on the first add for its window.
        /// </summary>
        private readonly ConcurrentDictionary<string, InteractorTree> _interactorTrees = new ConcurrentDictionary<string, InteractorTree>();
        /// <summary>
        /// Guards every tree read and write made through this class.
        /// </summary>
        private readonly object _interactorsMutex = new object();

        protected InteractorRepositoryBase(string id) : base(id)
        {
        }

        public virtual IEnumerable<IInteractor> Interactors
        {
            get
            {
                lock (_interactorsMutex)
                {
                    // Returns a new list built under the lock, so callers enumerate a copy rather
                    // than the live trees.
                    return DoGetInteractors();
                }
            }
        }

        protected virtual IEnumerable<IInteractor> DoGetInteractors()
        {
            var interactors = new List<IInteractor>();
            foreach (var interactorTree in _interactorTrees.Values)
            {
                interactors.AddRange(interactorTree.Nodes.Values.Select(node => node.Interactor));
            }
            return interactors;
        }

        public IEnumerable<IInteractor> FindInteractorsInRect(Rect rect)
        {
            // Takes the locked copy from Interactors, then keeps the interactors whose bounds
            // rectangle overlaps rect.
            return Interactors.Where(i => i.Bounds.ToRectangle().IntersectsWith(new Rectangle(rect.X, rect.Y, rect.Width, rect.Height)));
        }

        public sealed override bool TryFindInteractor(out IInteractor interactor, string interactorId)
        {
            lock (_interactorsMutex)
            {
                // Trees are searched in dictionary order, and the first tree that holds the id
                // wins.
                foreach (var interactorTree in _interactorTrees.Values)
                {
                    InteractorNode node;
                    if (interactorTree.TryGetNode(interactorId, out node))
                    {
                        interactor = node.Interactor;
                        return true;
                    }
                }
            }

            interactor = null;
            return false;
        }

        protected virtual QueryResult DoFindInteractors(IQuery query)
        {
            var queryBounds = query.Bounds.ToRectangle();

            var nodesInBounds = new List<InteractorNode>();
            foreach (var interactorTree in _interactorTrees.Values)
            {
                // For each window tree, the nodes inside the query rectangle come back together
                // with their parents and their siblings in order.
                nodesInBounds.AddRange(interactorTree.GetNodesInsideBoundsWithParentsWithOrderedSiblings(queryBounds));
            }

            // Window ids are the repository's own (the process main window handle) merged with the
            // query's, in a set so duplicates collapse. QueryResult then adds the interactors'
            // window ids too.
            var windowIdsForRepository = GetWindowIdsForRepository().ToSet();
            windowIdsForRepository.UnionWith(query.WindowIds);
            return new QueryResult(nodesInBounds.Select(node => node.Interactor), windowIdsForRepository);
        }

        protected sealed override QueryResult FindInteractors(IQuery query)
        {
            lock (_interactorsMutex)
            {
                return DoFindInteractors(query);
            }
        }

        protected virtual void DoAddInteractor(IInteractor interactor)
        {
            string windowId = interactor.WindowId;
            InteractorTree interactorTree;
            if (!_interactorTrees.TryGetValue(windowId, out interactorTree))
            {
                interactorTree = new InteractorTree(windowId, true);
                // Mutations run under _interactorsMutex, so no other add through this class can
                // insert the same key between TryGetValue and TryAdd.
                _interactorTrees.TryAdd(windowId, interactorTree);
            }
            // The bounds the tree computes are written here and not used further.
            var interactorsBounds = new Rectangle();
            interactorTree.AddInteractorsToTree(new List<IInteractor>() { interactor }, ref interactorsBounds, 0);
        }

        protected void AddInteractor(IInteractor interactor)
        {
            lock (_interactorsMutex)
            {
                DoAddInteractor(interactor);
            }
        }

        protected virtual void DoAddInteractors(IEnumerable<IInteractor> interactors)
        {
            // If there are no interactors, we don't need to do anything. 
            // With that in mind we can simplify some code below.
            bool hasAnyInteractors = interactors.Any();
            if (!hasAnyInteractors)
            {
                return;
            }

            // Groups the input by window so that each tree receives its interactors in one call.
            var partitionByWindowId = interactors.Partition(interactor => interactor.WindowId);

            // Add a root interactor for each window.
            // Add all interactors into window tree.
            foreach (var kvp in partitionByWindowId)
            {
                var windowId = kvp.Key;
                InteractorTree interactorTree;
                if (!_interactorTrees.TryGetValue(windowId, out interactorTree))
                {
                    interactorTree = new InteractorTree(windowId, true);
                    _interactorTrees.TryAdd(windowId, interactorTree);
                }
                var current = kvp.Value.ToList();
                // Each batch gets one extra interactor, built with "_RootId" and "notValidId" for
                // its window, added alongside the batch. The single-interactor DoAddInteractor
                // adds no such entry.
                var interactor = Tobii.JalmeTro.Foundation.Interactor.Create("_RootId", "notValidId", windowId, 0, Tobii.JalmeTro.Foundation.Bounds.CreateRectangular(new Rectangle(10, 10, 10, 10)), new List<IBehavior>(), true, false);
                current.Add(interactor);
                var interactorsBounds = new Rectangle();
                interactorTree.AddInteractorsToTree(current, ref interactorsBounds, 0);
            }
        }

        protected void AddInteractors(IEnumerable<IInteractor> interactors)
        {
            lock (_interactorsMutex)
            {
                DoAddInteractors(interactors);
            }
        }

        protected virtual void DoRemoveInteractor(string interactorId)
        {
            foreach (var interactorTree in _interactorTrees.Values)
            {
                // Stops at the first tree that removed the id; an unknown id leaves every tree
                // unchanged.
                if (interactorTree.TryRemoveNode(interactorId))
                {
                    return;
                }
            }
        }

        protected void RemoveInteractor(string interactorId)
        {
            lock (_interactorsMutex)
            {
                DoRemoveInteractor(interactorId);
            }
        }

        protected virtual void ClearInteractors(IContext context)
        {
            lock (_interactorsMutex)
            {
                DoClearInteractors(context);
            }
        }

        protected virtual IEnumerable<string> GetWindowIdsForRepository()
        {
            return new[] { GetMainWindowHandle() };
        }

        private void DoClearInteractors(IContext context)
        {
            var allInteractors = DoGetInteractors().ToArray(); // Array, because we enumerate more than once.
            if (allInteractors.Length == 0)
            {
                // There are no interactors currently. There are also none that we need to clear.
                return;
            }
            var windowIds = new List<string>();
            var allInteractorsBounds = new Rectangle();
            foreach (var interactor in allInteractors)
            {
                allInteractorsBounds.Union(interactor.Bounds.ToRectangle());
                // Window ids are kept in first-seen order without duplicates; for example,
                // interactors in windows A, B, A give [A, B].
                if (!windowIds.Contains(interactor.WindowId))
                    windowIds.Add(interactor.WindowId);
            }
            // Every tree is removed, so the next add for any window creates a fresh tree.
            _interactorTrees.Clear();
            PushEmptySnapshot(context, windowIds, allInteractorsBounds);
        }

        protected virtual void PushEmptySnapshot(IContext context, List<string> windowIds, Rectangle bounds)
        {
            var snapshot = context.CreateSnapshot();
            foreach (var windowId in windowIds)
            {
                snapshot.AddWindowId(windowId);
            }

            // The snapshot carries the window ids and a rectangular bounds but no interactors;
            // CommitAsync is not awaited.
            snapshot.CreateBounds(BoundsType.Rectangular).SetRectangularData(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            snapshot.CommitAsync();
        }

        private static string GetMainWindowHandle()
        {
            // Process.MainWindowHandle is zero when the process has no main window, which gives
            // "0".
            return Process.GetCurrentProcess().MainWindowHandle.ToString();
        }
    }
}

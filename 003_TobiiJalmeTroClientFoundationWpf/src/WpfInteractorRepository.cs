/*
 * Keeps a registry of interactors for WPF elements and answers region queries against it. Static
 * gaze-behavior events (activatable, pannable, tentative focus, gaze-aware) register elements or
 * add and remove behaviors on them, waiting until an element has a presentation source. Unloading
 * an element unregisters it, as does a removal event whose RemoveBehavior call returns false. Each
 * registered interactor is counted against its top-level window. A query walks only windows that
 * intersect its bounds, hit-tests them, splits the hits into interactors and occluders, and links
 * these into a parent tree with per-parent Z order; the occluders stay flagged until the next
 * query clears them.
 */
namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Common;
    using Common.Extensions;
    using Common.Mathematics;
    using Common.PropertyBag;
    using Framework;
    using Tobii.JalmeTro.Foundation;

    public class WpfInteractorRepository : InteractorRepositoryBase
    {
        /// <summary>
        /// Dispatcher that receives the actions passed to InvokeOnDomainThread.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;
        /// <summary>
        /// Counts registered interactors per top-level window; queries enumerate these keys, and a
        /// window whose count is zero is dropped only when a query intersecting it finds that zero.
        /// </summary>
        private readonly ConcurrentDictionary<Window, TopLevelWindowReferenceCounter> _topLevelWindows =
            new ConcurrentDictionary<Window, TopLevelWindowReferenceCounter>();
        /// <summary>
        /// Elements flagged as occluders by the latest query, kept so the next query can clear
        /// their flags before computing new ones.
        /// </summary>
        private readonly List<FrameworkElement> _occluderElements = new List<FrameworkElement>();
        /// <summary>
        /// Incremented at the start of each query, so the first query passes 2, and handed to
        /// ElementTreePosition when sorting hit elements.
        /// </summary>
        private int _frameIndex = 1;

        /// <summary>
        /// The handlers are attached to static events, so changes on any element raising them reach
        /// this repository.
        /// </summary>
        public WpfInteractorRepository(Dispatcher uiDispatcher) : base("wpf")
        {
            _uiDispatcher = uiDispatcher;

            GazeBehavior.ActivatableAdded += GazeBehavior_ActivatableAdded;
            GazeBehavior.ActivatableRemoved += GazeBehavior_ActivatableRemoved;
            GazeBehavior.TentativeActivationFocusEnabledChanged += GazeBehavior_TentativeActivationFocusEnabledChanged;
            GazeBehavior.PannableChanged += GazeBehavior_PannableChanged;

            WpfGazeAwareBehavior.GazeAwareAdded += OnWpfGazeAwareBehaviorAdded;
            WpfGazeAwareBehavior.GazeAwareRemoved += OnWpfGazeAwareBehaviorRemoved;
        }

        /// <summary>
        /// After base registration, increments the counter for the element's top-level window,
        /// creating that counter on first use.
        /// </summary>
        protected override void DoAddInteractor(IInteractor interactor)
        {
            base.DoAddInteractor(interactor);

            var topLevelWindow = ((WpfInteractor)interactor).Element.GetTopLevelWindow();
            var counter = _topLevelWindows.GetValue(topLevelWindow, () => new TopLevelWindowReferenceCounter());
            counter.Count++;
        }

        /// <summary>
        /// The interactor must be found before base removal so its element's window can be reached;
        /// an unknown id returns without touching any counter or the base.
        /// </summary>
        protected override void DoRemoveInteractor(string interactorId)
        {
            IInteractor interactor;
            if (!TryFindInteractor(out interactor, interactorId))
            {
                return;
            }

            var topLevelWindow = ((WpfInteractor)interactor).Element.GetTopLevelWindow();
            var counter = _topLevelWindows.GetValue(topLevelWindow, () => new TopLevelWindowReferenceCounter());
            // A window whose count reaches zero stays in the map until a query that intersects it
            // removes it.
            counter.Count--;

            base.DoRemoveInteractor(interactorId);
        }

        /// <summary>
        /// The action is queued asynchronously; onFailed runs when BeginInvoke throws or when the
        /// dispatcher later aborts the queued operation.
        /// </summary>
        protected override void InvokeOnDomainThread(Action action, Action onFailed)
        {
            try
            {
                var operation = _uiDispatcher.BeginInvoke(action);
                operation.Aborted += (sender, args) => onFailed();
            }
            catch
            {
                onFailed();
            }
        }

        /// <summary>
        /// Each query first clears the previous query's occluder flags, collects interactors and
        /// window ids, and then flags the new occluders; any exception yields a QueryResult built
        /// from two nulls.
        /// </summary>
        protected override QueryResult DoFindInteractors(IQuery query)
        {
            try
            {
                _frameIndex++;
                ClearOccluders();

                var foundInteractors = new List<WpfInteractor>();
                var foundWindowIds = new List<IntPtr>();

                FindInteractorsFromAllWindows(query, foundInteractors, foundWindowIds);
                EnableOccluders();

                var interactors = foundInteractors.Select(i => Interactor.Create(i));
                var windowIds = foundWindowIds.Select(id => id.ToString());

                return new QueryResult(interactors, windowIds);
            }
            catch (Exception)
            {
                return new QueryResult(null, null);
            }
        }

        /// <summary>
        /// The query bounds are converted once and tested against every tracked window. The handle
        /// of every intersecting window is reported, including one whose count is zero, which is
        /// then removed instead of searched.
        /// </summary>
        private void FindInteractorsFromAllWindows(IQuery query, List<WpfInteractor> interactors, List<IntPtr> windowIds)
        {
            var boundsRect = query.Bounds.ToRectangle();

            foreach (var pair in _topLevelWindows)
            {
                var window = pair.Key;

                // The Rectangle is rebuilt as a WPF Rect for the window intersection test.
                if (!window.IntersectsWith(new Rect(boundsRect.X, boundsRect.Y, boundsRect.Width, boundsRect.Height)))
                {
                    continue;
                }

                windowIds.Add(window.GetWindowHandle());

                if (pair.Value.Count == 0)
                {
                    _topLevelWindows.Remove(window);
                    continue;
                }

                var windowInteractors = new List<WpfInteractor>();
                FindInteractorsFromTopLevelWindow(window, boundsRect, windowInteractors);
                interactors.AddRange(windowInteractors);
            }
        }

        /// <summary>
        /// Hit-tests the window, sorts the hits, splits them into interactors and occluders, and
        /// builds the interactor tree; a window with no interactor elements adds nothing, not even
        /// occluders.
        /// </summary>
        private void FindInteractorsFromTopLevelWindow(FrameworkElement topLevelWindowElement, Rectangle boundsRect, List<WpfInteractor> interactors)
        {
            // The occluder pass compares each element only with elements after it in this list, so
            // this descending order decides which element may occlude which.
            List<FrameworkElement> allElements = FindElementsWithinQueryBounds(topLevelWindowElement, boundsRect)
                .OrderByDescending(e => ElementTreePosition.GetUpdatedElementTreePosition(e, _frameIndex))
                .ToList();

            var interactorElements = new List<FrameworkElement>();
            var occluderElements = new List<FrameworkElement>();
            FindInteractorElementsAndOccluderElements(allElements, interactorElements, occluderElements);

            if (!interactorElements.Any())
            {
                return;
            }

            IEnumerable<WpfInteractor> resultingInteractors = CollectInteractorsFromElements(
                topLevelWindowElement, interactorElements, occluderElements);

            interactors.AddRange(resultingInteractors);
            // Occluders accumulate across all windows of the query and are flagged later by
            // EnableOccluders.
            _occluderElements.AddRange(occluderElements);
        }

        /// <summary>
        /// The query rectangle's corner, given in screen coordinates, is mapped into the element's
        /// space with PointFromScreen, while its width and height are used unchanged. Elements are
        /// collected in the filter callback, not in the result callback.
        /// </summary>
        private static IEnumerable<FrameworkElement> FindElementsWithinQueryBounds(UIElement element, Rectangle boundsRect)
        {
            var boundsPoint = element.PointFromScreen(new Point(boundsRect.X, boundsRect.Y));
            var boundsGeometry = new Rect(boundsPoint, new Size(boundsRect.Width, boundsRect.Height));

            var elements = new List<FrameworkElement>();
            VisualTreeHelper.HitTest(
                element,
                d =>
                {
                    // Visuals that aren't FrameworkElements are pruned together with their whole
                    // subtree.
                    var e = d as FrameworkElement;
                    if (e == null)
                    {
                        return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                    }
                    if (e.Visibility != Visibility.Visible)
                    {
                        return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                    }
                    // Collapsed, hidden and zero-sized elements are pruned with their children,
                    // since nothing under them is shown.
                    if (e.ActualHeight <= 0 || e.ActualWidth <= 0)
                    {
                        return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                    }
                    if (!e.IsHitTestVisible)
                    {
                        // The element itself isn't collected, but its children are still visited.
                        return HitTestFilterBehavior.ContinueSkipSelf;
                    }
                    elements.Add(e);
                    return HitTestFilterBehavior.Continue;
                },
                r => HitTestResultBehavior.Continue,
                new GeometryHitTestParameters(new RectangleGeometry(boundsGeometry)));

            return elements;
        }

        /// <summary>
        /// Splits the sorted hits into interactor elements and occluders. An element that is not an
        /// interactor becomes a candidate occluder when a later interactor element in the list
        /// intersects it and it is not a descendant of that interactor; the candidates are then
        /// filtered.
        /// </summary>
        private static void FindInteractorElementsAndOccluderElements(
            IList<FrameworkElement> elements,
            IList<FrameworkElement> interactorElements, IList<FrameworkElement> occluderElements)
        {
            var potentialOccluderElements = new List<FrameworkElement>();
            // The last element covers nothing, since no element follows it, but it may be an
            // interactor itself.
            for (int i = 0; i < elements.Count; ++i)
            {
                FrameworkElement element = elements[i];

                // occasionally there are random AdornerLayer/Adorner children that overlap this; skip those
                if (element is AdornerLayer || element is Adorner || element is ContentPresenter)
                {
                    continue;
                }

                if (element.GetIsInteractor())
                {
                    interactorElements.Add(element);
                    continue;
                }

                for (int j = i + 1; j < elements.Count; ++j)
                {
                    FrameworkElement otherElement = elements[j];
                    if (otherElement.GetIsInteractor() && element.IntersectsWith(otherElement) &&
                        !element.IsDescendantOf(otherElement))
                    {
                        potentialOccluderElements.Add(element);
                    }
                }
            }

            FilterRedundantOccluders(occluderElements, potentialOccluderElements, interactorElements);
        }

        /// <summary>
        /// Keeps a candidate unless it is a descendant of an interactor element or of a candidate
        /// after it. For example, with candidates [A, B] where A lies inside B, A is dropped and B
        /// is kept.
        /// </summary>
        private static void FilterRedundantOccluders(
            IList<FrameworkElement> occluderElements,
            List<FrameworkElement> potentialOccluderElements,
            IList<FrameworkElement> interactorElements)
        {
            for (int i = 0; i < potentialOccluderElements.Count; ++i)
            {
                // Built inside the loop so it reads the current value of i; it is called within
                // the same iteration.
                Func<FrameworkElement, bool> isChildOfInteractorOrLaterElement = occluderElement =>
                {
                    foreach (var interactorElement in interactorElements)
                    {
                        if (occluderElement.IsDescendantOf(interactorElement))
                        {
                            return true;
                        }
                    }

                    for (int j = i + 1; j < potentialOccluderElements.Count; ++j)
                    {
                        var later = potentialOccluderElements[j];
                        if (occluderElement.IsDescendantOf(later))
                        {
                            return true;
                        }
                    }

                    return false;
                };

                var element = potentialOccluderElements[i];
                if (!isChildOfInteractorOrLaterElement(element))
                {
                    occluderElements.Add(element);
                }
            }
        }

        /// <summary>
        /// A class rather than a plain int, so the counter stored in the dictionary can be changed
        /// in place.
        /// </summary>
        private class TopLevelWindowReferenceCounter
        {
            public int Count;
        }

        /// <summary>
        /// Pairs an interactor with the next Z value to hand out to its children.
        /// </summary>
        private class WpfInteractorNode
        {
            public WpfInteractorNode(WpfInteractor interactor)
            {
                Interactor = interactor;
            }

            public WpfInteractor Interactor { get; private set; }
            public int ChildIndex { get; set; }
        }

        /// <summary>
        /// Builds nodes for enabled registered interactors, for occluders as new interactors, and
        /// for a temporary interactor standing in for the window. Visiting the nodes by ascending
        /// tree position, each non-window node climbs to its nearest interactor-flagged ancestor or
        /// to the window. If that ancestor has a node, it becomes the parent and hands out its next
        /// child index as Z, so three children get Z 0, 1 and 2 in visiting order. The window's
        /// node is left out of the result.
        /// </summary>
        private IEnumerable<WpfInteractor> CollectInteractorsFromElements(FrameworkElement topLevelWindowElement,
            List<FrameworkElement> interactorElements, List<FrameworkElement> occluderElements)
        {
            var nodes = new Dictionary<string, WpfInteractorNode>();
            Action<WpfInteractor> addInteractor = interactor =>
            {
                nodes.Add(interactor.Id, new WpfInteractorNode(interactor));
            };

            foreach (var element in interactorElements)
            {
                WpfInteractor interactor;
                if (TryGetInteractorForElement(element, out interactor) && interactor.IsElementEnabled)
                {
                    addInteractor(interactor);
                }
            }

            foreach (var element in occluderElements)
            {
                var interactor = CreateInteractorForElement(element);
                addInteractor(interactor);
            }

            var topLevelWindowInteractor = CreateInteractorForElement(topLevelWindowElement);
            addInteractor(topLevelWindowInteractor);

            foreach (var node in nodes.Values.OrderBy(node => ElementTreePosition.GetElementTreePosition(node.Interactor.Element)))
            {
                var interactor = node.Interactor;
                var element = interactor.Element;
                if (element != topLevelWindowElement)
                {
                    // Find the parent interactor
                    do
                    {
                        // Occluders are not flagged as interactors, so this climb passes over them
                        // and they never become parents.
                        element = (FrameworkElement)element.GetParent();
                    }
                    while (!element.GetIsInteractor() && element != topLevelWindowElement);

                    WpfInteractorNode parentNode;
                    // A disabled interactor is flagged but has no node, so its children fail this
                    // lookup and keep the parent id set when they were created.
                    if (nodes.TryGetValue(element.GetInteractorId(), out parentNode))
                    {
                        var parentInteractor = parentNode.Interactor;

                        // Children of the window are reported under "_RootId", not under the
                        // temporary window interactor's id.
                        var parentId = parentInteractor == topLevelWindowInteractor ? "_RootId" : parentInteractor.Id;
                        interactor.SetParentId(parentId);
                        interactor.SetZ(parentNode.ChildIndex++);
                        interactor.Element.SetInteractorZ(interactor.Z);
                    }
                }
            }

            return nodes.Values.Where(node => node.Interactor != topLevelWindowInteractor).Select(node => node.Interactor);
        }

        /// <summary>
        /// Resolves the element through its stored interactor id. An id the repository no longer
        /// knows clears the element's interactor flag and detaches its unload handler, while the id
        /// itself stays on the element.
        /// </summary>
        private bool TryGetInteractorForElement(FrameworkElement element, out WpfInteractor interactor)
        {
            string interactorId = element.GetInteractorId();
            if (interactorId != null)
            {
                IInteractor iInteractor;
                if (TryFindInteractor(out iInteractor, interactorId))
                {
                    interactor = (WpfInteractor)iInteractor;
                    return true;
                }

                element.SetIsInteractor(false);
                element.Unloaded -= OnElementUnloaded;
            }

            interactor = null;
            return false;
        }

        /// <summary>
        /// Returns the existing interactor, or creates and adds one, tags the element with its id
        /// and interactor flag, and hooks Unloaded so that unloading unregisters it. It returns
        /// null when the element has no top-level window.
        /// </summary>
        private WpfInteractor RegisterElement(FrameworkElement element)
        {
            WpfInteractor interactor;
            if (TryGetInteractorForElement(element, out interactor))
            {
                return interactor;
            }

            interactor = CreateInteractorForElement(element);
            if (interactor == null)
            {
                return null;
            }

            AddInteractor(interactor);

            element.SetInteractorId(interactor.Id);
            element.SetIsInteractor(true);
            element.Unloaded += OnElementUnloaded;

            return interactor;
        }

        /// <summary>
        /// The flag and the unload hook are cleared before removal, but the element keeps its id,
        /// so registering it again reuses that same id through CreateInteractorForElement.
        /// </summary>
        private void UnregisterElement(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            element.SetIsInteractor(false);
            element.Unloaded -= OnElementUnloaded;

            string interactorId = element.GetInteractorId();
            if (interactorId != null)
            {
                RemoveInteractor(interactorId);
            }
        }

        /// <summary>
        /// Returns null for an element without a top-level window. Otherwise it reuses the
        /// element's id or generates one and stores it on the element. The parent id comes from the
        /// immediate parent's id, falling back to "_RootId" when there is no parent or the parent
        /// has no id.
        /// </summary>
        private WpfInteractor CreateInteractorForElement(FrameworkElement element)
        {
            Window topLevelWindow;
            if (!element.TryGetTopLevelWindow(out topLevelWindow))
            {
                return null;
            }

            var interactorId = element.GetInteractorId() ?? GenerateInteractorId();
            element.SetInteractorId(interactorId);

            var parentElement = element.GetParent();
            var parentInteractorId = parentElement != null ? parentElement.GetInteractorId() ?? "_RootId" : "_RootId";

            // The resolved window is stored on the element as well.
            element.SetTopLevelWindow(topLevelWindow);

            var result = new WpfInteractor(element, interactorId);
            result.SetParentId(parentInteractorId);

            return result;
        }

        private void EnableOccluders()
        {
            foreach (var occluder in _occluderElements)
            {
                occluder.SetIsOccluder(true);
            }
        }

        private void ClearOccluders()
        {
            foreach (var occluder in _occluderElements)
            {
                occluder.SetIsOccluder(false);
            }
            _occluderElements.Clear();
        }

        /// <summary>
        /// Runs the action at once when the element is connected to a PresentationSource. Otherwise
        /// it waits for the element's first SourceChanged event and runs the action then. With
        /// createNonExisting false, events for unregistered elements are ignored; the action is
        /// skipped when registration returns null.
        /// </summary>
        private void ApplyToInteractorForElement(FrameworkElement element, bool createNonExisting, Action<FrameworkElement, WpfInteractor> action)
        {
            Action applyActionParam = () =>
            {
                WpfInteractor interactor;
                if (!TryGetInteractorForElement(element, out interactor))
                {
                    if (!createNonExisting)
                    {
                        return;
                    }
                    interactor = RegisterElement(element);
                }

                if (interactor != null)
                {
                    action(element, interactor);
                }
            };

            var source = PresentationSource.FromVisual(element);
            if (source != null)
            {
                applyActionParam();
                return;
            }

            // Declared before it is assigned so the lambda can refer to itself and unsubscribe,
            // which makes the deferred action run only once.
            SourceChangedEventHandler sourceChangedEventHandler = null;
            sourceChangedEventHandler = (sender, args) =>
            {
                PresentationSource.RemoveSourceChangedHandler(element, sourceChangedEventHandler);
                applyActionParam();
            };

            PresentationSource.AddSourceChangedHandler(element, sourceChangedEventHandler);
        }

        private void ApplyToInteractorForElement(FrameworkElement element, bool createNonExisting, Action<WpfInteractor> action)
        {
            ApplyToInteractorForElement(element, createNonExisting, (e, i) => action(i));
        }

        /// <summary>
        /// Adds a default Activatable behavior only when none exists; an existing one is left as it
        /// is.
        /// </summary>
        private void GazeBehavior_ActivatableAdded(object sender, UIElementEventArgs e)
        {
            ApplyToInteractorForElement(e.Element, true, interactor =>
            {
                var behavior = interactor.Behaviors.FirstOrDefault(b => b.BehaviorType == BehaviorType.Activatable);
                if (behavior == null)
                {
                    interactor.AddOrUpdateBehavior(ActivatableBehavior.Create(false, false));
                }
            });
        }

        private void GazeBehavior_ActivatableRemoved(object sender, UIElementEventArgs e)
        {
            // Only existing interactors are affected; when RemoveBehavior returns false, the whole
            // element is unregistered.
            ApplyToInteractorForElement(e.Element, false, interactor =>
            {
                if (!interactor.RemoveBehavior(BehaviorType.Activatable))
                {
                    UnregisterElement(interactor.Element);
                }
            });
        }

        /// <summary>
        /// Copies the element's attached tentative-focus flag into the Activatable behavior's data
        /// under "IsTentativeFocusEnabled"; elements that are not registered are ignored.
        /// </summary>
        private void GazeBehavior_TentativeActivationFocusEnabledChanged(object sender, UIElementEventArgs e)
        {
            ApplyToInteractorForElement(e.Element, false, (element, interactor) =>
            {
                var behavior = interactor.Behaviors.FirstOrDefault(b => b.BehaviorType == BehaviorType.Activatable);
                if (behavior == null)
                {
                    behavior = ActivatableBehavior.Create(false, false);
                }

                bool isEnabled = GazeBehavior.GetIsTentativeActivationFocusEnabled(element);
                behavior.Data.SetValue("IsTentativeFocusEnabled", isEnabled);
            });
        }

        /// <summary>
        /// A non-null new value creates or replaces the Pannable behavior from the element's
        /// current attached value. A null new value with a non-null old value removes the behavior,
        /// and unregisters the element when RemoveBehavior returns false.
        /// </summary>
        private void GazeBehavior_PannableChanged(object sender, PannableChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ApplyToInteractorForElement(e.Element, true, (interactor) =>
                {
                    var behavior = WpfInteractor.CreatePannableBehavior(
                        GazeBehavior.GetPannable(e.Element));
                    interactor.AddOrUpdateBehavior(behavior);
                });
            }
            else if (e.OldValue != null)
            {
                ApplyToInteractorForElement(e.Element, false, interactor =>
                {
                    if (!interactor.RemoveBehavior(BehaviorType.Pannable))
                    {
                        UnregisterElement(interactor.Element);
                    }
                });
            }
        }

        /// <summary>
        /// Hands a FrameworkElement sender to UnregisterElement.
        /// </summary>
        private void OnElementUnloaded(object sender, RoutedEventArgs args)
        {
            sender.As<FrameworkElement>(UnregisterElement);
        }

        /// <summary>
        /// Registers the element if needed and adds a GazeAware behavior in Normal mode with 0 only
        /// when none exists.
        /// </summary>
        private void OnWpfGazeAwareBehaviorAdded(object sender, UIElementEventArgs e)
        {
            ApplyToInteractorForElement(e.Element, true, (element, interactor) =>
            {
                var behavior = interactor.Behaviors.FirstOrDefault(b => b.BehaviorType == BehaviorType.GazeAware);
                if (behavior == null)
                {
                    behavior = GazeAwareBehavior.Create(GazeAwareMode.Normal, 0);
                    interactor.AddOrUpdateBehavior(behavior);
                }
            });
        }

        private void OnWpfGazeAwareBehaviorRemoved(object sender, UIElementEventArgs e)
        {
            // When RemoveBehavior returns false, the whole element is unregistered.
            ApplyToInteractorForElement(e.Element, false, interactor =>
            {
                if (!interactor.RemoveBehavior(BehaviorType.GazeAware))
                {
                    UnregisterElement(interactor.Element);
                }
            });
        }
    }
}

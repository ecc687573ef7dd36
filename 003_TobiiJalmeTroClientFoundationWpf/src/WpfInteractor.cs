namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using Common.Mathematics;
    using Common.PropertyBag.Extraction;
    using Framework;
    using Tobii.JalmeTro.Foundation;

    /// <summary>
    /// The interactor of one WPF element: its region on the screen, its window and its gaze
    /// behaviors. It takes the engine's events for the element.
    /// </summary>
    public class WpfInteractor : InteractorBaseOld, IInteractionEventTarget
    {
        private readonly string _id;
        private readonly List<IBehavior> _behaviors = new List<IBehavior>();
        private string _parentId = "_RootId";
        private double _z;

        public WpfInteractor(FrameworkElement element, string id)
        {
            Element = element;
            _id = id;
        }

        public FrameworkElement Element { get; private set; }

        public override string Id
        {
            get { return _id; }
        }

        public override string ParentId
        {
            get { return _parentId; }
        }

        /// <summary>
        /// The handle of the element's top-level window.
        /// </summary>
        public override string WindowId
        {
            get { return Element.GetTopLevelWindow().GetWindowHandle().ToString(); }
        }

        public override double Z
        {
            get { return _z; }
        }

        public override bool IsEnabled
        {
            get { return true; }
        }

        public override bool IsDeleted
        {
            get { return false; }
        }

        public bool IsElementEnabled
        {
            get { return Element.IsEnabled; }
        }

        /// <summary>
        /// The element's area on the screen. Read on the element's thread.
        /// </summary>
        public override IBounds Bounds
        {
            get
            {
                Rect rect = Element.GetScreenRect();
                return Tobii.JalmeTro.Foundation.Bounds.CreateRectangular(new Rectangle(rect.X, rect.Y, rect.Width, rect.Height));
            }
        }

        public override IEnumerable<IBehavior> Behaviors
        {
            get
            {
                lock (_behaviors)
                {
                    return _behaviors.ToList();
                }
            }
        }

        public void SetParentId(string parentId)
        {
            _parentId = parentId;
        }

        public void SetZ(double z)
        {
            _z = z;
        }

        /// <summary>
        /// Adds the behavior, replacing one of the same type.
        /// </summary>
        public void AddOrUpdateBehavior(IBehavior behavior)
        {
            lock (_behaviors)
            {
                _behaviors.RemoveAll(b => b.BehaviorType == behavior.BehaviorType);
                _behaviors.Add(behavior);
            }
        }

        /// <returns>False when the interactor had no behavior of the type.</returns>
        public bool RemoveBehavior(BehaviorType behaviorType)
        {
            lock (_behaviors)
            {
                return _behaviors.RemoveAll(b => b.BehaviorType == behaviorType) > 0;
            }
        }

        public static IBehavior CreatePannableBehavior(PannableParams? parameters)
        {
            Behavior behavior = Behavior.Create(BehaviorType.Pannable);
            behavior.SetPropertyValue("IsHandsFreeEnabled", parameters.HasValue ? parameters.Value.IsHandsFreeEnabled : 0);
            return behavior;
        }

        /// <summary>
        /// An activation of the element raises <see cref="GazeBehavior.ActivateEvent"/> on it, on the
        /// element's thread.
        /// </summary>
        public void HandleEvent(IInteractionEvent @event)
        {
            foreach (IBehavior behavior in @event.Behaviors.Where(b => b.BehaviorType == BehaviorType.Activatable))
            {
                var eventType = behavior.Data.GetValue<ActivatableEventType>("EventType");
                if (eventType == ActivatableEventType.Activated)
                {
                    Element.Dispatcher.BeginInvoke(new Action(() => Element.RaiseEvent(new RoutedEventArgs(GazeBehavior.ActivateEvent, Element))));
                }
            }
        }
    }
}

namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Reflection;
    using System.Windows;
    using Common.Extensions;

    /// <summary>
    /// The gaze behaviors of WPF elements, as attached events and properties. An element with a
    /// handler of <see cref="ActivateEvent"/> is activatable: it becomes an interactor that the user
    /// activates by looking at it and pressing the activation key. Compiled XAML attaches the
    /// handlers with AddHandler, so an element that holds them is announced when it loads as well.
    /// </summary>
    public static class GazeBehavior
    {
        public static readonly RoutedEvent ActivateEvent = EventManager.RegisterRoutedEvent(
            "Activate", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GazeBehavior));

        public static readonly DependencyProperty IsTentativeActivationFocusEnabledProperty = DependencyProperty.RegisterAttached(
            "IsTentativeActivationFocusEnabled", typeof(bool), typeof(GazeBehavior),
            new PropertyMetadata(false, (d, e) => Raise(TentativeActivationFocusEnabledChanged, d, element => new UIElementEventArgs(element))));

        public static readonly DependencyProperty PannableProperty = DependencyProperty.RegisterAttached(
            "Pannable", typeof(PannableParams?), typeof(GazeBehavior),
            new PropertyMetadata(null, (d, e) => Raise(PannableChanged, d,
                element => new PannableChangedEventArgs(element, (PannableParams?)e.OldValue, (PannableParams?)e.NewValue))));

        /// <summary>
        /// The number of Activate handlers of an element.
        /// </summary>
        private static readonly DependencyProperty ActivateHandlerCountProperty = DependencyProperty.RegisterAttached(
            "ActivateHandlerCount", typeof(int), typeof(GazeBehavior), new PropertyMetadata(0));

        /// <summary>
        /// UIElement's store of its routed event handlers, which isn't public.
        /// </summary>
        private static readonly PropertyInfo EventHandlersStoreProperty =
            typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic);

        static GazeBehavior()
        {
            EventManager.RegisterClassHandler(typeof(FrameworkElement), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnElementLoaded));
        }

        public static event EventHandler<UIElementEventArgs> ActivatableAdded;

        public static event EventHandler<UIElementEventArgs> ActivatableRemoved;

        public static event EventHandler<UIElementEventArgs> TentativeActivationFocusEnabledChanged;

        public static event EventHandler<PannableChangedEventArgs> PannableChanged;

        public static void AddActivateHandler(DependencyObject element, RoutedEventHandler handler)
        {
            var uiElement = (UIElement)element;
            uiElement.AddHandler(ActivateEvent, handler);
            int count = (int)element.GetValue(ActivateHandlerCountProperty) + 1;
            element.SetValue(ActivateHandlerCountProperty, count);
            if (count == 1)
            {
                Raise(ActivatableAdded, element, e => new UIElementEventArgs(e));
            }
        }

        public static void RemoveActivateHandler(DependencyObject element, RoutedEventHandler handler)
        {
            var uiElement = (UIElement)element;
            uiElement.RemoveHandler(ActivateEvent, handler);
            int count = Math.Max(0, (int)element.GetValue(ActivateHandlerCountProperty) - 1);
            element.SetValue(ActivateHandlerCountProperty, count);
            if (count == 0)
            {
                Raise(ActivatableRemoved, element, e => new UIElementEventArgs(e));
            }
        }

        public static bool GetIsTentativeActivationFocusEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsTentativeActivationFocusEnabledProperty);
        }

        public static void SetIsTentativeActivationFocusEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsTentativeActivationFocusEnabledProperty, value);
        }

        public static PannableParams? GetPannable(DependencyObject element)
        {
            return (PannableParams?)element.GetValue(PannableProperty);
        }

        public static void SetPannable(DependencyObject element, PannableParams? value)
        {
            element.SetValue(PannableProperty, value);
        }

        /// <summary>
        /// Announces a loaded element that holds Activate handlers, however they were attached. The
        /// repository registers an element once, and again after it was unloaded.
        /// </summary>
        private static void OnElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = (UIElement)sender;
            object store = EventHandlersStoreProperty.GetValue(element, null);
            if (store == null)
            {
                return;
            }

            var handlers = (RoutedEventHandlerInfo[])store.GetType().GetMethod("GetRoutedEventHandlers")
                .Invoke(store, new object[] { ActivateEvent });
            if (handlers != null && handlers.Length > 0)
            {
                Raise(ActivatableAdded, element, frameworkElement => new UIElementEventArgs(frameworkElement));
            }
        }

        /// <summary>
        /// Raises the event for a framework element; other objects have no interactor.
        /// </summary>
        private static void Raise<TArgs>(EventHandler<TArgs> handler, DependencyObject element, Func<FrameworkElement, TArgs> createArgs)
        {
            element.As<FrameworkElement>(frameworkElement => handler.Raise(null, createArgs(frameworkElement)));
        }
    }
}

/*
 * Turns the IsGazeAware attached property into the static GazeAwareAdded and GazeAwareRemoved
 * events, so a listener learns which framework elements became gaze aware or stopped being so.
 */
namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Windows;

    /// <summary>
    /// Makes WPF elements gaze aware: the engine tells them whether the user looks at them.
    /// </summary>
    public static class WpfGazeAwareBehavior
    {
        public static readonly DependencyProperty IsGazeAwareProperty = DependencyProperty.RegisterAttached(
            "IsGazeAware", typeof(bool), typeof(WpfGazeAwareBehavior), new PropertyMetadata(false, OnIsGazeAwareChanged));

        public static event EventHandler<UIElementEventArgs> GazeAwareAdded;

        public static event EventHandler<UIElementEventArgs> GazeAwareRemoved;

        public static bool GetIsGazeAware(DependencyObject element)
        {
            return (bool)element.GetValue(IsGazeAwareProperty);
        }

        public static void SetIsGazeAware(DependencyObject element, bool value)
        {
            element.SetValue(IsGazeAwareProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value really changes, so setting true twice raises one
        /// GazeAwareAdded. An element that is not a FrameworkElement, or an event with no
        /// subscriber, raises nothing.
        /// </summary>
        private static void OnIsGazeAwareChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = element as FrameworkElement;
            // Copying the delegate into a local before the null check means an unsubscribe between
            // the check and the call cannot leave it null.
            var handler = (bool)e.NewValue ? GazeAwareAdded : GazeAwareRemoved;
            if (frameworkElement != null && handler != null)
            {
                handler(null, new UIElementEventArgs(frameworkElement));
            }
        }
    }
}

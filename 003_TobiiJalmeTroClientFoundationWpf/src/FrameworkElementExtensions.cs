/*
 * Keeps an element's interactor data in attached dependency properties, so the data lives on the
 * WPF element itself. Also offers the geometry and tree helpers that work with it. Values are
 * written through the Set methods and read back through the Get methods. Only the top-level window
 * falls back to a live lookup when nothing is stored. Screen rectangles come from PointToScreen,
 * which throws for an element that isn't connected to a presentation source.
 */
namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;

    /// <summary>
    /// What the interactor repository keeps on elements, as attached properties, and the element
    /// helpers it calls.
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Registered without metadata, so the default is null, which GetTopLevelWindow reads as
        /// nothing stored.
        /// </summary>
        private static readonly DependencyProperty TopLevelWindowProperty = DependencyProperty.RegisterAttached(
            "TopLevelWindow", typeof(Window), typeof(FrameworkElementExtensions));

        private static readonly DependencyProperty IsInteractorProperty = DependencyProperty.RegisterAttached(
            "IsInteractor", typeof(bool), typeof(FrameworkElementExtensions), new PropertyMetadata(false));

        /// <summary>
        /// The default is null, so an element that was never given an id reads back null.
        /// </summary>
        private static readonly DependencyProperty InteractorIdProperty = DependencyProperty.RegisterAttached(
            "InteractorId", typeof(string), typeof(FrameworkElementExtensions));

        private static readonly DependencyProperty InteractorZProperty = DependencyProperty.RegisterAttached(
            "InteractorZ", typeof(double), typeof(FrameworkElementExtensions), new PropertyMetadata(0.0));

        /// <summary>
        /// Unlike the other properties this one is public, so it can be read or bound directly
        /// through GetValue.
        /// </summary>
        public static readonly DependencyProperty IsOccluderProperty = DependencyProperty.RegisterAttached(
            "IsOccluder", typeof(bool), typeof(FrameworkElementExtensions), new PropertyMetadata(false));

        /// <summary>
        /// The window that the repository found for the element, or else the element's window now.
        /// </summary>
        public static Window GetTopLevelWindow(this FrameworkElement element)
        {
            return (Window)element.GetValue(TopLevelWindowProperty) ?? Window.GetWindow(element);
        }

        /// <summary>
        /// Unlike GetTopLevelWindow, this ignores the stored window and always asks
        /// Window.GetWindow, which gives null for an element that is not in a window.
        /// </summary>
        public static bool TryGetTopLevelWindow(this FrameworkElement element, out Window window)
        {
            window = Window.GetWindow(element);
            return window != null;
        }

        public static void SetTopLevelWindow(this FrameworkElement element, Window window)
        {
            element.SetValue(TopLevelWindowProperty, window);
        }

        public static bool GetIsInteractor(this DependencyObject element)
        {
            return (bool)element.GetValue(IsInteractorProperty);
        }

        public static void SetIsInteractor(this DependencyObject element, bool value)
        {
            element.SetValue(IsInteractorProperty, value);
        }

        public static string GetInteractorId(this DependencyObject element)
        {
            return (string)element.GetValue(InteractorIdProperty);
        }

        public static void SetInteractorId(this DependencyObject element, string interactorId)
        {
            element.SetValue(InteractorIdProperty, interactorId);
        }

        public static void SetInteractorZ(this DependencyObject element, double z)
        {
            element.SetValue(InteractorZProperty, z);
        }

        public static void SetIsOccluder(this DependencyObject element, bool value)
        {
            element.SetValue(IsOccluderProperty, value);
        }

        /// <summary>
        /// The parent in the visual tree, or in the logical tree for an element outside one.
        /// </summary>
        public static DependencyObject GetParent(this DependencyObject element)
        {
            // The visual parent comes first. The logical parent is used only when there is no
            // visual parent, such as for content not yet placed in a visual tree.
            return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
        }

        public static IntPtr GetWindowHandle(this Window window)
        {
            // WpfInteractor turns this handle into its string window id.
            return new WindowInteropHelper(window).Handle;
        }

        /// <summary>
        /// The element's area on the screen, in pixels.
        /// </summary>
        public static Rect GetScreenRect(this FrameworkElement element)
        {
            // The two corners are mapped to the screen separately. The Rect constructor builds the
            // smallest rectangle holding both, so a mirroring transform still gives a positive
            // width and height.
            return new Rect(element.PointToScreen(new Point(0, 0)), element.PointToScreen(new Point(element.ActualWidth, element.ActualHeight)));
        }

        public static bool IntersectsWith(this Window window, Rect screenRect)
        {
            // Rect.IntersectsWith also counts rectangles that only touch at an edge, so a window
            // that merely borders the rect returns true.
            return window.GetScreenRect().IntersectsWith(screenRect);
        }

        public static bool IntersectsWith(this FrameworkElement element, FrameworkElement otherElement)
        {
            return element.GetScreenRect().IntersectsWith(otherElement.GetScreenRect());
        }
    }
}

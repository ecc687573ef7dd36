/*
 * Attached property that wires a button's Click to a parameterless method of its DataContext,
 * found by name through reflection.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Frontend.Views
{
    /// <summary>
    /// Lets a button call the method of its view model that the attached property names, when it
    /// is clicked.
    /// </summary>
    public static class ViewModelAction
    {
        public static readonly DependencyProperty MethodProperty = DependencyProperty.RegisterAttached(
            "Method", typeof(string), typeof(ViewModelAction), new PropertyMetadata(null, OnMethodChanged));

        public static string GetMethod(DependencyObject element)
        {
            return (string)element.GetValue(MethodProperty);
        }

        public static void SetMethod(DependencyObject element, string value)
        {
            element.SetValue(MethodProperty, value);
        }

        private static void OnMethodChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var button = element as ButtonBase;
            // A handler is added only when the old value was null, so renaming the method does not
            // add a second one.
            if (button != null && e.OldValue == null)
            {
                button.Click += (sender, args) =>
                {
                    // Read at click time, so a DataContext that changes after wiring is the one
                    // called.
                    object viewModel = button.DataContext;
                    viewModel.GetType().GetMethod(GetMethod(button)).Invoke(viewModel, null);
                };
            }
        }
    }
}

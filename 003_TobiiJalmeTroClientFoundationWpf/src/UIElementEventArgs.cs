namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    using System;
    using System.Windows;

    /// <summary>
    /// Names the element whose gaze behaviors changed.
    /// </summary>
    public class UIElementEventArgs : EventArgs
    {
        public UIElementEventArgs(FrameworkElement element)
        {
            Element = element;
        }

        public FrameworkElement Element { get; private set; }
    }

    /// <summary>
    /// Names the element whose pannable settings changed, with the old and the new settings.
    /// </summary>
    public class PannableChangedEventArgs : UIElementEventArgs
    {
        public PannableChangedEventArgs(FrameworkElement element, PannableParams? oldValue, PannableParams? newValue)
            : base(element)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public PannableParams? OldValue { get; private set; }

        public PannableParams? NewValue { get; private set; }
    }
}

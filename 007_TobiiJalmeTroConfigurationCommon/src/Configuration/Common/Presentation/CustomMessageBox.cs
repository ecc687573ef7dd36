/*
 * Builds and shows a modal message window with wrapped body text and one close button. The window
 * is sized to its content and centred on the owner, and the call returns only after the window
 * closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.JalmeTro.Configuration.Common.Presentation
{
    public static class CustomMessageBox
    {
        /// <summary>
        /// Shows a message with one button, which closes it, over the owner window.
        /// </summary>
        public static void ShowOk(string body, string header, string closeButtonText, Window owner)
        {
            // Being both default and cancel, the button answers Enter and Escape alike.
            var closeButton = new Button { Content = closeButtonText, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right };
            var window = new Window
            {
                Title = header,
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new StackPanel { Margin = new Thickness(16), Children = { new TextBlock { Text = body, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 }, closeButton } }
            };
            closeButton.Click += (sender, e) => window.Close();
            window.ShowDialog();
        }
    }
}

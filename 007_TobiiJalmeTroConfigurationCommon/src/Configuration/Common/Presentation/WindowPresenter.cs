using System;
using System.Windows;
using Tobii.JalmeTro.Configuration.Common.DisplayHandling;

namespace Tobii.JalmeTro.Configuration.Common.Presentation
{
    /// <summary>
    /// What a window of the configuration tools is shown for.
    /// </summary>
    public enum WindowPresenterType
    {
        /// <summary>A window over a whole screen, above the others, while the user is tested or calibrated.</summary>
        Recalibration
    }

    /// <summary>
    /// Shows the windows of the configuration tools, through the presenter given to <see cref="Initialize"/>.
    /// </summary>
    public abstract class WindowPresenter
    {
        private static WindowPresenter _presenter;

        public static void Initialize(WindowPresenter presenter)
        {
            _presenter = presenter;
        }

        /// <summary>
        /// Shows a new window of the type on the rectangle, with the view model as its data
        /// context, as a dialog; onClosed is called when it closes.
        /// </summary>
        public static void ShowWindowDialog<TWindow>(PixelRect bounds, object viewModel, Action onClosed, WindowPresenterType type)
            where TWindow : Window, new()
        {
            _presenter.ShowDialog(new TWindow(), bounds, viewModel, onClosed, type);
        }

        protected abstract void ShowDialog(Window window, PixelRect bounds, object viewModel, Action onClosed, WindowPresenterType type);
    }

    public class DefWindowPresenter : WindowPresenter
    {
        protected override void ShowDialog(Window window, PixelRect bounds, object viewModel, Action onClosed, WindowPresenterType type)
        {
            Point topLeft = ScreenManager.PixelsToDiu(window, new Point(bounds.Left, bounds.Top));
            Point size = ScreenManager.PixelsToDiu(window, new Point(bounds.Width, bounds.Height));
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.WindowStyle = WindowStyle.None;
            window.Topmost = type == WindowPresenterType.Recalibration;
            window.Left = topLeft.X;
            window.Top = topLeft.Y;
            window.Width = size.X;
            window.Height = size.Y;
            window.DataContext = viewModel;
            window.Closed += (sender, e) => onClosed();
            window.ShowDialog();
        }
    }
}

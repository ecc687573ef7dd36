using System.Windows;
using System.Windows.Media;

namespace Tobii.JalmeTro.Configuration.Common.Presentation
{
    public static class ScreenManager
    {
        /// <summary>
        /// Turns a point in pixels into device-independent units, at the resolution of the visual.
        /// </summary>
        public static Point PixelsToDiu(Visual visual, Point pixels)
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(visual);
            return new Point(pixels.X / dpi.DpiScaleX, pixels.Y / dpi.DpiScaleY);
        }
    }
}

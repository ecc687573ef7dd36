/*
 * A desktop rectangle in pixels, which DefWindowPresenter turns into device-independent units to
 * place a window.
 */
namespace Tobii.JalmeTro.Configuration.Common.DisplayHandling
{
    /// <summary>
    /// A rectangle of the desktop, in pixels.
    /// </summary>
    public struct PixelRect
    {
        public PixelRect(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The setters are private, so only the constructor sets the four values;
        /// default(PixelRect) has all four at zero.
        /// </summary>
        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}

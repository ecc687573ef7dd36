using Tobii.JalmeTro.Common.PropertyBag.Extraction;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Common.Mathematics
{
    /// <summary>
    /// A rectangle in screen coordinates.
    /// </summary>
    public struct Rectangle
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        /// <summary>
        /// Whether the two rectangles share an area; an empty rectangle intersects nothing.
        /// </summary>
        public bool IntersectsWith(Rectangle other)
        {
            return !IsEmpty && !other.IsEmpty
                && X < other.X + other.Width && other.X < X + Width
                && Y < other.Y + other.Height && other.Y < Y + Height;
        }

        /// <summary>
        /// Grows this rectangle to hold the other one too; an empty rectangle takes the other one.
        /// </summary>
        public void Union(Rectangle other)
        {
            if (other.IsEmpty)
            {
                return;
            }

            if (IsEmpty)
            {
                this = other;
                return;
            }

            double right = System.Math.Max(X + Width, other.X + other.Width);
            double bottom = System.Math.Max(Y + Height, other.Y + other.Height);
            X = System.Math.Min(X, other.X);
            Y = System.Math.Min(Y, other.Y);
            Width = right - X;
            Height = bottom - Y;
        }
    }

    public static class BoundsExtensions
    {
        /// <summary>
        /// The rectangle of bounds that keep it in the properties X, Y, Width and Height; other or
        /// missing bounds give an empty rectangle.
        /// </summary>
        public static Rectangle ToRectangle(this IBounds bounds)
        {
            if (bounds == null)
            {
                return new Rectangle();
            }

            return new Rectangle(
                bounds.GetValueLean<double>("X"),
                bounds.GetValueLean<double>("Y"),
                bounds.GetValueLean<double>("Width"),
                bounds.GetValueLean<double>("Height"));
        }
    }
}

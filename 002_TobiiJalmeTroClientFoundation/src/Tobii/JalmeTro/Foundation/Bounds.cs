using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Foundation
{
    /// <summary>
    /// Bounds in memory; rectangular bounds keep their rectangle in the properties X, Y, Width and
    /// Height.
    /// </summary>
    public class Bounds : MutablePropertyBag, IBounds
    {
        /// <summary>
        /// Bounds that cover no region.
        /// </summary>
        public static readonly Bounds Empty = new Bounds(BoundsType.None);

        private Bounds(BoundsType boundsType)
        {
            BoundsType = boundsType;
        }

        public BoundsType BoundsType { get; private set; }

        public IPropertyBag Data
        {
            get
            {
                IProperty property;
                return TryGetProperty("Data", out property) ? property.Value as IPropertyBag : null;
            }
        }

        public void Validate()
        {
        }

        /// <summary>
        /// A copy of the given bounds.
        /// </summary>
        public static Bounds Create(IBounds source)
        {
            var bounds = new Bounds(source.BoundsType);
            foreach (IProperty property in source.Properties)
            {
                bounds.SetPropertyValue(property.Name, property.Value);
            }

            return bounds;
        }

        public static Bounds CreateRectangular(Rectangle rectangle)
        {
            var bounds = new Bounds(BoundsType.Rectangular);
            bounds.SetPropertyValue("X", rectangle.X);
            bounds.SetPropertyValue("Y", rectangle.Y);
            bounds.SetPropertyValue("Width", rectangle.Width);
            bounds.SetPropertyValue("Height", rectangle.Height);
            return bounds;
        }
    }
}

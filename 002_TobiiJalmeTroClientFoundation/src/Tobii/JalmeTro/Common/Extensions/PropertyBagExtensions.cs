using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Common.PropertyBag.Extraction;

namespace Tobii.JalmeTro.Common.Extensions
{
    /// <summary>
    /// Gives the extraction of property values to code that imports the common extensions.
    /// </summary>
    public static class PropertyBagExtensions
    {
        /// <inheritdoc cref="PropertyBagExtraction.GetValue{T}"/>
        public static T GetValue<T>(this IPropertyBag propertyBag, string name)
        {
            return PropertyBagExtraction.GetValue<T>(propertyBag, name);
        }

        /// <summary>
        /// Sets the value of a property of a bag that can be changed.
        /// </summary>
        public static void SetValue(this IPropertyBag propertyBag, string name, object value)
        {
            ((IMutablePropertyBag)propertyBag).SetPropertyValue(name, value);
        }
    }
}

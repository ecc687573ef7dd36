using System;
using System.Collections.Generic;
using System.Globalization;

namespace Tobii.JalmeTro.Common.PropertyBag.Extraction
{
    /// <summary>
    /// Reads typed values out of property bags.
    /// </summary>
    public static class PropertyBagExtraction
    {
        /// <summary>
        /// Gets the value of a property as the given type; a missing property throws.
        /// </summary>
        public static T GetValue<T>(this IPropertyBag propertyBag, string name)
        {
            IProperty property;
            if (!propertyBag.TryGetProperty(name, out property))
            {
                throw new KeyNotFoundException("The property bag has no property " + name);
            }

            return Convert<T>(property.Value);
        }

        /// <summary>
        /// Gets the value of a property as the given type; a missing property gives default(T).
        /// </summary>
        public static T GetValueLean<T>(this IPropertyBag propertyBag, string name)
        {
            IProperty property;
            return propertyBag.TryGetProperty(name, out property) ? Convert<T>(property.Value) : default(T);
        }

        /// <summary>
        /// Numbers convert to other numbers, booleans and enums, strings to enums by name.
        /// </summary>
        private static T Convert<T>(object value)
        {
            if (value == null || value is T)
            {
                return (T)value;
            }

            Type type = typeof(T);
            if (type.IsEnum)
            {
                var name = value as string;
                return (T)(name != null ? Enum.Parse(type, name) : Enum.ToObject(type, value));
            }

            return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

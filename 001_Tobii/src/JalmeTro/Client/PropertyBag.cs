/*
 * Wraps a native property bag and copies data between it and ordinary .NET objects by reflection.
 * Populate writes each public instance field and property of a source object into the bag by name.
 * PopulateObject does the reverse, converting each bag property to the target member's type
 * through Property.GetValueAs.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
    using Tobii.JalmeTro.Client.Interop;

    [DebuggerTypeProxy(typeof(Tobii.JalmeTro.Common.PropertyBag.Debug.PropertyBagDebuggerTypeProxy))]
    public class PropertyBag : InteractionObject, IInteractionObject, IMutablePropertyBag, IPropertyBag
    {
        internal PropertyBag(Context context, IntPtr hPropertyBag) : base(context, hPropertyBag, disposeHandle: true) { }

        public PropertyBagType PropertyBagType
        {
            get
            {
                PropertyBagType propertyBagType = default(PropertyBagType);
                InteropHelper.Validate(JalmeTro.GetPropertyBagType(this, ref propertyBagType));
                return propertyBagType;
            }
        }

        public void Populate(object source)
        {
            if (source == null)
            {
                return;
            }

            Type sourceType = source.GetType();

            // Only public instance members are read; static and non-public ones are ignored.
            foreach (FieldInfo field in sourceType.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                SetPropertyValue(field.Name, field.GetValue(source));
            }

            foreach (PropertyInfo property in sourceType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                SetPropertyValue(property.Name, property.GetValue(source, null));
            }
        }

        public void PopulateObject(object target)
        {
            Type targetType = target.GetType();
            foreach (Property property in this.Properties)
            {
                // For each bag property, a public field with the same name is preferred over a
                // public property, and names matching neither are skipped silently.
                var targetField = targetType.GetField(property.Name);
                if (targetField != null)
                {
                    // GetValueAs calls back into PopulateObject when the value is itself an
                    // Object-type bag, so nested objects are filled too.
                    object value = property.GetValueAs(targetField.FieldType);
                    targetField.SetValue(target, value);
                    continue;
                }

                var targetProperty = targetType.GetProperty(property.Name);
                if (targetProperty != null)
                {
                    object value = property.GetValueAs(targetProperty.PropertyType);
                    targetProperty.SetValue(target, value, null);
                    continue;
                }
            }
        }
    }
}

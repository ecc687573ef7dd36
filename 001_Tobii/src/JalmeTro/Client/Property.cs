/*
 * Wraps a native property handle and converts its value between native value types and .NET
 * objects. Reads go through GetValue, which switches on the native value type and fetches an
 * integer, real, string, blob or object handle, turning property bags into either themselves or
 * sequences of element values. GetValueAs then coerces that result to a requested type. Writes go
 * through SetValue, which tests the object's type in a fixed order and calls the matching native
 * setter, building new property bags for collections and arbitrary objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Common.Utils;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
    using Tobii.JalmeTro.Client.Interop;

    [DebuggerDisplay("{Name}@[{GetHandleAsHexString()}]")]
    [DebuggerTypeProxy(typeof(Debug.PropertyDebuggerTypeProxy))]
    public class Property : HandleWrapper, IProperty
    {
        /// <summary>
        /// Cache for Attributes, filled on first read and never refreshed.
        /// </summary>
        private object[] _attributes;

        internal Property(Context context, IntPtr hProperty) : base(hProperty)
        {
            Context = context;
        }

        public Context Context { get; private set; }

        public string Name
        {
            get
            {
                return JalmeTroUtils.GetString(this, JalmeTro.GetPropertyName);
            }
        }

        public object Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }
        }

        public PropertyValueType ValueType
        {
            get
            {
                PropertyValueType valueType = default(PropertyValueType);
                InteropHelper.Validate(JalmeTro.GetPropertyValueType(this, ref valueType));
                return valueType;
            }
        }

        public PropertyFlags Flags
        {
            get
            {
                PropertyFlags flags = default(PropertyFlags);
                InteropHelper.Validate(JalmeTro.GetPropertyFlags(this, ref flags));
                return flags;
            }
        }

        public TValue GetValueAs<TValue>()
        {
            return (TValue)GetValueAs(typeof(TValue));
        }

        /// <summary>
        /// Only an Object value holding a non-Object (array) property bag qualifies. A non-object
        /// value, an interaction object that is not a property bag, or an Object-type bag each
        /// raise InvalidCastException. Each element property is then converted with
        /// GetValueAs&lt;TValue&gt;.
        /// </summary>
        public IEnumerable<TValue> GetValueAsEnumerable<TValue>()
        {
            PropertyValueType valueType = default(PropertyValueType);
            InteropHelper.Validate(JalmeTro.GetPropertyValueType(this, ref valueType));
            if (valueType != PropertyValueType.Object)
            {
                throw new InvalidCastException();
            }

            IntPtr hValueObject;
            InteropHelper.Validate(JalmeTro.GetPropertyValueAsObject(this, out hValueObject));
            InteractionObject valueObject = Context.CreateInteractionObject(hValueObject);
            if (valueObject.ObjectType != InteractionObjectType.PropertyBag)
            {
                throw new InvalidCastException();
            }

            PropertyBag propertyBag = (PropertyBag)valueObject;
            if (propertyBag.PropertyBagType == PropertyBagType.Object)
            {
                throw new InvalidCastException();
            }

            return Linq.Select(propertyBag.Properties, property => property.GetValueAs<TValue>());
        }

        /// <summary>
        /// Coercion runs in order. A null value passes through, and a value already of the
        /// requested type is returned. A property bag becomes a new instance of valueType, which
        /// needs a public parameterless constructor for Activator, filled by PopulateObject. An
        /// enum target parses a string by name but returns any other value unchanged.
        /// </summary>
        public object GetValueAs(Type valueType)
        {
            object value = Value;
            if (value == null)
            {
                return null;
            }

            if (valueType.IsInstanceOfType(value))
            {
                return value;
            }

            var objectValue = value as PropertyBag;
            if (objectValue != null)
            {
                value = Activator.CreateInstance(valueType);

                objectValue.PopulateObject(value);

                return value;
            }
            
            if (valueType.IsEnum)
            {
                var stringValue = value as string;
                if (stringValue != null)
                {
                    return Enum.Parse(valueType, stringValue);
                }
                else
                {
                    return value;
                }
            }

            // All other conversions use Convert.ChangeType with the invariant culture, so a Real
            // of 2.7 requested as int gives 3 and the string "1.5" requested as double gives 1.5
            // whatever the thread's culture.
            return Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
        }

        internal bool IsManuallyCloned
        {
            get
            {
                // Bit test: true only when the IsManuallyCloned bit is set in the flags read from
                // the native side on this call.
                return (Flags & PropertyFlags.IsManuallyCloned) == PropertyFlags.IsManuallyCloned;
            }
        }

        public object GetValue()
        {
            PropertyValueType valueType = default(PropertyValueType);
            InteropHelper.Validate(JalmeTro.GetPropertyValueType(this, ref valueType));

            switch (valueType)
            {
                case PropertyValueType.Null:
                    return null;

                case PropertyValueType.Integer:
                    int intValue;
                    InteropHelper.Validate(JalmeTro.GetPropertyValueAsInteger(this, out intValue));
                    return intValue;

                case PropertyValueType.Real:
                    double realValue;
                    InteropHelper.Validate(JalmeTro.GetPropertyValueAsReal(this, out realValue));
                    return realValue;

                case PropertyValueType.String:
                    return JalmeTroUtils.GetString(this, JalmeTro.GetPropertyValueAsString, 128);

                case PropertyValueType.Blob:
                    return JalmeTroUtils.GetBufferData<byte>(this, JalmeTro.GetPropertyValueAsBlob);

                case PropertyValueType.Object:
                    IntPtr hValue;
                    InteropHelper.Validate(JalmeTro.GetPropertyValueAsObject(this, out hValue));
                    var interactionObject = Context.CreateInteractionObject(hValue);
                    // Objects that are not property bags come back as plain InteractionObject
                    // wrappers.
                    if (interactionObject.ObjectType != InteractionObjectType.PropertyBag)
                    {
                        return interactionObject;
                    }

                    var propertyBag = (PropertyBag)interactionObject;
                    // An Object-type bag is returned as the bag itself, so GetValueAs can populate
                    // a target from it. Any other bag type is treated as an array and turned into
                    // the values of its properties.
                    if (propertyBag.PropertyBagType == PropertyBagType.Object)
                    {
                        return propertyBag;
                    }
                    else
                    {
                        return Linq.Select(propertyBag.Properties, property => property.Value);
                    }

                default:
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                        "Unexpected property value type: {0}", valueType));
            }
        }

        /// <summary>
        /// The order of the type tests matters: byte[] and string are both IEnumerable and must be
        /// caught before the collection branch. A bool is turned into its integer form so it falls
        /// into the int branch below.
        /// </summary>
        private void SetValue(object value)
        {
            if (value == null)
            {
                InteropHelper.Validate(JalmeTro.ClearPropertyValue(this));
                return;
            }

            if (value is double)
            {
                InteropHelper.Validate(JalmeTro.SetPropertyValueAsReal(this, (double)value));
                return;
            }

            var blobValue = value as byte[];
            if (blobValue != null)
            {
                // The address from Pin is used only inside the using block, for the native setter
                // that receives blobValue.Length as the byte count.
                using (var pinnedBlob = Pin.Create(blobValue))
                {
                    InteropHelper.Validate(JalmeTro.SetPropertyValueAsBlob(this, pinnedBlob.Address, blobValue.Length));
                }
                return;
            }

            if (value is bool)
            {
                value = new JalmeTroBoolean((bool)value).integerValue;
            }

            if (value is int || value.GetType().IsEnum)
            {
                // The (int) cast unboxes an enum straight to its integer value, so an enum member
                // declared as 2 is stored as Integer 2.
                InteropHelper.Validate(JalmeTro.SetPropertyValueAsInteger(this, (int)value));
                return;
            }

            var stringValue = value as string;
            if (stringValue != null)
            {
                InteropHelper.Validate(JalmeTro.SetPropertyValueAsString(this, stringValue));
                return;
            }

            var propertyBag = value as IPropertyBag;
            if (propertyBag != null)
            {
                // An IPropertyBag is converted into an interaction object by the context and
                // attached as the object value.
                InteractionObject valueObject = Context.CreateInteractionObject(propertyBag);

                InteropHelper.Validate(JalmeTro.SetPropertyValueAsObject(this, HandleWrapper.EmptyIfNull(valueObject)));
                return;
            }

            var values = value as System.Collections.IEnumerable;
            if (values != null)
            {
                // The sequence is copied to an array first. Each element then becomes an unnamed
                // property in a new Array-type bag, set through the Value setter so elements pass
                // through this same method; for example a List<int> {1, 2} yields an array bag
                // with two Integer properties.
                object[] valueArray = Linq.ToArray(Linq.Cast<object>(values));
                PropertyBag array = Context.CreatePropertyBag(PropertyBagType.Array);
                foreach (var arrayValue in valueArray)
                {
                    array.CreateProperty("").Value = arrayValue;
                }

                InteropHelper.Validate(JalmeTro.SetPropertyValueAsObject(this, HandleWrapper.EmptyIfNull(array)));
                return;
            }

            // Any other object, such as an instance of a plain class, is turned into a property
            // bag by the context.
            PropertyBag valuePropertyBag = Context.CreatePropertyBagFromObject(value);
            InteropHelper.Validate(JalmeTro.SetPropertyValueAsObject(this, HandleWrapper.EmptyIfNull(valuePropertyBag)));
        }

        /// <summary>
        /// Holds a single PropertyFlagsAttribute built from Flags at first access, so later flag
        /// changes are not reflected.
        /// </summary>
        public object[] Attributes
        {
            get
            {
                if (_attributes == null)
                {
                    _attributes = new object[] { new PropertyFlagsAttribute(Flags) };
                }

                return _attributes;
            }
        }

        /// <summary>
        /// Maps native value types to the .NET types GetValue returns for them. Object maps to
        /// IPropertyBag, and an unknown value type gives null instead of throwing.
        /// </summary>
        Type IProperty.ValueType
        {
            get
            {
                switch (ValueType)
                {
                    case PropertyValueType.Null:
                        return typeof(object);

                    case PropertyValueType.Integer:
                        return typeof(int);

                    case PropertyValueType.Real:
                        return typeof(double);

                    case PropertyValueType.String:
                        return typeof(string);

                    case PropertyValueType.Object:
                        return typeof(IPropertyBag);

                    case PropertyValueType.Blob:
                        return typeof(byte[]);

                    default:
                        return null;
                }
            }
        }
    }
}

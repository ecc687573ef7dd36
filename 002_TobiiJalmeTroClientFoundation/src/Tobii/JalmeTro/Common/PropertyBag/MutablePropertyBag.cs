/*
 * Keeps properties in a list guarded by a lock on that list, so reads and writes from several
 * threads don't interleave. A lookup scans the list for the first exact, case-sensitive name
 * match. Setting a value either appends a new property or puts a new immutable Property at the
 * same index, so a name keeps its first position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.JalmeTro.Common.PropertyBag
{
    /// <summary>
    /// A property bag in memory, keeping its properties in the order they were added.
    /// </summary>
    public class MutablePropertyBag : IMutablePropertyBag
    {
        private readonly List<IProperty> _properties = new List<IProperty>();

        public IEnumerable<IProperty> Properties
        {
            get
            {
                lock (_properties)
                {
                    // Returns a copy, so callers can enumerate it while other threads set values.
                    return _properties.ToList();
                }
            }
        }

        public bool TryGetProperty(string name, out IProperty property)
        {
            lock (_properties)
            {
                property = _properties.FirstOrDefault(p => p.Name == name);
                return property != null;
            }
        }

        public void SetPropertyValue(string name, object value)
        {
            lock (_properties)
            {
                int index = _properties.FindIndex(p => p.Name == name);
                if (index < 0)
                {
                    _properties.Add(new Property(name, value));
                }
                else
                {
                    _properties[index] = new Property(name, value);
                }
            }
        }

        private class Property : IProperty
        {
            public Property(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }

            public object Value { get; private set; }

            public Type ValueType
            {
                // A null value reports typeof(object).
                get { return Value == null ? typeof(object) : Value.GetType(); }
            }

            public object[] Attributes
            {
                // Properties set here never carry attributes such as PropertyFlagsAttribute.
                get { return new object[0]; }
            }
        }
    }
}

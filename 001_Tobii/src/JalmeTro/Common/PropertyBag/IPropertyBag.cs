using System;
using System.Collections.Generic;

namespace Tobii.JalmeTro.Common.PropertyBag
{
	/// <summary>
	/// A named value of a property bag.
	/// </summary>
	public interface IProperty
	{
		string Name { get; }

		object Value { get; }

		/// <summary>
		/// The .NET type of the value.
		/// </summary>
		Type ValueType { get; }

		/// <summary>
		/// Attributes of the property, such as <see cref="PropertyFlagsAttribute"/>.
		/// </summary>
		object[] Attributes { get; }
	}

	/// <summary>
	/// A set of named values.
	/// </summary>
	public interface IPropertyBag
	{
		IEnumerable<IProperty> Properties { get; }

		bool TryGetProperty(string name, out IProperty property);
	}

	/// <summary>
	/// A property bag whose values can be set.
	/// </summary>
	public interface IMutablePropertyBag : IPropertyBag
	{
		void SetPropertyValue(string name, object value);
	}
}

using System;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Common.PropertyBag
{
	/// <summary>
	/// Carries the flags of a property, so that copying code can see them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class PropertyFlagsAttribute : Attribute
	{
		public PropertyFlagsAttribute(PropertyFlags flags)
		{
			Flags = flags;
		}

		public PropertyFlags Flags { get; private set; }
	}
}

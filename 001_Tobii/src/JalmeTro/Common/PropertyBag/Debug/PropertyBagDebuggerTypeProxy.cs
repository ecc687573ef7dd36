using System.Diagnostics;
using System.Linq;

namespace Tobii.JalmeTro.Common.PropertyBag.Debug
{
	/// <summary>
	/// Shows a property bag in the debugger as its list of properties.
	/// </summary>
	public class PropertyBagDebuggerTypeProxy
	{
		private readonly IPropertyBag _propertyBag;

		public PropertyBagDebuggerTypeProxy(IPropertyBag propertyBag)
		{
			_propertyBag = propertyBag;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public IProperty[] Properties
		{
			get { return _propertyBag.Properties.ToArray(); }
		}
	}
}

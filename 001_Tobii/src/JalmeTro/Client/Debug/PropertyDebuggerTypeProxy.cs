namespace Tobii.JalmeTro.Client.Debug
{
	/// <summary>
	/// Shows a property in the debugger as its name, type and value.
	/// </summary>
	public class PropertyDebuggerTypeProxy
	{
		private readonly Property _property;

		public PropertyDebuggerTypeProxy(Property property)
		{
			_property = property;
		}

		public string Name
		{
			get { return _property.Name; }
		}

		public object Value
		{
			get { return _property.Value; }
		}
	}
}

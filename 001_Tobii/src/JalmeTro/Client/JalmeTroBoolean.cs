namespace Tobii.JalmeTro.Client
{
	/// <summary>
	/// A boolean as the native client stores it: 1 for true, 0 for false.
	/// </summary>
	public struct JalmeTroBoolean
	{
		public readonly int integerValue;

		public JalmeTroBoolean(bool value)
		{
			integerValue = value ? 1 : 0;
		}
	}
}

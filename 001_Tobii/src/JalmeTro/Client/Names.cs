namespace Tobii.JalmeTro.Client
{
	/// <summary>
	/// Names of the properties that interaction objects share.
	/// </summary>
	public static class Names
	{
		public const string Data = "Data";
		public const string Timestamp = "Timestamp";
		public const string StatePath = "StatePath";
	}
}

namespace Tobii.JalmeTro.Framework
{
	public enum CommandType
	{
		Action = 1,
		LaunchConfigurationTool,
		HandshakeSuspend
	}

	public enum ActionType
	{
		Activation = 1,
		ActivationModeOn,
		Deactivation
	}

	public enum ConfigurationTool
	{
		RecalibrateUser = 1
	}

	public enum NotificationType
	{
		StateChanged = 1,

		/// <summary>
		/// Another name for <see cref="StateChanged"/>.
		/// </summary>
		State = StateChanged
	}

	/// <summary>
	/// Which eyes the current profile tracks.
	/// </summary>
	public enum TrackedEyes
	{
		Both = 0,
		Left = 1,
		Right = 2
	}
}

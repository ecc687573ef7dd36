namespace Tobii.JalmeTro.Framework
{
	/// <summary>
	/// Result of a call to the native client.
	/// </summary>
	public enum ResultCode
	{
		Ok = 1,
		SystemNotInitialized,
		SystemAlreadyInitialized,
		InvalidParameter,
		InvalidOperation,
		InvalidBufferSize,
		NotFound,
		ParentMismatch,
		InterruptedByInteractors,
		ConnectionFailed,
		Cancelled
	}
}

using System;

namespace Tobii.JalmeTro.Common.Exceptions
{
	/// <summary>
	/// Thrown when a call to the native client fails with a result code that the caller did not accept.
	/// </summary>
	public class InteractionApiException : Exception
	{
		public InteractionApiException(string message) : base(message)
		{
		}
	}
}

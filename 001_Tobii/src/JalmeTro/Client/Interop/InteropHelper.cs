using System.Linq;
using Tobii.JalmeTro.Common.Exceptions;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Interop
{
	/// <summary>
	/// Checks the result codes of the native calls.
	/// </summary>
	public static class InteropHelper
	{
		/// <summary>
		/// Gives true for <see cref="ResultCode.Ok"/> and false for one of the accepted codes;
		/// any other code throws.
		/// </summary>
		public static bool Validate(ResultCode result, params ResultCode[] acceptedResults)
		{
			if (result == ResultCode.Ok)
			{
				return true;
			}

			if (acceptedResults.Contains(result))
			{
				return false;
			}

			throw new InteractionApiException("The native call failed: " + result);
		}
	}
}

using System;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// Represents data that is returned by asynchronous operations.
	/// </summary>
	/// <remarks>
	/// An asynchronous operation may :
	/// <list type="bullet">
	/// <item><description>
	/// Return data: <see cref="Data"/> property will contain the remote call result.
	/// </description></item>
	/// <item><description>
	/// Return both data and error: <see cref="Data"/> property will contain the remote call result
	/// and <see cref="ErrorMessage"/> will contain the error message.
	/// </description></item>
	/// </list>
	/// </remarks>
	public class AsyncData : InteractionObject<AsyncData>
	{
		/// <summary>
		/// addRef is false because the handle comes from the native completion callback, and this
		/// wrapper takes over that reference rather than adding another.
		/// </summary>
		internal AsyncData(Context context, IntPtr hAsyncData) : base(context, hAsyncData, addRef: false) { }

		/// <summary>
		/// Gets the result of the asynchronous operation.
		/// </summary>
		/// <returns>The requested data, or <c>null</c> if the asynchronous operation did not return data.</returns>
		public InteractionObject Data
		{
			get
			{
				IntPtr hData;
				// An InvalidParameter result counts as "no data" and yields null, while any other
				// failure code is left to Validate to report.
				return InteropHelper.Validate(JalmeTro.GetAsyncDataContent(this, out hData), ResultCode.InvalidParameter)
					? Context.CreateInteractionObject(hData)
					: null;
			}
		}

		/// <summary>
		/// Gets the error message of the asynchronous operation.
		/// </summary>
		/// <returns>The error message, or <c>null</c> if the operation completed without an error.</returns>
		public string ErrorMessage
		{
			get
			{
				// The error message is read from the data object, so an operation that returned no
				// data has no message either.
				InteractionObject data = Data;
				if (data == null)
				{
					return null;
				}

				string errorMessage;
				// The result of TryGetPropertyValue is ignored, so a missing "ErrorMessage"
				// property leaves errorMessage at its out value and that value is returned.
				data.TryGetPropertyValue("ErrorMessage", out errorMessage);
				return errorMessage;
			}
		}

		/// <summary>
		/// Gets the result code of the asynchronous operation.
		/// </summary>
		/// <param name="resultCode">Receives the result code.</param>
		/// <returns><c>true</c> if the request succeeded, <c>false</c> if an error occurred.</returns>
		public bool TryGetResultCode(out ResultCode resultCode)
		{
			// An InvalidParameter result gives false instead of being reported by Validate.
			return InteropHelper.Validate(JalmeTro.GetAsyncDataResultCode(this, out resultCode), ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Returns null both when there is no data and when the data is not of the requested type.
		/// </summary>
		public TInteractionObject GetDataAs<TInteractionObject>() where TInteractionObject : InteractionObject
		{
			return Data as TInteractionObject;
		}
	}
}

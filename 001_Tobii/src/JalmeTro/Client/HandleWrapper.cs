using System;
using System.Globalization;

namespace Tobii.JalmeTro.Client
{
	/// <summary>
	/// Holds an opaque handle to an object of the native client.
	/// </summary>
	public class HandleWrapper
	{
		/// <summary>
		/// A wrapper of the empty handle.
		/// </summary>
		public static readonly HandleWrapper Empty = new HandleWrapper(IntPtr.Zero);

		public HandleWrapper(IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; protected set; }

		/// <summary>
		/// The wrapper itself, or <see cref="Empty"/> when it is null.
		/// </summary>
		public static HandleWrapper EmptyIfNull(HandleWrapper handleWrapper)
		{
			return handleWrapper ?? Empty;
		}

		public string GetHandleAsHexString()
		{
			return Handle.ToInt64().ToString("X", CultureInfo.InvariantCulture);
		}
	}
}

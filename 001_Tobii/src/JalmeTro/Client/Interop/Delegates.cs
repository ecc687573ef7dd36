using System;
using System.Text;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Interop
{
	/// <summary>Reads a buffer: with a zero pointer it only reports the count it needs.</summary>
	public delegate ResultCode GetBufferDelegate(IntPtr pBuffer, ref int count);

	public delegate ResultCode GetBufferDataPInvokeDelegate(HandleWrapper handle, IntPtr pBuffer, ref int count);

	/// <summary>Reads a string: with a null builder it only reports the size it needs.</summary>
	public delegate ResultCode GetStringDelegate(StringBuilder stringBuilder, ref int size);

	public delegate ResultCode GetStringPInvokeDelegate(HandleWrapper handle, StringBuilder stringBuilder, ref int size);

	/// <summary>Called by the native client when an asynchronous operation completes.</summary>
	public delegate void AsyncDataCallback(IntPtr hAsyncData, IntPtr userParam);

	/// <summary>Called by the native client with a query, an event or a notification.</summary>
	public delegate void MessageCallback(IntPtr hObject, IntPtr userParam);

	public delegate void ConnectionStateChangedCallback(ConnectionState state, IntPtr userParam);
}

/*
 * Pins an object with a GCHandle so its address stays fixed for native code until Dispose frees
 * the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Tobii.JalmeTro.Client.Interop
{
	/// <summary>
	/// Pins an object while native code reads or writes it.
	/// </summary>
	public sealed class Pin : IDisposable
	{
		/// <summary>
		/// This field is not readonly because Free clears it in place; IsAllocated then turns false
		/// and a second Dispose does nothing.
		/// </summary>
		private GCHandle _handle;

		private Pin(object target)
		{
			_handle = GCHandle.Alloc(target, GCHandleType.Pinned);
		}

		public static Pin Create(object target)
		{
			return new Pin(target);
		}

		public IntPtr Address
		{
			get { return _handle.AddrOfPinnedObject(); }
		}

		public static explicit operator IntPtr(Pin pin)
		{
			return pin.Address;
		}

		public void Dispose()
		{
			if (_handle.IsAllocated)
			{
				_handle.Free();
			}
		}
	}
}

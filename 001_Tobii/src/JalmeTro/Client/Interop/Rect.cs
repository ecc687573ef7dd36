using System.Runtime.InteropServices;

namespace Tobii.JalmeTro.Client.Interop
{
	/// <summary>
	/// A rectangle as the native client passes it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Rect
	{
		public double X;
		public double Y;
		public double Width;
		public double Height;
	}
}

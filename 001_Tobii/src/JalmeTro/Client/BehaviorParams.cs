/*
 * Declares the structs that carry behavior parameters and behavior event data between the managed
 * side and the native client. Sequential layout keeps the fields in their declared order, so each
 * struct's field order and types must match what the native client reads and writes. Doubles hold
 * times, coordinates, steps and velocities.
 */
using System.Runtime.InteropServices;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	// The parameters of the behaviors and of their events, as the native client reads and writes them.
	// Booleans are integers (see JalmeTroBoolean).

	[StructLayout(LayoutKind.Sequential)]
	public struct ActivatableParams
	{
		/// <summary>
		/// Nonzero turns the option on; JalmeTroBoolean gives 1 or 0 for a bool.
		/// </summary>
		public int EnableTentativeFocus;
		public int EnableSmallItemDetection;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct ActivationFocusChangedEventParams
	{
		public int HasActivationFocus;
		public int HasTentativeActivationFocus;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct GazeAwareParams
	{
		public GazeAwareMode GazeAwareMode;
		public double DelayTime;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct GazeAwareEventParams
	{
		public int HasGaze;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct FixationDataParams
	{
		public FixationDataMode FixationDataMode;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct FixationDataEventParams
	{
		/// <summary>
		/// Each fixation event carries its mode and event type with the timestamp and point, so one
		/// handler can tell the kinds apart.
		/// </summary>
		public FixationDataMode FixationDataMode;
		public FixationDataEventType EventType;
		public double Timestamp;
		public double X;
		public double Y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct GazePointDataParams
	{
		public GazePointDataMode GazePointDataMode;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct GazePointDataEventParams
	{
		public GazePointDataMode GazePointDataMode;
		public double Timestamp;
		public double X;
		public double Y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct EyePositionDataEventParams
	{
		/// <summary>
		/// These flags tell whether each eye's position is present in this event.
		/// </summary>
		public int HasLeftEyePosition;
		public int HasRightEyePosition;
		public double Timestamp;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PannableParams
	{
		public int IsHandsFreeEnabled;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PannablePanEventParams
	{
		/// <summary>
		/// Velocities go in a pan event; PannableStepEventParams carries step amounts instead.
		/// </summary>
		public double PanVelocityX;
		public double PanVelocityY;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PannableStepEventParams
	{
		public double PanStepX;
		public double PanStepY;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PannableHandsFreeEventParams
	{
		/// <summary>
		/// Nonzero means hands-free panning is on after this event.
		/// </summary>
		public int HandsFreeEnabled;
	}
}

/*
 * Enumerations of behavior kinds, bounds kinds, event kinds and behavior modes; members with no
 * explicit value count up from the member before.
 */
namespace Tobii.JalmeTro.Framework
{
	public enum BehaviorType
	{
		GazePointData = 1,
		/// <summary>
		/// Counts on from GazePointData, so this is 2 and GazeDataDiagnostics is 7.
		/// </summary>
		EyePositionData,
		GazeAware,
		Activatable,
		Pannable,
		FixationData,
		GazeDataDiagnostics
	}

	public enum BoundsType
	{
		None = 0,
		Rectangular = 1
	}

	public enum ActivatableEventType
	{
		Activated = 1,
		ActivationFocusChanged = 2
	}

	public enum PannableEventType
	{
		Pan = 1,
		Step,
		HandsFree,
		Start
	}

	public enum GazeAwareMode
	{
		Normal = 1
	}

	public enum GazePointDataMode
	{
		Unfiltered = 1,
		LightlyFiltered = 2
	}

	public enum FixationDataMode
	{
		Slow = 1
	}

	public enum FixationDataEventType
	{
		Begin = 1,
		End,
		Data
	}
}

using System;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// Represents a behavior.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Do not use the constructor of this class to create an interaction object.
	/// Use <see cref="Context.CreateBehavior"/> instead.
	/// </para>
	/// <para>
	/// This class inherits from <see cref="PropertyBag"/>. It can therefore be used as a
	/// property bag.
	/// </para>
	/// </remarks>
	public class Behavior : InteractionObject<Behavior>, IBehavior
	{
		/// <summary>
		/// Constructor. Do not use: use <see cref="Context.CreateBehavior"/> instead.
		/// </summary>
		/// <param name="context">The context that will host this behavior.</param>
		/// <param name="hBehavior">An opaque handle to the native behavior. Must be convertible to an <see cref="InteractionObjectHandle"/>.</param>
		internal Behavior(Context context, IntPtr hBehavior) : base(context, hBehavior, addRef: true) { }

		/// <summary>
		/// Gets the type of the behavior.
		/// </summary>
		/// <value>The type of the behavior.</value>
		public BehaviorType BehaviorType
		{
			// Any failure code from the native call is passed to Validate without an accepted
			// exception, unlike the TryGet methods.
			get
			{
				BehaviorType type;
				InteropHelper.Validate(JalmeTro.GetBehaviorType(this, out type));
				return type;
			}
		}

		/// <summary>
		/// Gets the data added to the behavior.
		/// </summary>
		/// <value>
		/// The behavior's data, or <c>null</c> if no data is added to this behavior.
		/// </value>
		/// <remarks>
		/// All behaviors can have arbitrary object data added to them via the <see cref="PropertyBag"/> class.
		/// This property gets the object under the name "Data", if it exists.
		/// </remarks>
		public InteractionObject Data
		{
			get
			{
				Property property;
				// A "Data" property holding a value of another type is treated the same as no
				// property and gives null.
				return (TryGetProperty(Names.Data, out property) && property.ValueType == PropertyValueType.InteractionObject)
						   ? (InteractionObject) property.Value
						   : null;
			}
		}

		/// <summary>
		/// Sets the behavior's activatable parameters.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public void SetActivatableParams(ref ActivatableParams parameters)
		{
			// The parameters are passed by ref to match the native signature; failure goes through
			// Validate with no accepted codes.
			InteropHelper.Validate(JalmeTro.SetActivatableBehaviorParams(this, ref parameters));
		}

		/// <summary>
		/// Gets the behavior's activatable parameters.
		/// </summary>
		/// <param name="parameters">Receives the activatable parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is an activatable, <c>false</c> if the behavior is
		/// not an activatable.
		/// </returns>
		public bool TryGetActivatableParams(out ActivatableParams parameters)
		{
			// ParentMismatch means the behavior is not an activatable; that code and
			// InvalidParameter give false instead of being reported by Validate.
			return InteropHelper.Validate(JalmeTro.GetActivatableBehaviorParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's ActivatableEventType.
		/// <para>See the documentation of <see cref="ActivatableEventType"/> to get information about usage.</para>
		/// </summary>
		/// <param name="eventType">Will receive the behavior's ActivatableEventType.</param>
		/// <returns><c>true</c> if the behavior is an activatable, <c>false</c> if the behavior is
		/// not an activatable.</returns>
		public bool TryGetActivatableEventType(out ActivatableEventType eventType)
		{
			// Only ParentMismatch is accepted here, so an InvalidParameter result is handled by
			// Validate rather than returning false.
			return InteropHelper.Validate(JalmeTro.GetActivatableEventType(this, out eventType), ResultCode.ParentMismatch);
		}

		/// <summary>
		/// Gets the behavior's activation focus changed event parameters.
		/// </summary>
		/// <param name="parameters">Receives the activation focus changed event parameters.</param>
		/// <returns>
		/// <c>true</c> if the native behavior is an activatable, <c>false</c> if either the native behavior is
		/// not an activatable or the current event is not an activation focus changed event.
		/// </returns>
		public bool TryGetActivationFocusChangedEventParams(out ActivationFocusChangedEventParams parameters)
		{
			// ParentMismatch, for a behavior of another kind, and InvalidParameter, for an event
			// of another kind, both give false.
			return InteropHelper.Validate(JalmeTro.GetActivationFocusChangedEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Sets the behavior's gaze aware parameters.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public void SetGazeAwareParams(ref GazeAwareParams parameters)
		{
			// The parameters are passed by ref to match the native signature.
			InteropHelper.Validate(JalmeTro.SetGazeAwareBehaviorParams(this, ref parameters));
		}

		/// <summary>
		/// Gets the behavior's gaze aware parameters.
		/// </summary>
		/// <param name="parameters">Receives the gaze aware parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a gaze aware behavior, <c>false</c> if the behavior is
		/// not a gaze aware behavior.
		/// </returns>
		public bool TryGetGazeAwareParams(out GazeAwareParams parameters)
		{
			// ParentMismatch and InvalidParameter give false; other failures are reported by
			// Validate.
			return InteropHelper.Validate(JalmeTro.GetGazeAwareBehaviorParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's gaze aware event parameters.
		/// </summary>
		/// <param name="parameters">Receives the gaze aware event parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a gaze aware behavior, <c>false</c> if either the behavior does not
		/// support gaze awareness or the current event is not a gaze aware event.
		/// </returns>
		public bool TryGetGazeAwareEventParams(out GazeAwareEventParams parameters)
		{
			// ParentMismatch and InvalidParameter give false, covering a behavior of another kind
			// as well as an event of another kind.
			return InteropHelper.Validate(JalmeTro.GetGazeAwareBehaviorEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Sets the behavior's fixation data parameters.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public void SetFixationDataParams(ref FixationDataParams parameters)
		{
			// The parameters are passed by ref to match the native signature.
			InteropHelper.Validate(JalmeTro.SetFixationDataBehaviorParams(this, ref parameters));
		}

		/// <summary>
		/// Gets the behavior's fixation data parameters.
		/// </summary>
		/// <param name="parameters">Receives the fixation data parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a fixation data behavior, <c>false</c> if the
		/// behavior is not a fixation data behavior.
		/// </returns>
		public bool TryGetFixationParams(out FixationDataParams parameters)
		{
			// ParentMismatch and InvalidParameter give false; other failures are reported by
			// Validate.
			return InteropHelper.Validate(JalmeTro.GetFixationDataBehaviorParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's fixation data event parameters.
		/// </summary>
		/// <param name="parameters">Receives the fixation data event parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a fixation data behavior, <c>false</c> if either the behavior is not
		/// a fixation data behavior or the current event is not a fixation data event.
		/// </returns>
		public bool TryGetFixationDataEventParams(out FixationDataEventParams parameters)
		{
			// ParentMismatch and InvalidParameter give false, covering a behavior of another kind
			// as well as an event of another kind.
			return InteropHelper.Validate(JalmeTro.GetFixationDataEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Sets the behavior's gaze point data parameters.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public void SetGazePointDataParams(ref GazePointDataParams parameters)
		{
			// The parameters are passed by ref to match the native signature.
			InteropHelper.Validate(JalmeTro.SetGazePointDataBehaviorParams(this, ref parameters));
		}

		/// <summary>
		/// Gets the behavior's gaze point data parameters.
		/// </summary>
		/// <param name="parameters">Receives the gaze point data parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a gaze point data behavior, <c>false</c> if the
		/// behavior is not a gaze point data behavior.
		/// </returns>
		public bool TryGetGazePointParams(out GazePointDataParams parameters)
		{
			// ParentMismatch and InvalidParameter give false; other failures are reported by
			// Validate.
			return InteropHelper.Validate(JalmeTro.GetGazePointDataBehaviorParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's gaze point data event parameters.
		/// </summary>
		/// <param name="parameters">Receives the gaze point data event parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a gaze point data behavior, <c>false</c> if either the behavior is not a
		/// gaze point data behavior or the current event is not a gaze point data event.
		/// </returns>
		public bool TryGetGazePointDataEventParams(out GazePointDataEventParams parameters)
		{
			// ParentMismatch and InvalidParameter give false, covering a behavior of another kind
			// as well as an event of another kind.
			return InteropHelper.Validate(JalmeTro.GetGazePointDataEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's eye position data event parameters.
		/// </summary>
		/// <param name="parameters">Receives the eye position data event parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is an eye position data behavior, <c>false</c> if either the behavior is not
		/// an eye position data behavior or the current event is not an eye position data event.
		/// </returns>
		public bool TryGetEyePositionDataEventParams(out EyePositionDataEventParams parameters)
		{
			// ParentMismatch and InvalidParameter give false, covering a behavior of another kind
			// as well as an event of another kind.
			return InteropHelper.Validate(JalmeTro.GetEyePositionDataEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Sets the behavior's pannable parameters.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public void SetPannableParams(ref PannableParams parameters)
		{
			// The parameters are passed by ref to match the native signature.
			InteropHelper.Validate(JalmeTro.SetPannableBehaviorParams(this, ref parameters));
		}

		/// <summary>
		/// Gets the behavior's pannable parameters.
		/// </summary>
		/// <param name="parameters">Receives the pannable parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is a pannable behavior, <c>false</c> if the behavior is
		/// not a pannable behavior.
		/// </returns>
		public bool TryGetPannableParams(out PannableParams parameters)
		{
			// ParentMismatch and InvalidParameter give false; other failures are reported by
			// Validate.
			return InteropHelper.Validate(JalmeTro.GetPannableBehaviorParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's PannableEventType.
		/// <para>See the documentation of <see cref="PannableEventType"/> to get information about usage.</para>
		/// </summary>
		/// <param name="eventType">Will receive the behavior's PannableEventType.</param>
		/// <returns><c>true</c> if the behavior is an pannable, <c>false</c> if the behavior is
		/// not an pannable.</returns>
		public bool TryGetPannableEventType(out PannableEventType eventType)
		{
			// Unlike TryGetActivatableEventType, InvalidParameter is accepted here as well as
			// ParentMismatch.
			return InteropHelper.Validate(JalmeTro.GetPannableEventType(this, out eventType), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's pannable pan event parameters.
		/// </summary>
		/// <param name="parameters">Receives the panning event parameters.</param>
		/// <returns>
		/// <c>true</c> if the native behavior is an pannable.
		/// <c>false</c>..
		/// <list type="bullet">
		/// <item><description>
		/// if the native behavior is not a pannable behavior.</description></item>
		/// <item><description>
		/// if the native behavior' <see cref="PannableEventType"/> was not set to <see cref="PannableEventType.Start" />.</description></item>
		/// <item><description>
		/// if the left stick and the right stick input is ignored while the behavior has focus.</description></item>
		/// </list>
		/// </returns>
		public bool TryGetPannablePanEventParams(out PannablePanEventParams parameters)
		{
			// Every false case listed in the remarks arrives as ParentMismatch or
			// InvalidParameter; any other code is reported by Validate.
			return InteropHelper.Validate(JalmeTro.GetPannablePanEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's pannable event parameters.
		/// </summary>
		/// <param name="parameters">Receives pannable step event parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is an pannable, <c>false</c> if either the behavior is not
		/// an pannable or the current event is not an pannable.
		/// </returns>
		public bool TryGetPannableStepEventParams(out PannableStepEventParams parameters)
		{
			// ParentMismatch and InvalidParameter give false; other failures are reported by
			// Validate.
			return InteropHelper.Validate(JalmeTro.GetPannableStepEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's pannable hands-free event parameters.
		/// </summary>
		/// <param name="parameters">Receives pannable hands-free event parameters.</param>
		/// <returns>
		/// <c>true</c> if the behavior is an pannable, <c>false</c> if either the behavior is not
		/// an pannable or the current event is not a hands-free pannable start/move event.
		/// </returns>
		public bool TryGetPannableHandsFreeEventParams(out PannableHandsFreeEventParams parameters)
		{
			// ParentMismatch and InvalidParameter give false; other failures are reported by
			// Validate.
			return InteropHelper.Validate(JalmeTro.GetPannableHandsFreeEventParams(this, out parameters), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		/// <summary>
		/// Gets the behavior's event timestamp in terms of the system clock.
		/// </summary>
		/// <param name="timestamp">Will receive the system timestamp in microseconds.</param>
		/// <returns>
		/// <c>true</c> if the behavior is event-based, <c>false</c> if either the behavior
		/// is not an event-based behavior or the current event does not provide a timestamp.
		/// </returns>
		public bool TryGetBehaviorEventTimestamp(out Double timestamp)
		{
			// The timestamp is a Double counted in microseconds; both accepted codes leave it
			// unset and give false.
			return InteropHelper.Validate(JalmeTro.GetBehaviorEventTimestamp(this, out timestamp), ResultCode.ParentMismatch, ResultCode.InvalidParameter);
		}

		#region IBehavior Members

		/// <summary>
		/// Explicit implementation that exposes the same object as Data, typed as a property bag.
		/// </summary>
		IPropertyBag IBehavior.Data
		{
			get { return Data; }
		}

		#endregion
	}
}

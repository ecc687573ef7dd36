using System;
using System.Collections.Generic;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// An event from the engine for one interactor, with the behaviors that the event concerns.
	/// </summary>
	public class InteractionEvent : InteractionObject<InteractionEvent>, IInteractionEvent
	{
		internal InteractionEvent(Context context, IntPtr hEvent) : base(context, hEvent, addRef: true) { }

		public string InteractorId
		{
			get { return JalmeTroUtils.GetString(this, JalmeTro.GetEventInteractorId); }
		}

		public IEnumerable<Behavior> Behaviors
		{
			get { return JalmeTroUtils.GetObjects(this, JalmeTro.GetEventBehaviors, hBehavior => new Behavior(Context, hBehavior)); }
		}

		IEnumerable<IBehavior> IInteractionEvent.Behaviors
		{
			get { return Behaviors; }
		}
	}
}

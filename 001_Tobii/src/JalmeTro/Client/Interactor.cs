/*
 * Wraps a native interactor. A snapshot creates it with its id, parent id and window id, and each
 * getter or setter makes one native call. The enabled and deleted flags are named integer flags,
 * read as true when nonzero and written as 1 or 0 through JalmeTroBoolean. Bounds and behaviors
 * are native objects created on the interactor. CopyContentFromManually rebuilds them, along with
 * z and the flags, when one interactor's content is copied into another.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// An interactor of a snapshot: a region of a window, with behaviors.
	/// </summary>
	public class Interactor : InteractionObject<Interactor>, IInteractor
	{
		/// <summary>
		/// addRef only records how the handle was obtained and changes nothing here.
		/// </summary>
		internal Interactor(Context context, IntPtr hInteractor) : base(context, hInteractor, addRef: true) { }

		/// <summary>
		/// The native interactor is created inside the given snapshot and then wrapped with the
		/// given context.
		/// </summary>
		internal static Interactor Create(Context context, Snapshot snapshot, string interactorId, string parentId, string windowId)
		{
			IntPtr hInteractor;
			InteropHelper.Validate(JalmeTro.CreateInteractor(snapshot, out hInteractor, interactorId, parentId, windowId));
			return new Interactor(context, hInteractor);
		}

		public string Id
		{
			get { return JalmeTroUtils.GetString(this, JalmeTro.GetInteractorId); }
		}

		public string ParentId
		{
			get { return JalmeTroUtils.GetString(this, JalmeTro.GetInteractorParentId); }
		}

		public string WindowId
		{
			get { return JalmeTroUtils.GetString(this, JalmeTro.GetInteractorWindowId); }
		}

		public double Z
		{
			get
			{
				double z;
				InteropHelper.Validate(JalmeTro.GetInteractorZ(this, out z));
				return z;
			}
			set { InteropHelper.Validate(JalmeTro.SetInteractorZ(this, value)); }
		}

		public bool IsEnabled
		{
			get
			{
				int isEnabled;
				// The flag is looked up by name, and any nonzero value reads as true.
				InteropHelper.Validate(JalmeTro.GetInteractorFlag(this, "IsEnabled", out isEnabled));
				return isEnabled != 0;
			}
			set { InteropHelper.Validate(JalmeTro.SetInteractorFlag(this, "IsEnabled", new JalmeTroBoolean(value).integerValue)); }
		}

		public bool IsDeleted
		{
			get
			{
				int isDeleted;
				InteropHelper.Validate(JalmeTro.GetInteractorFlag(this, "IsDeleted", out isDeleted));
				return isDeleted != 0;
			}
			set { InteropHelper.Validate(JalmeTro.SetInteractorFlag(this, "IsDeleted", new JalmeTroBoolean(value).integerValue)); }
		}

		public IEnumerable<Behavior> Behaviors
		{
			get { return JalmeTroUtils.GetObjects(this, JalmeTro.GetInteractorBehaviors, hBehavior => new Behavior(Context, hBehavior)); }
		}

		/// <summary>
		/// Gets the bounds of the interactor, or <c>null</c> if it has none.
		/// </summary>
		public Bounds Bounds
		{
			get
			{
				IntPtr hBounds;
				// NotFound is the accepted result for an interactor without bounds and gives null;
				// any other failure throws from Validate.
				return InteropHelper.Validate(JalmeTro.GetInteractorBounds(this, out hBounds), ResultCode.NotFound)
					? new Bounds(Context, hBounds)
					: null;
			}
		}

		public Behavior CreateBehavior(BehaviorType behaviorType)
		{
			IntPtr hBehavior;
			InteropHelper.Validate(JalmeTro.CreateInteractorBehavior(this, out hBehavior, behaviorType));
			return new Behavior(Context, hBehavior);
		}

		public Bounds CreateBounds(BoundsType boundsType)
		{
			IntPtr hBounds;
			InteropHelper.Validate(JalmeTro.CreateInteractorBounds(this, out hBounds, boundsType));
			return new Bounds(Context, hBounds);
		}

		/// <summary>
		/// Copies what an interactor holds outside its properties: z, the enabled and deleted flags,
		/// the bounds and the behaviors with their parameters.
		/// </summary>
		protected override void CopyContentFromManually(IInteractionObject sourceObject)
		{
			// The cast throws InvalidCastException when the source is not an interactor.
			var interactor = (IInteractor)sourceObject;
			Z = interactor.Z;
			IsEnabled = interactor.IsEnabled;
			IsDeleted = interactor.IsDeleted;

			// New bounds of the source's bounds type are created first and then filled from the
			// source's bounds.
			if (interactor.Bounds != null)
			{
				CreateBounds(interactor.Bounds.BoundsType).CopyContentFrom(interactor.Bounds);
			}

			// Each source behavior gets a new behavior of the same type here, which then copies
			// that behavior's properties and manual content.
			foreach (IBehavior behavior in interactor.Behaviors)
			{
				CreateBehavior(behavior.BehaviorType).CopyContentFrom(behavior);
			}
		}

		IEnumerable<IBehavior> IInteractor.Behaviors
		{
			get { return Behaviors; }
		}

		IBounds IInteractor.Bounds
		{
			get { return Bounds; }
		}
	}
}

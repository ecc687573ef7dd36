/*
 * Declares the read-only shapes of the interaction framework's objects. Behaviors, bounds,
 * commands, queries, snapshots and interactors are property bags, while notifications, interaction
 * events and timestamped data are not. A query or snapshot names a region by its bounds and a set
 * of windows. An interactor links to another through ParentId and carries its own bounds and
 * behaviors.
 */
using System.Collections.Generic;
using Tobii.JalmeTro.Common.PropertyBag;

namespace Tobii.JalmeTro.Framework
{
	/// <summary>
	/// An object of the interaction framework; its content is a property bag.
	/// </summary>
	public interface IInteractionObject : IPropertyBag
	{
	}

	public interface IBehavior : IInteractionObject
	{
		BehaviorType BehaviorType { get; }

		IPropertyBag Data { get; }
	}

	public interface IBounds : IInteractionObject
	{
		BoundsType BoundsType { get; }

		IPropertyBag Data { get; }

		void Validate();
	}

	public interface ICommand : IInteractionObject
	{
		IPropertyBag Data { get; }
	}

	public interface IQuery : IInteractionObject
	{
		IBounds Bounds { get; }

		IEnumerable<string> WindowIds { get; }

		string ProcessId { get; }
	}

	public interface ISnapshot : IInteractionObject
	{
		IBounds Bounds { get; }

		IEnumerable<string> WindowIds { get; }

		IEnumerable<IInteractor> Interactors { get; }
	}

	public interface IInteractor : IInteractionObject
	{
		string Id { get; }

		/// <summary>
		/// InteractorTree puts an interactor whose parent id is null, or not in its tree, at the
		/// top.
		/// </summary>
		string ParentId { get; }

		string WindowId { get; }

		/// <summary>
		/// When a tree orders siblings by z, the lower Z comes first, and equal Z falls back to the
		/// order in which the nodes were added.
		/// </summary>
		double Z { get; }

		bool IsEnabled { get; }

		bool IsDeleted { get; }

		IEnumerable<IBehavior> Behaviors { get; }

		IBounds Bounds { get; }
	}

	public interface INotification
	{
		NotificationType NotificationType { get; }

		IPropertyBag Data { get; }
	}

	public interface IInteractionEvent
	{
		string InteractorId { get; }

		IEnumerable<IBehavior> Behaviors { get; }
	}

	public interface ITimestampedData
	{
		double Timestamp { get; }
	}
}

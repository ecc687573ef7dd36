using System;

namespace Tobii.JalmeTro.Framework
{
	/// <summary>
	/// The native type of a property's value.
	/// </summary>
	public enum PropertyValueType
	{
		Null = 0,
		Integer = 1,
		Real = 2,
		String = 3,
		Object = 4,
		Blob = 5,

		/// <summary>
		/// Another name for <see cref="Object"/>: the value is an interaction object.
		/// </summary>
		InteractionObject = Object
	}

	/// <summary>
	/// Flags of a property.
	/// </summary>
	[Flags]
	public enum PropertyFlags
	{
		None = 0,
		IsReadOnly = 1,
		IsManuallyCloned = 2
	}

	/// <summary>
	/// Whether a property bag holds named values or an array of values.
	/// </summary>
	public enum PropertyBagType
	{
		Object = 1,
		Array = 2
	}

	/// <summary>
	/// The kind of an interaction object.
	/// </summary>
	public enum InteractionObjectType
	{
		PropertyBag = 1,
		Snapshot,
		Interactor,
		Query,
		Command,
		Behavior,
		Bounds,
		StateBag,
		Notification,
		InteractionEvent,
		AsyncData
	}

	/// <summary>
	/// Flags for looking up a value in a state bag.
	/// </summary>
	[Flags]
	public enum GetStateValueFlags
	{
		None = 0,

		/// <summary>
		/// The property is created when the path is not present yet.
		/// </summary>
		Set = 1
	}
}

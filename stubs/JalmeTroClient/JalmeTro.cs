// Stand-in for the native client library (and, in JalmeTro.Engine.cs, the eye-tracking engine behind
// it), which can't be had here. Compiled into Tobii.JalmeTro.Client by its project file. It keeps real
// objects behind the handles it gives out; objects live as long as the process, and no reference
// counts are kept. The values it answers come from a client or from the device side (JalmeTroEngine);
// what it doesn't compute is said in JalmeTro.Engine.cs: connections always succeed, and operations
// complete with Ok.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Interop
{
	/// <summary>
	/// An object of the native client: a property bag, and what its type adds to it.
	/// </summary>
	internal sealed class NativeObject
	{
		public InteractionObjectType Type;
		public IntPtr Handle;
		public NativeContext Context;
		public readonly List<NativeProperty> Properties = new List<NativeProperty>();
		public PropertyBagType BagType = PropertyBagType.Object;
		public BehaviorType BehaviorType;
		public BoundsType BoundsType;
		public CommandType CommandType;
		public NotificationType NotificationType;
		public ResultCode Result = ResultCode.Ok;

		// Interactor: its ids, z and flags. Event: Id is the interactor's id.
		public string Id;
		public string ParentId;
		public string WindowId;
		public double Z;
		public int IsEnabled = 1;
		public int IsDeleted;

		// Interactor: behaviors. Snapshot: interactors. Event: behaviors.
		public readonly List<NativeObject> Children = new List<NativeObject>();

		// Snapshot, query and interactor: bounds. Command, notification and async data: data.
		public NativeObject Bounds;
		public NativeObject Data;
		public readonly List<string> WindowIds = new List<string>();
	}

	internal sealed class NativeProperty
	{
		public IntPtr Handle;
		public string Name;
		public PropertyValueType ValueType = PropertyValueType.Null;
		public object Value;
		public PropertyFlags Flags;
	}

	/// <summary>
	/// The functions of the native client that the library calls.
	/// </summary>
	public static partial class JalmeTro
	{
		internal static readonly object Sync = new object();
		private static readonly Dictionary<IntPtr, object> Handles = new Dictionary<IntPtr, object>();
		private static long _lastHandle;

		#region Handles

		private static IntPtr Register(object target)
		{
			lock (Sync)
			{
				var handle = new IntPtr(++_lastHandle);
				Handles[handle] = target;
				return handle;
			}
		}

		internal static NativeObject New(InteractionObjectType type, NativeContext context = null)
		{
			var nativeObject = new NativeObject { Type = type, Context = context };
			nativeObject.Handle = Register(nativeObject);
			return nativeObject;
		}

		private static NativeObject Object(HandleWrapper handle)
		{
			lock (Sync)
			{
				return (NativeObject)Handles[handle.Handle];
			}
		}

		private static NativeProperty PropertyOf(HandleWrapper handle)
		{
			lock (Sync)
			{
				return (NativeProperty)Handles[handle.Handle];
			}
		}

		private static NativeObject ObjectOrNull(HandleWrapper handle)
		{
			return handle.Handle == IntPtr.Zero ? null : Object(handle);
		}

		private static ResultCode CopyHandles(IEnumerable<IntPtr> source, IntPtr pBuffer, ref int count)
		{
			IntPtr[] handles = source.ToArray();
			return CopyBuffer(handles.Length, pBuffer, ref count, () => Marshal.Copy(handles, 0, pBuffer, handles.Length));
		}

		/// <summary>
		/// A buffer read as the native client does it: with a zero pointer only the count it needs is
		/// told; a buffer too small is refused with that count; otherwise the data is copied.
		/// </summary>
		private static ResultCode CopyBuffer(int length, IntPtr pBuffer, ref int count, Action copy)
		{
			bool fits = count >= length;
			count = length;
			if (pBuffer == IntPtr.Zero)
			{
				return ResultCode.Ok;
			}

			if (!fits)
			{
				return ResultCode.InvalidBufferSize;
			}

			copy();
			return ResultCode.Ok;
		}

		private static ResultCode CopyString(string value, StringBuilder stringBuilder, ref int size)
		{
			value = value ?? "";
			if (stringBuilder != null)
			{
				stringBuilder.Clear().Append(value);
			}

			size = value.Length;
			return ResultCode.Ok;
		}

		#endregion

		#region Objects and properties

		public static ResultCode GetInteractionObjectType(HandleWrapper handle, out InteractionObjectType objectType)
		{
			objectType = Object(handle).Type;
			return ResultCode.Ok;
		}

		public static ResultCode CreatePropertyBag(HandleWrapper context, out IntPtr hPropertyBag, PropertyBagType propertyBagType)
		{
			NativeObject bag = New(InteractionObjectType.PropertyBag);
			bag.BagType = propertyBagType;
			hPropertyBag = bag.Handle;
			return ResultCode.Ok;
		}

		public static ResultCode GetPropertyBagType(HandleWrapper handle, ref PropertyBagType propertyBagType)
		{
			propertyBagType = Object(handle).BagType;
			return ResultCode.Ok;
		}

		public static ResultCode GetProperties(HandleWrapper handle, IntPtr pBuffer, ref int count)
		{
			NativeObject nativeObject = Object(handle);
			lock (Sync)
			{
				return CopyHandles(nativeObject.Properties.Select(property => property.Handle), pBuffer, ref count);
			}
		}

		public static ResultCode GetProperty(HandleWrapper handle, string name, out IntPtr hProperty)
		{
			NativeProperty property = FindProperty(Object(handle), name, false);
			hProperty = property == null ? IntPtr.Zero : property.Handle;
			return property == null ? ResultCode.NotFound : ResultCode.Ok;
		}

		public static ResultCode CreateProperty(HandleWrapper handle, string name, out IntPtr hProperty)
		{
			NativeObject nativeObject = Object(handle);
			NativeProperty property = nativeObject.BagType == PropertyBagType.Array
				? AddProperty(nativeObject, name)
				: FindProperty(nativeObject, name, true);
			hProperty = property.Handle;
			return ResultCode.Ok;
		}

		internal static NativeProperty FindProperty(NativeObject nativeObject, string name, bool create)
		{
			lock (Sync)
			{
				NativeProperty property = nativeObject.Properties.FirstOrDefault(p => p.Name == name);
				return property ?? (create ? AddProperty(nativeObject, name) : null);
			}
		}

		private static NativeProperty AddProperty(NativeObject nativeObject, string name)
		{
			var property = new NativeProperty { Name = name };
			property.Handle = Register(property);
			lock (Sync)
			{
				nativeObject.Properties.Add(property);
			}

			return property;
		}

		public static ResultCode GetPropertyName(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			return CopyString(PropertyOf(handle).Name, stringBuilder, ref size);
		}

		public static ResultCode GetPropertyValueType(HandleWrapper handle, ref PropertyValueType valueType)
		{
			valueType = PropertyOf(handle).ValueType;
			return ResultCode.Ok;
		}

		public static ResultCode GetPropertyFlags(HandleWrapper handle, ref PropertyFlags flags)
		{
			flags = PropertyOf(handle).Flags;
			return ResultCode.Ok;
		}

		private static ResultCode GetValue<T>(HandleWrapper handle, PropertyValueType valueType, out T value)
		{
			NativeProperty property = PropertyOf(handle);
			bool isOfType = property.ValueType == valueType;
			value = isOfType ? (T)property.Value : default(T);
			return isOfType ? ResultCode.Ok : ResultCode.InvalidOperation;
		}

		public static ResultCode GetPropertyValueAsInteger(HandleWrapper handle, out int value)
		{
			return GetValue(handle, PropertyValueType.Integer, out value);
		}

		public static ResultCode GetPropertyValueAsReal(HandleWrapper handle, out double value)
		{
			return GetValue(handle, PropertyValueType.Real, out value);
		}

		public static ResultCode GetPropertyValueAsString(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			string value;
			ResultCode result = GetValue(handle, PropertyValueType.String, out value);
			return result == ResultCode.Ok ? CopyString(value, stringBuilder, ref size) : result;
		}

		public static ResultCode GetPropertyValueAsBlob(HandleWrapper handle, IntPtr pBuffer, ref int count)
		{
			byte[] value;
			ResultCode result = GetValue(handle, PropertyValueType.Blob, out value);
			return result != ResultCode.Ok
				? result
				: CopyBuffer(value.Length, pBuffer, ref count, () => Marshal.Copy(value, 0, pBuffer, value.Length));
		}

		public static ResultCode GetPropertyValueAsObject(HandleWrapper handle, out IntPtr hValue)
		{
			NativeObject value;
			ResultCode result = GetValue(handle, PropertyValueType.Object, out value);
			hValue = value == null ? IntPtr.Zero : value.Handle;
			return result;
		}

		internal static void SetValue(NativeProperty property, PropertyValueType valueType, object value)
		{
			lock (Sync)
			{
				property.ValueType = valueType;
				property.Value = value;
			}
		}

		public static ResultCode ClearPropertyValue(HandleWrapper handle)
		{
			SetValue(PropertyOf(handle), PropertyValueType.Null, null);
			return ResultCode.Ok;
		}

		public static ResultCode SetPropertyValueAsInteger(HandleWrapper handle, int value)
		{
			SetValue(PropertyOf(handle), PropertyValueType.Integer, value);
			return ResultCode.Ok;
		}

		public static ResultCode SetPropertyValueAsReal(HandleWrapper handle, double value)
		{
			SetValue(PropertyOf(handle), PropertyValueType.Real, value);
			return ResultCode.Ok;
		}

		public static ResultCode SetPropertyValueAsString(HandleWrapper handle, string value)
		{
			SetValue(PropertyOf(handle), PropertyValueType.String, value);
			return ResultCode.Ok;
		}

		public static ResultCode SetPropertyValueAsBlob(HandleWrapper handle, IntPtr pBlob, int length)
		{
			var value = new byte[length];
			Marshal.Copy(pBlob, value, 0, length);
			SetValue(PropertyOf(handle), PropertyValueType.Blob, value);
			return ResultCode.Ok;
		}

		public static ResultCode SetPropertyValueAsObject(HandleWrapper handle, HandleWrapper value)
		{
			NativeObject nativeObject = ObjectOrNull(value);
			SetValue(PropertyOf(handle), nativeObject == null ? PropertyValueType.Null : PropertyValueType.Object, nativeObject);
			return ResultCode.Ok;
		}

		/// <summary>
		/// Sets a .NET value on a native property: numbers, strings, booleans and enums as the
		/// client library stores them, dictionaries as object bags, other sequences as array bags.
		/// </summary>
		internal static void SetPlainValue(NativeProperty property, object value)
		{
			if (value == null)
			{
				SetValue(property, PropertyValueType.Null, null);
			}
			else if (value is double || value is float)
			{
				SetValue(property, PropertyValueType.Real, Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			else if (value is int || value is bool || value.GetType().IsEnum)
			{
				SetValue(property, PropertyValueType.Integer, Convert.ToInt32(value, CultureInfo.InvariantCulture));
			}
			else if (value is string || value is byte[])
			{
				SetValue(property, value is string ? PropertyValueType.String : PropertyValueType.Blob, value);
			}
			else if (value is NativeObject)
			{
				SetValue(property, PropertyValueType.Object, value);
			}
			else
			{
				var dictionary = value as IDictionary<string, object>;
				NativeObject bag = New(InteractionObjectType.PropertyBag);
				bag.BagType = dictionary != null ? PropertyBagType.Object : PropertyBagType.Array;
				IEnumerable<KeyValuePair<string, object>> entries = dictionary
					?? ((System.Collections.IEnumerable)value).Cast<object>().Select(element => new KeyValuePair<string, object>("", element));
				foreach (var entry in entries)
				{
					SetPlainValue(AddProperty(bag, entry.Key), entry.Value);
				}

				SetValue(property, PropertyValueType.Object, bag);
			}
		}

		/// <summary>
		/// Reads a native property as a .NET value: object bags as dictionaries, array bags as lists.
		/// </summary>
		internal static object GetPlainValue(NativeProperty property)
		{
			var bag = property.Value as NativeObject;
			if (bag == null)
			{
				return property.Value;
			}

			if (bag.BagType == PropertyBagType.Array)
			{
				return bag.Properties.Select(GetPlainValue).ToList();
			}

			return ToDictionary(bag);
		}

		internal static IDictionary<string, object> ToDictionary(NativeObject bag)
		{
			lock (Sync)
			{
				return bag.Properties.ToDictionary(property => property.Name, GetPlainValue);
			}
		}

		/// <summary>
		/// Copies a property's value; property bags are copied whole, other objects are shared.
		/// </summary>
		internal static void CopyValue(NativeProperty source, NativeProperty target)
		{
			var bag = source.Value as NativeObject;
			if (bag == null || bag.Type != InteractionObjectType.PropertyBag)
			{
				SetValue(target, source.ValueType, source.Value);
				return;
			}

			NativeObject copy = New(InteractionObjectType.PropertyBag);
			copy.BagType = bag.BagType;
			foreach (NativeProperty property in bag.Properties.ToList())
			{
				CopyValue(property, AddProperty(copy, property.Name));
			}

			SetValue(target, PropertyValueType.Object, copy);
		}

		#endregion

		#region Behaviors

		public static ResultCode GetBehaviorType(HandleWrapper handle, out BehaviorType behaviorType)
		{
			behaviorType = Object(handle).BehaviorType;
			return ResultCode.Ok;
		}

		/// <summary>
		/// Stores the fields of a behavior's parameters as properties of the behavior.
		/// </summary>
		private static ResultCode SetParams<T>(HandleWrapper handle, BehaviorType behaviorType, T parameters)
		{
			NativeObject behavior = Object(handle);
			if (behavior.BehaviorType != behaviorType)
			{
				return ResultCode.ParentMismatch;
			}

			foreach (var field in typeof(T).GetFields())
			{
				SetPlainValue(FindProperty(behavior, field.Name, true), field.GetValue(parameters));
			}

			return ResultCode.Ok;
		}

		/// <summary>
		/// Reads the fields of a behavior's parameters from its properties; for an event's
		/// parameters, from the event's data first. A behavior that isn't an event gives
		/// InvalidParameter.
		/// </summary>
		private static ResultCode GetParams<T>(HandleWrapper handle, BehaviorType behaviorType, bool ofEvent, out T parameters)
		{
			parameters = default(T);
			NativeObject behavior = Object(handle);
			if (behavior.BehaviorType != behaviorType)
			{
				return ResultCode.ParentMismatch;
			}

			NativeProperty data = FindProperty(behavior, Names.Data, false);
			if (ofEvent && (data == null || !(data.Value is NativeObject)))
			{
				return ResultCode.InvalidParameter;
			}

			object boxed = parameters;
			foreach (var field in typeof(T).GetFields())
			{
				NativeProperty property = (ofEvent ? FindProperty((NativeObject)data.Value, field.Name, false) : null)
					?? FindProperty(behavior, field.Name, false);
				if (property != null && property.Value != null)
				{
					field.SetValue(boxed, field.FieldType.IsEnum
						? Enum.ToObject(field.FieldType, property.Value)
						: Convert.ChangeType(property.Value, field.FieldType, CultureInfo.InvariantCulture));
				}
			}

			parameters = (T)boxed;
			return ResultCode.Ok;
		}

		public static ResultCode SetActivatableBehaviorParams(HandleWrapper handle, ref ActivatableParams parameters)
		{
			return SetParams(handle, BehaviorType.Activatable, parameters);
		}

		public static ResultCode GetActivatableBehaviorParams(HandleWrapper handle, out ActivatableParams parameters)
		{
			return GetParams(handle, BehaviorType.Activatable, false, out parameters);
		}

		public static ResultCode GetActivationFocusChangedEventParams(HandleWrapper handle, out ActivationFocusChangedEventParams parameters)
		{
			return GetParams(handle, BehaviorType.Activatable, true, out parameters);
		}

		public static ResultCode SetGazeAwareBehaviorParams(HandleWrapper handle, ref GazeAwareParams parameters)
		{
			return SetParams(handle, BehaviorType.GazeAware, parameters);
		}

		public static ResultCode GetGazeAwareBehaviorParams(HandleWrapper handle, out GazeAwareParams parameters)
		{
			return GetParams(handle, BehaviorType.GazeAware, false, out parameters);
		}

		public static ResultCode GetGazeAwareBehaviorEventParams(HandleWrapper handle, out GazeAwareEventParams parameters)
		{
			return GetParams(handle, BehaviorType.GazeAware, true, out parameters);
		}

		public static ResultCode SetFixationDataBehaviorParams(HandleWrapper handle, ref FixationDataParams parameters)
		{
			return SetParams(handle, BehaviorType.FixationData, parameters);
		}

		public static ResultCode GetFixationDataBehaviorParams(HandleWrapper handle, out FixationDataParams parameters)
		{
			return GetParams(handle, BehaviorType.FixationData, false, out parameters);
		}

		public static ResultCode GetFixationDataEventParams(HandleWrapper handle, out FixationDataEventParams parameters)
		{
			return GetParams(handle, BehaviorType.FixationData, true, out parameters);
		}

		public static ResultCode SetGazePointDataBehaviorParams(HandleWrapper handle, ref GazePointDataParams parameters)
		{
			return SetParams(handle, BehaviorType.GazePointData, parameters);
		}

		public static ResultCode GetGazePointDataBehaviorParams(HandleWrapper handle, out GazePointDataParams parameters)
		{
			return GetParams(handle, BehaviorType.GazePointData, false, out parameters);
		}

		public static ResultCode GetGazePointDataEventParams(HandleWrapper handle, out GazePointDataEventParams parameters)
		{
			return GetParams(handle, BehaviorType.GazePointData, true, out parameters);
		}

		public static ResultCode GetEyePositionDataEventParams(HandleWrapper handle, out EyePositionDataEventParams parameters)
		{
			return GetParams(handle, BehaviorType.EyePositionData, true, out parameters);
		}

		public static ResultCode SetPannableBehaviorParams(HandleWrapper handle, ref PannableParams parameters)
		{
			return SetParams(handle, BehaviorType.Pannable, parameters);
		}

		public static ResultCode GetPannableBehaviorParams(HandleWrapper handle, out PannableParams parameters)
		{
			return GetParams(handle, BehaviorType.Pannable, false, out parameters);
		}

		public static ResultCode GetPannablePanEventParams(HandleWrapper handle, out PannablePanEventParams parameters)
		{
			return GetParams(handle, BehaviorType.Pannable, true, out parameters);
		}

		public static ResultCode GetPannableStepEventParams(HandleWrapper handle, out PannableStepEventParams parameters)
		{
			return GetParams(handle, BehaviorType.Pannable, true, out parameters);
		}

		public static ResultCode GetPannableHandsFreeEventParams(HandleWrapper handle, out PannableHandsFreeEventParams parameters)
		{
			return GetParams(handle, BehaviorType.Pannable, true, out parameters);
		}

		private struct EventTypeParams<TEventType>
		{
			public TEventType EventType;
		}

		public static ResultCode GetActivatableEventType(HandleWrapper handle, out ActivatableEventType eventType)
		{
			EventTypeParams<ActivatableEventType> parameters;
			ResultCode result = GetParams(handle, BehaviorType.Activatable, true, out parameters);
			eventType = parameters.EventType;
			return result;
		}

		public static ResultCode GetPannableEventType(HandleWrapper handle, out PannableEventType eventType)
		{
			EventTypeParams<PannableEventType> parameters;
			ResultCode result = GetParams(handle, BehaviorType.Pannable, true, out parameters);
			eventType = parameters.EventType;
			return result;
		}

		public static ResultCode GetBehaviorEventTimestamp(HandleWrapper handle, out double timestamp)
		{
			NativeProperty property = FindProperty(Object(handle), Names.Timestamp, false);
			bool hasTimestamp = property != null && property.ValueType == PropertyValueType.Real;
			timestamp = hasTimestamp ? (double)property.Value : 0;
			return hasTimestamp ? ResultCode.Ok : ResultCode.InvalidParameter;
		}

		#endregion

		#region Bounds

		public static ResultCode GetBoundsType(HandleWrapper handle, out BoundsType boundsType)
		{
			boundsType = Object(handle).BoundsType;
			return ResultCode.Ok;
		}

		private static readonly string[] RectangleNames = { "X", "Y", "Width", "Height" };

		/// <summary>
		/// Rectangular bounds keep their rectangle in the properties X, Y, Width and Height.
		/// </summary>
		internal static double[] GetRectangle(NativeObject bounds)
		{
			if (bounds == null || bounds.BoundsType != BoundsType.Rectangular)
			{
				return null;
			}

			return RectangleNames
				.Select(name => FindProperty(bounds, name, false))
				.Select(property => property == null || property.Value == null ? 0 : Convert.ToDouble(property.Value, CultureInfo.InvariantCulture))
				.ToArray();
		}

		internal static bool Intersects(double[] a, double[] b)
		{
			return a != null && b != null
				&& a[0] < b[0] + b[2] && b[0] < a[0] + a[2]
				&& a[1] < b[1] + b[3] && b[1] < a[1] + a[3];
		}

		public static ResultCode GetRectangularBoundsData(HandleWrapper handle, out double x, out double y, out double width, out double height)
		{
			double[] rectangle = GetRectangle(Object(handle));
			bool isRectangular = rectangle != null;
			rectangle = rectangle ?? new double[4];
			x = rectangle[0];
			y = rectangle[1];
			width = rectangle[2];
			height = rectangle[3];
			return isRectangular ? ResultCode.Ok : ResultCode.InvalidOperation;
		}

		public static ResultCode SetRectangularBoundsData(HandleWrapper handle, double x, double y, double width, double height)
		{
			NativeObject bounds = Object(handle);
			if (bounds.BoundsType != BoundsType.Rectangular)
			{
				return ResultCode.InvalidOperation;
			}

			double[] values = { x, y, width, height };
			for (int i = 0; i < RectangleNames.Length; i++)
			{
				SetValue(FindProperty(bounds, RectangleNames[i], true), PropertyValueType.Real, values[i]);
			}

			return ResultCode.Ok;
		}

		public static ResultCode GetRectangularBoundsDataRect(HandleWrapper handle, out Rect rect)
		{
			rect = default(Rect);
			return GetRectangularBoundsData(handle, out rect.X, out rect.Y, out rect.Width, out rect.Height);
		}

		public static ResultCode SetRectangularBoundsDataRect(HandleWrapper handle, ref Rect rect)
		{
			return SetRectangularBoundsData(handle, rect.X, rect.Y, rect.Width, rect.Height);
		}

		public static ResultCode BoundsIntersect(HandleWrapper handle, double x, double y, double width, double height, out int intersects)
		{
			intersects = Intersects(GetRectangle(Object(handle)), new[] { x, y, width, height }) ? 1 : 0;
			return ResultCode.Ok;
		}

		public static ResultCode BoundsIntersectRect(HandleWrapper handle, ref Rect rect, out int intersects)
		{
			return BoundsIntersect(handle, rect.X, rect.Y, rect.Width, rect.Height, out intersects);
		}

		internal static NativeObject NewBounds(BoundsType boundsType)
		{
			NativeObject bounds = New(InteractionObjectType.Bounds);
			bounds.BoundsType = boundsType;
			return bounds;
		}

		#endregion

		#region Interactors, events and notifications

		public static ResultCode CreateInteractor(HandleWrapper snapshot, out IntPtr hInteractor, string interactorId, string parentId, string windowId)
		{
			NativeObject interactor = New(InteractionObjectType.Interactor);
			interactor.Id = interactorId;
			interactor.ParentId = parentId;
			interactor.WindowId = windowId;
			lock (Sync)
			{
				Object(snapshot).Children.Add(interactor);
			}

			hInteractor = interactor.Handle;
			return ResultCode.Ok;
		}

		public static ResultCode GetInteractorId(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			return CopyString(Object(handle).Id, stringBuilder, ref size);
		}

		public static ResultCode GetInteractorParentId(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			return CopyString(Object(handle).ParentId, stringBuilder, ref size);
		}

		public static ResultCode GetInteractorWindowId(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			return CopyString(Object(handle).WindowId, stringBuilder, ref size);
		}

		public static ResultCode GetInteractorZ(HandleWrapper handle, out double z)
		{
			z = Object(handle).Z;
			return ResultCode.Ok;
		}

		public static ResultCode SetInteractorZ(HandleWrapper handle, double z)
		{
			Object(handle).Z = z;
			return ResultCode.Ok;
		}

		/// <summary>
		/// Reads the flag "IsEnabled" or "IsDeleted" of an interactor.
		/// </summary>
		public static ResultCode GetInteractorFlag(HandleWrapper handle, string flag, out int value)
		{
			NativeObject interactor = Object(handle);
			value = flag == "IsDeleted" ? interactor.IsDeleted : interactor.IsEnabled;
			return ResultCode.Ok;
		}

		public static ResultCode SetInteractorFlag(HandleWrapper handle, string flag, int value)
		{
			NativeObject interactor = Object(handle);
			if (flag == "IsDeleted")
			{
				interactor.IsDeleted = value;
			}
			else
			{
				interactor.IsEnabled = value;
			}

			return ResultCode.Ok;
		}

		public static ResultCode GetInteractorBehaviors(HandleWrapper handle, IntPtr pBuffer, ref int count)
		{
			lock (Sync)
			{
				return CopyHandles(Object(handle).Children.Select(behavior => behavior.Handle), pBuffer, ref count);
			}
		}

		public static ResultCode CreateInteractorBehavior(HandleWrapper handle, out IntPtr hBehavior, BehaviorType behaviorType)
		{
			NativeObject behavior = New(InteractionObjectType.Behavior);
			behavior.BehaviorType = behaviorType;
			lock (Sync)
			{
				Object(handle).Children.Add(behavior);
			}

			hBehavior = behavior.Handle;
			return ResultCode.Ok;
		}

		public static ResultCode CreateInteractorBounds(HandleWrapper handle, out IntPtr hBounds, BoundsType boundsType)
		{
			NativeObject bounds = NewBounds(boundsType);
			Object(handle).Bounds = bounds;
			hBounds = bounds.Handle;
			return ResultCode.Ok;
		}

		public static ResultCode GetInteractorBounds(HandleWrapper handle, out IntPtr hBounds)
		{
			NativeObject bounds = Object(handle).Bounds;
			hBounds = bounds == null ? IntPtr.Zero : bounds.Handle;
			return bounds == null ? ResultCode.NotFound : ResultCode.Ok;
		}

		public static ResultCode GetEventInteractorId(HandleWrapper handle, StringBuilder stringBuilder, ref int size)
		{
			return CopyString(Object(handle).Id, stringBuilder, ref size);
		}

		public static ResultCode GetEventBehaviors(HandleWrapper handle, IntPtr pBuffer, ref int count)
		{
			return GetInteractorBehaviors(handle, pBuffer, ref count);
		}

		public static ResultCode GetNotificationType(HandleWrapper handle, out NotificationType notificationType)
		{
			notificationType = Object(handle).NotificationType;
			return ResultCode.Ok;
		}

		public static ResultCode GetNotificationData(HandleWrapper handle, out IntPtr hData)
		{
			return GetData(Object(handle), ResultCode.NotFound, out hData);
		}

		private static ResultCode GetData(NativeObject nativeObject, ResultCode resultWithoutData, out IntPtr hData)
		{
			NativeObject data = nativeObject.Data;
			hData = data == null ? IntPtr.Zero : data.Handle;
			return data == null ? resultWithoutData : ResultCode.Ok;
		}

		#endregion

		#region Snapshots and queries

		public static ResultCode CreateSnapshot(HandleWrapper context, out IntPtr hSnapshot)
		{
			hSnapshot = New(InteractionObjectType.Snapshot, ContextOf(context)).Handle;
			return ResultCode.Ok;
		}

		private static NativeObject NewSnapshotOfQuery(HandleWrapper query, bool withWindowIds)
		{
			NativeObject source = Object(query);
			NativeObject snapshot = New(InteractionObjectType.Snapshot, source.Context);
			snapshot.Bounds = NewBounds(BoundsType.Rectangular);
			foreach (NativeProperty property in source.Bounds.Properties.ToList())
			{
				CopyValue(property, FindProperty(snapshot.Bounds, property.Name, true));
			}

			if (withWindowIds)
			{
				snapshot.WindowIds.AddRange(source.WindowIds);
			}

			return snapshot;
		}

		public static ResultCode CreateSnapshotWithQueryBounds(HandleWrapper query, out IntPtr hSnapshot)
		{
			hSnapshot = NewSnapshotOfQuery(query, false).Handle;
			return ResultCode.Ok;
		}

		public static ResultCode CreateSnapshotForQuery(HandleWrapper query, out IntPtr hSnapshot)
		{
			hSnapshot = NewSnapshotOfQuery(query, true).Handle;
			return ResultCode.Ok;
		}

		/// <summary>
		/// A snapshot with one interactor of its own window, not tied to a region.
		/// </summary>
		public static ResultCode CreateGlobalInteractorSnapshot(HandleWrapper context, string interactorId, out IntPtr hSnapshot, out IntPtr hInteractor)
		{
			string windowId = "global:" + interactorId;
			NativeObject snapshot = New(InteractionObjectType.Snapshot, ContextOf(context));
			snapshot.WindowIds.Add(windowId);
			hSnapshot = snapshot.Handle;
			return CreateInteractor(new HandleWrapper(hSnapshot), out hInteractor, interactorId, "", windowId);
		}

		public static ResultCode GetSnapshotBounds(HandleWrapper handle, out IntPtr hBounds)
		{
			return GetInteractorBounds(handle, out hBounds);
		}

		public static ResultCode CreateSnapshotBounds(HandleWrapper handle, out IntPtr hBounds, BoundsType boundsType)
		{
			return CreateInteractorBounds(handle, out hBounds, boundsType);
		}

		public static ResultCode DeleteSnapshotBounds(HandleWrapper handle)
		{
			Object(handle).Bounds = null;
			return ResultCode.Ok;
		}

		public static ResultCode GetSnapshotWindowIdCount(HandleWrapper handle, ref int count)
		{
			count = Object(handle).WindowIds.Count;
			return ResultCode.Ok;
		}

		public static ResultCode GetSnapshotWindowId(HandleWrapper handle, int index, StringBuilder stringBuilder, ref int size)
		{
			return CopyString(Object(handle).WindowIds[index], stringBuilder, ref size);
		}

		public static ResultCode AddSnapshotWindowId(HandleWrapper handle, string windowId)
		{
			Object(handle).WindowIds.Add(windowId);
			return ResultCode.Ok;
		}

		public static ResultCode GetInteractors(HandleWrapper handle, IntPtr pBuffer, ref int count)
		{
			return GetInteractorBehaviors(handle, pBuffer, ref count);
		}

		public static ResultCode RemoveInteractor(HandleWrapper handle, string interactorId)
		{
			lock (Sync)
			{
				return Object(handle).Children.RemoveAll(interactor => interactor.Id == interactorId) > 0
					? ResultCode.Ok
					: ResultCode.NotFound;
			}
		}

		public static ResultCode GenerateVirtualWindowId(string virtualWindowName, StringBuilder stringBuilder, ref int size)
		{
			return CopyString("virtual:" + virtualWindowName, stringBuilder, ref size);
		}

		public static ResultCode CreateFreeFloatingVirtualWindow(HandleWrapper snapshot, ref IntPtr hInteractor, ref Rect bounds, string windowId, int nonoccluding)
		{
			return CreateZLinkedVirtualWindow(snapshot, ref hInteractor, ref bounds, windowId, "", nonoccluding);
		}

		/// <summary>
		/// A virtual window is an interactor that is its own window, with the given rectangle.
		/// </summary>
		public static ResultCode CreateZLinkedVirtualWindow(HandleWrapper snapshot, ref IntPtr hInteractor, ref Rect bounds, string windowId, string zLinkedWindowId, int nonoccluding)
		{
			CreateInteractor(snapshot, out hInteractor, windowId, zLinkedWindowId, windowId);
			IntPtr hBounds;
			CreateInteractorBounds(new HandleWrapper(hInteractor), out hBounds, BoundsType.Rectangular);
			return SetRectangularBoundsDataRect(new HandleWrapper(hBounds), ref bounds);
		}

		public static ResultCode GetQueryBounds(HandleWrapper handle, out IntPtr hBounds)
		{
			return GetInteractorBounds(handle, out hBounds);
		}

		public static ResultCode GetQueryWindowIdCount(HandleWrapper handle, ref int count)
		{
			return GetSnapshotWindowIdCount(handle, ref count);
		}

		public static ResultCode GetQueryWindowId(HandleWrapper handle, int index, StringBuilder stringBuilder, ref int size)
		{
			return GetSnapshotWindowId(handle, index, stringBuilder, ref size);
		}

		#endregion

		#region Commands and asynchronous data

		public static ResultCode CreateCommand(HandleWrapper context, out IntPtr hCommand, CommandType commandType)
		{
			NativeObject command = New(InteractionObjectType.Command, ContextOf(context));
			command.CommandType = commandType;
			hCommand = command.Handle;
			return ResultCode.Ok;
		}

		public static ResultCode GetCommandType(HandleWrapper handle, out CommandType commandType)
		{
			commandType = Object(handle).CommandType;
			return ResultCode.Ok;
		}

		public static ResultCode GetCommandData(HandleWrapper handle, out IntPtr hData)
		{
			return GetData(Object(handle), ResultCode.InvalidParameter, out hData);
		}

		public static ResultCode SetCommandData(HandleWrapper handle, HandleWrapper data)
		{
			Object(handle).Data = ObjectOrNull(data);
			return ResultCode.Ok;
		}

		public static ResultCode GetAsyncDataContent(HandleWrapper handle, out IntPtr hData)
		{
			return GetData(Object(handle), ResultCode.InvalidParameter, out hData);
		}

		public static ResultCode GetAsyncDataResultCode(HandleWrapper handle, out ResultCode resultCode)
		{
			resultCode = Object(handle).Result;
			return ResultCode.Ok;
		}

		#endregion
	}
}

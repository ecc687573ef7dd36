using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// Base class of the wrappers of the native interaction objects. Every interaction object is a
	/// property bag.
	/// </summary>
	public abstract class InteractionObject : HandleWrapper, IInteractionObject
	{
		/// <summary>
		/// Wraps a native handle. The native client keeps its objects for as long as the process runs,
		/// so <paramref name="addRef"/> and <paramref name="disposeHandle"/> only tell how the handle
		/// was obtained.
		/// </summary>
		protected InteractionObject(Context context, IntPtr handle, bool addRef = false, bool disposeHandle = false)
			: base(handle)
		{
			Context = context;
		}

		public Context Context { get; private set; }

		public InteractionObjectType ObjectType
		{
			get
			{
				InteractionObjectType objectType;
				InteropHelper.Validate(JalmeTro.GetInteractionObjectType(this, out objectType));
				return objectType;
			}
		}

		public IEnumerable<Property> Properties
		{
			get { return JalmeTroUtils.GetObjects(this, JalmeTro.GetProperties, hProperty => new Property(Context, hProperty)); }
		}

		public bool TryGetProperty(string name, out Property property)
		{
			IntPtr hProperty;
			if (!InteropHelper.Validate(JalmeTro.GetProperty(this, name, out hProperty), ResultCode.NotFound))
			{
				property = null;
				return false;
			}

			property = new Property(Context, hProperty);
			return true;
		}

		/// <summary>
		/// Adds a property: to an array bag a new element, to any other object the property of that
		/// name, created when missing.
		/// </summary>
		public Property CreateProperty(string name)
		{
			IntPtr hProperty;
			InteropHelper.Validate(JalmeTro.CreateProperty(this, name, out hProperty));
			return new Property(Context, hProperty);
		}

		public Property GetOrCreateProperty(string name)
		{
			Property property;
			return TryGetProperty(name, out property) ? property : CreateProperty(name);
		}

		public bool TryGetPropertyValue<TValue>(string name, out TValue value)
		{
			Property property;
			if (!TryGetProperty(name, out property))
			{
				value = default(TValue);
				return false;
			}

			value = property.GetValueAs<TValue>();
			return true;
		}

		/// <summary>
		/// Gives default(TValue) when the property is missing.
		/// </summary>
		public TValue GetPropertyValue<TValue>(string name)
		{
			TValue value;
			TryGetPropertyValue(name, out value);
			return value;
		}

		public void SetPropertyValue(string name, object value)
		{
			GetOrCreateProperty(name).Value = value;
		}

		/// <summary>
		/// Copies the properties of the source, except those flagged as manually cloned, and then the
		/// content that is not held in properties (<see cref="CopyContentFromManually"/>).
		/// </summary>
		public void CopyContentFrom(IInteractionObject sourceObject)
		{
			foreach (IProperty property in sourceObject.Properties)
			{
				bool isManuallyCloned = property.Attributes.OfType<PropertyFlagsAttribute>()
					.Any(attribute => (attribute.Flags & PropertyFlags.IsManuallyCloned) == PropertyFlags.IsManuallyCloned);
				if (!isManuallyCloned)
				{
					SetPropertyValue(property.Name, property.Value);
				}
			}

			CopyContentFromManually(sourceObject);
		}

		protected virtual void CopyContentFromManually(IInteractionObject sourceObject)
		{
		}

		IEnumerable<IProperty> IPropertyBag.Properties
		{
			get { return Properties; }
		}

		bool IPropertyBag.TryGetProperty(string name, out IProperty property)
		{
			Property clientProperty;
			bool found = TryGetProperty(name, out clientProperty);
			property = clientProperty;
			return found;
		}
	}

	/// <summary>
	/// Base class of the typed interaction objects.
	/// </summary>
	public abstract class InteractionObject<T> : InteractionObject where T : InteractionObject<T>
	{
		protected InteractionObject(Context context, IntPtr handle, bool addRef = false, bool disposeHandle = false)
			: base(context, handle, addRef, disposeHandle)
		{
		}
	}
}

using System;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// Represents a bounds object.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Do not use the constructor of this class to create an interaction object. Use
	/// <see cref="Context.CreateRectangularBounds()"/> instead.
	/// </para>
	/// <para>
	/// This class inherits from <see cref="PropertyBag"/>. It can therefore be used as a
	/// property bag.
	/// </para>
	/// </remarks>
	public class Bounds : InteractionObject<Bounds>, IBounds
	{
		/// <summary>
		/// Constructor. Do not use: use <see cref="Context.CreateRectangularBounds"/> instead.
		/// </summary>
		/// <param name="context">A context that will host this bounds instance.</param>
		/// <param name="hBounds">An opaque handle to the bounds. Must be convertible to natively implemented <see cref="InteractionObjectHandle"/>.</param>
		internal Bounds(Context context, IntPtr hBounds)
			: base(context, hBounds, addRef: true) { }

		/// <summary>
		/// Gets the bounds type.
		/// </summary>
		/// <value>The type of the bounds.</value>
		public BoundsType BoundsType
		{
			// Any failure code from the native call is passed to Validate without an accepted
			// exception.
			get
			{
				BoundsType type;
				InteropHelper.Validate(JalmeTro.GetBoundsType(this, out type));
				return type;
			}
		}

		/// <summary>
		/// Gets or sets the data added to the bounds.
		/// </summary>
		/// <value>
		/// The bounds' data, or <c>null</c> if no data is added to this bounds.
		/// </value>
		/// <remarks>
		/// <para>
		/// All bounds can have arbitrary object data added to them via the <see cref="PropertyBag"/>
		/// class.
		/// </para>
		/// <para>
		/// This property gets the object under the name "Data", if it exists.
		/// </para>
		/// </remarks>
		public InteractionObject Data
		{
			get
			{
				Property property;
				// A "Data" property holding a value of another type is treated the same as no
				// property and gives null.
				return (TryGetProperty(Names.Data, out property)
					&& property.ValueType == PropertyValueType.InteractionObject)
						   ? (InteractionObject) property.Value
						   : null;
			}
			set
			{
				// Creates the "Data" property on first set, so the getter finds it afterwards.
				GetOrCreateProperty(Names.Data).Value = value;
			}
		}

		/// <summary>
		/// Gets a rectangular bounds region.
		/// </summary>
		/// <param name="x">Receives the bounds' x-coordinate.</param>
		/// <param name="y">Receives the bounds' y-coordinate.</param>
		/// <param name="width">Receives the bounds' width.</param>
		/// <param name="height">Receives the bounds' height.</param>
		/// <returns>
		/// <c>true</c> if the bounds are rectangular, <c>false</c> if the bounds are not
		/// rectangular.
		/// </returns>		
		public bool TryGetRectangularData(out Double x, out Double y, out Double width, out Double height)
		{
			// InvalidOperation, for bounds that are not rectangular, gives false; any other
			// failure is reported by Validate.
			return InteropHelper.Validate(JalmeTro.GetRectangularBoundsData(this, out x, out y, out width, out height), ResultCode.InvalidOperation);
		}
		
		/// <summary>
		/// Sets a rectangular bounds region.
		/// </summary>
		/// <param name="x">The new bounds' x-coordinate.</param>
		/// <param name="y">The new bounds' y-coordinate.</param>
		/// <param name="width">The new bounds' width.</param>
		/// <param name="height">The new bounds' height.</param>
		public void SetRectangularData(Double x, Double y, Double width, Double height)
		{
			// Any failure code is passed to Validate without an accepted exception.
			InteropHelper.Validate(JalmeTro.SetRectangularBoundsData(this, x, y, width, height));
		}
		
		/// <summary>
		/// Gets a rectangular bounds region.
		/// </summary>
		/// <param name="rect">Receives the bounds Rectangle.</param>
		/// <returns>
		/// <c>true</c> if the bounds are rectangular, <c>false</c> if the bounds are not
		/// rectangular.
		/// </returns>
		public bool TryGetRectangularData(out Rect rect)
		{
			// Same rule as the four-value overload: only InvalidOperation gives false.
			return InteropHelper.Validate(JalmeTro.GetRectangularBoundsDataRect(this, out rect), ResultCode.InvalidOperation);
		}

		/// <summary>
		/// Sets a rectangular bounds region.
		/// </summary>
		/// <param name="rect">The new bounds' Rect.</param>
		public void SetRectangularData(Rect rect)
		{
			// rect is passed by ref to match the native signature, and the caller's copy is not
			// changed.
			InteropHelper.Validate(JalmeTro.SetRectangularBoundsDataRect(this, ref rect));
		}
		
		/// <summary>
		/// Check if rectangle with parameters x, y, width, height intersects with bounds of this instance.
		/// </summary>
		/// <param name="x">x-coordinate of the top left point of the rectangle</param>
		/// <param name="y">y-coordinate of the top left point of the rectangle</param>
		/// <param name="width">width of the rectangle</param>
		/// <param name="height">height of the rectangle</param>
		/// <param name="intersects">gets set to TRUE when intersects, otherwise set to FALSE</param>
		public void BoundsIntersect(Double x, Double y, Double width, Double height, out Int32 intersects)
		{
			// intersects is an Int32 flag from the native call, nonzero when the rectangles
			// intersect; failures are reported by Validate.
			InteropHelper.Validate(JalmeTro.BoundsIntersect(this, x, y, width, height, out intersects));
		}
		
		/// <summary>
		/// Check if rectangle rect2 intersects with bounds of this instance.
		/// </summary>
		/// <param name="rect2">A second rectangle</param>
		/// <param name="intersects">gets set to TRUE when intersects, otherwise set to FALSE</param>
		public void BoundsIntersectRect(Rect rect2, out Int32 intersects)
		{
			// rect2 is a by-value copy passed by ref to the native call.
			InteropHelper.Validate(JalmeTro.BoundsIntersectRect(this, ref rect2, out intersects));
		}

		#region IBounds Members

		/// <summary>
		/// Explicit implementation that exposes the same object as Data, typed as a property bag.
		/// </summary>
		IPropertyBag IBounds.Data
		{
			get { return Data; }
		}

		/// <summary>
		/// General validation for abstract bounds defined in IBounds
		/// </summary>
		/// <remarks>This functionality is not supported due to abstract bounds is not supported anymore by JalmeTro Engine</remarks>
		public void Validate()
		{
			// Always throws, so callers through IBounds must not rely on Validate.
			throw new NotSupportedException();
		}
		#endregion
	}
}

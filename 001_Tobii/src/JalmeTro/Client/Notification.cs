using System;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// A notification from the engine, such as a changed state.
	/// </summary>
	public class Notification : InteractionObject<Notification>, INotification
	{
		internal Notification(Context context, IntPtr hNotification) : base(context, hNotification, addRef: true) { }

		public NotificationType NotificationType
		{
			get
			{
				NotificationType notificationType;
				InteropHelper.Validate(JalmeTro.GetNotificationType(this, out notificationType));
				return notificationType;
			}
		}

		/// <summary>
		/// Gets the data of the notification: for a changed state, the <see cref="StateBag"/> of the
		/// observed path.
		/// </summary>
		public InteractionObject Data
		{
			get
			{
				IntPtr hData;
				return InteropHelper.Validate(JalmeTro.GetNotificationData(this, out hData), ResultCode.NotFound)
					? Context.CreateInteractionObject(hData)
					: null;
			}
		}

		IPropertyBag INotification.Data
		{
			get { return Data; }
		}
	}
}

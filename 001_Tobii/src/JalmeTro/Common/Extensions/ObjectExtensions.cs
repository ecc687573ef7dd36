using System;
using System.Diagnostics;

namespace Tobii.JalmeTro.Common.Extensions
{
	/// <summary>
	/// Extensions for any object: typed actions, events and logging.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>
		/// Runs the action if the object is of the given type; nothing happens otherwise.
		/// </summary>
		public static void As<T>(this object self, Action<T> action) where T : class
		{
			var target = self as T;
			if (target != null)
			{
				action(target);
			}
		}

		/// <summary>
		/// Raises the event if it has subscribers.
		/// </summary>
		public static void Raise<TArgs>(this EventHandler<TArgs> handler, object sender, TArgs args)
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}

		public static void LogInfo(this object source, string message)
		{
			Log(source, "Info", message);
		}

		public static void LogWarning(this object source, string message)
		{
			Log(source, "Warning", message);
		}

		public static void LogError(this object source, string message)
		{
			Log(source, "Error", message);
		}

		public static void LogError(this object source, string message, Exception exception)
		{
			Log(source, "Error", message + " " + exception);
		}

		/// <summary>
		/// Names the source's type, or the source itself when it is a type (static code logs with
		/// typeof).
		/// </summary>
		private static void Log(object source, string level, string message)
		{
			Type sourceType = source as Type ?? source.GetType();
			Trace.WriteLine(string.Format("{0} [{1}] {2}", level, sourceType.Name, message));
		}
	}
}

using System;
using System.Threading.Tasks;

namespace Tobii.JalmeTro.Common.Extensions
{
	/// <summary>
	/// Turns callback-style operations into tasks.
	/// </summary>
	public static class TaskCompletionSourceExtensions
	{
		/// <summary>
		/// Starts the work with the source and returns the source's task; an exception thrown while
		/// starting faults the task.
		/// </summary>
		public static Task<T> Work<T>(this TaskCompletionSource<T> source, Action<TaskCompletionSource<T>> work)
		{
			try
			{
				work(source);
			}
			catch (Exception e)
			{
				source.TrySetException(e);
			}

			return source.Task;
		}
	}
}

using System;

namespace Tobii.JalmeTro.Common
{
	/// <summary>
	/// Base class for disposable objects: Dispose runs DisposeManagedResources once.
	/// </summary>
	public abstract class DisposableBase : IDisposable
	{
		/// <summary>
		/// Gets whether the object has been disposed.
		/// </summary>
		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Disposes the object; later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}

			IsDisposed = true;
			Dispose(true);
		}

		/// <summary>
		/// Releases the resources of the object; managed ones only when disposing.
		/// </summary>
		protected virtual void Dispose(bool isDisposingManagedResources)
		{
			if (isDisposingManagedResources)
			{
				DisposeManagedResources();
			}
		}

		/// <summary>
		/// Releases the managed resources of the object.
		/// </summary>
		protected virtual void DisposeManagedResources()
		{
		}
	}
}

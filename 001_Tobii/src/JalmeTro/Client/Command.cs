using System;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client
{
	using Tobii.JalmeTro.Client.Interop;

	/// <summary>
	/// Represents a command.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Do not use the constructor of this class to create an interaction object. Use
	/// <see cref="Context.CreateCommand"/> instead.
	/// </para>
	/// <para>
	/// This class inherits from <see cref="PropertyBag"/>. It can therefore be used as a
	/// property bag.
	/// </para>
	/// </remarks>
	public class Command : InteractionObject<Command>, ICommand
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="context">The context that will host this command.</param>
		/// <param name="hCommand">An opaque handle to the command. Must be convertible to <see cref="InteractionObjectHandle"/>.</param>
		internal Command(Context context, IntPtr hCommand) : base(context, hCommand, addRef: true) { }

		/// <summary>
		/// Creates a new command. Do not use: use <see cref="Context.CreateCommand"/> instead.
		/// </summary>
		/// <returns>The new command.</returns>
		internal static Command Create(Context context, CommandType commandType)
		{
			// The new handle is wrapped with addRef true, which gives the wrapper its own
			// reference.
			IntPtr hCommand;
			InteropHelper.Validate(JalmeTro.CreateCommand(context, out hCommand, commandType));
			return new Command(context, hCommand);
		}

		/// <summary>
		/// Gets the command type.
		/// </summary>
		/// <value>The command type.</value>
		public CommandType CommandType
		{
			get
			{
				CommandType commandType;
				InteropHelper.Validate(JalmeTro.GetCommandType(this, out commandType));
				return commandType;
			}
		}

		/// <summary>
		/// Gets or sets the command's data.
		/// </summary>
		/// <value>
		/// The command's data, or <c>null</c> if no data is held by this command.
		/// </value>
		public InteractionObject Data
		{
			get
			{
				IntPtr hData;
				// An InvalidParameter result counts as "no data" and yields null.
				return InteropHelper.Validate(JalmeTro.GetCommandData(this, out hData), ResultCode.InvalidParameter) ? Context.CreateInteractionObject(hData) : null;
			}
			set
			{
				// EmptyIfNull lets a null value go to the native call as an empty handle, which
				// clears the data.
				InteropHelper.Validate(JalmeTro.SetCommandData(this, HandleWrapper.EmptyIfNull(value)));
			}
		}

		/// <summary>
		/// Executes this command asynchronously.
		/// </summary>
		/// <param name="completionHandler">The completion handler.</param>
		public void ExecuteAsync(AsyncDataHandler completionHandler)
		{
			// Declared before it is assigned so the delegate can refer to itself and release its
			// own keep-alive.
			AsyncDataCallback completionCallback = null;
			completionCallback = delegate(IntPtr hAsyncData, IntPtr userParam)
			{
				// The handler runs through SafeInvokeClientCode; whether it throws or not,
				// DontKeepAlive runs afterwards.
				Context.SafeInvokeClientCode(delegate
				{
					// Create an AsyncData instance which is the standard parameter for
					// asynchronous callback handlers
					AsyncData asyncData = new AsyncData(Context, hAsyncData);

					// Notify the client handler
					if (completionHandler != null)
					{
						// A null handler is allowed, but the AsyncData is still created so the
						// native handle gets a wrapper.
						completionHandler(asyncData);
					}
				});

				// Stop keeping the completion callback alive
				Context.DontKeepAlive(completionCallback);
			};

			// Keep the completion callback alive until it is called
			Context.KeepAlive(completionCallback);

			// Execute the command asynchronously
			InteropHelper.Validate(JalmeTro.ExecuteCommandAsync(this, completionCallback, IntPtr.Zero));
		}

		#region ICommand Overrides

		IPropertyBag ICommand.Data
		{
			get { return Data; }
		}

		#endregion

		#region Async

		/// <summary>
		/// Executes this command asynchronously.
		/// </summary>
		public Task<InteractionObject> ExecuteAsync()
		{
			// Turns the callback form into a task, which CompleteAsyncOperation completes from the
			// AsyncData the callback receives.
			return new TaskCompletionSource<InteractionObject>().Work(source => ExecuteAsync(asyncData => Context.CompleteAsyncOperation(source, asyncData)));
		}

		#endregion Async
	}
}

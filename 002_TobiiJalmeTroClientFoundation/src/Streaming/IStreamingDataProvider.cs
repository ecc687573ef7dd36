using System;
using System.Threading.Tasks;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    /// <summary>
    /// Provides an interface for getting streaming data.
    /// </summary>
    /// <remarks>
    /// Usually a pull design is most suitable, but sometimes a push design is more appropriate.
    /// Therefore this interface support both models.
    /// </remarks>
    /// <typeparam name="TData">The type of data we're streaming.</typeparam>
    public interface IStreamingDataProvider<TData> : IDisposable
    {
        /// <summary>
        /// Gets or sets if the data streaming is enabled.
        /// </summary>
        bool IsDataStreamEnabled { get; set; }

        /// <summary>
        /// Gets the current data.
        /// </summary>
        TData Current { get; }

        /// <summary>
        /// Gets a task that will complete when the next data is available.
        /// </summary>
        Task<TData> GetNextDataAsync(TimeSpan timeout);

        /// <summary>
        /// Fires when new data in available. Invocation of the event handler is made on the UI thread.
        /// </summary>
        event EventHandler<StreamingDataEventArgs<TData>> Data;
    }
}

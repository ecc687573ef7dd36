using System;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    /// <summary>Streaming event object data used by the StreamingDataProviderBase.Data event.</summary>
    public sealed class StreamingDataEventArgs<TData> : EventArgs
    {
        /// <summary>Gets data for the streaming DataRecieved event.</summary>
        public TData Data { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="StreamingDataEventArgs{TData}" /> class.</summary>
        /// <param name="data">Streaming event data.</param>
        /// <returns>A new instance of the <see cref="StreamingDataEventArgs{TData}" /> class.</returns>
        public StreamingDataEventArgs(TData data)
        {
            // The data is set once and is read-only for subscribers.
            Data = data;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Common.Timing;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    /// <summary>Base class for types streaming data sources.</summary>
    /// <remarks><para>All streaming data providers have a current data value and property data flow state (disabled/enabled),
    /// which can be set to true or false with the IsDataStreamEnabled property.</para>
    /// <para>Additionally, a current data value will be updated once a data update comes in using the streaming behavior. 
    /// Deliberately, the Current property value will only update once the interactor has been enabled. 
    /// Asynchronous querying, i.e. GetNextDataAsync, will cause the interactor to become enabled until the 
    /// task completes or times out.</para>
    /// <para>Regardless of the enable state of the data stream source, asynchronous queries for the next sample may be made with GetNextDataAsync. 
    /// GetNextDataAsync will enable streaming data provider until a sample has arrived or the timeout expires. 
    /// The configuration (as queried through the IsDataStreamEnabled property) will not be affected.</para></remarks>
    /// <threadsafety static="true" instance="true" />
    public abstract class StreamingDataProviderBase<TData> : DisposableObservableBase, IStreamingDataProvider<TData>, IDisposable
    {
        /// <summary>
        /// A pending GetNextDataAsync request. IsCanceled is set on timeout so the request no
        /// longer keeps the interactor alive.
        /// </summary>
        private class AsyncDataHandler
        {
            public AsyncDataHandler(Action<TData> action)
            {
                Action = action;
            }

            public bool IsCanceled { get; set; }
            public Action<TData> Action { get; private set; }
        }

        private readonly Timestamper _timestamper = new Timestamper();

        /// <summary>Creates a behavior to create the global interactor for the data stream source.</summary>
        /// <returns>Behavior used to create a global interactor.</returns>
        protected abstract IBehavior CreateStreamingBehavior();

        /// <summary>Extracts interactor event data from behavior to its streaming data format.</summary>
        /// <param name="data">Streaming event data.</param>
        /// <param name="behavior">Interactor behavior, which is the input to the conversion.</param>
        /// <returns>True if the extraction from the behavior to the the streaming event data succeeded, else false.</returns>
        protected abstract bool TryExtractData(out TData data, IBehavior behavior);

        /// <summary>
        /// This list is replaced, not cleared, when data is distributed. Each handler therefore
        /// sees at most one sample.
        /// </summary>
        private List<AsyncDataHandler> _asyncDataHandlers = new List<AsyncDataHandler>();
        private readonly object _asyncDataHandlersLock = new object();
        private readonly object _distributeDataLock = new object();
        private readonly object _updateInteractorLock = new object();
        private readonly IGlobalInteractorManager _globalInteractorManager;
        private IGlobalInteractor _globalInteractor;
        private TData _current;
        private bool _isDataStreamEnabled;

        /// <remarks>This protected constructor takes the IGlobalInteractorManager as argument, which can be used to 
        /// create and destroy the internal global interactor associated with this provider.</remarks>
        /// <param name="globalInteractorManager">The manager used to create and delete the global interactor.</param>
        protected StreamingDataProviderBase(IGlobalInteractorManager globalInteractorManager)
        {
            _globalInteractorManager = globalInteractorManager;
        }

        /// <summary>Gets the current data value of the streaming data provider (without triggering update).</summary>
        public TData Current
        {
            get { return _current; }
            set
            {
                // OnData is raised even if the value is unchanged, so subscribers get every
                // sample.
                SetProperty(ref _current, value);
                OnData(_current);
            }
        }

        /// <summary>Gets or sets whether the data stream source should be enabled or not.</summary>
        /// <remarks>Enables or disables the data stream source. While it is disabled, <see cref="Current" /> is not updated.
        /// <para>Note that while a data stream source is enabled, this is a global configuration on the engine level and will 
        /// cause all other clients to receive that data source also. It is likely to undesirably consume resources.
        /// Please disable data stream sources that are not used.</para></remarks>
        public bool IsDataStreamEnabled
        {
            get
            {
                return _isDataStreamEnabled;
            }
            set
            {
                // The interactor is updated only on an actual change, so setting the same value
                // does not touch the engine.
                if(SetProperty(ref _isDataStreamEnabled, value))
                    UpdateInteractor();
            }
        }

        /// <summary>Retrieves the next data sample from the data stream source
        /// asynchronously.</summary>
        /// <param name="timeout">Period of time to wait for the first sample coming in since 
        /// registration of the request.</param>
        /// <returns>An awaitable task, that is canceled if no sample arrives within the timeout.</returns> 
        public Task<TData> GetNextDataAsync(TimeSpan timeout)
        {
            var completionSource = new TaskCompletionSource<TData>();
            AsyncDataHandler handler = null;

            // On timeout the handler is marked canceled first, then the interactor is re-evaluated
            // so it can be deleted if nothing else needs it. UpdateInteractor runs only if the
            // task really became canceled.
            var timer = new Timer(t => { t.As<IDisposable>(d => d.Dispose()); handler.IsCanceled = true; if (completionSource.TrySetCanceled()) UpdateInteractor(); });
            double registrationTime = _timestamper.GetTimestampMs();
            // The handler is created after the timer, and the timer callback reads it only when it
            // fires, which happens after the handler is assigned.
            handler = new AsyncDataHandler(incomingData =>
            {
                // Example: with a 500 ms timeout, a sample arriving 600 ms after registration is
                // ignored even if the timer has not fired yet.
                if (_timestamper.GetTimestampMs() - registrationTime < timeout.TotalMilliseconds // Discard if it wasn't quick enough to respond
                    && completionSource.TrySetResult(incomingData)) // Discard if it had already timed out
                    timer.Dispose();
            });

            lock (_asyncDataHandlersLock)
                _asyncDataHandlers.Add(handler);

            // The timer is armed only after the handler is registered, so a short timeout cannot
            // fire before the request exists. An infinite period makes it fire once.
            timer.Change((long)timeout.TotalMilliseconds, Timeout.Infinite);

            // This creates the interactor if needed, since a pending request alone keeps streaming
            // on.
            UpdateInteractor();

            return completionSource.Task;
        }

        /// <summary>Event handler for incoming streaming data from associated data stream source.</summary>
        public event EventHandler<StreamingDataEventArgs<TData>> Data;

        /// <summary>Cleans up resources.</summary>
        protected override void DisposeManagedResources()
        {
            // IsDisposed is already true at this point, so this call deletes the global
            // interactor.
            UpdateInteractor();
            base.DisposeManagedResources();
        }

        /// <summary>Handles one sample of data from the provider.</summary>
        /// <remarks>This method will update the current data if the data stream is enabled.
        /// It will also notify any pending async GetNextDataAsync() data requests.
        /// After these actions, it will enable or disable the undering global interactor depending on 
        /// whether data stream is supposed to be enabled or not.</remarks>
        /// <param name="value">The incoming value.</param>
        private void HandleData(TData value)
        {
            if (IsDisposed)
                return;

            // Pending async requests are served whether or not streaming is enabled. Current is
            // updated only when streaming is enabled.
            DistributeDataAsync(value);
            
            if (_isDataStreamEnabled)
                Current = value;

            // Having consumed the handlers may leave nothing keeping the interactor alive, so it
            // can be deleted here.
            UpdateInteractor();
        }

        /// <summary>Notifies any pending GetNextDataAsync() data requests.</summary>
        /// <param name="value">The value to distribute.</param>
        private void DistributeDataAsync(TData value)
        {
            List<AsyncDataHandler> handlers;
            lock (_asyncDataHandlersLock)
            {
                // The list is swapped under the lock and the handlers run outside it. Requests
                // added during distribution wait for the next sample.
                handlers = _asyncDataHandlers;
                _asyncDataHandlers = new List<AsyncDataHandler>();
            }

            lock (_distributeDataLock)
                foreach (AsyncDataHandler asyncDataHandler in handlers)
                    asyncDataHandler.Action(value);
        }

        /// <summary>Updates the underlying global interactor.</summary>
        /// <remarks>This method will enable or disable the undering global interactor depending on 
        /// whether data stream is supposed to be enabled, or pending GetNextDataAsync() data requests exist.</remarks>
        private void UpdateInteractor()
        {
            Action createInteractor = () =>
            {
                IBehavior behavior = CreateStreamingBehavior();
                // Every sample from the engine enters through this callback. Samples that cannot
                // be extracted are dropped.
                _globalInteractor = _globalInteractorManager.CreateGlobalInteractor(behavior, eventBehavior =>
                {
                    TData data;
                    if (TryExtractData(out data, eventBehavior))
                        HandleData(data);
                });
            };

            Action destroyInteractor = () =>
            {
                if (_globalInteractor != null)
                {
                    _globalInteractorManager.DeleteGlobalInteractor(_globalInteractor);
                    _globalInteractor = null;
                }
            };

            Func<bool> isAnyAsyncDataHandlerAlive = () =>
                {
                    lock (_asyncDataHandlersLock)
                        return _asyncDataHandlers.Any(handler => !handler.IsCanceled);
                };

            // This lock is unavoidable as a consequence of letting clients drive the destruction of global interactors.
            lock (_updateInteractorLock)
            {
                // After disposal the interactor is only deleted, never created.
                if (IsDisposed)
                {
                    destroyInteractor();
                    return;
                }

                // The interactor exists exactly when streaming is enabled or a live async request
                // is pending.
                if (_globalInteractor == null)
                {
                    if (_isDataStreamEnabled || isAnyAsyncDataHandlerAlive())
                        createInteractor();
                }
                else if (!_isDataStreamEnabled && !isAnyAsyncDataHandlerAlive())
                {
                    destroyInteractor();
                }
            }
        }

        /// <summary>Dispatches incoming streaming data to listeners.</summary>
        /// <remarks>Use the property IsDataStreamEnabled to start or stop sending information. Only after information flow has been turned on, 
        /// streaming information events can be raised.</remarks>
        /// <param name="value">New streaming data available.</param>
        protected virtual void OnData(TData value)
        {
            // Raise is used so that raising with no subscribers does not fail.
            Data.Raise(this, new StreamingDataEventArgs<TData>(value));
        }
    }
}

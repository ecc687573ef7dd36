/*
 * Defines an agent that streams gaze points and eye positions, and a factory for it, and
 * implements the agent on the locator-based agent base. Each Initialize call creates a provider
 * bound to this agent, forwards the provider's Data event to the agent's own event, and then
 * enables the stream. The matching Uninitialize call disables and disposes that provider and
 * clears its field. The two streams keep separate providers and fields, so either can run alone.
 */
using System;
using Tobii.JalmeTro.Client.Foundation;
using Tobii.JalmeTro.Client.Foundation.Streaming;
using Tobii.JalmeTro.Common.Extensions;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Configuration.Common
{
    /// <summary>
    /// An agent that streams the gaze points and the eye positions of the user.
    /// </summary>
    public interface ITraceGazeAgent : IInteractionAgent
    {
        event EventHandler<StreamingDataEventArgs<ITimestampedVector2>> GazeDataEvent;

        event EventHandler<StreamingDataEventArgs<TimestampedEyePosition>> EyePosEvent;

        void InitializeLightlyFilteredStreamingData();

        void InitializeEyePosStreamingData();

        void UninitializeStreamingGazeData();

        void UninitializeStreamingEyePosData();
    }

    public interface ITraceGazeAgentFactory
    {
        ITraceGazeAgent CreateTraceGazeAgent();
    }

    /// <summary>
    /// Streams through the lightly filtered gaze point and the eye position providers, which put
    /// their global interactors on this agent.
    /// </summary>
    public class TraceGazeAgent : LocatorBasedInteractionAgentBase, ITraceGazeAgent
    {
        private LightlyFilteredGazePointDataProvider _gazePointDataProvider;
        private EyePositionDataProvider _eyePositionDataProvider;

        public event EventHandler<StreamingDataEventArgs<ITimestampedVector2>> GazeDataEvent;

        public event EventHandler<StreamingDataEventArgs<TimestampedEyePosition>> EyePosEvent;

        public void InitializeLightlyFilteredStreamingData()
        {
            _gazePointDataProvider = new LightlyFilteredGazePointDataProvider(this);
            // The lambda reads GazeDataEvent when each sample arrives, so handlers attached after
            // this call still receive data. The sender becomes this agent rather than the
            // provider.
            _gazePointDataProvider.Data += (sender, e) => GazeDataEvent.Raise(this, e);
            _gazePointDataProvider.IsDataStreamEnabled = true;
        }

        public void InitializeEyePosStreamingData()
        {
            _eyePositionDataProvider = new EyePositionDataProvider(this);
            _eyePositionDataProvider.Data += (sender, e) => EyePosEvent.Raise(this, e);
            _eyePositionDataProvider.IsDataStreamEnabled = true;
        }

        public void UninitializeStreamingGazeData()
        {
            // This also works when the stream was never started or is already stopped, since
            // Uninitialize skips a null provider.
            Uninitialize(_gazePointDataProvider);
            _gazePointDataProvider = null;
        }

        public void UninitializeStreamingEyePosData()
        {
            Uninitialize(_eyePositionDataProvider);
            _eyePositionDataProvider = null;
        }

        private static void Uninitialize<TData>(StreamingDataProviderBase<TData> provider)
        {
            if (provider != null)
            {
                // The stream is turned off while the provider is still live, and only then is the
                // provider disposed.
                provider.IsDataStreamEnabled = false;
                provider.Dispose();
            }
        }
    }
}

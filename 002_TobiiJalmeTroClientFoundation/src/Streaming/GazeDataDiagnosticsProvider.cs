/*
 * Turns each gaze data diagnostics sample from the engine into a TimestampedGazeDataDiagnostics:
 * it supplies the GazeDataDiagnostics streaming behavior, and the base class calls TryExtractData
 * for each incoming behavior event.
 */
using Tobii.JalmeTro.Common.PropertyBag.Extraction;
using Tobii.JalmeTro.Foundation;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    public class GazeDataDiagnosticsProvider : StreamingDataProviderBase<TimestampedGazeDataDiagnostics>
    {
        /// <inheritdoc cref="StreamingDataProviderBase{TData}(IGlobalInteractorManager)" />
        public GazeDataDiagnosticsProvider(IGlobalInteractorManager globalInteractorManager)
            : base(globalInteractorManager)
        {
        }

        /// <inheritdoc />
        protected override IBehavior CreateStreamingBehavior()
        {
            // The behavior type selects which stream the engine sends to the global interactor
            // created from it.
            return Tobii.JalmeTro.Foundation.Behavior.Create(BehaviorType.GazeDataDiagnostics);
        }

        /// <inheritdoc />
        protected override bool TryExtractData(out TimestampedGazeDataDiagnostics data, IBehavior behavior)
        {
            var properties = behavior.Data;

            // Fixation and saccade flags, noise and quality are read by name from the behavior's
            // property bag.
            var inFixation = properties.GetValue<bool>("InFixation");
            var inSaccade = properties.GetValue<bool>("InSaccade");
            var noise = properties.GetValue<double>("Noise");
            var quality = properties.GetValue<double>("Quality");

            // The timestamp is read from the data bag, as the other values are.
            var timestampMs = properties.GetValue<double>("Timestamp");

            data = new TimestampedGazeDataDiagnostics{InFixation = inFixation, InSaccade = inSaccade, Noise = noise, Quality = quality, Timestamp = timestampMs};
            // Always reports success, so the base class handles every sample it receives.
            return true;
        }
    }
}

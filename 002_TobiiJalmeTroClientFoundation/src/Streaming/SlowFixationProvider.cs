using Tobii.JalmeTro.Common.PropertyBag.Extraction;
using Tobii.JalmeTro.Foundation;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    /// <summary>Provider of slow fixation data.</summary>
    /// <remarks>Gets a slowly updated and moving least squares filtered changing view of fixated eye interest fixation data.
    /// The stream of data includes information about the when a fixation begins or ends.
    /// <para>To get information from this source, the fixation data stream source can be enabled by calling TryEnable with FixationDataMode_Slow.
    /// The proper mode must be used when accessing the fixation stream. <see cref="FixationDataMode">Fixation data mode enumeration.</see></para>
    /// <para>The view of the fixations is slow and moving least squares filtered. Because of this there will be a delay of the up to approximately 100 ms to get the fixation 
    /// with under-shooting. Prefer this mode for applications where the cursor does not need to move quickly while fixating.</para>
    /// <para>The package used to create this source must have the FixationData feature.</para></remarks>
    public class SlowFixationProvider : StreamingDataProviderBase<FixationDataEventParams>
    {
        /// <inheritdoc cref="StreamingDataProviderBase{TData}(IGlobalInteractorManager)" />
        public SlowFixationProvider(IGlobalInteractorManager globalInteractorManager)
            : base(globalInteractorManager)
        {
        }

        /// <inheritdoc />
        protected override IBehavior CreateStreamingBehavior()
        {
            // Only the slow fixation mode is requested. The mode field read back below reflects
            // what the engine reports.
            return FixationDataBehavior.Create(FixationDataMode.Slow);
        }

        /// <inheritdoc />
        protected override bool TryExtractData(out FixationDataEventParams data, IBehavior behavior)
        {
            // The result starts from the default value so every field not assigned below is well
            // defined.
            data = default(FixationDataEventParams);
            data.EventType = behavior.Data.GetValue<FixationDataEventType>("FixationDataEventType");
            data.FixationDataMode = behavior.Data.GetValue<FixationDataMode>("FixationDataMode");
            data.X = behavior.Data.GetValueLean<double>("X");
            data.Y = behavior.Data.GetValueLean<double>("Y");
            data.Timestamp = behavior.Data.GetValueLean<double>("Timestamp");
            return true;
        }
    }
}

using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Common.PropertyBag.Extraction;
using Tobii.JalmeTro.Foundation;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    /// <summary>Gaze point data provider base class</summary>
    /// <remarks>Base class for type of data stream sources that provides gaze coordinates. <see cref="GazePointDataProvider" /> and derived classes apply filters 
    /// to the incoming eye tracking data in an attempt to make a more accurate model of what the tracked user is really looking at.</remarks>
    /// <threadsafety static="true" instance="true" />
    public abstract class GazePointDataProvider : StreamingDataProviderBase<ITimestampedVector2>
    {
        /// <summary>Gets the mode of the gaze point data provider.</summary>
        /// <returns>The mode of the gaze point data provider.</returns>
        protected abstract GazePointDataMode GetGazePointDataMode();

        /// <inheritdoc />
        protected GazePointDataProvider(IGlobalInteractorManager globalInteractorManager) : base(globalInteractorManager)
        {
        }

        /// <summary>Gets the mode of this provider.</summary>
        /// <value>The mode of the provider.</value>
        public GazePointDataMode Mode
        {
            get { return GetGazePointDataMode(); }
        }

        /// <inheritdoc />
        protected override IBehavior CreateStreamingBehavior()
        {
            // Each subclass fixes the mode, so the same extraction code serves both the unfiltered
            // and the filtered streams.
            return GazePointDataBehavior.Create(GetGazePointDataMode());
        }

        /// <inheritdoc />
        protected override bool TryExtractData(out ITimestampedVector2 data, IBehavior behavior)
        {
            var properties = behavior.Data;
            double x = properties.GetValueLean<double>("X");
            double y = properties.GetValueLean<double>("Y");
            // The timestamp comes from the data bag that holds X and Y.
            double timestampMs = properties.GetValueLean<double>("Timestamp");
            data = new TimestampedVector2(new Vector2(x, y), timestampMs);
            return true;
        }
    }

    /// <summary>Provider of unfiltered gaze data.</summary>
    /// <remarks>This class provides the unfiltered direct output from eye tracking devices converted to a stream of gaze data 
    /// that is similar to that of <see cref="LightlyFilteredGazePointDataProvider" />.
    /// <para>The wrapped device streams don't have any type of guarantees like sample frequency, synchronization between eyes or that all 
    /// samples are delivered. This might change in the future as new categories of eye tracking devices are added. 
    /// In comparison, the <see cref="LightlyFilteredGazePointDataProvider" /> will guarantee a constant stream (defaulting to 60Hz) 
    /// with a low and bounded amount of noise.</para>
    /// <para> The package used to create this provider must have the UnfilteredGazePoint feature.</para>
    /// <example>There are 2 different stock applications you can use to test this stream. 
    /// <para>&quot;Display Calibration&quot; which is a simple dot visualizing where the user is looking located under Tobii &gt; Developer tools.</para>
    /// <para>&quot;Developer Sample Application&quot; which is the same application but with access to more packages and configuration locating under Tobii &gt; Developer tools.
    /// Here you can switch packages to for example UnfilteredGazePoint_DD_PostCalibration or UnfilteredGazePoint_Elan_PostCalibration which are used 
    /// to tell Tobii JalmeTro Engine what device and amount of post processing you want returned to you.</para></example></remarks>
    public class UnfilteredGazePointDataProvider : GazePointDataProvider
    {
        /// <inheritdoc cref="GazePointDataProvider(IGlobalInteractorManager)" />
        public UnfilteredGazePointDataProvider(IGlobalInteractorManager globalInteractorManager)
            : base(globalInteractorManager)
        {
        }

        /// <inheritdoc />
        protected override GazePointDataMode GetGazePointDataMode()
        {
            // This value selects the unfiltered engine stream.
            return GazePointDataMode.Unfiltered;
        }
    }

    /// <summary>Provider of lightly filtered gaze data.</summary>
    /// <remarks>This class provides a more stable stream of gaze data than the stream of unfiltered gaze data provided by <see cref="UnfilteredGazePointDataProvider" />. 
    /// Using the gaze points filter as data source makes sense for applications that need to smooth short data outliers like noise or momentary eyetracking failures
    /// <para>To get information from this provider, the gaze point data stream source can be enabled by calling TryEnable with GazePointDataMode_LightlyFiltered.
    /// The proper mode must be used when accessing the gaze stream.</para>
    /// <para>The gaze points are calculated based on raw information from the Tobii JalmeTro Engine. The information is passed through a number of filters.</para>
    /// <para> The package used to create this provider must have the LightlyFilteredGazePoint feature.</para></remarks>
    public class LightlyFilteredGazePointDataProvider : GazePointDataProvider
    {
        /// <inheritdoc cref="GazePointDataProvider(IGlobalInteractorManager)" />
        public LightlyFilteredGazePointDataProvider(IGlobalInteractorManager globalInteractorManager)
            : base(globalInteractorManager)
        {
        }

        /// <inheritdoc />
        protected override GazePointDataMode GetGazePointDataMode()
        {
            // This value selects the lightly filtered engine stream.
            return GazePointDataMode.LightlyFiltered;
        }
    }
}

using Tobii.JalmeTro.Common;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Common.PropertyBag;
using Tobii.JalmeTro.Common.PropertyBag.Extraction;
using Tobii.JalmeTro.Foundation;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.Streaming
{
    /// <summary>Information about the eye date source.</summary>
    /// <remarks>The eye position information is reported from the Tobii JalmeTro Engine, which is an observer model application that actively tries to locate
    /// the eyes of a user. The eye stream source is useful for application developers that want to provide
    /// additional tracking status help or user feedback. The eye stream source provides the 3D positions of the eyes in relation to the physical
    /// position and size of the eye tracker device. It also provides coordinates of the eyes if the x- and y-axes were 
    /// normalized to the interval of [0, 1].
    /// <para>The tracking status can be used as feedback to the user to remind them to properly position themselves in front of the tracker and to 
    /// get feedback whether there is tracking data available for this user or not.</para></remarks>
    public class EyePositionDataProvider : StreamingDataProviderBase<TimestampedEyePosition>
    {
        /// <inheritdoc cref="StreamingDataProviderBase{TData}(IGlobalInteractorManager)" />
        public EyePositionDataProvider(IGlobalInteractorManager globalInteractorManager)
            : base(globalInteractorManager)
        {
        }

        /// <inheritdoc />
        protected override IBehavior CreateStreamingBehavior()
        {
            // The behavior type chosen here decides which engine stream feeds TryExtractData.
            return Tobii.JalmeTro.Foundation.Behavior.Create(BehaviorType.EyePositionData);
        }

        /// <inheritdoc />
        protected override bool TryExtractData(out TimestampedEyePosition data, IBehavior behavior)
        {
            IPropertyBag properties = behavior.Data;

            // The absolute positions are read unconditionally. The normalized ones below are
            // optional.
            Vector3 leftEyePosition = ExtractVector3(properties.GetValue<IPropertyBag>("LeftEyePosition"));
            Vector3 rightEyePosition = ExtractVector3(properties.GetValue<IPropertyBag>("RightEyePosition"));

            IProperty property;
            // NaN marks normalized positions that the engine did not send, so callers can tell
            // them apart from real zeros.
            var leftEyePositionNormalized = new Vector3(double.NaN, double.NaN, double.NaN);
            var rightEyePositionNormalized = new Vector3(double.NaN, double.NaN, double.NaN);
            if (properties.TryGetProperty("LeftEyePositionNormalized", out property))
                leftEyePositionNormalized = ExtractVector3((IPropertyBag)property.Value);
            if (properties.TryGetProperty("RightEyePositionNormalized", out property))
                rightEyePositionNormalized = ExtractVector3((IPropertyBag)property.Value);

            bool hasLeftEyePosition = properties.GetValue<bool>("HasLeftEyePosition");
            bool hasRightEyePosition = properties.GetValue<bool>("HasRightEyePosition");

            double timestampMs = properties.GetValueLean<double>("Timestamp");
            
            // The tracked flags default to the "has position" flags when the engine omits the
            // tracked properties.
            bool leftEyeTracked = hasLeftEyePosition;
            bool rightEyeTracked = hasRightEyePosition;

            IProperty updatableProperty;
            // Only the left property's presence is checked. The right value is then assumed to be
            // present as well.
            if (properties.TryGetProperty("LeftEyeTracked", out updatableProperty))
            {
                leftEyeTracked = properties.GetValue<bool>("LeftEyeTracked");
                rightEyeTracked = properties.GetValue<bool>("RightEyeTracked");
            }
            
            data = new TimestampedEyePosition
                       {
                           Data =
                               new EyePosition(leftEyePosition, rightEyePosition, leftEyePositionNormalized, rightEyePositionNormalized,
                                               hasLeftEyePosition, hasRightEyePosition, leftEyeTracked, rightEyeTracked),
                           Timestamp = timestampMs
                       };
            return true;
        }

        private static Vector3 ExtractVector3(IPropertyBag bag)
        {
            double x = bag.GetValueLean<double>("X");
            double y = bag.GetValueLean<double>("Y");
            double z = bag.GetValueLean<double>("Z");
            return new Vector3(x, y, z);
        }
    }
}

/*
 * Defines the types that carry streamed eye-tracking samples, each with a double timestamp: a gaze
 * point as a 2D vector, the positions of both eyes with flags for which eyes were found and
 * tracked, and gaze diagnostics. The gaze point and eye position are fixed once constructed. The
 * timestamped eye position and the diagnostics have public setters and are filled field by field.
 */
using Tobii.JalmeTro.Common.Mathematics;

namespace Tobii.JalmeTro.Framework
{
    public interface ITimestampedVector2 : ITimestampedData
    {
        Vector2 Vector2 { get; }
    }

    /// <summary>
    /// A gaze point with its timestamp in milliseconds.
    /// </summary>
    public class TimestampedVector2 : ITimestampedVector2
    {
        public TimestampedVector2(Vector2 vector2, double timestamp)
        {
            Vector2 = vector2;
            Timestamp = timestamp;
        }

        public Vector2 Vector2 { get; private set; }

        public double Timestamp { get; private set; }
    }

    /// <summary>
    /// The positions of the eyes, in millimetres from the eye tracker and normalized to the track
    /// box ([0, 1] on each axis).
    /// </summary>
    public class EyePosition
    {
        /// <summary>
        /// Each eye has two separate flags, whether a position exists and whether the eye is
        /// tracked. The constructor copies them as given and does not check them against the
        /// vectors.
        /// </summary>
        public EyePosition(Vector3 leftEyePosition, Vector3 rightEyePosition, Vector3 leftEyePositionNormalized, Vector3 rightEyePositionNormalized,
            bool hasLeftEyePosition, bool hasRightEyePosition, bool leftEyeTracked, bool rightEyeTracked)
        {
            LeftEyePosition = leftEyePosition;
            RightEyePosition = rightEyePosition;
            LeftEyePositionNormalized = leftEyePositionNormalized;
            RightEyePositionNormalized = rightEyePositionNormalized;
            HasLeftEyePosition = hasLeftEyePosition;
            HasRightEyePosition = hasRightEyePosition;
            LeftEyeTracked = leftEyeTracked;
            RightEyeTracked = rightEyeTracked;
        }

        public Vector3 LeftEyePosition { get; private set; }
        public Vector3 RightEyePosition { get; private set; }
        public Vector3 LeftEyePositionNormalized { get; private set; }
        public Vector3 RightEyePositionNormalized { get; private set; }
        public bool HasLeftEyePosition { get; private set; }
        public bool HasRightEyePosition { get; private set; }
        public bool LeftEyeTracked { get; private set; }
        public bool RightEyeTracked { get; private set; }
    }

    public class TimestampedEyePosition : ITimestampedData
    {
        /// <summary>
        /// Both properties are settable and Data starts null, so a reader sees no position until a
        /// caller assigns one.
        /// </summary>
        public EyePosition Data { get; set; }

        public double Timestamp { get; set; }
    }

    public class TimestampedGazeDataDiagnostics : ITimestampedData
    {
        /// <summary>
        /// InFixation and InSaccade are separate flags, and nothing here keeps them from both being
        /// true.
        /// </summary>
        public bool InFixation { get; set; }
        public bool InSaccade { get; set; }
        public double Noise { get; set; }
        public double Quality { get; set; }
        public double Timestamp { get; set; }
    }
}

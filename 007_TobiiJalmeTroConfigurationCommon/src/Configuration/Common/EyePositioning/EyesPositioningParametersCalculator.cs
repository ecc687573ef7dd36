using System;
using System.Linq;
using System.Windows;
using Tobii.JalmeTro.Common.Mathematics;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Configuration.Common.EyePositioning
{
    public interface IEyesPositioningParametersCalculator
    {
        /// <summary>The left eye in the valid part of the track box, or null when it isn't tracked.</summary>
        Point? LeftEyePosition { get; }

        /// <summary>The right eye in the valid part of the track box, or null when it isn't tracked.</summary>
        Point? RightEyePosition { get; }

        /// <summary>The size to draw the eyes with; it grows as the eyes come closer, 0 without eyes.</summary>
        int EyeSize { get; }

        void InitNormalized(double farEdge, double closeEdge, double validTrackBoxXYPlane);

        void ReceiveGazeData(EyePosition eyePosition);
    }

    /// <summary>
    /// Places the eyes in the track box of the eye tracker, from their positions normalized to it
    /// (0 to 1 on each axis; on z, 0 is the side nearest the eye tracker).
    /// <para>x and y are given relative to the valid share of the box's XY plane, a centred square:
    /// inside it they are between 0 and 1. The eye size is <see cref="EyePositioningUtils.MinValidEyeSize"/>
    /// at the far edge of the box's valid depth and <see cref="EyePositioningUtils.MaxValidEyeSize"/> at its
    /// close edge, growing linearly as the eyes come closer.</para>
    /// </summary>
    public class EyesPositioningParametersCalculator : IEyesPositioningParametersCalculator
    {
        private double _farEdge;
        private double _closeEdge;
        private double _validTrackBoxXYPlane = 1;

        public Point? LeftEyePosition { get; private set; }

        public Point? RightEyePosition { get; private set; }

        public int EyeSize { get; private set; }

        /// <param name="farEdge">The share of the box's depth, at its far side, that is not valid.</param>
        /// <param name="closeEdge">The share of the box's depth, at its near side, that is not valid.</param>
        /// <param name="validTrackBoxXYPlane">The share of the box's width and height that is valid.</param>
        public void InitNormalized(double farEdge, double closeEdge, double validTrackBoxXYPlane)
        {
            _farEdge = farEdge;
            _closeEdge = closeEdge;
            _validTrackBoxXYPlane = validTrackBoxXYPlane;
        }

        public void ReceiveGazeData(EyePosition eyePosition)
        {
            bool hasLeft = eyePosition.HasLeftEyePosition && eyePosition.LeftEyeTracked;
            bool hasRight = eyePosition.HasRightEyePosition && eyePosition.RightEyeTracked;
            LeftEyePosition = hasLeft ? ToValidPlane(eyePosition.LeftEyePositionNormalized) : null;
            RightEyePosition = hasRight ? ToValidPlane(eyePosition.RightEyePositionNormalized) : null;

            double[] depths = new[] { hasLeft ? eyePosition.LeftEyePositionNormalized.Z : double.NaN, hasRight ? eyePosition.RightEyePositionNormalized.Z : double.NaN }
                .Where(z => !double.IsNaN(z))
                .ToArray();
            if (depths.Length == 0)
            {
                EyeSize = 0;
                return;
            }

            double farthest = 1 - _farEdge;
            double closeness = (farthest - depths.Average()) / (farthest - _closeEdge);
            EyeSize = Math.Max(0, (int)Math.Round(EyePositioningUtils.MinValidEyeSize + closeness * (EyePositioningUtils.MaxValidEyeSize - EyePositioningUtils.MinValidEyeSize)));
        }

        private Point? ToValidPlane(Vector3 normalized)
        {
            if (double.IsNaN(normalized.X) || double.IsNaN(normalized.Y))
            {
                return null;
            }

            double margin = (1 - _validTrackBoxXYPlane) / 2;
            return new Point((normalized.X - margin) / _validTrackBoxXYPlane, (normalized.Y - margin) / _validTrackBoxXYPlane);
        }
    }
}

using System.Windows;
using System.Windows.Media;

namespace Tobii.JalmeTro.Configuration.Common.EyePositioning
{
    public static class EyePositioningUtils
    {
        /// <summary>The eye size at the far edge of the valid depth.</summary>
        public const int MinValidEyeSize = 50;

        /// <summary>The eye size at the close edge of the valid depth.</summary>
        public const int MaxValidEyeSize = 100;

        public static readonly Color ValidEyeColor = Colors.LimeGreen;

        public static readonly Color InvalidEyeColor = Colors.OrangeRed;

        /// <summary>
        /// White without an eye; the valid colour for an eye in the valid part of the track box
        /// (x and y between 0 and 1, a size between the valid sizes), the invalid colour otherwise.
        /// </summary>
        public static Color EyeSizeToEyeColor(Point? eyePosition, int eyeSize)
        {
            if (!eyePosition.HasValue)
            {
                return Colors.White;
            }

            Point position = eyePosition.Value;
            bool isValid = position.X >= 0 && position.X <= 1 && position.Y >= 0 && position.Y <= 1
                && eyeSize >= MinValidEyeSize && eyeSize <= MaxValidEyeSize;
            return isValid ? ValidEyeColor : InvalidEyeColor;
        }
    }
}

/*
 * Turns a TrackedEyes value into the localized label for Both, Left or Right, read from
 * LanguageResources on each conversion. Any other value, including input that is not TrackedEyes
 * at all, becomes an empty string, and the converter is one-way because ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Tobii.JalmeTro.Configuration.Common.Localization;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.TestEyeTracking.Converters
{
    public class TrackedEyesToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TrackedEyes))
            {
                return string.Empty;
            }

            var trackedEye = (TrackedEyes)value;

            if (trackedEye == TrackedEyes.Both)
            {
                return LanguageResources.TestEyeTracking_MultipleChoice_TrackedEyeBoth;
            }

            if (trackedEye == TrackedEyes.Left)
            {
                return LanguageResources.TestEyeTracking_MultipleChoice_TrackedEyeLeft;
            }

            if (trackedEye == TrackedEyes.Right)
            {
                return LanguageResources.TestEyeTracking_MultipleChoice_TrackedEyeRight;
            }

            // Reached for an enum value outside the three named ones, such as an integer cast to
            // TrackedEyes.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Maps a TrackedEyes value to the ContentControl registered for it in ConvertList, a dictionary
 * filled from outside, for one-way bindings. Input that is not TrackedEyes gives an empty string,
 * an unset dictionary or a missing key gives null, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.TestEyeTracking.Converters
{
    [Serializable()]
    public class TrackedEyesDictionary : System.Collections.Generic.Dictionary<TrackedEyes, ContentControl>
    {
    }

    public class TrackedEyesToImageConverter : IValueConverter
    {
        public TrackedEyesDictionary ConvertList { get; set; } 

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TrackedEyes))
            {
                return string.Empty;
            }

            if (ConvertList == null)
            {
                return null;
            }

            var trackedEye = (TrackedEyes)value;

            // ContainsKey is checked first because the dictionary indexer throws for an absent
            // key.
            return ConvertList.ContainsKey(trackedEye) ? ConvertList[trackedEye] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Holds one calibration profile entry for binding, split from a combined full name into a display
 * name and a corrective lens value by NameAndCorrectiveLens.
 */
using System.Text;
using Tobii.JalmeTro.Configuration.Common;
using Tobii.JalmeTro.Configuration.Common.CalibrationProfile;

namespace Tobii.JalmeTro.TestEyeTracking
{
    public class CalibrationProfileItem : PropertyChangedBase
    {
        private string _name;

        public CalibrationProfileItem(string fullName)
        {
            Name = NameAndCorrectiveLens.ParseName(fullName);
            CorrectiveLens = NameAndCorrectiveLens.ParseCorrectiveLens(fullName);
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Notifies only on a real change, so assigning the same name again raises no
                // PropertyChanged.
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged(() => Name);
                }
            }
        }

        public CorrectiveLens CorrectiveLens { get; set; }

        /// <summary>
        /// Computed on each read: true for any lens value other than None.
        /// </summary>
        public bool HasCorrectiveLens => CorrectiveLens != CorrectiveLens.None;

        private static string ConvertToUnicode(string name)
        {
            var bytes = Encoding.Default.GetBytes(name);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}

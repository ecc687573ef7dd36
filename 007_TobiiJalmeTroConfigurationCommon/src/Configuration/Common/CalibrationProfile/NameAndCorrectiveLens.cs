using System;

namespace Tobii.JalmeTro.Configuration.Common.CalibrationProfile
{
    /// <summary>
    /// What the user wears while calibrated.
    /// </summary>
    public enum CorrectiveLens
    {
        None,
        Glasses,
        ContactLenses
    }

    /// <summary>
    /// Reads a profile's full name, which is its name, and then, for a profile calibrated with a
    /// corrective lens, '|' and the lens: "Anna" or "Anna|Glasses".
    /// </summary>
    public static class NameAndCorrectiveLens
    {
        private const char Separator = '|';

        public static string ParseName(string fullName)
        {
            int separator = fullName.LastIndexOf(Separator);
            return separator < 0 ? fullName : fullName.Substring(0, separator);
        }

        /// <summary>
        /// The lens after the separator; None without one or for a lens of another name.
        /// </summary>
        public static CorrectiveLens ParseCorrectiveLens(string fullName)
        {
            int separator = fullName.LastIndexOf(Separator);
            CorrectiveLens correctiveLens;
            return separator >= 0 && Enum.TryParse(fullName.Substring(separator + 1), out correctiveLens) ? correctiveLens : CorrectiveLens.None;
        }
    }
}

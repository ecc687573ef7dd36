using System;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// ProfileNameChanged event arguments.
    /// </summary>
    public class ProfileNameChangedEventArgs : EventArgs
    {
        /// <summary>
        /// ProfileNameChangedEventArgs constructor.
        /// </summary>
        /// <param name="profileName"></param>
        public ProfileNameChangedEventArgs(string profileName)
        {
            // The value is stored as given, including null.
            ProfileName = profileName;
        }

        /// <summary>
        /// ProfileName.
        /// </summary>
        public string ProfileName { get; private set; }
    }
}

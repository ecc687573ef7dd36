using System;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Tracks the jalmetro active profile name.
    /// </summary>
    public class ProfileNameStateObserver : EngineValueStateObserver
    {
        /// <summary>
        /// ProfileNameChangedEventArgs.
        /// </summary>
        public event EventHandler<ProfileNameChangedEventArgs> ProfileNameChanged = (d, e) =>  {};

        /// <summary>
        /// Tracks the the active eye track profile name.
        /// </summary>
        /// <param name="context">Context.</param>
        public ProfileNameStateObserver(IContext context) : base(context)
        {
            RegisterForStates(new[] { "eyeTracking.profileName" });
        }

        /// <summary>
        /// Starts empty, so an initial empty profile name raises no event.
        /// </summary>
        private string _profileName = string.Empty;

        /// <summary>
        /// ProfileName.
        /// </summary>
        public string ProfileName
        {
            get { return _profileName; }
            private set
            {
                // String equality compares content, so a new instance with the same text raises no
                // event.
                if (_profileName == value)
                {
                    return;
                }
                _profileName = value;
                ProfileNameChanged(this, new ProfileNameChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Notifies that a value has been changed.
        /// </summary>
        /// <param name="notification"></param>
        protected override void OnStateNotification(StateBag notification)
        {
            if (notification.StatePath == "eyeTracking.profileName")
            {
                string profileName;
                // Unlike the other observers, a missing value is skipped and the last name is
                // kept.
                if (notification.TryGetStateValue(out profileName, "eyeTracking.profileName"))
                {
                    ProfileName = profileName;
                }
            }
        }
    }
}

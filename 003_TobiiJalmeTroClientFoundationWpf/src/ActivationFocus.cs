namespace Tobii.JalmeTro.Client.Foundation.Wpf
{
    /// <summary>
    /// Gaze focus state of an activatable element.
    /// </summary>
    public enum ActivationFocus
    {
        /// <summary>No activation focus, i.e. the user currently isn't looking at the element.</summary>
        None = 0,

        /// <summary>The user is looking at the element, but only for a short time; 
        /// it hasn't had the time to become focused and this |HasTentativeFocus| state is just a transient state
        /// on the way to it getting |HasFocus|.</summary>
        HasTentativeFocus,

        /// <summary>The user currently has the focus (semantics for application is that her gaze is resting on the element).</summary>
        HasFocus
    }
}

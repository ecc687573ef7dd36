using System;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Eventargs for the IsActivationKeyDown property.
    /// </summary>
    public class IsActivationKeyDownEventArgs : EventArgs
    {
        /// <summary>
        /// Returns if the activation is active.
        /// </summary>
        public bool IsKeyDown { get; private set; }

        /// <summary>
        /// IsActivationKeyDownEventArgs.
        /// </summary>
        /// <param name="isKeyDown"></param>
        public IsActivationKeyDownEventArgs(bool isKeyDown)
        {
            // Set only here; the private setter keeps the args unchanged across handlers.
            IsKeyDown = isKeyDown;
        }
    }
}

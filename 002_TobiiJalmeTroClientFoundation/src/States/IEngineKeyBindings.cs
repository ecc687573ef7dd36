using System;
using System.Threading.Tasks;
using Tobii.JalmeTro.Framework;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// Sets/provides infomation about the Tobii JalmeTro Engine keybindings.
    /// </summary>
    public interface IEngineKeyBindings
    {
        /// <summary>
        /// Returns the key binding as a string representation that is understandable by the user.
        /// </summary>
        /// <param name="keyBindingKey">The key binding we want to get the string representation for.</param>
        /// <returns></returns>
        string GetKeyBindingShortcutString(KeyBindingKey keyBindingKey);

        /// <summary>
        /// Gets/sets the current Activation key binding.
        /// </summary>
        string ActivationKeyBinding { get; set; }

        /// <summary>
        /// Gets/sets the current Pan key binding.
        /// </summary>
        string PanKeyBinding { get; set; }

        /// <summary>
        /// Gets the current keyboard control type.
        /// </summary>
        KeyboardControlType KeyboardControlType { get; }

        /// <summary>
        /// Resets keybindings to their default values.
        /// </summary>
        /// <returns>The reset task.</returns>
        Task Reset(); 

        /// <summary>
        /// Key binding changed event.
        /// </summary>
        // ReSharper disable once EventNeverSubscribedTo.Global
        event EventHandler<KeyBindingEventArgs> KeyBindingChanged;
    }
}

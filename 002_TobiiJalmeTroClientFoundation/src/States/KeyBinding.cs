using System;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    /// <summary>
    /// The keyboard control type.
    /// </summary>
    public enum KeyboardControlType
    {
        /// <summary>
        /// JalmeTro button.
        /// </summary>
        JalmeTroButton,

        /// <summary>
        /// Multi key keyboard control type.
        /// </summary>
        MultiKey
    }

    /// <summary>
    /// Aggregated key event.
    /// </summary>
    public enum AggregateKeyEvent
    {
        /// <summary>
        /// Activation.
        /// </summary>
        Activate = 1,

        /// <summary>
        /// Activation mode enable.
        /// </summary>
        ActivationModeOn = 2,

        /// <summary>
        /// Activation mode disable.
        /// </summary>
        ActivationModeOff = 3,

        /// <summary>
        /// Pan begin.
        /// </summary>
        PanningBegin = 4,

        /// <summary>
        /// Pan end.
        /// </summary>
        PanningEnd = 5,

        /// <summary>
        /// Pan step.
        /// </summary>
        PanningStep = 6,

        /// <summary>
        /// Zoom in.
        /// </summary>
        ZoomIn = 7,

        /// <summary>
        /// Zoom out.
        /// </summary>
        ZoomOut = 8,

        /// <summary>
        /// Panning hands-free toggle.
        /// </summary>
        PanningToggleHandsFree = 9,
        
        /// <summary>
        /// One button down.
        /// </summary>
        OneButtonDown = 10,

        /// <summary>
        /// One button up.
        /// </summary>
        OneButtonUp = 11
    }

    /// <summary>
    /// The different styles of keyboard control types.
    /// </summary>
    public enum KeyBindingKey
    {
        /// <summary>
        /// Activation.
        /// </summary>
        /// <remarks>
        /// Main activation button.
        /// </remarks>
        Activate = 0,

        /// <summary>
        /// Pan.
        /// </summary>
        /// <remarks>
        /// Continuously pans while the assigned key is pressed.
        /// </remarks>
        Pan = 1,

        /// <summary>
        /// Pan one step
        /// </summary>
        /// <remarks>
        /// Automatically completes a grow on the item your eyes currently are focused on.
        /// </remarks>
        PanStep = 2,

        /// <summary>
        /// Pan with toggle effect
        /// </summary>
        /// <remarks>
        /// Toggles panning (hands free pan), like doing a touch-and-release on the USB-infinity device.
        /// </remarks>
        PanLock = 3,

        /// <summary>
        /// Zoom
        /// </summary>
        Zoom = 4
    }

    /// <summary>
    /// KeyBindingEventArgs.
    /// </summary>
    public class KeyBindingEventArgs : EventArgs
    {
        /// <summary>
        /// KeyBindingEventArgs.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="shortcutData"></param>
        public KeyBindingEventArgs(KeyBindingKey key, string shortcutData)
        {
            // ShortcutData is stored as given, with no check for null or empty.
            Key = key;
            ShortcutData = shortcutData;
        }

        /// <summary>
        /// KeyBindingKey.
        /// </summary>
        public KeyBindingKey Key { get; private set; }

        /// <summary>
        /// ShortcutData.
        /// </summary>
        public string ShortcutData { get; private set; }
    }
}

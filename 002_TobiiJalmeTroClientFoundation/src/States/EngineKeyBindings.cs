/*
 * Keeps a local copy of the engine's keyboard binding states and lets callers change them. The
 * constructor subscribes to five state paths, and each notification is matched to a KeyBindingKey
 * through the static table, cached and raised through KeyBindingChanged. Setters and Reset only
 * send writes to the engine, so the getters change only after the engine notifies back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tobii.JalmeTro.Common.Extensions;

namespace Tobii.JalmeTro.Client.Foundation.States
{
    public class EngineKeyBindings : EngineValueStateObserver, IEngineKeyBindings
    {
        /// <summary>
        /// TryConvertStatePathToKeyBindingKey searches this table by value and takes the first
        /// match, so each state path must appear once.
        /// </summary>
        private static readonly IDictionary<KeyBindingKey, string> KeyBindingKeyToStatePathValues = new Dictionary<KeyBindingKey, string>
        {
            { KeyBindingKey.Activate, "keybindings.Activate" },
            { KeyBindingKey.Pan, "keybindings.Pan" },
            { KeyBindingKey.PanStep, "keybindings.PanStep" },
            { KeyBindingKey.PanLock, "keybindings.PanLock" },
            { KeyBindingKey.Zoom, "keybindings.Zoom" }
        };

        private readonly IDictionary<KeyBindingKey, string> _cachedKeybindings = new Dictionary<KeyBindingKey, string>();

        public event System.EventHandler<KeyBindingEventArgs> KeyBindingChanged;

        public string ActivationKeyBinding
        {
            get { return GetKeyBindingShortcutString(KeyBindingKey.Activate); }
            set
            {
                // One shortcut sets both Activate and Zoom; the writes are not awaited, and the
                // getter keeps the old cached value until notifications arrive.
                SetStateAsync("keybindings.Activate", value);
                SetStateAsync("keybindings.Zoom", value);
            }
        }

        public string PanKeyBinding
        {
            get { return GetKeyBindingShortcutString(KeyBindingKey.Pan); }
            set
            {
                // Pan and PanStep likewise share one shortcut.
                SetStateAsync("keybindings.Pan", value);
                SetStateAsync("keybindings.PanStep", value);   
            }
        }

        public KeyboardControlType KeyboardControlType
        {
            // Two unset (null) bindings also compare equal, so before any notification this
            // reports JalmeTroButton.
            get { return ActivationKeyBinding == PanKeyBinding ?
                KeyboardControlType.JalmeTroButton : KeyboardControlType.MultiKey; }
        }

        public EngineKeyBindings(IContext context)
            : base(context)
        {
            RegisterForStates(
                "keybindings.Activate",
                "keybindings.Pan",
                "keybindings.PanStep",
                "keybindings.PanLock",
                "keybindings.Zoom"
                );
        }

        public string GetKeyBindingShortcutString(KeyBindingKey keyBindingKey)
        {
            if (!_cachedKeybindings.ContainsKey(keyBindingKey))
                return null;

            return _cachedKeybindings[keyBindingKey];
        }

        protected override void OnStateNotification(StateBag notification)
        {
            KeyBindingKey keyBindingKey;
            if (TryConvertStatePathToKeyBindingKey(notification.StatePath, out keyBindingKey))
            {
                string value;
                notification.TryGetStateValue(out value, notification.StatePath);

                // Overwrites any earlier value, so the cache holds the latest notification per
                // key.
                _cachedKeybindings[keyBindingKey] = value;
                KeyBindingChanged.Raise(this, new KeyBindingEventArgs(keyBindingKey, value));
            }
        }

        private static bool TryConvertStatePathToKeyBindingKey(string statePath, out KeyBindingKey keyBindingKey)
        {
            // Placeholder required by the out parameter, meaningless when false is returned.
            keyBindingKey = KeyBindingKey.Activate;

            KeyValuePair<KeyBindingKey, string> keyBindingPair = KeyBindingKeyToStatePathValues.FirstOrDefault(kv => kv.Value == statePath);

            // With no match, FirstOrDefault gives the default pair, whose Value is null.
            if (keyBindingPair.Value == null)
                return false;

            keyBindingKey = keyBindingPair.Key;
            return true;
        }

        public Task Reset()
        {
            // Completes when all four reset writes finish; the cache updates only through later
            // notifications.
            return Task.WhenAll(
                SetStateAsync("keybindings.Pan.reset", "reset"),
                SetStateAsync("keybindings.PanStep.reset", "reset"),
                SetStateAsync("keybindings.Activate.reset", "reset"),
                SetStateAsync("keybindings.Zoom.reset", "reset"));
        }
    }
}

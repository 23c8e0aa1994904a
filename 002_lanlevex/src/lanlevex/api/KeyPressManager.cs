/*
 * Checks the live keyboard state through WPF's Keyboard class. The single-key check reports
 * whether a key is held down, and for lock-style keys it can also count the key as pressed while
 * toggled on. The config check needs every listed key to pass, with toggled state accepted. List
 * supplies the keys a user can choose, each with a translation key for its label.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace lanlevex.api
{
    public class KeyPressManager
    {
        public static bool IsPressed(Key key, bool acceptToggled = false)
        {
            var keyStates = Keyboard.GetKeyStates(key);
            bool toggleKey = false;
            switch (key)
            {
                case Key.NumLock:
                // Key.Capital has the same value as Key.CapsLock, so the Caps entry in List is
                // treated as a toggle key.
                case Key.Capital:
                case Key.Insert:
                case Key.Scroll:
                    toggleKey = true;
                    break;
            }

            bool isPressed = ((keyStates & KeyStates.Down) > 0);
            if (toggleKey)
                isPressed |= (acceptToggled && ((keyStates & KeyStates.Toggled) > 0));
            return isPressed;
        }

        public static bool IsPressed(KeyPressConfig config)
        {
            // Enabled is not checked here, and an empty Keys list returns true because the loop
            // never runs.
            if (config == null) return false;
            bool finalConfig = true;
            foreach (var item in config.Keys)
            {
                var current = IsPressed(item, true);
                finalConfig &= current;
            }
            return finalConfig;
        }

        public static List<KeyInfo> List()
        {
            // NameLookup values are translation keys that KeyInfo.Name resolves for display.
            return new List<KeyInfo>{
                new KeyInfo{ NameLookup="Keys_Alt_Left",Key = Key.LeftAlt},
                new KeyInfo{ NameLookup="Keys_Alt_Right",Key = Key.RightAlt},

                new KeyInfo{ NameLookup="Keys_Ctrl_Left",Key = Key.LeftCtrl},
                new KeyInfo{ NameLookup="Keys_Ctrl_Right",Key = Key.RightCtrl},

                new KeyInfo{ NameLookup="Keys_Shift_Left", Key = Key.LeftShift},
                new KeyInfo{ NameLookup="Keys_Shift_Right", Key = Key.RightShift},

                new KeyInfo{ NameLookup="Keys_Insert", Key = Key.Insert},
                new KeyInfo{ NameLookup="Keys_Delete", Key = Key.Delete},

                new KeyInfo{ NameLookup="Keys_Caps", Key = Key.CapsLock},
                new KeyInfo{ NameLookup="Keys_Scroll", Key = Key.Scroll},
                new KeyInfo{ NameLookup="Keys_NumLock", Key = Key.NumLock},
            };
        }

    }
}

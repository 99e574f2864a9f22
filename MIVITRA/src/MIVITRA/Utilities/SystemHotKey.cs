/*
 * A class to create system-wide hot key keyboard combinations.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace MIVITRA.Utilities
{
    /// <summary>
    /// Holds one system-wide hot key under an id drawn at construction and registered against the
    /// handler control's window handle. The registeredHotKey flag tracks whether that id is
    /// currently registered.
    /// </summary>
    public class SystemHotKey : IDisposable
    {

        #region DLL Imports

        /// <summary>
        /// Returns false if the registration fails, for example when the combination is already
        /// taken.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        protected static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        protected static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        #endregion
        #region Public definitions

        /// <summary>
        /// Values match the Win32 modifier flags passed straight to RegisterHotKey and combine
        /// bitwise, so Control|Shift is 6.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            Windows = 8
        }

        #endregion


        #region ID management
        /// <summary>
        /// Shared by all instances, so every SystemHotKey gets a different id until the counter
        /// wraps.
        /// </summary>
        private static int nextHotKeyId = 0;
        /// <summary>
        /// Reserved for testHotKeyCombination, and getNextHotKeyId wraps before handing it out.
        /// </summary>
        private static int testHotKeyId = 0xBFFE;
        /// <summary>
        /// Returns the current value and then increments it. When the increment reaches
        /// testHotKeyId, the counter resets to 0, so issued ids run from 0 to testHotKeyId - 1 and
        /// then repeat.
        /// </summary>
        private static int getNextHotKeyId() {
            int id = nextHotKeyId++;
            if (nextHotKeyId == testHotKeyId)
                nextHotKeyId = 0;
            return id;
        }
        #endregion

        #region Local management
        protected Control handlerControl;

        protected int hotKeyId;
        /// <summary>
        /// True only after a successful RegisterHotKey. removeHotKey and Dispose use it to skip
        /// unregistering an id that was never registered.
        /// </summary>
        protected bool registeredHotKey;

        protected KeyModifiers modifiers;
        protected Keys hkKey;
        protected string description;
        #endregion

        #region Setup
        /// <summary>
        /// Setting this only changes the stored key. The live registration changes only when
        /// createHotKey() is called again.
        /// </summary>
        public Keys HKKey
        {
            get { return hkKey; }
            set { hkKey = value; }
        }

        public int HotKeyId
        {
            get { return hotKeyId; }
        }

        /// <summary>
        /// Each modifier getter tests one bit: with modifiers = 6, ControlModifier and
        /// ShiftModifier are true and the others false.
        /// </summary>
        public bool ControlModifier
        {
            get { return ((modifiers & KeyModifiers.Control) > 0); }
        }

        public bool AltModifier
        {
            get { return ((modifiers & KeyModifiers.Alt) > 0); }
        }

        public bool ShiftModifier
        {
            get { return ((modifiers & KeyModifiers.Shift) > 0); }
        }
        public bool WindowsModifier
        {
            get { return ((modifiers & KeyModifiers.Windows) > 0); }
        }

        /// <summary>
        /// The setter casts any int without checking it. Like HKKey, the new value takes effect at
        /// the next createHotKey().
        /// </summary>
        public int Modifiers
        {
            get { return (int)modifiers; }
            set { modifiers = (KeyModifiers)value; }
        }
        #endregion

        #region Overrides

        /** Returns a string of the registered combination, for help purposes */
        public override string ToString()
        {
            // Modifiers are appended in Ctrl, Shift, Alt, Windows order, giving for example "Save
            // - (Ctrl + Shift + S)".
            StringBuilder bd = new StringBuilder();
            if (ControlModifier)
                bd.Append("Ctrl + ");
            if (ShiftModifier)
                bd.Append("Shift + ");
            if (AltModifier)
                bd.Append("Alt + ");
            if (WindowsModifier)
                bd.Append("Windows + ");
            bd.Append(HKKey.ToString());
            return description + " - (" + bd.ToString() + ")";
        }

        #endregion

        #region Main Methods

        /** Constructor 
         *
         * @param handler The control to listen for hot key messages on
         * @param desc The description for the hotkey in case it collides with another one
         */
        public SystemHotKey(Control handler, string desc)
        {
            if (handler == null)
                throw new System.ArgumentNullException("Handler", "Cannot create Hot Key for Null Control");

            hotKeyId = getNextHotKeyId();
            registeredHotKey = false;

            handlerControl = handler;

            modifiers = KeyModifiers.None;

            description = desc;
        }

        /// <summary>
        /// Probes whether a combination is free by registering it under the reserved test id and
        /// unregistering it at once. No instance's id or state is touched.
        /// </summary>
        public static bool testHotKeyCombination(Control cntrl, Keys key, bool control, bool shift, bool alt , bool windows)
        {
            KeyModifiers mods = KeyModifiers.None;
            if (control)
                mods |= KeyModifiers.Control;
            if (shift)
                mods |= KeyModifiers.Shift;
            if (alt)
                mods |= KeyModifiers.Alt;
            if (windows)
                mods |= KeyModifiers.Windows;

            bool result = RegisterHotKey(cntrl.Handle, testHotKeyId, mods, key);
            if (result)
                UnregisterHotKey(cntrl.Handle, testHotKeyId);

            return result;
        }

        public bool createHotKey(Keys key, bool control, bool shift, bool alt, bool windows)
        {
            if (key == Keys.None)
                return false;

            // Unregisters any current registration first, so the instance's single id is never
            // registered twice.
            removeHotKey();

            modifiers = KeyModifiers.None;

            if (control)
                modifiers |= KeyModifiers.Control;
            if (shift)
                modifiers |= KeyModifiers.Shift;
            if (alt)
                modifiers |= KeyModifiers.Alt;
            if (windows)
                modifiers |= KeyModifiers.Windows;

            hkKey = key;

            // On failure the new key and modifiers stay stored while registeredHotKey stays false,
            // so createHotKey() can retry them later.
            if (!setHotKey(key, modifiers))
                return false;

            registeredHotKey = true;
            return true;
        }

        public bool createHotKey(Keys key, KeyModifiers mods)
        {
            if (key == Keys.None)
                return false;

            removeHotKey();

            // The key and modifiers are stored inside setHotKey, even when registration fails.
            if (!setHotKey(key, mods))
                return false;

            registeredHotKey = true;
            return true;
        }

        /** Enables the hot key on the stored key/modifier combination 
         * 
         * @return True if it is successfully created
         */
        public bool createHotKey()
        {
            // Re-registers the stored combination, for example after removeHotKey or after HKKey
            // and Modifiers were set.
            if (HKKey == Keys.None)
                return false;

            removeHotKey();

            if (!setHotKey(HKKey, modifiers))
                return false;

            registeredHotKey = true;
            return true;
        }

        /** Removes the hot key so it no longer is active 
         * The class will remove it on disposal also
         * 
         * You can re-enabled it later with createHotKey
         * 
         * @return True if removal succeeded
         */
        public bool removeHotKey()
        {
            if (!registeredHotKey)
                return true;

            // The flag is cleared before unregistering, so a failed unregister still leaves the
            // instance marked as not registered. The return value reports the Win32 result.
            registeredHotKey = false;
            return UnregisterHotKey(handlerControl.Handle, hotKeyId);
        }

        /** Used internally to generate and set the hotkey 
         * 
         * @param key The key to be used with the modifiers
         * @param mods The combination of modifiers inc. shift, control, alt
         * @return True if successfully registered
         */
        protected bool setHotKey(Keys key, KeyModifiers mods)
        {
            // Stored before registering, so a failed attempt still records the requested
            // combination.
            hkKey = key;
            modifiers = mods;

            return RegisterHotKey(handlerControl.Handle, hotKeyId, mods, key);
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only unregisters the hot key. A second call does nothing, because removeHotKey has
        /// already cleared the flag.
        /// </summary>
        public void Dispose()
        {
            if (registeredHotKey)
                removeHotKey();
        }

        #endregion
    }
}

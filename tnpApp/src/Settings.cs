/*
 * Holds the application's user preferences in one shared object and moves them to and from a key
 * under the current user's registry hive. Callers get the single object through Instance, call
 * loadSettings to fill it, read or change its properties, then call saveSettings to write them
 * back to the same key that loadSettings creates on first run. Several setters clamp their input,
 * so registry data and values set in code obey the same limits. Each hot key is kept as a pair of
 * a key code and a modifier value.
 */
using System;
using Microsoft.Win32;

namespace tnpApp {
    public class Settings {
        public const String
            regKey = "Software\\ELNERA Software\\NotifyTunes";
        protected const String runValue = "NotifyTunes";
        /// <summary>
        /// Filled on the first read of Instance; the private constructor keeps callers from making
        /// another.
        /// </summary>
        static private Settings instance;
        protected int displayTime;
        protected int effectType;
        protected bool trackChangeOnly;
        protected int screenLocation;
        protected int playlistHKMod;
        protected int playlistHKKey;
        protected int prevHKMod;
        protected int prevHKKey;
        protected int nextHKMod;
        protected int nextHKKey;
        protected int searchHKKey;
        protected int searchHKMod;
        protected int ppHKKey;
        protected int ppHKMod;
        protected bool activateHotKeys;
        protected bool displayConfirmation;
        protected int searchSite;

        static public Settings Instance {
            get {
                if(instance == null) {
                    instance = new Settings();
                }
                return instance;
            }
        }

        private Settings() {
        }

        public int SearchSite {
            get { return searchSite; }
            set { searchSite = value; }
        }

        public bool DisplayConfirmation {
            get { return displayConfirmation; }
            set { displayConfirmation = value; }
        }

        public bool ActivateHotKeys {
            get { return activateHotKeys; }
            set { activateHotKeys = value; }
        }

        public int PlayListHKMod {
            get { return playlistHKMod; }
            set { playlistHKMod = value; }
        }

        public int PlayListHKKey {
            get { return playlistHKKey; }
            set { playlistHKKey = value; }
        }

        public int PrevHKMod {
            get { return prevHKMod; }
            set { prevHKMod = value; }
        }

        public int PrevHKKey {
            get { return prevHKKey; }
            set { prevHKKey = value; }
        }

        public int NextHKMod {
            get { return nextHKMod; }
            set { nextHKMod = value; }
        }

        public int NextHKKey {
            get { return nextHKKey; }
            set { nextHKKey = value; }
        }

        public int SearchHKKey {
            get { return searchHKKey; }
            set { searchHKKey = value; }
        }

        public int SearchHKMod {
            get { return searchHKMod; }
            set { searchHKMod = value; }
        }

        public int PPHKKey {
            get { return ppHKKey; }
            set { ppHKKey = value; }
        }

        public int PPHKMod {
            get { return ppHKMod; }
            set { ppHKMod = value; }
        }

        /// <summary>
        /// Clamped to 1 through 120, so 0 becomes 1 and 500 becomes 120.
        /// </summary>
        public int DisplayTime {
            get { return displayTime;}
            set {
                if(value < 1) { value = 1;}
                if(value > 120) { value = 120;}
                displayTime = value;
            }
        }

        /// <summary>
        /// Only 0 or 1 survive: -3 becomes 0 and 5 becomes 1.
        /// </summary>
        public int EffectType {
            get { return effectType; }
            set {
                if(value < 0) { value = 0; }
                if(value > 1) { value = 1; }
                effectType = value;
            }
        }

        public bool TrackChangeOnly {
            get { return trackChangeOnly; }
            set{
                trackChangeOnly = value;
            }
        }

        /// <summary>
        /// Clamped to 0 through 4, giving five positions; 7 is stored as 4.
        /// </summary>
        public int ScreenLocation {
            get { return screenLocation; }
            set {
                if(value < 0) { value = 0; }
                if(value > 4) { value = 4; }
                screenLocation = value;
            }
        }

        /// <summary>
        /// If the key is missing it is created empty, so every read below falls back to its
        /// default: display time 4, effect 0, screen location 3, hot keys off and each modifier 7.
        /// Always returns true.
        /// </summary>
        public bool loadSettings() {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey,false);
            if(rk == null) {
                rk = Registry.CurrentUser.CreateSubKey(regKey);
            }
            // Values go through the property setters rather than the fields, so out-of-range
            // registry data is clamped; a stored DisplayTime of 0 loads as 1.
            DisplayTime = (int)rk.GetValue("DisplayTime",4);
            EffectType = (int)rk.GetValue("EffectType",0);
            // Flags are stored as integers and any value of 1 or more means true, so 0 loads as
            // false and 2 as true.
            TrackChangeOnly = ((int)rk.GetValue("TrackChangeOnly",1)) < 1 ? false : true;
            ScreenLocation = (int)rk.GetValue("ScreenLocation",3);
            ActivateHotKeys = ((int)rk.GetValue("ActivateHK",0))<1 ? false : true;
            // Default key codes are the numeric values of the Windows Forms Keys members.
            NextHKKey = (int)rk.GetValue("nextKey",(int)System.Windows.Forms.Keys.Right);
            NextHKMod = (int)rk.GetValue("nextMod",7);
            PrevHKKey = (int)rk.GetValue("prevKey",(int)System.Windows.Forms.Keys.Left);
            PrevHKMod = (int)rk.GetValue("prevMod",7);
            PlayListHKMod = (int)rk.GetValue("plMod",7);
            PlayListHKKey = (int)rk.GetValue("plKey",(int)System.Windows.Forms.Keys.Insert);
            SearchHKMod = (int)rk.GetValue("srchMod", 7);
            SearchHKKey = (int)rk.GetValue("srchKey", (int)System.Windows.Forms.Keys.S);
            SearchSite = (int)rk.GetValue("srchSite", 0);
            PPHKMod = (int)rk.GetValue("ppMod", 7);
            PPHKKey = (int)rk.GetValue("ppKey", (int)System.Windows.Forms.Keys.P);
            DisplayConfirmation = ((int)rk.GetValue("DispConf",0)) < 1 ? false : true;
            rk.Close();
            return true;
        }

        /// <summary>
        /// Value names must match those read in loadSettings, or a saved value is lost on the next
        /// load. Always returns true.
        /// </summary>
        public bool saveSettings() {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey,true);
            rk.SetValue("DisplayTime", DisplayTime);
            rk.SetValue("EffectType", EffectType);
            // Flags are written as 1 or 0, which the test in loadSettings reads back as the same
            // flag.
            rk.SetValue("TrackChangeOnly",(TrackChangeOnly) ? 1 : 0);
            rk.SetValue("ScreenLocation",ScreenLocation);
            rk.SetValue("ActivateHK",(ActivateHotKeys) ? 1 : 0);
            rk.SetValue("nextKey",NextHKKey);
            rk.SetValue("nextMod",NextHKMod);
            rk.SetValue("prevKey",PrevHKKey);
            rk.SetValue("prevMod",PrevHKMod);
            rk.SetValue("plMod", PlayListHKMod);
            rk.SetValue("plKey", PlayListHKKey);
            rk.SetValue("srchMod",SearchHKMod);
            rk.SetValue("srchKey",SearchHKKey);
            rk.SetValue("srchSite",SearchSite);
            rk.SetValue("ppKey",PPHKKey);
            rk.SetValue("ppMod",PPHKMod);
            rk.SetValue("DispConf", (DisplayConfirmation) ? 1:0);
            rk.Close();
            return true;
        }
    }
}

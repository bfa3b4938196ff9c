/*
 * Keeps application settings in a lazily created single instance that caches values in memory in
 * front of the phone's isolated storage settings. Reads check the cache first and then storage,
 * while writes update both and save at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.IO.IsolatedStorage;

namespace PanasonicTVRemote
{
    public class Settings {
        private static Settings instance;
        private Dictionary<string, object> settings = new Dictionary<string, object>();
        private Settings() {}
        public static Settings Storage {
            get {
                if (instance == null) instance = new Settings();
                return instance;    
            }
        }
        /// <summary>
        /// A key found in neither place returns null and is not cached, so later reads check
        /// storage again.
        /// </summary>
        public object this[string prop] {
            get {
                object res = null;
                if (!settings.TryGetValue(prop, out res)) {
                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<object>(prop, out res)) {
                        settings[prop] = res;                        
                    }
                }
                return res;
            }
            set {
                settings[prop] = value;
                // Remove before Add replaces an existing entry, since Add fails on a duplicate
                // key.
                IsolatedStorageSettings.ApplicationSettings.Remove(prop);
                IsolatedStorageSettings.ApplicationSettings.Add(prop, value);
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        /// <summary>
        /// Null becomes an empty string; any other value must be a string or the cast throws.
        /// </summary>
        public static string NonNullString(object val) {
            return val != null ? (String)val : "";
        }

        /// <summary>
        /// Null reads as false; any other value must be a boxed bool or the cast throws.
        /// </summary>
        public static bool ToBool(object val) {
            return val != null && (bool)val;
        }
    }
}

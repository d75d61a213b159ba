/*
 * Stores typed preference values in the Xamarin.Forms Application.Current.Properties dictionary,
 * with keys passed through the base class's AdjustKey. Every typed store method funnels into one
 * writer, which sets the entry and then starts a fire-and-forget SavePropertiesAsync on the thread
 * pool. Every typed getter funnels into one reader, which returns the caller's default when the
 * key is absent. One lock object serializes dictionary access made through this instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.WPF.tools
{
    public class WpfPreferencesHelper : PreferencesHelper
    {
        /// <summary>
        /// Monitor locks are reentrant, which GetValueFromPrefs relies on when it calls ContainsKey
        /// while already holding this lock.
        /// </summary>
        private readonly object syncLock = new object();

        public override void StoreBooleanInPrefs(String key, bool value)
        {
            this.StoreValueInPrefs(key, value);
        }

        public override void StoreIntInPrefs(String key, int value)
        {
            this.StoreValueInPrefs(key, value);
        }

        public override void StoreFloatInPrefs(String key, float value)
        {
            this.StoreValueInPrefs(key, value);
        }

        public override void StoreStringInPrefs(String key, String value)
        {
            this.StoreValueInPrefs(key, value);
        }

        public override void StoreLongInPrefs(String key, long value)
        {
            this.StoreValueInPrefs(key, value);
        }

        public override bool GetBooleanFromPrefs(String key, bool defaultValue)
        {
            return Convert.ToBoolean(this.GetValueFromPrefs(key, defaultValue));
        }

        public override int GetIntFromPrefs(String key, int defaultValue)
        {
            return Convert.ToInt32(this.GetValueFromPrefs(key, defaultValue));
        }

        public override float GetFloatFromPrefs(String key, float defaultValue)
        {
            // Unlike the Convert-based getters, this unboxing cast needs the stored object to be
            // exactly a float; an int or a double stored under the key throws
            // InvalidCastException.
            return (float) this.GetValueFromPrefs(key, defaultValue);
        }

        public override String GetStringFromPrefs(String key, String defaultValue)
        {
            // Returns null if null was stored; a non-string value throws InvalidCastException.
            return (String) this.GetValueFromPrefs(key, defaultValue);
        }

        public override long GetLongFromPrefs(String key, long defaultValue)
        {
            return Convert.ToInt64(this.GetValueFromPrefs(key, defaultValue));
        }

        public override bool ContainsKey(String key)
        {
            lock (this.syncLock)
            {
                // Reports false instead of throwing when no Xamarin application exists yet.
                return Application.Current != null && Application.Current.Properties.ContainsKey(this.AdjustKey(key));
            }
        }

        public override void RemoveKeys(params String[] keys)
        {
            lock (this.syncLock)
            {
                foreach (String key in keys)
                {
                    Application.Current.Properties.Remove(this.AdjustKey(key));
                }

                // One save is scheduled after all removals rather than one per key. It is not
                // awaited, so it can finish after this method returns.
                Task.Run(() => Application.Current.SavePropertiesAsync());
            }
        }

        private void StoreValueInPrefs(String key, Object value)
        {
            lock (this.syncLock)
            {
                Application.Current.Properties[this.AdjustKey(key)] = value;
                // The persisted copy can lag the in-memory dictionary, because the save runs later
                // on a thread-pool thread, outside this lock.
                Task.Run(() => Application.Current.SavePropertiesAsync());
            }
        }

        private Object GetValueFromPrefs(String key, Object defaultValue)
        {
            lock (this.syncLock)
            {
                if (this.ContainsKey(key))
                {
                    // Values come back as the boxed type that was stored, which is why the typed
                    // getters convert or cast.
                    return Application.Current.Properties[this.AdjustKey(key)];
                }
            }

            return defaultValue;
        }
    }
}

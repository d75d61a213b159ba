/*
 * Stores typed values in NSUserDefaults.StandardUserDefaults, passing every key through AdjustKey
 * before use. Each write calls Synchronize. Longs are stored and read as decimal strings. Each
 * getter first checks ContainsKey, so the default comes back only when the key is absent, not when
 * the stored value happens to be zero or false.
 */
using TalreLia.tools;
using Foundation;

namespace TalreLia.MacOS.tools
{
	public class MacOSPreferencesHelper : PreferencesHelper
	{
		public override void StoreBooleanInPrefs(string key, bool value)
		{
			var preferences = NSUserDefaults.StandardUserDefaults;
			preferences.SetBool(value, AdjustKey(key));
			preferences.Synchronize();
		}
		
		public override void StoreIntInPrefs(string key, int value)
		{
			var preferences = NSUserDefaults.StandardUserDefaults;
			preferences.SetInt(value, AdjustKey(key));
			preferences.Synchronize();
		}

		public override void StoreFloatInPrefs(string key, float value)
		{
			var preferences = NSUserDefaults.StandardUserDefaults;
			preferences.SetFloat(value, AdjustKey(key));
			preferences.Synchronize();
		}

		public override void StoreStringInPrefs(string key, string value)
		{
			// Storing null removes the key rather than writing an empty value, so a later
			// GetStringFromPrefs returns the caller's default.
			if (value == null)
				RemoveKeys(key);
			else
			{
				var preferences = NSUserDefaults.StandardUserDefaults;
				preferences.SetString(value, AdjustKey(key));
				preferences.Synchronize();
			}
		}

		public override void StoreLongInPrefs(string key, long value)
		{
			// The value is stored as text, for example 42 becomes "42", and GetLongFromPrefs
			// parses it back.
			StoreStringInPrefs(key, value.ToString());
		}

		public override bool GetBooleanFromPrefs(string key, bool defaultValue)
		{
			return ContainsKey(key) ? NSUserDefaults.StandardUserDefaults.BoolForKey(AdjustKey(key)) : defaultValue;
		}

		public override int GetIntFromPrefs(string key, int defaultValue)
		{
			// IntForKey returns a native integer, so the cast narrows it to int.
			return ContainsKey(key) ? (int) NSUserDefaults.StandardUserDefaults.IntForKey(AdjustKey(key)) : defaultValue;
		}

		public override float GetFloatFromPrefs(string key, float defaultValue)
		{
			return ContainsKey(key) ? NSUserDefaults.StandardUserDefaults.FloatForKey(AdjustKey(key)) : defaultValue;
		}

		public override string GetStringFromPrefs(string key, string defaultValue)
		{
			return ContainsKey(key) ? NSUserDefaults.StandardUserDefaults.StringForKey(AdjustKey(key)) : defaultValue;
		}

		public override long GetLongFromPrefs(string key, long defaultValue)
		{
			var longString = GetStringFromPrefs(key, null);

			// If a non-numeric string is stored under this key, long.Parse throws instead of
			// returning the default.
			return longString != null ? long.Parse(longString) : defaultValue;
		}

		public override bool ContainsKey(string key)
		{
			// The indexer yields null when no object is stored for the adjusted key.
			return NSUserDefaults.StandardUserDefaults[AdjustKey(key)] != null;
		}

		public override void RemoveKeys(params string[] keys)
		{
			var preferences = NSUserDefaults.StandardUserDefaults;
            foreach (string _key in keys)
				preferences.RemoveObject(AdjustKey(_key));

			preferences.Synchronize();
		}
	}
}

/*
 * Wraps MAUI Preferences in typed static store and get calls, passing every key through AdjustKey,
 * which returns it unchanged here. Strings are compressed with ZipStrTool when stored and
 * decompressed when read. A failed store shows an error dialog, and a failed read drops the entry
 * and returns the default. Other types are stored and read directly.
 */
using TalreLia.dialogs;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System;

namespace TalreLia.tools;

public class PreferencesHelper
{
    protected static string AdjustKey(string key)
    {
        return key;
    }

    public static void StoreBooleanInPrefs(string key, bool value)
    {
        Preferences.Set(AdjustKey(key), value);
    }

    public static void StoreIntInPrefs(string key, int value)
    {
        Preferences.Set(AdjustKey(key), value);
    }

    public static void StoreFloatInPrefs(string key, float value)
    {
        Preferences.Set(AdjustKey(key), value);
    }

    public static void StoreDoubleInPrefs(string key, double value)
    {
        Preferences.Set(AdjustKey(key), value);
    }

    public static void StoreStringInPrefs(string key, string value)
    {
        try
        {
            // A null value is stored as null without compression; when an exception is thrown,
            // nothing is rethrown and a dialog naming the key is shown on the UI thread.
            string? finalValue = value == null ? null : ZipStrTool.CompressString(value);
            Preferences.Set(AdjustKey(key), finalValue);
        }
        catch (Exception)
        {
            PlatformDependant.RunOnUiThread(()
                => PlatformDependant.CurrentPage.ShowDialog(BaseOkDialog.NewInstance(PlatformDependant.CurrentPage,
                $"Une erreur est survenue lors de l'enregistrement de l'élément {key}.", "store_prefs_error_dialog", true)));
        }
    }

    public static void StoreLongInPrefs(string key, long value)
    {
        Preferences.Set(AdjustKey(key), value);
    }

    public static bool GetBooleanFromPrefs(string key, bool defaultValue = false)
    {
        return Preferences.Get(AdjustKey(key), defaultValue);
    }

    public static int GetIntFromPrefs(string key, int defaultValue)
    {
        return Preferences.Get(AdjustKey(key), defaultValue);
    }

    public static float GetFloatFromPrefs(string key, float defaultValue)
    {
        return Preferences.Get(AdjustKey(key), defaultValue);
    }

    public static double GetDoubleFromPrefs(string key, double defaultValue)
    {
        return Preferences.Get(AdjustKey(key), defaultValue);
    }

    public static string GetStringFromPrefs(string key, string defaultValue)
    {
        // A missing key returns defaultValue directly, so the default is never passed to the
        // decompressor.
        if (!Preferences.ContainsKey(AdjustKey(key)))
            return defaultValue;

        string prefsValue = Preferences.Get(AdjustKey(key), defaultValue);

        try
        {
            return ZipStrTool.UncompressString(prefsValue);
        }
        catch (Exception)
        {
            // String szipped badly => may be a not-zipped string => reset it to avoid to raise the same exception again
            Preferences.Remove(key);
            // The bad entry is removed so the next read finds no key and returns the default
            // without throwing again.
            return defaultValue;
        }
    }

    public static long GetLongFromPrefs(string key, long defaultValue)
    {
        return Preferences.Get(AdjustKey(key), defaultValue);
    }

    public static bool ContainsKey(string key)
    {
        // Reults in a crash on Android otherwise
        if (Application.Current is null)
            return false;

        return Preferences.ContainsKey(AdjustKey(key));
    }

    public static void RemoveKeys(params string[] keys)
    {
        foreach (string key in keys)
            Preferences.Remove(AdjustKey(key));
    }

    public static void RemoveAllKeys()
    {
        // Clear empties all preferences, not only keys written through this helper, and does not
        // go through AdjustKey.
        Preferences.Clear();
    }
}

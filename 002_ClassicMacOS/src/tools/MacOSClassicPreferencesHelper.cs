/*
 * Prefixes every preference key with "classic_" after the base class adjusts it.
 */
using TalreLia.MacOS.tools;

#nullable enable

namespace Classic.MacOS.tools
{
    public class MacOSClassicPreferencesHelper : MacOSPreferencesHelper
    {
        protected override string AdjustKey(string key)
        {
            return "classic_" + base.AdjustKey(key);
        }
    }
}

/*
 * Prefixes "classic_" to every key the base helper has already adjusted.
 */
using TalreLia.WPF.tools;

namespace Classic.WPF.tools
{
    public class WpfClassicPreferencesHelper : WpfPreferencesHelper
    {
        protected override string AdjustKey(string key)
        {
            return "classic_" + base.AdjustKey(key);
        }
    }
}

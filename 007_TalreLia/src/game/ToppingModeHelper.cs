using TalreLia.tools;

namespace TalreLia.game
{
    /// <summary>
    /// Maps each ToppingMode to its stored key, display name and explanation; only TALRELIA and
    /// CLASSIC have entries, so any other value reaches AssertTool.ShouldNotBeCalled and yields
    /// null.
    /// </summary>
    public static class ToppingModeHelper
    {
        /// <summary>
        /// A null or unknown key falls back to TALRELIA rather than failing, so a missing or
        /// outdated stored key still gives a usable mode.
        /// </summary>
        public static ToppingMode GetFromKey(string toppingModeKey)
        {
            if (toppingModeKey == null)
            {
                return ToppingMode.TALRELIA; // default value
            }

            foreach (ToppingMode gameMode in System.Enum.GetValues(typeof(ToppingMode)))
            {
                if (GetKey(gameMode).Equals(toppingModeKey))
                {
                    return gameMode;
                }
            }

            return ToppingMode.TALRELIA; // default value
        }
        
        /// <summary>
        /// Unlike GetFromKey there is no fallback: a name that matches no display name returns
        /// null, and the match is exact and case-sensitive.
        /// </summary>
        public static ToppingMode? GetFromName(string toppingModeName)
        {
            foreach (ToppingMode gameMode in System.Enum.GetValues(typeof(ToppingMode)))
            {
                if (GetDisplayName(gameMode).Equals(toppingModeName))
                {
                    return gameMode;
                }
            }

            return null;
        }
        
        public static string GetKey(ToppingMode toppingMode)
        {
            switch (toppingMode)
            {
                case ToppingMode.TALRELIA:
                    return "talrelia_topping_time_mode";
                case ToppingMode.CLASSIC:
                    return "classic_topping_time_mode";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        public static string GetDisplayName(ToppingMode toppingMode)
        {
            switch (toppingMode)
            {
                case ToppingMode.TALRELIA:
                    return "Topping TalreLia";
                case ToppingMode.CLASSIC:
                    return "Topping Classique";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        public static string GetDisplayExplanation(ToppingMode toppingMode)
        {
            switch (toppingMode)
            {
                case ToppingMode.TALRELIA:
                    return "Topping avec indices";
                case ToppingMode.CLASSIC:
                    return "Topping classique";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// Returns the enum values in declaration order, copied into a new array on each call.
        /// </summary>
        public static ToppingMode[] AllValues()
        {
            System.Collections.Generic.List<ToppingMode> toppingModes = new System.Collections.Generic.List<ToppingMode>();
            foreach (ToppingMode toppingMode in System.Enum.GetValues(typeof(ToppingMode)))
            {
                toppingModes.Add(toppingMode);
            }
            return toppingModes.ToArray();
        }
    }
}

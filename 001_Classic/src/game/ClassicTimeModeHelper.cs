/*
 * Maps each time mode to a lookup key, a display label and a clock length in seconds, and lists
 * modes by walking the values Enum.GetValues returns. GetFromKey finds a mode by comparing the
 * given key against GetKey's result for each value in turn, and falls back to STANDARD for a null
 * or unmatched key. AllValues and GetValuesWithout copy the enum values into new arrays, so
 * callers may keep or change them freely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.tools;

namespace Classic.game
{
    [Obsolete("ClassicTimeMode is deprecated, use ClassicTimeSettings instead.")]
    public static class ClassicTimeModeHelper
    {
        /// <summary>
        /// The result is a new array on each call, typed as IEnumerable, in the order
        /// Enum.GetValues returns.
        /// </summary>
        public static IEnumerable<ClassicTimeMode> AllValues()
        {
            List<ClassicTimeMode> list = new List<ClassicTimeMode>();
            foreach (ClassicTimeMode timeMode in Enum.GetValues(typeof(ClassicTimeMode)))
            {
                list.Add(timeMode);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Matching is exact string equality, so case or whitespace differences miss and yield
        /// STANDARD; the first matching value wins.
        /// </summary>
        public static ClassicTimeMode GetFromKey(string timeModeKey)
        {
            if (timeModeKey == null)
            {
                return ClassicTimeMode.STANDARD;
            }

            foreach (ClassicTimeMode timeMode in Enum.GetValues(typeof(ClassicTimeMode)))
            {
                if (GetKey(timeMode).Equals(timeModeKey))
                {
                    return timeMode;
                }
            }

            return ClassicTimeMode.STANDARD;
        }

        /// <summary>
        /// These strings are the only inputs GetFromKey recognizes, so changing one changes which
        /// keys resolve to that mode.
        /// </summary>
        private static string GetKey(ClassicTimeMode timeMode)
        {
            switch (timeMode)
            {
                case ClassicTimeMode.STANDARD:
                    return "standard_time_mode";
                case ClassicTimeMode.OFFICIAL:
                    return "official_time_mode";
                case ClassicTimeMode.FAST:
                    return "fast_time_mode";
                case ClassicTimeMode.NO_CHRONO:
                    return "no_chrono_mode";
                default:
                    // After the assertion call, a value without a case here yields null.
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        public static string GetDisplayName(ClassicTimeMode timeMode)
        {
            switch (timeMode)
            {
                case ClassicTimeMode.STANDARD:
                    return "Standard";
                case ClassicTimeMode.OFFICIAL:
                    return "Officiel";
                case ClassicTimeMode.FAST:
                    return "Rapide";
                case ClassicTimeMode.NO_CHRONO:
                    return "Libre";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// Lengths in seconds: STANDARD 1200, OFFICIAL 720, FAST 420; NO_CHRONO gives 0, and so
        /// does an unlisted value after the assertion call.
        /// </summary>
        public static int GetTimeSeconds(ClassicTimeMode timeMode)
        {
            switch (timeMode)
            {
                case ClassicTimeMode.STANDARD:
                    return 20 * 60;
                case ClassicTimeMode.OFFICIAL:
                    return 12 * 60;
                case ClassicTimeMode.FAST:
                    return 7 * 60;
                case ClassicTimeMode.NO_CHRONO:
                    return 0;
                default:
                    AssertTool.NotImplemented();
                    return 0;
            }
        }

        /// <summary>
        /// With no arguments every value is returned; repeating a value in the exclusion list has
        /// no extra effect.
        /// </summary>
        public static ClassicTimeMode[] GetValuesWithout(params ClassicTimeMode[] valuesToExclude)
        {
            List<ClassicTimeMode> list = new List<ClassicTimeMode>();
            foreach (ClassicTimeMode timeMode in Enum.GetValues(typeof(ClassicTimeMode)))
            {
                if (!valuesToExclude.Contains(timeMode))
                {
                    list.Add(timeMode);
                }
            }

            return list.ToArray();
        }
    }
}

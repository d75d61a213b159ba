/*
 * Converts vocabulary levels to French labels, full or abbreviated, and back again. Parse walks
 * the enum values minus the default one and matches full labels only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.tools;

namespace TalreLia.utils
{
    public class VocLevelHelper
    {
        public static string GetDisplayName(VocLevel vocLevel, bool abbr = false)
        {
            switch (vocLevel)
            {
                case VocLevel.ADULT:
                    return abbr ? "Adu." : "Adulte";
                case VocLevel.TEENAGER:
                    return abbr ? "Ado." : "Adolescent";
                case VocLevel.CHILD:
                    return abbr ? "Enf." : "Enfant";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the full labels, so "Adulte" parses but
        /// "Adu." or "adulte" return null, and so does null text. The enum's default (zero) value
        /// is skipped and never returned.
        /// </summary>
        public static VocLevel? Parse(string text)
        {
            foreach (VocLevel value in GetValuesWithout(default(VocLevel)))
            {
                if(GetDisplayName(value).Equals(text))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// The result keeps Enum.GetValues order, which follows the underlying numeric values. With
        /// no arguments, every value is returned.
        /// </summary>
        public static VocLevel[] GetValuesWithout(params VocLevel[] valuesToExclude)
        {
            List<VocLevel> values = new List<VocLevel>();
            foreach (VocLevel value in Enum.GetValues(typeof(VocLevel)))
            {
                if(!valuesToExclude.Contains(value))
                {
                    values.Add(value);
                }
            }
            return values.ToArray();
        }
    }
}

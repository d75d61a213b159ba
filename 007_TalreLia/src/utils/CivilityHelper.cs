/*
 * Converts Civility values to display text and to server values, and parses display text back. The
 * two forms differ: OTHER is shown as "Autre" but sent as an empty value, like EMPTY, and MME is
 * shown as "Mme" but sent as "MME".
 */
using System;
using System.Linq;

namespace TalreLia.utils
{
    public static class CivilityHelper
    {
        public static string GetStrFromCivility(Civility civility)
        {
            switch (civility)
            {
                case Civility.EMPTY:
                    return "";
                case Civility.M:
                    return "M";
                case Civility.MME:
                    return "Mme";
                case Civility.OTHER:
                    return "Autre";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static string GetServerValueFromCivility(Civility civility)
        {
            switch (civility)
            {
                case Civility.EMPTY:
                case Civility.OTHER:
                    return "";
                case Civility.M:
                    return "M";
                case Civility.MME:
                    return "MME";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static Civility GetCivilityFromStr(string civilityStr)
        {
            // Scans the enum and compares each display string with an exact, case-sensitive match.
            // With no match, including a null input, it returns default(Civility), which is the
            // enum's zero value.
            return Enum.GetValues(typeof(Civility)).Cast<Civility>().FirstOrDefault(civility => GetStrFromCivility(civility).Equals(civilityStr));
        }
    }
}

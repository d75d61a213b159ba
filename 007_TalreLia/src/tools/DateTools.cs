/*
 * Converts between dates and French text: weekday and month names, day numbers running from 1 for
 * Monday to 7 for Sunday, parsing and formatting with explicit patterns under the invariant
 * culture, and relative words such as aujourd'hui, hier and demain. Inputs outside the expected
 * ranges call AssertTool.ShouldNotBeCalled and fall back to an empty string or Monday. Parse
 * failures give null or the current time, depending on the method.
 */
using TalreLia.utils;
using System;
using System.Globalization;

namespace TalreLia.tools
{
    /// <summary>
    /// Cette classe fournit quelques méthodes relative à la gestion des dates et heures.
    /// </summary>
    public static class DateTools
    {
        public const string SIMPLE_FR_DATE_PATTERN = "dd/MM/yyyy";
        /// <summary>
        /// The à and the quoted h are copied as they are, so a time of 14:30 ends in à 14h30.
        /// </summary>
        public const string SIMPLE_FR_DATE_TIME_PATTERN = "dd/MM/yyyy à HH'h'mm";

        public static int CurrentYear => DateTime.Now.Year;
        public static string CurrentMonthName => GetMonthName(DateTime.Now.Month);
        /// <summary>
        /// The quoted h is literal, so file names use underscores between day, month and year and
        /// end like -14h30.
        /// </summary>
        public static string GameFileNamePattern => "dd_MM_yyyy-HH'h'mm";

        public static string GetDayName(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return "lundi";
                case DayOfWeek.Tuesday:
                    return "mardi";
                case DayOfWeek.Wednesday:
                    return "mercredi";
                case DayOfWeek.Thursday:
                    return "jeudi";
                case DayOfWeek.Friday:
                    return "vendredi";
                case DayOfWeek.Saturday:
                    return "samedi";
                case DayOfWeek.Sunday:
                    return "dimanche";
                // Only a value outside the seven named days, such as a cast integer, lands here.
                // It asserts and gives an empty string.
                default:
                    AssertTool.ShouldNotBeCalled();
                    return "";
            }
        }

        /// <summary>
        /// Days are numbered from 1 for Monday to 7 for Sunday, unlike DayOfWeek, where Sunday is
        /// 0. Any other number asserts and returns Monday.
        /// </summary>
        public static DayOfWeek GetDayOfWeekFromInt(int dayNum)
        {
            switch (dayNum)
            {
                case 1:
                    return DayOfWeek.Monday;
                case 2:
                    return DayOfWeek.Tuesday;
                case 3:
                    return DayOfWeek.Wednesday;
                case 4:
                    return DayOfWeek.Thursday;
                case 5:
                    return DayOfWeek.Friday;
                case 6:
                    return DayOfWeek.Saturday;
                case 7:
                    return DayOfWeek.Sunday;
                default:
                    AssertTool.ShouldNotBeCalled();
                    return DayOfWeek.Monday;
            }
        }

        public static string GetMonthName(int monthNumber)
        {
            switch (monthNumber)
            {
                case 1:
                    return "janvier";
                case 2:
                    return "février";
                case 3:
                    return "mars";
                case 4:
                    return "avril";
                case 5:
                    return "mai";
                case 6:
                    return "juin";
                case 7:
                    return "juillet";
                case 8:
                    return "août";
                case 9:
                    return "septembre";
                case 10:
                    return "octobre";
                case 11:
                    return "novembre";
                case 12:
                    return "décembre";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return "";
            }
        }

        /// <summary>
        /// Matches case-insensitively against the French names from GetMonthName, so "Mars" gives
        /// 3. An unaccented "fevrier" matches nothing and gives null. A null monthName throws on
        /// ToLower.
        /// </summary>
        public static int? GetMonthNum(string monthName)
        {
            for (int i = 1; i <= 12; i++)
            {
                if (GetMonthName(i).ToLower().Equals(monthName.ToLower()))
                    return i;
            }

            return null;
        }

        public static long DayToMs(long day)
        {
            // Multiplies by 86,400,000 milliseconds per day, e.g. 2 days give 172,800,000. The
            // long type keeps large day counts from overflowing int.
            return day * 24 * 60 * 60 * 1000;
        }

        /// <summary>
        /// A string that does not follow the pattern gives null.
        /// </summary>
        public static DateTime? GetDateFromString(string dateString, string pattern)
        {
            try
            {
                return DateTime.ParseExact(dateString, pattern, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
            }

            // default for DateTime? is null, which is what a failed parse returns after it has
            // been logged.
            return default;
        }

        public static DateTime ConvertToDateTime(string dateString, string pattern = SIMPLE_FR_DATE_PATTERN)
        {
            try
            {
                return DateTime.ParseExact(dateString, pattern, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Logger.Log("ConvertToDateTime ERROR: " + dateString + "\n" + e);
            }

            // A string that fails to parse is logged and gives the current time, so the result is
            // never empty. The default pattern is dd/MM/yyyy.
            return DateTime.Now;
        }

        public static string DateToString(DateTime dateTime, string pattern)
        {
            return dateTime.ToString(pattern, CultureInfo.InvariantCulture);
        }

        public static string GetDayText(DateTime dateTime)
        {
            // Only the date parts are compared, so the time of day is ignored. Dates more than one
            // day away come out as le followed by dd/MM/yyyy.
            if (dateTime.Date == DateTime.Today)
                return "aujourd'hui";

            if (dateTime.Date == DateTime.Today.AddDays(-1))
                return "hier";

            if (dateTime.Date == DateTime.Today.AddDays(1))
                return "demain";

            return "le " + DateToString(dateTime, SIMPLE_FR_DATE_PATTERN);
        }

        /// <summary>
        /// Retourne une version texte de la date passée en paramètre (format: DD_MM_YYYY).
        /// </summary>
        /// <param name="dateString">La chaîne de caractères à convertir.</param>
        /// <returns>Les chaînes de caractères aujourd'hui, hier ou DD/MM/YYYY.
        /// Ou null si le formatage n'a pas pu être effectué.</returns>
        public static Pair<string, bool> GetTextualDateString(string dateString)
        {
            try
            {
                // The input uses underscores, e.g. "05_03_2024". An unparsable string throws, and
                // gives null below.
                var convertedDate = DateTime.ParseExact(dateString, "dd_MM_yyyy", CultureInfo.InvariantCulture);

                // The bool in the pair is false for aujourd'hui and hier, and true when the digits
                // are returned, e.g. an older 05_03_2024 becomes 05/03/2024 with true. Tomorrow
                // gets no word here, unlike in GetDayText.
                if (convertedDate.Date == DateTime.Today)
                    return new Pair<string, bool>("aujourd'hui", false);

                if (convertedDate.Date == DateTime.Today.AddDays(-1))
                    return new Pair<string, bool>("hier", false);

                return new Pair<string, bool>(dateString.Replace('_', '/'), true);
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }
    }
}

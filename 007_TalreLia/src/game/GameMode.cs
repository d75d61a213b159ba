/*
 * Holds a game's rules as a value: how many letters are pulled, how many may be played, and the
 * bonus values. It also lists the built-in game and time modes and holds the chrono alarm choices.
 * GameSettings is stored as JSON under snake_case names and printed by GetDisplayName. Parse
 * rebuilds it from one of those names by searching them all. GameModeHelper turns each
 * BaseGameMode into a GameSettings with the default bonuses, and TimeModeHelper maps each
 * BaseTimeMode to a label and a round length.
 */
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.game
{
    [Serializable]
    public class GameSettings
    {
        public GameSettings(int pulledLettersNumber, int maxPlayedLettersNumber,
            ScrabbleBonusValues scrabbleBonusValues)
        {
            PulledLettersNumber = pulledLettersNumber;
            MaxPlayedLettersNumber = maxPlayedLettersNumber;
            ScrabbleBonusValues = scrabbleBonusValues;
        }

        /// <summary>
        /// Each read builds a new instance, so changing the returned object leaves later defaults
        /// untouched; the battle and classic defaults read this too.
        /// </summary>
        [JsonIgnore] public static GameSettings DefaultValue => new(7, 7, ScrabbleBonusValues.DefaultAllBonusValue);

        [JsonIgnore] public static GameSettings DefaultBattleValue => DefaultValue;

        [JsonIgnore] public static GameSettings DefaultClassicValue => DefaultValue;

        /// <summary>
        /// The settings a bot's room is created with, whatever these settings are.
        /// </summary>
        public GameSettings BuildBotValue(bool isLocal, int botLevel)
        {
            // Uses none of this instance's values; the result comes wholly from the helper for the
            // given locality and bot level.
            return connection.clientserver.OnlineBotHelper.GetBotGameSettings(isLocal, botLevel);
        }

        [JsonProperty("pulled_letters_number")]
        public int PulledLettersNumber { get; set; }

        [JsonProperty("max_played_letters_number")]
        public int MaxPlayedLettersNumber { get; set; }

        [JsonProperty("scrabble_bonus_values")]
        public ScrabbleBonusValues ScrabbleBonusValues { get; set; }

        /// <summary>
        /// Only the two counts are checked, so a 7/7 game with other bonuses still counts as
        /// normal.
        /// </summary>
        [JsonIgnore] public bool IsNormalGame => PulledLettersNumber == 7 && MaxPlayedLettersNumber == 7;

        [JsonIgnore] public string BonusText => ScrabbleBonusValues.GetBonusText(MaxPlayedLettersNumber);

        /// <summary>
        /// True when no entry shown by the game start picker equals this one under the overridden
        /// Equals, so the same counts with other bonuses still count as custom.
        /// </summary>
        [JsonIgnore]
        public bool IsCustom =>
            !uiutils.GameStartDialog.GameSettingsPickerLayout.GetDisplayedGameSettingsValues().Contains(this);

        /// <summary>
        /// 7/7 gives "Normal", or "Normale" when feminine; equal counts p/p give "(p-1) et p", so
        /// 8/8 gives "7 et 8" ("7&amp;8" compact); otherwise max played comes first, so 8 pulled, 7
        /// played gives "7 sur 8" ("7/8").
        /// </summary>
        public string GetDisplayName(bool compact = false, bool feminine = false)
        {
            return IsNormalGame
                ? "Normal" + (feminine ? "e" : "")
                : (PulledLettersNumber == MaxPlayedLettersNumber
                      ? (PulledLettersNumber - 1) + (compact ? "&" : " et ")
                      : MaxPlayedLettersNumber + (compact ? "/" : " sur ")) +
                  PulledLettersNumber;
        }

        public override string ToString()
        {
            // Max played comes before pulled here; a null bonus set leaves the last field empty
            // instead of throwing.
            return $"{MaxPlayedLettersNumber}|{PulledLettersNumber}|{ScrabbleBonusValues?.ToString()}";
        }

        /// <summary>
        /// Both counts must match, and the bonus values must match over a count handed to their own
        /// Equals: this game's max played letters when compareOnlyAvailableBonuses is set, else 10.
        /// </summary>
        public bool Equals(object o, bool compareOnlyAvailableBonuses)
        {
            if (this == o) return true;
            if (o == null || GetType() != o.GetType()) return false;

            var that = (GameSettings)o;

            if (PulledLettersNumber != that.PulledLettersNumber) return false;
            if (MaxPlayedLettersNumber != that.MaxPlayedLettersNumber) return false;
            if (!ScrabbleBonusValues.Equals(that.ScrabbleBonusValues,
                    compareOnlyAvailableBonuses ? MaxPlayedLettersNumber : 10))
                return false;

            return true;
        }

        public override bool Equals(object o)
        {
            return Equals(o, false);
        }

        public override int GetHashCode()
        {
            // For 7/7 the first two steps give 31 * 7 + 7 = 224, then 31 * 224 = 6944 plus the
            // bonus hash.
            var result = PulledLettersNumber;
            result = 31 * result + MaxPlayedLettersNumber;
            result = 31 * result + ScrabbleBonusValues.GetHashCode();
            return result;
        }

        /// <summary>
        /// Tries pulled counts 7 to 15 with max played from 7 up to each, returning the first whose
        /// plain, non-feminine name equals the string, else null; "7 sur 8" yields 8 pulled, 7
        /// played, while "Normale" or "7/8" finds nothing.
        /// </summary>
        public static GameSettings Parse(string gameModeString, ScrabbleBonusValues scrabbleBonusValues)
        {
            for (int pln = 7; pln <= 15; pln++)
            {
                for (int mpln = 7; mpln <= pln; mpln++)
                {
                    var gs = new GameSettings(pln, mpln, scrabbleBonusValues);
                    if (gs.GetDisplayName().Equals(gameModeString))
                    {
                        return gs;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Normal is 7 pulled/7 played, _7_On_8 is 8/7 and _7_And_8 is 8/8, shown as "Normal", "7 sur
    /// 8" and "7 et 8".
    /// </summary>
    public static class GameModeHelper
    {
        private static int GetPulledLettersNumber(BaseGameMode baseGameMode)
        {
            switch (baseGameMode)
            {
                case BaseGameMode.Normal:
                    return 7;
                case BaseGameMode._7_On_8:
                    return 8;
                case BaseGameMode._7_And_8:
                    return 8;

                // An unlisted mode goes through AssertTool.NotImplemented and, if that returns,
                // falls back to 7.
                default:
                    AssertTool.NotImplemented();
                    return 7;
            }
        }

        private static int GetMaxPlayedLettersNumber(BaseGameMode baseGameMode)
        {
            switch (baseGameMode)
            {
                case BaseGameMode.Normal:
                case BaseGameMode._7_On_8:
                    return 7;
                case BaseGameMode._7_And_8:
                    return 8;
                default:
                    AssertTool.NotImplemented();
                    return 7;
            }
        }

        /// <summary>
        /// Lazily yields one GameSettings per enum value, each with the default all-bonus values.
        /// </summary>
        public static IEnumerable<GameSettings> AllValuesAsGameSettings()
        {
            var values = Enum.GetValues(typeof(BaseGameMode)).Cast<BaseGameMode>().ToArray();
            foreach (var value in values)
            {
                yield return ConvertFromGameMode(value);
            }
        }

        private static GameSettings ConvertFromGameMode(BaseGameMode baseGameMode)
        {
            var scrabbleBonusValues = ScrabbleBonusValues.DefaultAllBonusValue;
            var pulledLettersNumber = GetPulledLettersNumber(baseGameMode);
            var maxPlayedLettersNumber = GetMaxPlayedLettersNumber(baseGameMode);
            return new GameSettings(pulledLettersNumber, maxPlayedLettersNumber, scrabbleBonusValues);
        }
    }

    public static class TimeModeHelper
    {
        public static IEnumerable<BaseTimeMode> AllValues()
        {
            return Enum.GetValues(typeof(BaseTimeMode)).Cast<BaseTimeMode>().ToArray();
        }


        public static string GetDisplayName(BaseTimeMode baseTimeMode)
        {
            switch (baseTimeMode)
            {
                case BaseTimeMode.Normal:
                    return "Normal";
                case BaseTimeMode.HalfFast:
                    return "Semi-rapide";
                case BaseTimeMode.Fast:
                    return "Rapide";
                case BaseTimeMode.Blitz:
                    return "Blitz";
                case BaseTimeMode.NoChrono:
                    return "Libre";
                default:
                    // If AssertTool.ShouldNotBeCalled returns, callers get null rather than a
                    // label.
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        public static int GetTimeSeconds(BaseTimeMode baseTimeMode)
        {
            switch (baseTimeMode)
            {
                case BaseTimeMode.Normal:
                    return 180;
                case BaseTimeMode.HalfFast:
                    return 120;
                case BaseTimeMode.Fast:
                    return 90;
                case BaseTimeMode.Blitz:
                    return 60;
                case BaseTimeMode.NoChrono:
                    return 0;
                default:
                    AssertTool.NotImplemented();
                    return 0;
            }
        }

        public static int GetDefaultAlarmTimeFromStart(int roundTime)
        {
            // Subtracts 30 for rounds over 60 s, 20 for rounds over 40 s, else adds 1: 180 gives
            // 150, 60 gives 40, 40 gives 41, 0 gives 1.
            return roundTime - (roundTime > 60 ? 30 : (roundTime > 40 ? 20 : -1));
        }

        public static BaseTimeMode[] GetValuesWithout(params BaseTimeMode[] valuesToExclude)
        {
            return Enum.GetValues(typeof(BaseTimeMode))
                .Cast<BaseTimeMode>()
                .Where((value) => !valuesToExclude.Contains(value))
                .ToArray();
        }
    }

    [Serializable]
    public class ChronoOptions
    {
        public ChronoOptions(int firstAlarmTime, bool isFirstAlarmEnabled, bool isSecondAlarmEnabled)
        {
            FirstAlarmTime = firstAlarmTime;
            IsFirstAlarmEnabled = isFirstAlarmEnabled;
            IsSecondAlarmEnabled = isSecondAlarmEnabled;
        }

        [JsonProperty("first_alarm_time")] public int FirstAlarmTime { get; set; }

        [JsonProperty("is_first_alarm_enabled")]
        public bool IsFirstAlarmEnabled { get; set; }

        [JsonProperty("is_second_alarm_enabled")]
        public bool IsSecondAlarmEnabled { get; set; }

        public static ChronoOptions BuildDefaultFromTimeSettings(TimeSettings timeSettings)
        {
            // Round time minus alert time, e.g. 180 and 30 give 150, with both alarms on.
            return new ChronoOptions(timeSettings.Time - timeSettings.AlertTime, true,
                true);
        }

        public static bool IsFirstAlarmTimeValid(int firstAlarmTime, int roundTime)
        {
            // Strict bound: for a 60 s round the largest valid first alarm is 56.
            return firstAlarmTime < roundTime - 3;
        }

        public override bool Equals(object o)
        {
            if (this == o) return true;
            if (o == null || GetType() != o.GetType()) return false;

            var that = (ChronoOptions)o;

            if (FirstAlarmTime != that.FirstAlarmTime) return false;
            if (IsFirstAlarmEnabled != that.IsFirstAlarmEnabled) return false;
            if (IsSecondAlarmEnabled != that.IsSecondAlarmEnabled) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var result = FirstAlarmTime.GetHashCode();
            result = 31 * result + IsFirstAlarmEnabled.GetHashCode();
            result = 31 * result + IsSecondAlarmEnabled.GetHashCode();
            return result;
        }
    }
}

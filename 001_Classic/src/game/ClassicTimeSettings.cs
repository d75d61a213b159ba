/*
 * Holds an immutable per-player clock setting: a length in seconds plus a flag for whether the
 * clock runs, serialized under snake_case JSON names. Named modes are recognized by reverse
 * lookup: CorrespondingTimeMode matches the pair against each mode's seconds, and the display
 * properties branch on that result, with null meaning a custom length. Factory methods build
 * settings from a mode, a fixed ten-minute length or OnlineBotHelper's bot time. Equality can
 * optionally ignore the length when the clock is off, while the default Equals and GetHashCode use
 * both fields.
 */
using System;
using Classic.uiutils.gamestartdialog;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.tools;
using Newtonsoft.Json;

namespace Classic.game
{
    [Serializable]
    public class ClassicTimeSettings : TimeSettings
    {
        /// <summary>
        /// Both properties are get-only, so a setting cannot change after construction.
        /// </summary>
        public ClassicTimeSettings(int playerTime, bool isChronoEnabled)
        {
            PlayerTime = playerTime;
            IsChronoEnabled = isChronoEnabled;
        }

        [JsonProperty("is_chrono_enabled")]
        public bool IsChronoEnabled { get; }

        /// <summary>
        /// A new instance is built on each access, so compare with Equals rather than by reference.
        /// </summary>
        [JsonIgnore]
        public static ClassicTimeSettings DefaultValue => BuildDefault(ClassicTimeMode.STANDARD);

        /// <summary>
        /// The clock is enabled even for NO_CHRONO, giving (0, true), which CorrespondingTimeMode
        /// does not map to NO_CHRONO; ConvertFromTimeMode disables the clock for that mode instead.
        /// </summary>
        public static ClassicTimeSettings BuildDefault(ClassicTimeMode timeMode)
        {
            return new ClassicTimeSettings(ClassicTimeModeHelper.GetTimeSeconds(timeMode), true);
        }

        /// <summary>
        /// 600 seconds matches none of the lengths GetTimeSeconds returns (1200, 720, 420, 0), so
        /// CorrespondingTimeMode is null for this value.
        /// </summary>
        public static ClassicTimeSettings BuildCustomDefault()
        {
            return new ClassicTimeSettings(10 * 60, true);
        }

        public static ClassicTimeSettings BuildBotValue(bool isLocal, int botLevel)
        {
            return new ClassicTimeSettings(OnlineBotHelper.GetBotTime(isLocal, botLevel), true);
        }

        /// <summary>
        /// Seconds; DisplayName multiplies it by 1000 before formatting.
        /// </summary>
        [JsonProperty("player_time")]
        public int PlayerTime { get; }

        /// <summary>
        /// Alias read by AlertTimeFromEnd.
        /// </summary>
        [JsonIgnore]
        public int Time => PlayerTime;

        [JsonIgnore]
        public string Abbreviation
        {
            get
            {
                // Every listed mode and the null custom case return DisplayName; only an unlisted
                // enum value reaches the assertion.
                switch (CorrespondingTimeMode)
                {
                    case null:
                    case ClassicTimeMode.STANDARD:
                    case ClassicTimeMode.OFFICIAL:
                    case ClassicTimeMode.FAST:
                    case ClassicTimeMode.NO_CHRONO:
                        return DisplayName;
                    default:
                        AssertTool.ShouldNotBeCalled();
                        return null;
                }
            }
        }

        [JsonIgnore]
        public string DisplayExplanation
        {
            get
            {
                // Timed modes get a fixed minutes label, while NO_CHRONO and custom lengths fall
                // back to DisplayName, the formatted time plus a period.
                switch (CorrespondingTimeMode)
                {
                    case null:
                    case ClassicTimeMode.NO_CHRONO:
                        return DisplayName;
                    case ClassicTimeMode.STANDARD:
                        return "20 min.";
                    case ClassicTimeMode.OFFICIAL:
                        return "12 min.";
                    case ClassicTimeMode.FAST:
                        return "7 min.";
                    default:
                        AssertTool.NotImplemented();
                        return null;
                }
            }
        }

        [JsonIgnore]
        public bool IsCustom
        {
            get
            {
                // Uses the default Equals, so the length counts even with the clock off: (500,
                // false) differs from NO_CHRONO's (0, false) and counts as custom.
                foreach (ClassicTimeMode timeMode in ClassicTimeSettingsPickerLayout.DisplayedTimeModeValues)
                {
                    if (ConvertFromTimeMode(timeMode).Equals(this))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public static ClassicTimeSettings ConvertFromTimeMode(ClassicTimeMode timeMode)
        {
            return new ClassicTimeSettings(ClassicTimeModeHelper.GetTimeSeconds(timeMode),
                timeMode != ClassicTimeMode.NO_CHRONO
            );
        }

        [JsonIgnore]
        public int TimeModeMaxLinesNumber
        {
            get
            {
                // Returns 1 for every listed mode and for custom lengths; 0 only for an unlisted
                // enum value.
                switch (CorrespondingTimeMode)
                {
                    case null:
                    case ClassicTimeMode.STANDARD:
                    case ClassicTimeMode.OFFICIAL:
                    case ClassicTimeMode.FAST:
                    case ClassicTimeMode.NO_CHRONO:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        [JsonIgnore]
        public ClassicTimeMode? CorrespondingTimeMode
        {
            get
            {
                // With the clock off, timed modes are skipped and the loop stops at NO_CHRONO
                // whatever PlayerTime is. With it on, NO_CHRONO is skipped and the first mode
                // whose seconds equal PlayerTime wins, e.g. 720 gives OFFICIAL and 600 gives null.
                ClassicTimeMode? result = null;
                foreach (ClassicTimeMode timeMode in ClassicTimeModeHelper.AllValues())
                {
                    if (timeMode == ClassicTimeMode.NO_CHRONO)
                    {
                        if (IsChronoEnabled)
                        {
                            continue;
                        }

                        result = ClassicTimeMode.NO_CHRONO;
                        break;
                    }

                    if (IsChronoEnabled && PlayerTime == ClassicTimeModeHelper.GetTimeSeconds(timeMode))
                    {
                        result = timeMode;
                        break;
                    }
                }

                return result;
            }
        }

        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // A matched mode shows its label; otherwise the length is converted to
                // milliseconds for TimeTool.
                if (CorrespondingTimeMode.HasValue)
                {
                    return ClassicTimeModeHelper.GetDisplayName(CorrespondingTimeMode.Value);
                }

                return TimeTool.FormatMsToMinSec(PlayerTime * 1000, false, false) + ".";
            }
        }

        [JsonIgnore]
        public string PickerDisplayText
        {
            get
            {
                string name;
                if (CorrespondingTimeMode.HasValue)
                {
                    // A clock-off setting reaches the assertion and yields null rather than text.
                    if (CorrespondingTimeMode.Value == ClassicTimeMode.NO_CHRONO)
                    {
                        AssertTool.ShouldNotBeCalled();
                        return null;
                    }

                    name = DisplayName;
                }
                else
                {
                    name = "Autre";
                }

                // Appends PlayerTime with the singular unit word, which TextTool.HandlePlural
                // receives along with the count.
                return name + " (" + TextTool.HandlePlural(PlayerTime, "seconde") + ")";
            }
        }

        public bool Equals(object o, bool compareTimeEvenIfChronoDisabled)
        {
            if (this == o)
            {
                return true;
            }

            // The exact runtime type must match, so an instance of a subclass never equals a base
            // instance.
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            ClassicTimeSettings that = (ClassicTimeSettings) o;

            if (IsChronoEnabled != that.IsChronoEnabled)
            {
                return false;
            }

            // Lengths are compared when the clock is on or when asked: (300, false) and (600,
            // false) are equal only with the flag false.
            if (PlayerTime != that.PlayerTime && (IsChronoEnabled || compareTimeEvenIfChronoDisabled))
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object o)
        {
            // Always compares lengths, matching GetHashCode, which hashes PlayerTime; the lenient
            // overload can call settings equal whose hashes differ, so hashed collections must
            // rely on this one.
            return Equals(o, true);
        }


        public override int GetHashCode()
        {
            // Combines both fields with the usual multiply-by-31 scheme.
            int result = PlayerTime.GetHashCode();
            result = 31 * result + IsChronoEnabled.GetHashCode();

            return result;
        }

        [JsonIgnore]
        public int AlertTime => AlertTimeFromEnd;

        [JsonIgnore]
        public int AlertTimeFromEnd
        {
            get
            {
                // Warning lead grows with length: 120 seconds or more gives 60, 60 to 119 gives
                // 30, 20 to 59 gives 10, below 20 (including NO_CHRONO's 0) gives 0; e.g. 420
                // gives 60 and 90 gives 30.
                if (Time >= 2 * 60)
                {
                    return 60;
                }

                if (Time >= 60)
                {
                    return 30;
                }

                if (Time >= 20)
                {
                    return 10;
                }

                return 0;
            }
        }
    }
}

/*
 * Holds a duplicate game's per-round time limit and whether its chrono runs, stored in JSON as
 * round_time and is_chrono_enabled. All other properties are computed when read. Most of the text
 * properties start from CorrespondingTimeMode, which matches these two fields against the
 * BaseTimeMode values from TimeModeHelper; when nothing matches, they fall back to a seconds
 * string. ToFileString and Parse form a text round trip: a matched mode is written as its display
 * name, and anything else is written as the round time followed by "s".
 */
using TalreLia.tools;
using TalreLia.uiutils.GameStartDialog;
using Newtonsoft.Json;

namespace TalreLia.game;

[Serializable]
public class DuplicateTimeSettings : TimeSettings
{
    public DuplicateTimeSettings(int roundTime, bool isChronoEnabled)
    {
        RoundTime = roundTime;
        IsChronoEnabled = isChronoEnabled;
    }


    [JsonIgnore]
    public static DuplicateTimeSettings DefaultValue => BuildDefault(BaseTimeMode.Normal);


    [JsonIgnore]
    public static DuplicateTimeSettings DefaultBattleValue => BuildDefault(BaseTimeMode.Blitz);

    /// <summary>
    /// The chrono is always enabled here, and the round time is whatever TimeModeHelper gives for
    /// the mode.
    /// </summary>
    public static DuplicateTimeSettings BuildDefault(BaseTimeMode baseTimeMode)
    {
        return new DuplicateTimeSettings(TimeModeHelper.GetTimeSeconds(baseTimeMode), true);
    }

    [JsonProperty("round_time")]
    public int RoundTime { get; set; }


    [JsonProperty("is_chrono_enabled")]
    public bool IsChronoEnabled { get; set; }


    [JsonIgnore]
    public int Time => RoundTime;


    [JsonIgnore]
    public string Abbreviation
    {
        get
        {
            // Settings with no matching mode use DisplayName, and so do every case except
            // HalfFast, which is the only case with its own abbreviation.
            var correspondingTimeMode = CorrespondingTimeMode;
            if (correspondingTimeMode == null) return DisplayName;

            switch (correspondingTimeMode.GetValueOrDefault())
            {
                case BaseTimeMode.Normal:
                case BaseTimeMode.Fast:
                case BaseTimeMode.Blitz:
                case BaseTimeMode.NoChrono:
                    return DisplayName;
                case BaseTimeMode.HalfFast:
                    return "Semi-r.";
            }

            AssertTool.ShouldNotBeCalled();
            return null;
        }
    }


    [JsonIgnore]
    public int AlertTime
    {
        get
        {
            // Thresholds are checked from high to low, e.g. 90 s gives 30, 60 s gives 20 because
            // it is not above 60 but is at least 40, and 30 s gives 0.
            if (RoundTime > 60) return 30;
            if (RoundTime >= 40) return 20;

            return 0;
        }
    }


    [JsonIgnore]
    public string DisplayExplanation
    {
        get
        {
            var correspondingTimeMode = CorrespondingTimeMode;
            // NoChrono and settings with no matching mode both fall back to DisplayName rather
            // than a minutes string.
            if (correspondingTimeMode == null) return DisplayName;

            switch (correspondingTimeMode.GetValueOrDefault())
            {
                case BaseTimeMode.Normal:
                    return "3 min.";
                case BaseTimeMode.HalfFast:
                    return "2 min.";
                case BaseTimeMode.Fast:
                    return "1 min. 30";
                case BaseTimeMode.Blitz:
                    return "1 min.";
                case BaseTimeMode.NoChrono:
                    return DisplayName;
            }

            AssertTool.NotImplemented();
            return null;
        }
    }


    [JsonIgnore]
    public int TimeModeMaxLinesNumber
    {
        get
        {
            var correspondingTimeMode = CorrespondingTimeMode;
            // HalfFast is the only mode that returns 2; the final return of 0 is reached only by a
            // BaseTimeMode value that has no case in the switch.
            if (correspondingTimeMode == null) return 1;

            switch (correspondingTimeMode.GetValueOrDefault())
            {
                case BaseTimeMode.Normal:
                case BaseTimeMode.Fast:
                case BaseTimeMode.Blitz:
                case BaseTimeMode.NoChrono:
                    return 1;
                case BaseTimeMode.HalfFast:
                    return 2;
            }

            return 0;
        }
    }


    [JsonIgnore]
    public BaseTimeMode? CorrespondingTimeMode
    {
        get
        {
            // Modes are scanned in AllValues order and the first match wins. With the chrono
            // disabled, the result is NoChrono whatever RoundTime is. With it enabled, NoChrono is
            // skipped and RoundTime must exactly equal a mode's seconds; otherwise the result
            // stays null.
            BaseTimeMode? result = null;
            foreach (var baseTimeMode in TimeModeHelper.AllValues())
                if (baseTimeMode == BaseTimeMode.NoChrono)
                {
                    if (!IsChronoEnabled)
                    {
                        result = BaseTimeMode.NoChrono;
                        break;
                    }
                }
                else if (IsChronoEnabled && RoundTime == TimeModeHelper.GetTimeSeconds(baseTimeMode))
                {
                    result = baseTimeMode;
                    break;
                }

            return result;
        }
    }


    [JsonIgnore]
    public string DisplayName
    {
        get
        {
            var correspondingTimeMode = CorrespondingTimeMode;

            if (correspondingTimeMode != null)
                return TimeModeHelper.GetDisplayName(correspondingTimeMode.Value);

            // Reached only for an enabled chrono whose time matches no mode, e.g. 75 gives "75
            // s.".
            return RoundTime + " s.";
        }
    }


    [JsonIgnore]
    public string PickerDisplayText
    {
        get
        {
            string firstTitle;

            var correspondingTimeMode = CorrespondingTimeMode;
            if (correspondingTimeMode != null)
            {
                // Settings with the chrono disabled always map to NoChrono, so picker text is
                // produced only for chrono-enabled settings.
                if (correspondingTimeMode.GetValueOrDefault() == BaseTimeMode.NoChrono)
                {
                    AssertTool.ShouldNotBeCalled();
                    return null;
                }

                firstTitle = DisplayName;
            }
            else
            {
                firstTitle = "Autre";
            }

            return firstTitle + " (" + TextTool.HandlePlural(RoundTime, true, "seconde") + ")";
        }
    }


    [JsonIgnore]
    public bool IsCustom
    {
        get
        {
            // This uses the default Equals, which also compares RoundTime, so chrono-disabled
            // settings count as custom unless their time equals the NoChrono entry's seconds.
            foreach (var baseTimeMode in DuplicateTimeSettingsPickerLayout.GetDisplayedTimeModeValues())
                if (ConvertFromTimeMode(baseTimeMode).Equals(this))
                    return false;

            return true;
        }
    }

    public static DuplicateTimeSettings ConvertFromTimeMode(BaseTimeMode baseTimeMode)
    {
        // Only NoChrono turns the chrono off; every other mode keeps it on with that mode's
        // seconds.
        return new DuplicateTimeSettings(TimeModeHelper.GetTimeSeconds(baseTimeMode),
            baseTimeMode != BaseTimeMode.NoChrono);
    }

    /// <summary>
    /// Declared with new, so it hides the base method and runs only through a DuplicateTimeSettings
    /// reference. Unmatched settings give e.g. "75s", the form Parse reads back.
    /// </summary>
    public new string ToFileString()
    {
        var correspondingTimeMode = CorrespondingTimeMode;

        if (correspondingTimeMode != null)
            return TimeModeHelper.GetDisplayName(correspondingTimeMode.Value);

        return RoundTime + "s";
    }


    public bool Equals(object o, bool compareTimeEvenIfChronoDisabled)
    {
        if (this == o) return true;

        if (o == null || GetType() != o.GetType()) return false;

        var that = (DuplicateTimeSettings)o;

        if (IsChronoEnabled != that.IsChronoEnabled) return false;

        // The round-time difference is ignored only when both chrono flags are off and
        // compareTimeEvenIfChronoDisabled is false.
        if (RoundTime != that.RoundTime && (IsChronoEnabled || compareTimeEvenIfChronoDisabled)) return false;

        return true;
    }

    public override bool Equals(object o)
    {
        return Equals(o, true);
    }

    public override int GetHashCode()
    {
        // The hash combines both fields, which matches the overridden Equals because it always
        // compares RoundTime.
        var result = RoundTime.GetHashCode();
        result = 31 * result + IsChronoEnabled.GetHashCode();
        return result;
    }

    public static DuplicateTimeSettings? Parse(string text)
    {
        // Display names are checked first, so a mode's name parses back to that mode's settings.
        foreach (var baseTimeMode in TimeModeHelper.AllValues())
            if (text.Equals(TimeModeHelper.GetDisplayName(baseTimeMode)))
                return ConvertFromTimeMode(baseTimeMode);

        if (!text.Contains("s")) AssertTool.ShouldNotBeCalled();

        int roundTime;
        try
        {
            // Every "s" is removed before parsing, e.g. "75s" gives 75. Text that still fails to
            // parse returns null, and a parsed value always has the chrono enabled.
            roundTime = Int32.Parse(text.Replace("s", ""));
        }
        catch (Exception)
        {
            return null;
        }

        return new DuplicateTimeSettings(roundTime, true);
    }
}


namespace TalreLia.tools;

/// <summary>
/// Durations: unit conversions and the texts shown for chronos and results. Milliseconds are
/// cut (not rounded) to the unit shown; tenths use the French decimal comma.
/// </summary>
public static class TimeTool
{
    public static long SecToMs(long seconds) => seconds * 1000;

    public static long MinToSec(long minutes) => minutes * 60;

    public static long MinToMs(long minutes) => SecToMs(MinToSec(minutes));

    public static long HourToMs(long hours) => MinToMs(hours * 60);

    /// <summary>
    /// Whole seconds: 10000 gives "10 s".
    /// </summary>
    public static string FormatMsToSeconds(double ms)
    {
        return (long)(ms / 1000) + " s";
    }

    /// <summary>
    /// Seconds and tenths: 12345 gives "12,3 s" ("12 s" without the tenths).
    /// </summary>
    public static string FormatMsToSecondsAndDs(double ms, bool includeDecS = true)
    {
        long ds = (long)(ms / 100);
        return (ds / 10) + (includeDecS ? "," + Math.Abs(ds % 10) : "") + " s";
    }

    /// <summary>
    /// Minutes and seconds: 125000 gives "2:05"; with includeDecS the tenths follow ("2:05,3").
    /// </summary>
    public static string FormatMsToMinSec(double ms, bool includeDecS = false, bool padMinutes = false)
    {
        long ds = (long)(ms / 100);
        long seconds = ds / 10;
        return (padMinutes ? (seconds / 60).ToString("00") : (seconds / 60).ToString()) + ":" + (seconds % 60).ToString("00")
               + (includeDecS ? "," + ds % 10 : "");
    }

    /// <summary>
    /// Hours, minutes and seconds: 3725000 gives "1:02:05". With hideZeroHours, a time under one
    /// hour shows as minutes and seconds only ("2:05").
    /// </summary>
    public static string FormatMsToHourMinSec(double ms, bool includeDecS = false, bool hideZeroHours = false)
    {
        long ds = (long)(ms / 100);
        long seconds = ds / 10;
        long hours = seconds / 3600;
        string decS = includeDecS ? "," + ds % 10 : "";
        if (hours == 0 && hideZeroHours)
            return (seconds / 60) + ":" + (seconds % 60).ToString("00") + decS;
        return hours + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00") + decS;
    }

    /// <summary>
    /// The road map's time column: "2:05,3".
    /// </summary>
    public static string FormatRoadmapMsToMinSec(double ms)
    {
        return FormatMsToMinSec(ms, true);
    }
}

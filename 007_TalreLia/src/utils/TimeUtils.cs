/*
 * Formats millisecond durations as m:ss and supplies tick and epoch clocks. Init must run first
 * for the stopwatch clock; before it, CurrentTickTimeMillis catches the null stopwatch and returns
 * 0. Low-resolution platforms fall back to Environment.TickCount.
 */
using System;
using System.Diagnostics;
using TalreLia.tools;

namespace TalreLia.utils;

public static class TimeUtils {
	static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	static Stopwatch Stopwatch { get; set; }

	/// <summary>
	/// Minutes come from integer division. Seconds come from what remains after subtracting
	/// TimeTool.MinToMs(minutes), with a leading zero below 10.
	/// </summary>
	public static string GetDisplayTimeFromMs(long timeMs) {
		int minutes = (int)(timeMs / 1000 / 60);
		int seconds = (int)(timeMs - TimeTool.MinToMs(minutes)) / 1000;
		return minutes + ":" + (seconds < 10 ? "0" : "") + seconds;
	}

	public static void Init() {
		if (Stopwatch.IsHighResolution) {
			Stopwatch = Stopwatch.StartNew();
		} else {
			Logger.Log("stopwatch_is_low_resolution");
		}
	}

	public static long CurrentTickTimeMillis() {
		try {
			return Stopwatch.IsHighResolution ? Stopwatch.ElapsedMilliseconds : Environment.TickCount;
		} catch (Exception) {
			return 0L;
		}
	}

	/// <summary>
	/// Milliseconds since the Unix epoch, measured in UTC.
	/// </summary>
	public static long NowMs() {
		return (long)((DateTime.UtcNow - Jan1st1970).TotalMilliseconds);
	}
}

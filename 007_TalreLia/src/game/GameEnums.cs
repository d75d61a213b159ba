/*
 * Game-mode and time-mode enums, and TimeSettings: an interface despite its class-like name. It
 * exposes time, alert time, display texts, whether it is custom, and whether the chrono is on.
 */
namespace TalreLia.game;

public enum BaseGameMode { Normal, _7_On_8, _7_And_8 }

public enum BaseTimeMode { Normal, HalfFast, Fast, Blitz, NoChrono }

public enum ToppingMode { TALRELIA, CLASSIC }

public interface TimeSettings
{

    public bool Equals(object o, bool compareTimeEvenIfChronoDisabled);

    public string DisplayName { get; }

    public bool IsChronoEnabled { get; }

    public int Time { get; }

    public string DisplayExplanation { get; }

    public bool IsCustom { get; }

    public int TimeModeMaxLinesNumber { get; }

    public int AlertTime { get; }

}

namespace TalreLia.tools;

/// <summary>
/// How tall the chrono is shown beside the scores, from hidden to big.
/// </summary>
public enum ChronoHeightType
{
    HIDDEN,
    NORMAL,
    MIDDLE,
    BIG
}

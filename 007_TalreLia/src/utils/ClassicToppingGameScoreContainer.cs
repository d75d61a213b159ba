using TalreLia.game;
using TalreLia.tools;

namespace TalreLia.utils;

/// <summary>
/// Result of a classic topping, where the time to find the top is the score: the faster the
/// better.
/// </summary>
public class ClassicToppingGameScoreContainer : ToppingGameScoreContainer
{
    public ClassicToppingGameScoreContainer(GameSettings gameSettings, DuplicateTimeSettings timeSettings,
        long? endGameTime, long averageTimeMs, long totalTimeMs) : base(gameSettings, timeSettings, endGameTime)
    {
        AverageTimeMs = averageTimeMs;
        TotalTimeMs = totalTimeMs;
    }

    private long AverageTimeMs { get; }

    private long TotalTimeMs { get; }

    /// <summary>
    /// The share of the round time left on average. For example, 15 s on average in 60 s rounds
    /// gives 75.
    /// </summary>
    public override float Percent => 100f * (1 - AverageTimeMs / (DuplicateTimeSettings.RoundTime * 1000f));

    /// <summary>
    /// The average time in milliseconds.
    /// </summary>
    public override float SpecificScore => AverageTimeMs;

    public override string DrivenGameScore => TimeTool.FormatMsToSecondsAndDs(AverageTimeMs);
}

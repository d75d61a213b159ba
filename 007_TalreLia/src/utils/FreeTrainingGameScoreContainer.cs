/*
 * Score summary of a free training game, derived from the player's total and the game's total
 * points.
 */
using TalreLia.game;
using TalreLia.pages;
using System;

namespace TalreLia.utils;

public class FreeTrainingGameScoreContainer : GameScoreContainer
{
    public FreeTrainingGameScoreContainer(GameSettings gameSettings, DuplicateTimeSettings timeSettings, long? endGameTime, int gameTotalPoints, int playerTotalPoints) : base(gameSettings, timeSettings, endGameTime)
    {
        GameTotalPoints = gameTotalPoints;
        PlayerTotalPoints = playerTotalPoints;
    }

    /// <summary>
    /// Float division: 45 of 60 gives 75. A zero game total yields NaN or infinity.
    /// </summary>
    public override float Percent => 100f * (PlayerTotalPoints / (float)GameTotalPoints);

    private int GameTotalPoints { get; }
    private int PlayerTotalPoints { get; }

    public override float SpecificScore => Percent;
    public override string DrivenGameScore => TrainingPage.FormatScore(PlayerTotalPoints);

    /// <summary>
    /// The gap to the game total as text: 50 of 60 gives "-10", and an exact match reads "top".
    /// </summary>
    public String Negative => PlayerTotalPoints != GameTotalPoints ? (PlayerTotalPoints - GameTotalPoints).ToString() : "top";
}

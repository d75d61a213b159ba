/*
 * Scores a topping game from the player's topping score, measured against
 * ToppingPage.MaxAverageScore.
 */
using TalreLia.game;
using TalreLia.pages;

namespace TalreLia.utils;

public class TalreLiaToppingGameScoreContainer : ToppingGameScoreContainer
{
    public TalreLiaToppingGameScoreContainer(GameSettings gameSettings, DuplicateTimeSettings timeSettings,
        long? endGameTime, float playerToppingScore) : base(gameSettings, timeSettings, endGameTime)
    {
        PlayerToppingScore = playerToppingScore;
    }

    private float PlayerToppingScore { get; }

    /// <summary>
    /// A score of 45 against a maximum of 60 gives 75; a zero maximum yields infinity, or NaN when
    /// the score is also zero.
    /// </summary>
    public override float Percent => 100f * PlayerToppingScore / ToppingPage.MaxAverageScore;

    public override float SpecificScore => PlayerToppingScore;

    public override string DrivenGameScore => ToppingPage.FormatFloatScore(PlayerToppingScore);
}

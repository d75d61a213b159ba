/*
 * A serializable game result for free training. It forwards every value to GameResult and adds no
 * state or behaviour of its own.
 */
using System;
using TalreLia.game;

namespace TalreLia.utils
{
    [Serializable]
    public class FreeTrainingGameResult : GameResult
    {
        public FreeTrainingGameResult(GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings, long endGameTime, int userScore, int maxScore, int roundsNumber, int playedRoundsNumber, bool haveLettersBeenSelected) : base(gameSettings, isJokerGame, timeSettings, endGameTime, userScore, maxScore, roundsNumber, playedRoundsNumber, haveLettersBeenSelected)
        {
        }
    }
}

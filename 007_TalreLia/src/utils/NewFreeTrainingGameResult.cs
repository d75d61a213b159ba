/*
 * A serializable result of a free-training game that adds no fields of its own. Its constructor
 * passes every argument unchanged and in the same order to NewOverallGameResult.
 */
using System;
using TalreLia.game;

namespace TalreLia.utils
{
    [Serializable]
    public class NewFreeTrainingGameResult : NewOverallGameResult
    {
        public NewFreeTrainingGameResult(GameSettings gameSettings, bool isJokerGame, DuplicateTimeSettings timeSettings, long endGameTime, int userScore, int maxScore,
            int roundsNumber, int playedRoundsNumber, bool haveLettersBeenSelected)
            : base(gameSettings, isJokerGame, timeSettings, endGameTime, userScore, maxScore, roundsNumber, playedRoundsNumber, haveLettersBeenSelected)
        {
        }
    }
}

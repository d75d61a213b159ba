/*
 * Result of a free-training tournament game. It adds no fields or behaviour and passes every
 * constructor argument, including the per-round results keyed by int, unchanged to
 * TournamentGameResult.
 */
using System;
using System.Collections.Generic;
using TalreLia.game;

namespace TalreLia.ToppingTournament;

public class FreeTrainingTournamentGameResult : TournamentGameResult
{
    public FreeTrainingTournamentGameResult(int gameNumber, int roundsNumber, int playedRoundsNumber, int userScore, int maxScore,
        GameSettings gameSettings, bool isJokerGame, DateTime? gameStartTime, DateTime gameEndTime,
        Dictionary<int, TournamentGameRoundResultJson> tournamentGameRoundResultJsons) : base(gameNumber,
        roundsNumber, playedRoundsNumber, userScore, maxScore, gameSettings, isJokerGame, gameStartTime, gameEndTime, tournamentGameRoundResultJsons)
    {
    }
}

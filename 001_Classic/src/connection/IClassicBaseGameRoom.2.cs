/*
 * Declares what a classic game room must offer to the server layer. It exposes the match id, the
 * room's player ids and its bot ids. It covers round actions (validated words, skips, letter
 * switches, contests, time events) and paired ask, accept and decline requests for a new game, a
 * cancel or an adjournment. It also receives backup outcomes, Elo updates and shutdown notices.
 * Every method takes the calling server as its first argument, typed either as IServer or as
 * ClassicServer.
 */
using TalreLia.battle;
using TalreLia.connection.clientserver;
using System.Collections.Generic;

namespace Classic.connection
{
    public interface IClassicBaseGameRoom : IGameRoom
    {
        void HandleBackupProblem(IServer server, string action, string errorMessage);
        /// <summary>
        /// isRanked travels with the backup's end-of-match response, so the room learns the match's
        /// ranking status at the same moment.
        /// </summary>
        void BackupEndGameSuccess(ClassicServer server, serverbackup.EndMatchResponse endMatchResponse, bool isRanked);
        void ServerUpdateShutdown(ClassicServer classicServer);
        void TryUpdatePlayersElo(ClassicServer classicServer, Dictionary<string, int> updatedPlayersElo);
        void TryUpdateStartingPlayer(IServer server, string playerId, string startingPlayerId);

        int MatchId { get; }

        List<string> RoomPlayerIds { get; }

        IEnumerable<string> BotPlayerIds { get; }

        void WordValidated(IServer server, string playerId, int roundNum, OnlineWord word, List<int> lettersOnBoardYetIndices, int roundTimeMs, List<string> invalidWords);
        /// <summary>
        /// With only the required arguments this is a plain skip, because sendDgNextRoundMessage
        /// defaults to true and every other flag to false. Callers set the flags to mark stopping
        /// play, switching to spectate or forfeiting.
        /// </summary>
        void RoundSkipped(IServer server, string playerId, int roundNum, int roundTimeMs, bool stopPlaying = false, bool switchingToSpectate = false, bool forfeited = false, bool sendDgNextRoundMessage = true);
        void SwitchLetters(IServer classicServer, string messageSenderId, int roundNum, IEnumerable<char> lettersToSwitch, int timeMs);

        void HandleContestResult(IServer classicServer, string messageSenderId, int roundNum, bool contested);
        void AddAdditionalMinute(IServer classicServer, string messageSenderId, int roundNum);
        void TimeExpired(IServer classicServer, string messageSenderId, int roundNum);

        void TryAbandonGame(ClassicServer classicServer, string playerId, int roundNum, int timeMs, bool forceOpponentAbandon);
        void TryCancelPreviousRound(ClassicServer classicServer, string playerId, int roundNum);

        void AskStartNewGame(IServer classicServer, string messageSenderId, AskCancelAdjournOrNewGamePayload askNewGamePayload);
        void AcceptStartNewGame(IServer classicServer);
        void DeclineStartNewGame(IServer classicServer, DeclineCancelAdjournOrNewGamePayload declineNewGamePayload);

        /// <summary>
        /// Unlike the new-game and adjourn requests, the cancel request takes no separate sender id
        /// and relies on the payload alone.
        /// </summary>
        void TryAskCancelGame(ClassicServer server, AskCancelAdjournOrNewGamePayload payload);
        /// <summary>
        /// tryTriggerNewGame defaults to true, so a caller must pass false to accept a cancel
        /// without the new-game attempt.
        /// </summary>
        void AcceptCancelGame(ClassicServer classicServer, bool tryTriggerNewGame = true);
        void DeclineCancelGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload);

        void AskAdjournGame(ClassicServer classicServer, string messageSenderId, AskCancelAdjournOrNewGamePayload askAdjournGamePayload);
        void AcceptAdjournGame(ClassicServer classicServer);
        void DeclineAdjournGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload);

        void PauseGame(IServer classicServer);
        void ResumeGame(IServer classicServer);
        void TryModifyTime(ClassicServer server, string playerId, int seconds);

        void PlayerLettersDrawn(ClassicServer server, string playerId, int roundNum, TalreLia.board.HandLetters handLetters);
    }
}

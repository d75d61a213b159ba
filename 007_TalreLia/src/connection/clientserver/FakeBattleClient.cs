/*
 * Plays as a simulated player on top of BattleClient, with no screen of its own. After a random 5
 * to 10 second pause it reports it is ready to start. On each game start or next round it
 * schedules, on the UI thread, either a found-top report at a random moment or a didn't-find
 * report once the round time runs out. Most UI hooks are empty. The scheduled report is tied to
 * FindTopCancelToken, which the round-end message cancels before the simulated player reports
 * ready for the next round.
 */
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
    using System.Threading;
    using tools;
    using utils;
    using pages;
    internal class FakeBattleClient : BattleClient
    {
        public FakeBattleClient(string id) : base(id)
        {
            // The pause is drawn separately for each instance, so several simulated players don't
            // all become ready at the same moment.
            DelayTool.DelayUiThreadAction(ThreadSafeRandom.GetInt(5000, 10000), SendReadyToStartGame);
        }

        /// <summary>
        /// Each round gets a fresh source from DelayTopFoundMessage, and the round-end handler
        /// cancels it so a late report can't fire into the next round.
        /// </summary>
        private CancellationTokenSource? FindTopCancelToken { get;set;}

        /// <summary>
        /// These empty overrides drop every screen update; the player's behaviour comes only from
        /// the timers below.
        /// </summary>
        protected override void RoomCreationFailedMessageReceivedUiUpdate(string errorMessage) { }
        protected override void OnlineSettingsMessageReceivedUiUpdate(bool nowPlayInTeam) { }
        protected override void TimeSettingsAndChronoMessageReceivedUiUpdate() { }
        protected override void GameSettingsMessageReceivedUiUpdate() { }
        protected override void GameIsOutdatedMessageReceivedUiUpdate() { }
        protected override void InvitationReceivedMessageReceivedUiUpdate(OnlinePlayer inviterPlayer) { }
        protected override void InvitationSentConfirmationMessageReceivedUiUpdate(string invitedPlayerName) { }
        protected override void InvitationFailedMessageReceivedUiUpdate(string invitedPlayerName, string errorMessage) { }
        protected override void InvitationCantBeAcceptedMessageReceivedUiUpdate(string inviterPlayerName, string errorMessage) { }
        protected override void InvitationDeclinedMessageReceivedUiUpdate(string invitedPlayerName) { }
        protected override void RoomsListMessageReceivedUiUpdate(List<GameRoomTransfer> roomsList) { }
        protected override void RoomPlayerInfosMessageReceivedUiUpdate(List<RoomPlayerInfo> roomPlayerInfos) { }
        protected override void RoomCantBeJoinedMessageReceivedUiUpdate(string errorMessage) { }

        protected override void GoToNextRoundMessageReceivedUiUpdate()
        {
            // No offset here: the next round starts right away, unlike the first one.
            DelayTopFoundMessage();
        }

        protected override void GameEndedMessageReceivedUiUpdate() { }

        protected override void StartGameMessageReceivedUiUpdate()
        {
            // The first round only begins after the start countdown, so its length is added. For
            // example, GameStartAfterSec = 5 gives baseOffsetMs = 5000.
            DelayTopFoundMessage(BoardPage.GameStartAfterSec * 1000);
        }

        /// <summary>
        /// Replacing the source without cancelling the old one leaves earlier timers bound to the
        /// old token, which only a round-end cancel stops.
        /// </summary>
        private void DelayTopFoundMessage(int baseOffsetMs = 0)
        {
            FindTopCancelToken = new();

            // A roll from 1 to 100 that comes out at 60 or less makes this round one where the top
            // is found.
            if (ThreadSafeRandom.GetInt(1, 100) <= 60)
            {
                int minTime = 5000;
                // Subtracting 1 keeps the find time inside the round. For example, RoundTime = 60
                // gives a find time between 5000 and 59999 ms, which fires 10000 to 64999 ms later
                // once the 5000 ms start offset is added.
                int maxTime = TimeSettings.RoundTime * 1000 - 1;
                int findTopTimeMs = ThreadSafeRandom.GetInt(minTime, maxTime);
                // The drawn time alone, without the offset, is passed to PlayerFoundTop as the
                // time taken to find the top.
                DelayTool.DelayUiThreadAction(baseOffsetMs+findTopTimeMs,
                    () => PlayerFoundTop(null, findTopTimeMs),FindTopCancelToken);
            }
            else
            {
                // The didn't-find report fires once the whole round time has passed, sending -1
                // instead of a find time.
                DelayTool.DelayUiThreadAction(baseOffsetMs + TimeSettings.RoundTime * 1000, () => TrySendPlayerDidntFindTop(null, -1), FindTopCancelToken);
            }
        }

        protected override void OnlineSettingsCantBeUpdatedMessageReceivedUiUpdate() { }
        protected override void TimeSettingsCantBeUpdatedMessageReceivedUiUpdate() { }
        protected override void GameSettingsCantBeUpdatedMessageReceivedUiUpdate() { }
        protected override void TeamCantBeJoinedMessageReceivedUiUpdate() { }
        protected override void PlayersStateMessageReceivedUiUpdate(SpectateUpdateType spectateUpdateType, bool switchedToNotReady, bool somePlayerStoppedPlay, bool somePlayerEndedGame, bool somePlayerSwitchedFromOrToSpec) { }

        protected override void TeamsUpdatedMessageReceivedUiUpdate() { }

        protected override void ConnectionToServerOkMessageReceivedUiUpdate() { }

        protected override void NewRoomPlayerAddedMessageReceivedUiUpdate(OnlinePlayer player) { }
        protected override void PlayerLeftRoomMessageReceivedUiUpdate(OnlinePlayer player, bool amINewRoomMaster) { }
        protected override void NotWhitelistedPlayerMessageReceivedUiUpdate(string errorMessage) { }

        protected override void AlreadyConnectedPlayerMessageReceivedUiUpdate(string playerId) { }
        protected override void PlayerConnectionKoMessageReceivedUiUpdate(string playerId) { }

        protected override void WrongBattleVersionMessageReceivedUiUpdate(string clientVersion, string serverVersion) { }

        protected override void PlayerEnteredInGameRoomUiUpdate(string gameRoomName) { }
        protected override void PlayerLeftGameRoomUiUpdate() { }

        protected override void AcceptSpectateMessageReceivedUiUpdate() { }
        protected override void SpecCurrentWordMessageReceivedUiUpdate(string playerId) { }
        protected override void SpecBestWordMessageReceivedUiUpdate(string playerId) { }
        protected override void SpecPenaltyTriggeredMessageReceivedUiUpdate(string playerId) { }
        protected override void TchatMessageReceivedUiUpdate(TchatMessage message) { }
        protected override void PersistentGamePlayersInfosMessageReceivedUiUpdate(string? forfeitedPlayerId) { }
        protected override void JoinBackupGameFailedMessageReceivedUiUpdate(string errorMessage) { }

        protected override void JoinBackupGameSuccessedMessageReceivedUiUpdate() { }

        protected override void BackupGameProblemMessageReceivedUiUpdate(string errorMessage) { }
        protected override void KeepAliveMessageReceived(Message message) { }
        protected override void NewGameStarting() { }
        protected override void GameRetrieved(Message message) { }
        protected override void ClientErrorWhileListeningMessagesUiUpdate() { }
        protected override void RoundEndedMessageReceived() 
        {
            // Cancelling stops a pending found or didn't-find report that hasn't fired yet, before
            // the simulated player reports ready for the next round.
            FindTopCancelToken!.Cancel();
            PlayerReadyForNextRound();
        }
        protected override void RoundEndedMessageReceivedUiUpdate(int currentRoundNum) { }
    }
}

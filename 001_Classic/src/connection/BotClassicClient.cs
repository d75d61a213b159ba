/*
 * Runs a computer-controlled player on top of the classic game client: most UI callbacks are left
 * empty, and the rest join or create the bot's room, mark it ready and play its rounds. The flow
 * runs from connection to room subscription, then to the rooms list, where a room is joined or
 * created, then to ready state, game start and StartBotRound. StartBotRound picks a word, a letter
 * switch or a skip and runs it after a simulated thinking delay. Every delayed step goes through
 * DelayAndStoreAction, which records it in DelayedGameActions under one of two cancellation
 * sources. Pausing cancels those sources and turns stored times into remaining times; resuming
 * reschedules the same entries.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Classic.connection.serverbackup;
using Classic.game;
using TalreLia.board;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

#endregion

namespace Classic.connection
{
    public class BotClassicClient : ClassicClient, IBotClient
    {
        /// <summary>
        /// Cancellation source for the timer that fires when the bot's own play time runs out. It
        /// stays null until StartExpireTimer first creates it, and every new expire timer gets a
        /// fresh instance.
        /// </summary>
        private CancellationTokenSource TimeBeforeExpireToken { get; set; }

        /// <summary>
        /// Cancellation source for all other delayed bot actions, such as playing a word or the
        /// first round after game start. It is created eagerly, so CancelTokens can use it without
        /// a null check.
        /// </summary>
        private CancellationTokenSource DelayActionToken { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// Pending delayed actions keyed by a small integer id. An entry is removed only when its
        /// delayed callback runs, so cancelled actions stay here and can be found again by
        /// PauseActions and DelayPausedActions.
        /// </summary>
        private ConcurrentDictionary<int, DelayGameAction> DelayedGameActions { get; } = new ConcurrentDictionary<int, DelayGameAction>();

        /// <summary>
        /// Tick time at which the current pause began, or null when the game is not paused.
        /// IsGameInPause is derived from this value.
        /// </summary>
        private long? RoundStartPauseTimeMs { get; set; }

        /// <summary>
        /// Set on the first rooms list received, so the bot joins or asks to create a room only
        /// once per client.
        /// </summary>
        private bool RoomCreationAsked { get; set; }
        
        /// <summary>
        /// Selects between the two bot kinds. It decides the server used (local or online), the
        /// room name and settings, the vocabulary and word levels, and whether the bot pauses on
        /// joining a running game.
        /// </summary>
        private bool IsTrainingBot { get; }

        /// <summary>
        /// The player id passed to the base client comes from the bot kind and level, so a later
        /// GetBotLevel(Id) or GetBotName(Id) call recovers them from that id.
        /// </summary>
        public BotClassicClient(int botLevel, bool isTrainingBot) : base(OnlineBotHelper.GetBotId(isTrainingBot, botLevel), true)
        {
            this.IsTrainingBot = isTrainingBot;
        }

        protected override void MatchIdMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void BackupDgErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void ModifyPlayerTimeReceivedUiUpdate(int msOffset)
        {
            // Nothing to do
        }

        protected override void StartingPlayerRetrieved(Message message)
        {
            // Nothing to do
        }

        protected override void HandleEndRoundContestStuffUiUpdate()
        {
            // Nothing to do
        }

        protected override void RoomJoined(IJoinClassicRoomPayload joinRoomPayload)
        {
            // The base join handling runs first, so the in-progress state checked below reflects
            // the joined room.
            base.RoomJoined(joinRoomPayload);

            if (this.IsTrainingBot && this.IsGameInProgressAndNotEnded)
            {
                // A training bot that joins a game already in progress pauses its timers. It waits
                // for the persistent players info message to resume, which then restarts its round
                // with the time already spent.
                this.TryPauseGame();
            }
        }

        protected override void StartGame(ClassicStartGamePayload startGamePayload)
        {
            // Clears any leftover pause so a new game never starts in the paused state, where
            // IsGameInPause would block the resume logic.
            this.RoundStartPauseTimeMs = null;
            base.StartGame(startGamePayload);
        }

        protected override void GameEndedReceived(GoToNextClassicRoundPayload gameEndedPayload,
            bool? wasTurnToPlay)
        {
            base.GameEndedReceived(gameEndedPayload, wasTurnToPlay);

            // Cancels pending delayed bot actions and the expire timer after the end of the game
            // has been processed, so no scheduled move fires on a finished game.
            this.CancelTokens();
        }

        protected override void GoToNextRoundReceived(GoToNextClassicRoundPayload goToNextRoundPayload,
            bool? wasTurnToPlay)
        {
            // Clears the pause marker before the next round begins, for the same reason as in
            // StartGame.
            this.RoundStartPauseTimeMs = null;
            base.GoToNextRoundReceived(goToNextRoundPayload, wasTurnToPlay);
        }

        protected override void TryIncreaseFreeGamesNum()
        {
            // Nothing to do
        }

        private bool IsGameInPause => this.RoundStartPauseTimeMs != null;

        /// <summary>
        /// The guard makes pausing idempotent. A second pause would overwrite the pause start and
        /// run PauseActions again, subtracting the current time a second time from values that are
        /// already remaining times.
        /// </summary>
        private void TryPauseGame()
        {
            if (!this.IsGameInPause)
            {
                // Records when the pause started; ResumeGame later uses it to shift the round
                // start time.
                this.RoundStartPauseTimeMs = TimeUtils.CurrentTickTimeMillis();
                this.PauseActions();
            }
        }

        private void ResumeGame()
        {
            // If no pause is recorded, RoundStartPauseTimeMs is null, so the subtraction yields
            // null and the round start time is then cleared too.
            var pausedTimeMs = TimeUtils.CurrentTickTimeMillis() - RoundStartPauseTimeMs;

            // Moves the round start forward by the pause length so elapsed-round computations
            // ignore the pause. Example: round started at tick 1000, pause began at 5000 and
            // resume is at 9000; the pause lasted 4000 ms and StartRoundTimeMs becomes 5000.
            this.StartRoundTimeMs = this.StartRoundTimeMs != null && pausedTimeMs != null
                ? this.StartRoundTimeMs + pausedTimeMs
                : null;

            pausedTimeMs = null;
            this.RoundStartPauseTimeMs = pausedTimeMs;

            // Runs after the pause marker is cleared, so the actions rescheduled here are in the
            // normal running state.
            this.DelayPausedActions();
        }

        /// <summary>
        /// Freezes pending actions by cancelling their delay sources and turning each stored
        /// absolute tick time into a remaining duration. Example: an action due at tick 12000,
        /// paused at tick 9000, keeps TimeMs = 3000.
        /// </summary>
        private void PauseActions()
        {
            foreach (var action in this.DelayedGameActions.Values)
            {
                if (action.IsForTimeExpire)
                {
                    // Cancelling inside the loop means a source is cancelled again for each action
                    // of the same kind. The dictionary entries are kept, since they are removed
                    // only when a callback actually runs.
                    this.TimeBeforeExpireToken?.Cancel();
                }
                else
                {
                    this.DelayActionToken?.Cancel();
                }

                // After this line TimeMs holds milliseconds left, not an absolute time.
                // DelayPausedActions relies on that, and it is why TryPauseGame must not call this
                // twice.
                action.TimeMs -= TimeUtils.CurrentTickTimeMillis();
            }
        }

        /// <summary>
        /// Reschedules every paused action with its remaining time. Each kind gets exactly one new
        /// cancellation source, created before its first action is rescheduled, because
        /// DelayAndStoreAction reads the source at call time.
        /// </summary>
        private void DelayPausedActions()
        {
            var hasCreatedTimeBeforeExpireToken = false;
            var hasCreatedDelayToken = false;

            foreach (var kvp in this.DelayedGameActions)
            {
                var action = kvp.Value;

                if (action.IsForTimeExpire)
                {
                    if (!hasCreatedTimeBeforeExpireToken)
                    {
                        hasCreatedTimeBeforeExpireToken = true;
                        // A fresh source is needed because the old one was cancelled in
                        // PauseActions; a cancelled source would stop the new delays as well.
                        this.TimeBeforeExpireToken = new CancellationTokenSource();
                    }
                }
                else
                {
                    if (!hasCreatedDelayToken)
                    {
                        hasCreatedDelayToken = true;
                        this.DelayActionToken = new CancellationTokenSource();
                    }
                }

                // The existing key is passed, so DelayAndStoreAction updates that entry's TimeMs
                // back to an absolute tick time instead of adding a new one. Negative remaining
                // times become 0, so overdue actions run at once. Example: 3000 ms left and resume
                // at tick 20000 gives a stored TimeMs of 23000.
                this.DelayAndStoreAction(Math.Max(0, (int) action.TimeMs), action.Action, action.IsForTimeExpire, kvp.Key);
            }
        }

        protected override void StartPlayerCountdown(string playerId)
        {
            // Nothing to do
        }

        protected override void RoomCreationFailedMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void OnlineSettingsMessageReceivedUiUpdate(bool nowPlayInTeam)
        {
            // Nothing to do
        }

        protected override void TimeSettingsAndChronoMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void GameSettingsMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void InvitationReceivedMessageReceivedUiUpdate(OnlinePlayer inviterPlayer)
        {
            // Nothing to do
        }

        protected override void RemindToPlayDgMessageReceivedUiUpdate(int matchId, string opponentName,
            bool isMyTurn)
        {
            // Nothing to do
        }

        protected override void CanMakeOpponentAbandonDgMessageReceivedUiUpdate(int matchId, string opponentName,
            bool isMyTurn)
        {
            // Nothing to do
        }

        protected override void InvitationDgReceivedMessageReceivedUiUpdate(int matchId, OnlinePlayer inviterPlayer,
            GlobalGameSettings settings)
        {
            // Nothing to do
        }

        protected override void InvitationSentConfirmationMessageReceivedUiUpdate(string invitedPlayerName)
        {
            // Nothing to do
        }

        protected override void InvitationFailedMessageReceivedUiUpdate(string invitedPlayerName,
            string errorMessage)
        {
            // Nothing to do
        }

        protected override void InvitationCantBeAcceptedMessageReceivedUiUpdate(string inviterPlayerName,
            string errorMessage)
        {
            // Nothing to do
        }

        protected override void InvitationDgDeclinedMessageReceivedUiUpdate(bool isInMatch, string opponentPlayerName,
            bool toInviter)
        {
            // Nothing to do
        }

        protected override void InvitationDgAcceptedMessageReceivedUiUpdate(bool isInMatch, int matchId,
            bool didIAccept, string opponentName)
        {
            // Nothing to do
        }

        protected override void UpdateOutOfRoomNextRoundMessageReceivedUiUpdate(int matchId,
            bool isWaitingForMyAcceptation, string opponentName, GameResultType? gameResult, bool forfeit)
        {
            // Nothing to do
        }

        protected override void InvitationDeclinedMessageReceivedUiUpdate(string invitedPlayerName)
        {
            // Nothing to do
        }

        protected override void RoomPlayerInfosMessageReceivedUiUpdate(
            List<RoomPlayerInfo<ClassicOnlinePlayer>> roomPlayerInfos)
        {
            // Nothing to do
        }

        protected override void RoomCantBeJoinedMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void GoToNextRoundMessageReceivedUiUpdate(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
        {
            // If an abandon attempt is pending, the bot tries to abandon rather than play the next
            // round.
            if (this.PlayerAbandonTryInfo != null)
            {
                this.TryAbandonGameDelayed();
            }
            else
            {
                if (this.IsMyTurnToPlay)
                {
                    // Only the player whose turn it is schedules a move; the other bots wait for
                    // their own turn message.
                    this.StartBotRound();
                }
            }
        }

        protected override void GameEndedMessageReceivedUiUpdate(bool? wasMyTurnToPlay, int currentPlayedRoundNum)
        {
            // Nothing to do
        }

        protected override void DrawnLettersReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void StartGameMessageReceivedUiUpdate()
        {
            if (this.IsMyTurnToPlay)
            {
                // Waits for the same start delay the board page uses before the first move.
                // Example: a start delay of 3 seconds schedules StartBotRound 3000 ms later.
                var delay = BoardPage.GameStartAfterSec * 1000;

                this.DelayAndStoreAction(delay, () => this.StartBotRound(), false);
            }
        }

        /// <summary>
        /// Schedules an action after timeMs and records it so pause and resume can find it. An id
        /// of 0 asks for a new id; a non-zero id reuses an existing entry, which DelayPausedActions
        /// uses when rescheduling.
        /// </summary>
        private void DelayAndStoreAction(int timeMs, Action action, bool isForTimeExpire, int id = 0)
        {
            // Draws random ids in the 1 to 1000 range until one is not already in the dictionary,
            // so new actions never overwrite pending ones.
            while (id == 0)
            {
                // Generate a random ID
                id = ThreadSafeRandom.GetInt(1, 1000);

                // If already used, reset to 0 to generate another one on next while loop iteration
                if (this.DelayedGameActions.ContainsKey(id))
                {
                    id = 0;
                }
            }

            // The source is captured now, so any replacement of the token field must happen before
            // this call for the new action to use it. StartExpireTimer and DelayPausedActions both
            // follow that order.
            var cancellationTokenSource = isForTimeExpire ? this.TimeBeforeExpireToken : this.DelayActionToken;

            // Stored as an absolute tick time; PauseActions later turns it into a remaining time
            // by subtracting the pause moment.
            var gameActionTimeMs = TimeUtils.CurrentTickTimeMillis() + timeMs;

            if (this.DelayedGameActions.ContainsKey(id))
            {
                // Keeps the original Action and kind, and only refreshes when it is due.
                this.DelayedGameActions[id].TimeMs = gameActionTimeMs;
            }
            else
            {
                if (!this.DelayedGameActions.TryAdd(id, new DelayGameAction(gameActionTimeMs, action, isForTimeExpire)))
                {
                    Logger.Log("GameAction was not added to DelayedGameActions");
                }
            }

            DelayTool.DelayAction(timeMs, () =>
            {
                // The entry is removed just before the action runs, so an action that runs is
                // never rescheduled by a later pause.
                if (!this.DelayedGameActions.TryRemove(id, out _))
                {
                    Logger.Log("GameAction was not removed from DelayedGameActions");
                }

                action();
            }, cancellationTokenSource);
        }

        protected override void UiThreadPlayerLeftRoom(OnlinePlayer player, bool amINewRoomMaster,
            bool startWaitingReconnection)
        {
            // The bot only reacts when the server asks it to wait for a reconnection. It starts
            // the countdown, and ReconnectionTimeEnded ends the game if the countdown runs out.
            if (startWaitingReconnection)
            {
                Logger.Log($"Start waiting for player reconnection...");
                this.StartWaitReconnectionTimeCountdown(player);
            }
        }

        protected override void ResetGame()
        {
            base.ResetGame();

            this.RoundStartPauseTimeMs = null;
            // The dictionary is cleared before the tokens are cancelled, so no cancelled action
            // from the old game can be rescheduled by a later resume.
            this.DelayedGameActions.Clear();
            this.CancelTokens();
        }

        /// <summary>
        /// Ends all pending delays. Only DelayActionToken is replaced here; TimeBeforeExpireToken
        /// may still be null and is replaced by the next StartExpireTimer call.
        /// </summary>
        private void CancelTokens()
        {
            this.DelayActionToken.Cancel();
            // A new source is required at once, because later scheduling (game start, next round)
            // reads this field directly without creating one.
            this.DelayActionToken = new CancellationTokenSource();

            this.TimeBeforeExpireToken?.Cancel();
        }

        /// <summary>
        /// Plans one bot turn. spentRoundTimeMs is -1 for a normal start; a resumed training game
        /// passes the time already used in the round so the simulated thinking time is shortened.
        /// </summary>
        private void StartBotRound(int spentRoundTimeMs = -1)
        {
            // When a player has no letters left, the bot only waits ContestTimeMs and then skips,
            // reporting that same duration as spent.
            if (this.SomePlayerHasNoMoreLetters)
            {
                this.DelayAndStoreAction(ContestTimeMs, () => this.SkipBotRound(ContestTimeMs), false);
                return;
            }

            if (this.HasMyTimeExpired)
            {
                // With no time left, the bot goes straight to the expiry handling with 0 ms spent.
                // That triggers the additional minute when possible and otherwise skips the round.
                this.BotTimeExpired(0);
                return;
            }

            // Drawn once so the same random total is used for the expiry checks, the reported
            // spent time and the delay.
            var totalRoundTime = this.ComputeBotRoundTimeMs;

            var emulatedBotRoundTime = totalRoundTime;

            if (spentRoundTimeMs != -1)
            {
                // Example: a total of 20000 ms with 18000 already spent leaves 2000 ms; with 21000
                // spent the result would be -1000 and is raised to 500.
                emulatedBotRoundTime -= spentRoundTimeMs;
                emulatedBotRoundTime = Math.Max(emulatedBotRoundTime, 500); // Minimum 500ms like IsTooShortRoundTime
            }

            var botLeftTimeMs = LeftTimeMsForPlayer(PlayerId);

            // If the planned round is longer than the bot's remaining time, an expire timer is
            // armed. It asks for a restart only when the overrun exceeds one minute, where one
            // additional minute would not be enough. Example: 10000 ms left and a 25000 ms total
            // give an overrun of 15000 and no restart; a 80000 ms total gives 70000 and a restart.
            if (totalRoundTime > botLeftTimeMs)
            {
                var withAdditionalMinute = this.CanTriggerAdditionalMinute &&
                                           totalRoundTime - botLeftTimeMs > TimeTool.MinToMs(1);

                this.StartExpireTimer(withAdditionalMinute);
            }

            // The move is scheduled only if it fits into the remaining time plus a possible
            // additional minute. Otherwise only the expire timer runs and the round ends by
            // expiry. Example: 10000 ms left, additional minute available and a total of 80000 ms:
            // 80000 > 70000, so no move is scheduled.
            if (totalRoundTime <=
                botLeftTimeMs + (this.CanTriggerAdditionalMinute ? TimeTool.MinToMs(1) : 0))
            {
                // Can find word with available + potential additional left time

                NewWord word = this.FindBestWord();

                Action action;

                if (word == null)
                {
                    // No word found
                    if (this.CanSwitchLetters(this.GameSettings) == null)
                    {
                        action = () => this.SwitchBotLetters(this.CurrentPersonalHandLetters.GetEnumerableLetters,
                            totalRoundTime);
                    }
                    else
                    {
                        action = () => this.SkipBotRound(totalRoundTime);
                    }
                }
                else
                {
                    // Word found
                    action = () => this.ValidateBotWord(word, totalRoundTime);
                }

                // In instant-play games the move fires after a fixed 2001 ms regardless of the
                // computed time; the reported spent time stays totalRoundTime.
                var delay = this.IsInstantPlay ? BotClassicClient.InstantPlayTimeMs : emulatedBotRoundTime;
                this.DelayAndStoreAction(delay, action, false);
            }
        }

        /// <summary>
        /// Each bot move helper first closes the bot's own round with the spent time, then sends
        /// the move with that same time.
        /// </summary>
        private void SkipBotRound(int spentTimeMs)
        {
            this.EndMyRound(spentTimeMs);
            this.SkipRound(spentTimeMs, false);
        }

        private void SwitchBotLetters(IEnumerable<char> lettersToSwitch, int spentTimeMs)
        {
            this.EndMyRound(spentTimeMs);
            this.SwitchLetters(lettersToSwitch, spentTimeMs);
        }

        private void ValidateBotWord(NewWord word, int spentTimeMs)
        {
            this.EndMyRound(spentTimeMs);
            this.ValidateWord(word, spentTimeMs, null);
        }

        private int ComputeBotRoundTimeMs
        {
            get
            {
                // The cast applies to the result of Math.Min before multiplying, so fractions are
                // dropped. Example: a PlayerTime of 600 gives 30, so 30000; a PlayerTime of 250
                // gives 12.5, so 12000; 2000 or more is capped at 60000.
                var averageRoundTimeSec = (int) Math.Min(60.0, this.TimeSettings.PlayerTime / 20.0) * 1000;
                // The random delay starts at one third of the average, so a 30000 average gives a
                // value drawn from about 10000 to 30000, plus 1 ms.
                var delay = ThreadSafeRandom.GetInt((int) (averageRoundTimeSec / 3.0), (int) averageRoundTimeSec) +
                            1;

                return delay;
            }
        }

        private static int InstantPlayTimeMs => 2001;

        protected override void OnlineSettingsCantBeUpdatedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void TimeSettingsCantBeUpdatedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void GameSettingsCantBeUpdatedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void TeamCantBeJoinedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void PlayersStateMessageReceivedUiUpdate(SpectateUpdateType spectateUpdateType,
            bool switchedToNotReady, bool somePlayerStoppedPlay, bool somePlayerEndedGame,
            bool somePlayerSwitchedFromOrToSpec)
        {
            // Ready state is managed only between games. During a game, state messages leave the
            // bot's readiness alone.
            if (!this.IsGameInProgress)
            {
                var otherNotSpectatingPlayers = this.GameRoomPlayers
                    .Where(player => !player.Value.IsSpectating && !player.Key.Equals(this.PlayerId))
                    .Select(player => player.Value)
                    .ToList();

                // With no other active player in the room the bot signals not ready, so it never
                // starts a game alone.
                if (otherNotSpectatingPlayers.Any())
                {
                    var areOtherPlayersAllReady =
                        otherNotSpectatingPlayers.All(player => player.State == PlayerState.READY_TO_PLAY);

                    if (areOtherPlayersAllReady)
                    {
                        // Sends ready only from NOT_READY, so repeated state messages do not
                        // resend it.
                        if (this.GameRoomPlayers[this.PlayerId].State == PlayerState.NOT_READY)
                        {
                            this.SendReadyToStartGame(null);
                        }
                    }
                    else
                    {
                        // If any other active player is not ready, the bot withdraws its own
                        // readiness.
                        this.TrySendNotReadyToStartGame();
                    }
                }
                else
                {
                    this.TrySendNotReadyToStartGame();
                }
            }
        }

        protected override void TeamsUpdatedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void NotWhitelistedPlayerMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void AlreadyConnectedPlayerMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void PlayerConnectionKoMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void WrongOnlineVersionMessageReceivedUiUpdate(string clientVersion, string serverVersion)
        {
            // Nothing to do
        }

        protected override void ConnectionToServerOkMessageReceivedUiUpdate(string liveMatchInProgressRoomId,
            bool isRennetoServerInMaintenance, string infoMessage)
        {
            // Subscribing causes the rooms list to arrive, which is where the bot picks or creates
            // its room.
            this.SubscribeToRoomsListUpdate();
        }

        protected override void RoomsListMessageReceivedUiUpdate(List<GameRoomTransfer> roomsList)
        {
            // Both checks make this run once. The flag is set and the subscription dropped before
            // acting, so later list updates are ignored.
            if (!this.IsInRoom && !this.RoomCreationAsked)
            {
                this.RoomCreationAsked = true;
                this.UnsubscribeFromRoomsListUpdate();

                var botLevel = OnlineBotHelper.GetBotLevel(Id);
                var botRoomName = OnlineBotHelper.GetBotRoomName(this.IsTrainingBot, botLevel);

                // Matching is by exact room name; FirstOrDefault gives null when no room has the
                // bot's name, which leads to creating one.
                var roomIdToJoin = roomsList
                    .Where(roomTransfer => roomTransfer.Name.Equals(botRoomName))
                    .Select(roomTransfer => roomTransfer.Id)
                    .FirstOrDefault();

                if (roomIdToJoin != null)
                {
                    // Joins after 500 ms with no cancellation source, so CancelTokens does not
                    // affect this join.
                    DelayTool.DelayAction(500, () => this.TryJoinRoom(roomIdToJoin, false), null);
                }
                else
                {
                    this.AskCreateBotRoom(botLevel, botRoomName);
                }
            }
        }

        /// <summary>
        /// Handles the bot's time running out. It prefers triggering the additional minute and, if
        /// asked, re-arms the timer for the new remaining time. Contest time is not expected here.
        /// Otherwise it closes the round.
        /// </summary>
        private void BotTimeExpired(int spentTimeMs, bool restartExpireTimer = false)
        {
            if (this.CanTriggerAdditionalMinute)
            {
                this.TriggerAdditionalMinute();

                if (restartExpireTimer)
                {
                    this.StartExpireTimer();
                }
            }
            else if (this.IsContestTime)
            {
                AssertTool.ShouldNotBeCalled();
            }
            else
            {
                this.EndMyRound(spentTimeMs);

                // A non-zero spent time comes from the expire timer and is reported as a time
                // expiry. A zero comes from StartBotRound finding no time left and is sent as a
                // skip.
                if (spentTimeMs != 0)
                {
                    this.TimeExpired();
                }
                else
                {
                    this.SkipRound(0, false);
                }
            }
        }

        /// <summary>
        /// The timer length is the bot's remaining time read at call time. After an additional
        /// minute, a re-armed timer therefore covers the newly granted time.
        /// </summary>
        private void StartExpireTimer(bool restartExpireTimer = false)
        {
            var timeMsBeforeExpire = this.LeftTimeMsForPlayer(PlayerId);

            // A new source is created before scheduling because DelayAndStoreAction captures the
            // field, and the previous source may already be cancelled.
            this.TimeBeforeExpireToken = new CancellationTokenSource();

            this.DelayAndStoreAction(timeMsBeforeExpire, () =>
                this.BotTimeExpired(timeMsBeforeExpire, restartExpireTimer), true);
        }

        /// <summary>
        /// Room time and game settings both come from the bot kind and level. The room is requested
        /// with an empty player list and the stored online bot settings.
        /// </summary>
        private void AskCreateBotRoom(int botLevel, string botRoomName)
        {
            var botClassicTimeSettings =
                ClassicTimeSettings.BuildBotValue(IsTrainingBot, botLevel);
            var botGameSettings = this.GameSettings.BuildBotValue(IsTrainingBot, botLevel);

            this.AskCreateRoom(botRoomName, botGameSettings, false, botClassicTimeSettings,
                ChronoOptions.BuildDefaultFromTimeSettings(botClassicTimeSettings), Constants.DefaultUsedOdsVersion,
                VocLevel.ADULT, ClassicSettings.StoredOnlineBotClassicSettings, new List<ClassicOnlinePlayer>(),
                botLevel, false);
        }

        protected override void NewRoomPlayerAddedMessageReceivedUiUpdate(OnlinePlayer player)
        {
            // Nothing to do
        }

        protected override void HandleStartWaitingReconnection()
        {
            base.HandleStartWaitingReconnection();

            // While waiting for a disconnected player, the bot freezes its pending moves and
            // timers. The persistent players info handler resumes them once nobody is
            // disconnected.
            this.TryPauseGame();
        }

        protected override void PlayerEnteredInGameRoomUiUpdate(string gameRoomName, bool movedToCloneRoom = false)
        {
            // Nothing to do
        }

        protected override void PlayerLeftGameRoomUiUpdate()
        {
            // Nothing to do
        }

        protected override void AcceptSpectateMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void SpecCurrentWordMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void SpecBestWordMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void SpecPenaltyTriggeredMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void TchatMessageReceivedUiUpdate(TchatMessage message)
        {
            // Replies with a fixed chat message that includes the sender's first name, but only
            // when the bot's name and the received text both match exactly.
            if (OnlineBotHelper.GetBotName(Id).Equals("HAL") && message.Message.Equals("Laisse-moi gagner."))
            {
                this.TryBroadcastTchatMessage("Je suis désolé " + message.Sender.FirstName +
                                              ", je crains de ne pas pouvoir faire ça.");
            }
        }

        protected override void TchatBackupReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void PersistentGamePlayersInfosMessageReceivedUiUpdate(string forfeitedPlayerId,
            bool resetScores)
        {
            // Resumes only when a game is running, a pause is recorded and no player is still
            // disconnected; otherwise the pause continues.
            if (this.IsGameInProgress && this.IsGameInPause && !this.AreThereDisconnectedPlayers)
            {
                this.ResumeGame();

                if (this.IsTrainingBot)
                {
                    if (this.IsMyTurnToPlay)
                    {
                        // Only the training bot restarts its round here, using the spent time
                        // stored in the local server backup. The online bot relies on the actions
                        // rescheduled by ResumeGame.
                        var spentRoundTimeMs = LocalServerBackup.GetSpentRoundTime(Id);
                        this.StartBotRound(spentRoundTimeMs);
                    }
                }
            }
        }

        protected override void JoinBackupGameFailedMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void JoinBackupGameSuccessedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void BackupGameErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void AcceptDgErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void StartGameProblemMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void MaintenanceStateChangeMessageReceivedUiUpdate(bool isRennetoServerInMaintenance)
        {
            // Nothing to do
        }

        protected override void ServerUpdateMessageReceivedUiUpdate(int timeDelayMs)
        {
            // Nothing to do
        }

        protected override void KeepAliveMessageReceived(Message message)
        {
            // The bot is not expected to receive keep-alive messages; the assertion flags any
            // call.
            AssertTool.ShouldNotBeCalled();
        }

        protected override void NewGameStartingUiUpdate()
        {
            // Nothing to do
        }

        protected override void PlayersListResponseMessageReceivedUiUpdate(IEnumerable<SimpleEloPlayer> players)
        {
            // Nothing to do
        }

        protected override void RoomErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void ReconnectionTimeUpdated(int leftSeconds)
        {
            // Nothing to do
        }

        /// <summary>
        /// Ends the game after the reconnection wait with no points subtracted.
        /// </summary>
        protected override void ReconnectionTimeEnded(OnlinePlayer player)
        {
            const int numberOfPointsToSubtract = 0;

            Logger.Log("Reconnection time ended");

            this.ForceEndGameAfterDisconnection(numberOfPointsToSubtract);
        }

        protected override void UpdateDgMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void EloUpdatedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void CanBeDgOpponentMessageReceivedUiUpdate(ClassicOnlinePlayer player)
        {
            // Nothing to do
        }

        protected override void StartingPlayerMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void StartingPlayerCantBeUpdatedMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void ClientErrorWhileListeningMessagesUiUpdate()
        {
            // Nothing to do
        }

        protected override void RoundEndedMessageReceivedUiUpdate(int currentRoundNum)
        {
            // Nothing to do
        }

        protected override void CancelPreviousRoundMessageReceivedUiUpdate(
            ClassicRoundResult cancelledRoundResult)
        {
            // Nothing to do
        }

        protected override void TrySendReadyForNextRoundMessage()
        {
            // The bot has no UI step to confirm the next round, so the flag is set here before the
            // base call sends the ready message.
            this.UiReadyForNextRound = true;
            base.TrySendReadyForNextRoundMessage();
        }

        protected override IServer LocalDstServer
        {
            get
            {
                // A training bot talks to the local server and any other bot to the online server.
                if (!this.IsTrainingBot)
                {
                    return BasePage.Connector.OnlineServer;
                }

                return BasePage.Connector.LocalServer;
            }
        }

        protected override void ContestResultMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void AdditionalMinuteInfoMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void AskNewGameMessageReceivedUiUpdate(string playerId)
        {
            // Requests for a new game are always accepted.
            this.AcceptNewGame();
        }

        protected override void DeclineNewGameMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void AskCancelGameMessageReceivedUiUpdate(string opponentName)
        {
            // Requests to cancel the game are always accepted.
            this.AcceptCancelGame();
        }

        protected override void AskCancelDgMessageReceivedUiUpdate(bool isInMatch, int matchId,
            string opponentName)
        {
            // Nothing to do
        }

        protected override void DgCanceledMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void DeclineCancelGameMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void DeclineCancelDgMessageReceivedUiUpdate(bool isInMatch, string playerId)
        {
            // Nothing to do
        }

        protected override void AskAdjournGameMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void DeclineAdjournGameMessageReceivedUiUpdate(string playerId)
        {
            // Nothing to do
        }

        protected override void AdjournGameMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void PlayersRankingMessageReceivedUiUpdate(List<PlayerRank> playerRanks,
            bool isTopRanking, string askerPlayerId, string errorMessage)
        {
            // Nothing to do
        }

        protected override void PlayersRankingErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void ChooseDgOpponentErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void MatchmakingGameTypesFoundMessageReceivedUiUpdate(
            IEnumerable<MatchmakingGameSettings> gamesSettings)
        {
            // Nothing to do
        }

        protected override void NoMatchmakingGameTypeFoundMessageReceivedUiUpdate(MatchmakingGameType gameType)
        {
            // Nothing to do
        }

        protected override void MatchmakingGameFindingErrorMessageReceivedUiUpdate(string errorMessage)
        {
            // Nothing to do
        }

        protected override void MatchmakingGameFoundMessageReceivedUiUpdate(int matchId)
        {
            // Nothing to do
        }

        protected override void NewGameStartsSoonMessageReceivedUiUpdate()
        {
            // Nothing to do
        }

        protected override void PauseGameMessageReceivedUiUpdate()
        {
            // A server pause message pauses through the same guarded path as a disconnection, so a
            // second pause has no effect.
            this.TryPauseGame();
        }

        protected override void ResumeGameMessageReceivedUiUpdate()
        {
            if (this.IsGameInPause)
            {
                this.ResumeGame();
            }
        }

        protected override void EndContestTimeIfTimeExpired()
        {
            // Nothing to do
        }

        /// <summary>
        /// Searches the bot's move. It rebuilds a board from the recorded rounds, finds candidate
        /// moves for the current hand and lets the bot's word level and score situation shape the
        /// sorting. It then picks one word from the resulting list. Any exception is logged and
        /// yields null, which StartBotRound handles as no word found.
        /// </summary>
        private NewWord FindBestWord()
        {
            try
            {
                var startTimeMs = TimeUtils.CurrentTickTimeMillis();

                var lBoard = new Board();

                var botLevel = OnlineBotHelper.GetBotLevel(Id);
                var bonusTrigger = OnlineBotHelper.GetBotVocLevel(IsTrainingBot, botLevel);

                // Only validated words that were not rightly contested are replayed, so the local
                // board matches the accepted game state.
                foreach (var item in this.RoundsResults.Values)
                {
                    if (item.HasWordBeenValidated && !item.HasBeenRightlyContested)
                    {
                        lBoard.AddClassicWord(item.BuildNewWord, new HandLetters(item.HandLetters),
                            this.OdsNum, null, bonusTrigger);
                    }
                }

                // A copy of the hand is used for the search, leaving CurrentPersonalHandLetters
                // unchanged.
                var playerHand = new HandLetters(this.CurrentPersonalHandLetters);
                var handPull = BaseLettersPull.GetLettersPull(lBoard, playerHand);
                var handTable = playerHand.NewHandTable;

                var solutions = FindWordsHelper.FindBestMoves(BasePage.PlatformDependant, null, lBoard, handTable,
                    this.GameSettings,
                    false, this.OdsNum, bonusTrigger, -1);

                if (solutions.Empty)
                {
                    Logger.Log("Aucune solution trouvée avec ces lettres");
                    return null;
                }

                var botWordLevel = OnlineBotHelper.GetBotWordLevel(IsTrainingBot, botLevel);
                var botIsLeadingByFar = this.IsBotLeadingByFar;

                var result = solutions.SortSolutions(false, LettersPullMode.NO_RULE, this.IsJokerGame, lBoard,
                    playerHand, handPull, null, this.OdsNum, bonusTrigger, bonusTrigger, botWordLevel,
                    botIsLeadingByFar);

                if (result != null)
                {
                    Logger.Log($"{result.Tag} / {result.FirstLogParam} / {result.SecondLogParam}");
                    return null;
                }

                var isoWords = solutions.GetIsoWords();
                NewWord wordToPlay;

                // The choice depends on the score gap to the other players: last entry when far
                // ahead, first when far behind, otherwise the middle one.
                if (this.IsBotLeadingByFar)
                {
                    wordToPlay = isoWords.Last();
                }
                else if (this.IsBotLeadedByFar)
                {
                    wordToPlay = isoWords.First();
                }
                else
                {
                    // Picks the middle entry, the lower one for even counts. Example: 5 words give
                    // Ceiling(2.5) - 1 = 2, the third; 4 words give 1, the second; 1 word gives 0.
                    var middleIndex = (int) Math.Ceiling(isoWords.Count * 0.5) - 1;
                    wordToPlay = isoWords[middleIndex];
                }

                var wordWithReplacedJokers = wordToPlay;

                // The joker replacement is applied to a copy, which is the word returned, so
                // wordToPlay itself is left untouched.
                if (this.IsJokerGame)
                {
                    wordWithReplacedJokers = new NewWord(wordToPlay);
                    wordWithReplacedJokers.TryReplaceJokerLetter(lBoard, playerHand);
                }

                // Logs the time spent searching, measured from the start of this method.
                Logger.Log($"SEARCH TIME: {TimeUtils.CurrentTickTimeMillis() - startTimeMs} ms");

                return wordWithReplacedJokers;
            }
            catch (Exception e)
            {
                Logger.Log("Error while searching words: " + e);
            }

            return null;
        }

        /// <summary>
        /// True when every other player is at least 40 points behind; the bot's own entry is
        /// skipped. With no other players it is true. Example: bot 150, others 100 and 120: 150
        /// &gt;= 160 fails, so false.
        /// </summary>
        private bool IsBotLeadingByFar =>
            this.PersistentGamePlayersInfos.Values.All(playerInfo =>
                playerInfo.Id == this.Id || this.GetMyScore >= this.GetScore(playerInfo.Id) + 40f);

        /// <summary>
        /// True when any other player is at least 40 points ahead. Example: bot 150, others 100 and
        /// 120: neither 150 &lt;= 60 nor 150 &lt;= 80 holds, so false and the middle word is
        /// chosen.
        /// </summary>
        private bool IsBotLeadedByFar =>
            this.PersistentGamePlayersInfos.Values.Any(playerInfo =>
                playerInfo.Id != this.Id && this.GetMyScore <= this.GetScore(playerInfo.Id) - 40f);

        public void Destroy()
        {
            // Cancels pending delayed actions and the expire timer so none fires after the bot is
            // dropped.
            this.CancelTokens();
        }

        /// <summary>
        /// One pending delayed action. TimeMs holds the absolute tick time when the action is due
        /// while it is scheduled, and the milliseconds left while the game is paused.
        /// </summary>
        private class DelayGameAction
        {
            public DelayGameAction(long timeMs, Action action, bool isForTimeExpire)
            {
                this.TimeMs = timeMs;
                this.Action = action;
                this.IsForTimeExpire = isForTimeExpire;
            }

            public long TimeMs { get; set; }

            public Action Action { get; }

            public bool IsForTimeExpire { get; }
        }
    }
}

/*
 * Runs a two-player delayed classic game room on the server. It builds on the base classic room
 * and turns off the round clock, pausing, contests and several backups. At creation only the
 * creator is a persistent player. RefreshPersistentGamePlayersInfos then adds either a matchmaking
 * placeholder keyed "virtual_mm" or the invited player, and ShufflePlayersOrder moves that second
 * player to the end of the order. When a real opponent joins a matchmaking game,
 * HandleInProgressGameJoiningPlayer swaps the placeholder's persistent info, hand letters and
 * order slot for the real id. After each round, absent online players get a DG update message and
 * players get push notifications; cancel requests and declines are saved through queued server
 * backup callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection.serverbackup;
using Classic.game;
using TalreLia.board;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection
{
    /// <summary>
    /// Room for a delayed game between two persistent players; score comparison and notifications
    /// assume exactly two slots in PlayersOrder.
    /// </summary>
    public class ClassicDgGameRoom : ClassicBaseGameRoom<MatchDgSettingsBackupJson, ClassicDgSettings>
    {
        /// <summary>
        /// Index in PlayersOrder of the player who asked to cancel, or -1 when no request is
        /// pending. AskCancelGame sets it, AcceptCancelGame and DeclineCancelGame reset it, a
        /// backup load restores it, and the join payload sends it to clients.
        /// </summary>
        private int PlayerAskingForCancelIndex { get; set; } = -1;

        /// <summary>
        /// Only the first element of playersToInvite is kept. A null or empty sequence leaves
        /// PlayerToInvite null, which RefreshPersistentGamePlayersInfos only accepts for a
        /// matchmaking game.
        /// </summary>
        public ClassicDgGameRoom(string roomId, GameSettings gameSettings, bool isJokerGame, int odsNum, ClassicDgSettings settings, IEnumerable<ClassicOnlinePlayer> playersToInvite = null) : base(roomId, null, gameSettings, isJokerGame, odsNum, null, null, settings, false)
        {
            if (playersToInvite != null && playersToInvite.Any())
            {
                PlayerToInvite = playersToInvite.First();
            }
        }

        /// <summary>
        /// Always true here, so the delayed-game check in HandleInProgressGameJoiningPlayer always
        /// passes and CancelGame always takes its delayed branch.
        /// </summary>
        public override bool IsDelayedGame => true;
        private bool IsMatchmakingGame => Settings.IsMatchmaking;
        /// <summary>
        /// Set when an invitation match is created and cleared by DgGameAccepted. While it is true,
        /// BroadcastNextRoundDgInfoAndNotification sends no push notifications.
        /// </summary>
        private bool IsWaitingForOpponentAccept { get; set; }
        /// <summary>
        /// Holds the invited player until ShufflePlayersOrder has placed them; null for matchmaking
        /// games.
        /// </summary>
        private ClassicOnlinePlayer PlayerToInvite { get; set; }

        protected override TalreLia.connection.clientserver.MessageType GetSettingsMessageType()
        {
            return TalreLia.connection.clientserver.MessageType.CLASSIC_DG_SETTINGS;
        }

        protected override Pair<bool, JoiningRoomPlayerState> HandleInProgressGameJoiningPlayer(IServer server, ClassicOnlinePlayer player, JoiningRoomPlayerState joiningRoomPlayerState)
        {
            Logger.TryLogLockInfo(RoomId + " PersistentGamePlayersInfos 1", true);
            // The lock makes the placeholder check and the swap one step for any other code that
            // locks the same dictionary, so after one joiner takes the slot IsMissingOpponent is
            // false for the next.
            lock (PersistentGamePlayersInfos)
            {
                Logger.TryLogLockInfo(RoomId + " PersistentGamePlayersInfos 1", false);
                // Reconnecting players skip the swap; only a new joiner of a matchmaking game that
                // still has its placeholder replaces it.
                if (IsDelayedGame && IsMatchmakingGame && IsMissingOpponent && joiningRoomPlayerState != JoiningRoomPlayerState.RECONNECTED)
                {
                    // The release is logged before throwing because the throw skips the release
                    // log after the lock block.
                    if (!PersistentGamePlayersInfos.TryRemove("virtual_mm", out _))
                    {
                        Logger.TryLogLockInfo(RoomId + " PersistentGamePlayersInfos 1-2", Logger.LockState.RELEASE);
                        throw new Exception("Player was not removed from PersistentGamePlayersInfos");
                    }
                    // The real player's info is added before the other collections are rekeyed, so
                    // the persistent info, hand letters and order all name the new id when the
                    // base handler runs.
                    AddPersistentPlayerInfo(player);
                    RefreshVirtualPlayerInfo(player.Id);
                }
            }
            Logger.TryLogLockInfo(RoomId + " PersistentGamePlayersInfos 1-1", Logger.LockState.RELEASE);

            // The base handler runs outside the lock and sees the real opponent already in place.
            return base.HandleInProgressGameJoiningPlayer(server, player, joiningRoomPlayerState);
        }

        protected override void TryPauseGame(long currentTickTimeMs)
        {
            // Do nothing, game is not paused when waiting for reconnection:
            // the opponent player has as much time as necessary
        }

        protected override void ResumeGame(long currentTickTimeMs)
        {
            // Do nothing, game is not paused when waiting for reconnection
        }

        protected override int? GetRoundSpentTimeMs(string playerId)
        {
            // No time spent left are saved for delayed game
            return null;
        }

        public override bool CanPlayerJoin(string playerId)
        {
            // Always allow matchmaking player to join (a new instance will be created to
            // represent the missing opponent)
            return IsMatchmakingGame || base.CanPlayerJoin(playerId);
        }

        /// <summary>
        /// Requires the placeholder to be present in both PlayersHandLetters and PlayersOrder and
        /// throws otherwise. The same HandLetters object is stored under the new key, so the
        /// letters dealt to the placeholder become the real opponent's.
        /// </summary>
        private void RefreshVirtualPlayerInfo(string playerId)
        {
            // Replaces all occurrences of "virtual_mm" by the real opponent player id

            if (!PlayersHandLetters.TryRemove("virtual_mm", out HandLetters handLetters))
            {
                throw new Exception("HandLetters was not removed from PlayersHandLetters");
            }
            if (!PlayersHandLetters.TryAdd(playerId, handLetters))
            {
                throw new Exception("HandLetters was not added to PlayersHandLetters");
            }

            // Example: ["creatorId", "virtual_mm"] becomes ["creatorId", "p2"], so the opponent
            // keeps the placeholder's second position.
            int virtualOpponentIndex = PlayersOrder.FindIndex(s => s.Equals("virtual_mm"));
            if (virtualOpponentIndex == -1)
            {
                throw new Exception("Virtual player should be in PlayersOrder");
            }
            PlayersOrder[virtualOpponentIndex] = playerId;
        }

        /// <summary>
        /// True only while there are exactly two persistent players and one of them is still the
        /// placeholder.
        /// </summary>
        private bool IsMissingOpponent => PersistentGamePlayersInfos.Count == 2 && PersistentGamePlayersInfos.ContainsKey("virtual_mm");

        /// <summary>
        /// No randomness is involved: the opponent is moved to the end of the list and the
        /// creator's relative position is kept.
        /// </summary>
        protected override void ShufflePlayersOrder(List<PersistentPlayerInfo<ClassicOnlinePlayer>> players)
        {
            // Game can move to MATCH_SUCCESSFUL state only when all players have joined the room:

            // so, for matchmaking game, the opponent player (the second in the list) will be set when
            // the opponent really joins the room (through handleInProgressGameJoiningPlayer).

            // For the same reason, the invited player (the second in the list) MUST be the opponent for group games,
            // not the other way around

            var firstPlayer = PersistentGamePlayersInfos[IsMatchmakingGame ? "virtual_mm" : PlayerToInvite.PlayerId];
            // Removing and re-adding puts the opponent last. For example, [opponent, creator]
            // becomes [creator, opponent].
            players.Remove(firstPlayer);
            players.Add(firstPlayer);
            if (!IsMatchmakingGame)
            {
                // The invitation reference is dropped once the invited player has been placed.
                PlayerToInvite = null;
            }
        }

        /// <summary>
        /// Returns null on success or an error string for the user. The steps run in order: the
        /// base creation, then the player names in PlayersOrder order, then the match state, then
        /// the creation message to the creator and, for invitation games, the invitation.
        /// </summary>
        public override string MatchCreationSuccessful(ClassicServer server, int matchId, Dictionary<string, int> playersRank)
        {
            // Both players start with a static score of 0.
            var startingLetters = new List<int> { 0, 0 };
            var error = base.MatchCreationSuccessful(server, matchId, playersRank);
            if (error == null)
            {
                List<string> playerNames;
                try
                {
                    // The indexer throws if an id in PlayersOrder has no persistent info. That
                    // case is caught, logged with both collections, and turned into an error.
                    playerNames = PlayersOrder.Select(playerId => PersistentGamePlayersInfos[playerId].Player.TruncatedName).ToList();
                }
                catch (Exception exception)
                {
                    Logger.Log("CLASSIC ERROR | MatchCreationSuccessful | PlayersOrder: " + string.Join("/", PlayersOrder) + "\nPersistentGamePlayersInfos: " + string.Join("/", PersistentGamePlayersInfos) + "\n" + exception);
                    error = "Un problème est survenu lors de la création du match.";
                    playerNames = null;
                }

                if (error == null)
                {
                    // A matchmaking game starts in progress because its opponent arrives later by
                    // joining. An invitation game waits until the invited player accepts.
                    var matchState = IsMatchmakingGame ? MatchState.IN_PROGRESS : MatchState.WAIT_FOR_OPPONENT_ACCEPT;
                    IsWaitingForOpponentAccept = matchState == MatchState.WAIT_FOR_OPPONENT_ACCEPT;

                    var matchInfo = new ClassicDgSimpleInfo(
                        matchId,
                        PlayersOrder,
                        playerNames,
                        startingLetters,
                        0,
                        matchState,
                        DateTime.Now,
                        Settings.IsRanked,
                        new GlobalGameSettings(GameSettings, IsJokerGame, OdsNum), null, null);

                    // PlayersOrder[0] is the creator, because ShufflePlayersOrder put the opponent
                    // second.
                    server.SendDgCreatedToCreatorPlayer(PlayersOrder[0], matchInfo);
                    if (!IsMatchmakingGame)
                    {
                        try
                        {
                            // The invitation goes from the creator's player object to the opponent
                            // id. A failure turns into the same error string, but the creator has
                            // already been sent the creation message.
                            server.InviteToPlayDelayedGame(PersistentGamePlayersInfos[PlayersOrder[0]].Player, PlayersOrder[1], matchInfo);
                        }
                        catch (Exception exception)
                        {
                            Logger.Log("CLASSIC ERROR | MatchCreationSuccessful | PlayersOrder: " + string.Join("/", PlayersOrder) + "\nPersistentGamePlayersInfos: " + string.Join("/", PersistentGamePlayersInfos) + "\n" + exception);
                            error = "Un problème est survenu lors de la création du match.";
                        }
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// A local server must never reach this. A remote one saves the full starting state,
        /// including the order, hand letters and letter pool.
        /// </summary>
        protected override void SendBackupStartGame(ClassicServer server)
        {
            if (server.IsLocal)
            {
                AssertTool.ShouldNotBeCalled();
            }
            else
            {
                ServerBackupCreateDgGame.Run(server, this, Settings, IsJokerGame, GameSettings, OdsNum, PersistentGamePlayersInfos, PlayersOrder, PlayersHandLetters, null, GameLettersPull);
            }
        }

        /// <summary>
        /// The base builds the reply first; then the opponent is informed. previousTurnPlayerIndex
        /// identifies the player who just ended their round.
        /// </summary>
        protected override Message HandleGoToNextRoundOrGameEndedMessage(IServer server, bool isGameEnded, int previousTurnPlayerIndex)
        {
            var message = base.HandleGoToNextRoundOrGameEndedMessage(server, isGameEnded, previousTurnPlayerIndex);

            // Broadcast info and notification to opponent
            BroadcastNextRoundDgInfoAndNotification((ClassicServer)server, PlayersOrder[previousTurnPlayerIndex], isGameEnded);

            return message;
        }

        protected override MessageType GetNextRoundOrEndedGameMessageType(bool isGameEnded)
        {
            if (!isGameEnded)
            {
                return MessageType.GO_TO_NEXT_CLASSIC_ROUND;
            }
            return MessageType.CLASSIC_GAME_ENDED;
        }

        /// <summary>
        /// Scores are recomputed for every player. forfeitPlayerId is the first forfeiting id from
        /// the first round result that has any, or null when nobody forfeited. The match state is
        /// sent only when the game has ended.
        /// </summary>
        private void BroadcastNextRoundDgInfoAndNotification(ClassicServer server, string endedRoundPlayerId, bool isGameEnded)
        {
            var staticScoresList = ComputeStaticScoresList(isGameEnded);
            var forfeitPlayerId = RoundsResults.Values.Where(roundResult => roundResult.ForfeitPlayerIds.Any())
                .Select(roundResult => roundResult.ForfeitPlayerIds.FirstOrDefault()).FirstOrDefault();

            var payload = new ClassicDgUpdatePayload(MatchId, PlayerTurnIndex, staticScoresList, isGameEnded ? MatchState.ENDED : default(MatchState?), forfeitPlayerId);
            var nextRoundDgMessage = new Message(MessageType.CLASSIC_DG_UPDATE, server.Id, payload);

            // The message goes only to players who are online but not in the room, while
            // notifications do not depend on connection.
            foreach (var playerId in PersistentGamePlayerIds)
            {
                // Send message to opponents if they are online and not in the room
                if (server.IsPlayerConnectedToServer(playerId, out _) && !RoomPlayerIds.Contains(playerId))
                {
                    server.TrySendMessage(playerId, nextRoundDgMessage);
                }

                // Only send notification to other player if current player has not forfeited (in this case other player has won)
                if ((playerId.Equals(endedRoundPlayerId) && !playerId.Equals(forfeitPlayerId)) || IsWaitingForOpponentAccept)
                {
                    continue;
                }

                GameResultType? playerResult = null;
                bool? forfeit = null;
                if (isGameEnded)
                {
                    // Only necessary if game is ended
                    var playerIndex = PlayersOrder.IndexOf(playerId);
                    var playerStaticScore = staticScoresList[playerIndex];
                    // With two slots, (index + 1) % 2 maps 0 to 1 and 1 to 0.
                    var opponentStaticScore = staticScoresList[(playerIndex + 1) % 2];
                    // Ties fall into LOST first and are then corrected: 40 vs 30 gives WON, 20 vs
                    // 30 stays LOST, and 30 vs 30 becomes DRAW.
                    playerResult = playerStaticScore > opponentStaticScore ? GameResultType.WON : GameResultType.LOST;
                    if (playerResult == GameResultType.LOST)
                    {
                        playerResult = playerStaticScore < opponentStaticScore ? GameResultType.LOST : GameResultType.DRAW;
                    }
                    // True when any round recorded a forfeit, whoever forfeited.
                    forfeit = forfeitPlayerId != null;
                }

                TrySendGameUpdatePushNotification(server, playerId, playerResult, forfeit);
            }
        }

        /// <summary>
        /// Returns one score per player in PlayersOrder order, which the index arithmetic above
        /// relies on, with each value cast to int.
        /// </summary>
        private List<int> ComputeStaticScoresList(bool isGameEnded)
        {
            return PlayersOrder.Select(playerId => (int)ClassicClient.ComputeStaticDgScore(playerId, Settings, RoundsResults, PlayersHandLetters, PersistentGamePlayersInfos, isGameEnded)).ToList();
        }

        /// <summary>
        /// The round result with the highest round number is treated as the one just played. Last
        /// throws if RoundsResults is empty.
        /// </summary>
        protected override GoToNextClassicRoundPayload CreateGoToNextRoundPayload(int previousTurnPlayerIndex)
        {
            AssertTool.AssertIsTrue(IsStillPlayingPlayers);
            var previousPlayer = PlayersOrder[previousTurnPlayerIndex];

            var roundNumbers = RoundsResults.Keys.ToList();
            roundNumbers.Sort();
            var roundResult = RoundsResults[roundNumbers.Last()];

            return
                new GoToNextDgClassicRoundPayload(
                    RoomId,
                    CurrentPlayedRoundNum,
                    // Current player will play next round
                    PlayersOrder[PlayerTurnIndex],
                    // Previous player end round
                    previousPlayer,
                    // Will play with its round results at the end of the round
                    PlayersHandLetters[previousPlayer],
                    // Round results information
                    roundResult.PlayerId,
                    roundResult.Word,
                    roundResult.HandLetters,
                    roundResult.LettersOnBoardYetIndices,
                    roundResult.SwitchedLetters,
                    roundResult.ForfeitPlayerIds
                );
        }

        protected override bool IsContestManual => false;

        protected override void TrySendServerBackupPlayerReconnected(IServer server, string playerId)
        {
            // Do nothing
        }

        protected override void TrySendBackupContinueMatch(IServer server)
        {
            // Do nothing
        }

        protected override MessageType JoinRoomSuccessMessageType => MessageType.CLASSIC_DG_JOIN_ROOM_SUCCESSFUL;

        /// <summary>
        /// A MatchId of 0 means no match exists yet and is sent as null. The hand letters
        /// dictionary and the order list are shallow copies, so the payload does not share those
        /// collections with the room.
        /// </summary>
        protected override Payload CreateJoinClassicRoomPayload(bool movedToCloneRoom, List<ClassicRoundResult> roundsResults, bool isGameEnded, string playerTurnId, IEnumerable<string> waitForPlayersNextRoundReady, Dictionary<string, ClassicSpecPlayerInfo> specPlayersInfo)
        {
            return new JoinClassicDgRoomPayload(RoomId, Players.Values.ToList(), GameSettings, IsJokerGame, OdsNum, Settings, MatchId == 0 ? (int?)null : MatchId, StartingPlayerId, CurrentPlayedRoundNum, PlayersLeftTimeMs, PersistentGamePlayersInfos.Values.ToList(), new Dictionary<string, HandLetters>(PlayersHandLetters), roundsResults, RoundSpentTimeMs, WaitReconnectionSpentTimeMs, AskingGameFutureState, isGameEnded, PlayersOrder.ToList(), playerTurnId, waitForPlayersNextRoundReady, PlayerAskingForCancelIndex);
        }

        /// <summary>
        /// After the base handling, every persistent player is marked ready for the next round, so
        /// a delayed round does not wait for the opponent to signal readiness. The next round or
        /// game end is then triggered while RoundInfo is still locked.
        /// </summary>
        protected override void HandleRoundEndedLateStuff(IServer server, string playerId, ClassicRoundResult roundResult, bool hasTimeExpired, bool sendDgNextRoundMessage)
        {
            base.HandleRoundEndedLateStuff(server, playerId, roundResult, hasTimeExpired, sendDgNextRoundMessage);
            Logger.TryLogLockInfo(RoomId + " RoundInfo 2", true);
            lock (RoundInfo)
            {
                Logger.TryLogLockInfo(RoomId + " RoundInfo 2", false);

                foreach (var info in PersistentGamePlayersInfos.Values)
                {
                    var otherId = info.Id;
                    // A player without round info gets the one built by
                    // CreateReadyForNextRoundInfo; otherwise the existing entry's flag is set.
                    if (!RoundInfo.ContainsKey(otherId))
                    {
                        if (!RoundInfo.TryAdd(otherId, CreateReadyForNextRoundInfo()))
                        {
                            Logger.TryLogLockInfo(RoomId + " RoundInfo 2-2", Logger.LockState.RELEASE);
                            throw new Exception("Round info was not added in RoundInfo");
                        }
                    }
                    else
                    {
                        RoundInfo[otherId].IsReadyForNextRound = true;
                    }
                }

                if (sendDgNextRoundMessage)
                {
                    TryGoToNextRoundOrEndGame(server, playerId, null);
                }
            }

            Logger.TryLogLockInfo(RoomId + " RoundInfo 2-1", Logger.LockState.RELEASE);
        }

        protected override void CreateAndSendRoundEndedMessage(IServer server, ClassicRoundResult roundResult)
        {
            // Do not send round ended message here, it will be sent after computing score, when next round can start
        }

        /// <summary>
        /// A null result means the game goes on and the player is told the opponent played; a
        /// result means the game ended. The opponent is the first persistent player whose id
        /// differs, and First throws if there is none.
        /// </summary>
        private void TrySendGameUpdatePushNotification(ClassicServer server, string playerId, GameResultType? result, bool? forfeit)
        {
            var opponent = PersistentGamePlayersInfos.First(info => !info.Value.Id.Equals(playerId));
            var opponentName = opponent.Value.Player.TruncatedName;

            var notificationType = result == null ? DgNotificationType.OPPONENT_PLAYED : DgNotificationType.GAME_ENDED;
            server.TrySendDgNotificationPush(notificationType, playerId, MatchId, opponentName, null, result, forfeit);
        }

        private void TrySendAskCancelGamePushNotification(ClassicServer server, string playerId)
        {
            var opponent = PersistentGamePlayersInfos.First(info => !info.Value.Id.Equals(playerId));
            var opponentName = opponent.Value.Player.TruncatedName;

            server.TrySendDgNotificationPush(DgNotificationType.OPPONENT_ASKED_CANCEL, playerId, MatchId, opponentName);
        }

        /// <summary>
        /// The base handling runs first, then the requesting player's index is recorded. MatchId
        /// and the index are copied into locals before queueing, so the queued backup saves the
        /// values from the time of the request even if DeclineCancelGame later resets the index.
        /// </summary>
        protected override void AskCancelGame(ClassicServer server, AskCancelAdjournOrNewGamePayload payload)
        {
            base.AskCancelGame(server, payload);

            PlayerAskingForCancelIndex = PlayersOrder.IndexOf(payload.PlayerId);

            // Save it on server backup
            var matchId = MatchId;
            var playerAskingForCancelIndex = PlayerAskingForCancelIndex;
            // Without a backup handler, nothing is saved.
            ServerBackupHandler?.AddCallbackToQueue(() =>
            {
                if (server.IsLocal)
                {
                    AssertTool.ShouldNotBeCalled();
                }
                else
                {
                    ServerBackupAskCancelDg.Run(server, matchId, payload.PlayerId, playerAskingForCancelIndex);
                }
            });
        }

        /// <summary>
        /// Every player other than the requester gets a push notification, and those who are online
        /// also get the message.
        /// </summary>
        protected override void BroadcastAskCancelGame(ClassicServer server, AskCancelAdjournOrNewGamePayload payload)
        {
            var matchPayload = new MatchIdAndPlayerIdPayload(MatchId, payload.PlayerId);
            var askMessage = new Message(MessageType.CLASSIC_ASK_CANCEL_GAME, server.Id, matchPayload);

            foreach (var playerId in PersistentPlayerIdsExcept(payload.PlayerId))
            {
                if (server.IsPlayerConnectedToServer(playerId, out _))
                {
                    server.TrySendMessage(playerId, askMessage);
                }

                TrySendAskCancelGamePushNotification(server, playerId);
            }
        }

        public override void AcceptCancelGame(ClassicServer server, bool tryTriggerNewGame = true)
        {
            base.AcceptCancelGame(server, tryTriggerNewGame);
            // Reset after the base accept, so a later request starts from no pending asker.
            PlayerAskingForCancelIndex = -1;
        }

        /// <summary>
        /// The decliner's index is captured for the backup before the pending request is cleared.
        /// </summary>
        public override void DeclineCancelGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload)
        {
            base.DeclineCancelGame(server, payload);

            // Save it on server backup
            var matchId = MatchId;
            var playerDecliningCancelIndex = PlayersOrder.IndexOf(payload.PlayerId);
            ServerBackupHandler?.AddCallbackToQueue(() =>
            {
                if (server.IsLocal)
                {
                    AssertTool.ShouldNotBeCalled();
                }
                else
                {
                    ServerBackupDeclineCancelDg.Run((ClassicServer)server, matchId, payload.PlayerId, playerDecliningCancelIndex);
                }
            });

            PlayerAskingForCancelIndex = -1;
        }

        /// <summary>
        /// Unlike the ask broadcast, this goes to every online persistent player, the decliner
        /// included.
        /// </summary>
        protected override void BroadcastDeclineCancelGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload)
        {
            var matchPayload = new MatchIdAndPlayerIdPayload(MatchId, payload.PlayerId);
            var declineMessage = new Message(MessageType.CLASSIC_DECLINE_CANCEL_GAME, server.Id, matchPayload);

            foreach (var playerId in PersistentGamePlayerIds)
            {
                if (((ClassicServer)server).IsPlayerConnectedToServer(playerId, out _))
                {
                    server.TrySendMessage(playerId, declineMessage);
                }
            }
        }

        protected override void SendBackupAdjournGame(ClassicServer server)
        {
            // Not handled in DG game yet
        }

        protected override int GetPlayerTimeLeft(string playerId, bool includeAdditionalMinute = true)
        {
            // Always 0, no round timeout in DG game
            return 0;
        }

        protected override void SendBackupContest(IServer server, string playerId, ClassicRoundResult roundResult)
        {
            // No contest in delayed game
        }

        protected override void SendBackupContestTimeout(IServer server)
        {
            // No contest in delayed game
        }

        protected override void SendBackupAdditionalMinute(IServer server)
        {
            // Not handled in DG game
        }

        /// <summary>
        /// A missing context or missing value means no pending cancel request (-1).
        /// </summary>
        protected override void UpdateLoadRoomPlayerAskingForCancelIndex(GameContextBackupJson gameContext)
        {
            PlayerAskingForCancelIndex = gameContext?.PlayerAskingForCancelIndex ?? -1;
        }

        protected override void UpdateLoadRoomAskingGameFutureState<Gsb>(RetrievedBaseClassicMatchInfo<Gsb, MatchDgSettingsBackupJson, ClassicDgSettings> match)
        {
            // A backed-up WAIT_FOR_CANCEL state is restored as a pending cancel request; other
            // states use the base mapping.
            if (match.State == MatchState.WAIT_FOR_CANCEL)
            {
                AskingGameFutureState = AskingOnlineGameFutureState.ASKING_CANCEL;
            }
            else
            {
                base.UpdateLoadRoomAskingGameFutureState(match);
            }
        }

        protected override void UpdateWaitForOpponentAcceptRoomLoad(MatchState matchState)
        {
            IsWaitingForOpponentAccept = matchState == MatchState.WAIT_FOR_OPPONENT_ACCEPT;
        }

        /// <summary>
        /// Called once the invited player accepts; from then on, round updates produce push
        /// notifications.
        /// </summary>
        public void DgGameAccepted()
        {
            IsWaitingForOpponentAccept = false;
        }

        protected override ClassicTimeSettings GetTimeSettings(MatchDgSettingsBackupJson matchSettings)
        {
            // Time settings are not saved in backup
            return null;
        }

        /// <summary>
        /// IsDelayedGame is always true here, so this always sends the match-cleaned message and
        /// tryTriggerNewGame has no effect.
        /// </summary>
        protected override void CancelGame(IServer server, bool tryTriggerNewGame = true)
        {
            if (IsDelayedGame)
            {
                CancelDgGame(server, MatchId, PersistentGamePlayerIds);
            }
            else
            {
                base.CancelGame(server, tryTriggerNewGame);
            }
        }

        /// <summary>
        /// Tells every online persistent player that the match was cleaned, using the same message
        /// type as CancelDgGame.
        /// </summary>
        public void DgMatchCleaned(ClassicServer server, DgCleaningType cleaningType)
        {
            var matchPayload = new MatchIdPayload(MatchId);
            var matchCleanedMessage = new Message(MessageType.CLASSIC_DG_MATCH_CLEANED, server.Id, matchPayload);

            foreach (var playerId in PersistentGamePlayerIds)
            {
                if (server.IsPlayerConnectedToServer(playerId, out _))
                {
                    server.TrySendMessage(playerId, matchCleanedMessage);
                }
            }
        }

        /// <summary>
        /// Static so a match can be cancelled by id without a room instance. Null ids and offline
        /// players are skipped, and server must be a ClassicServer for the cast to succeed.
        /// </summary>
        public static void CancelDgGame(IServer server, int matchId, IEnumerable<string> playersId)
        {
            var matchIdPayload = new MatchIdPayload(matchId);
            var gameCancelledMessage = new Message(MessageType.CLASSIC_DG_MATCH_CLEANED, server.Id, matchIdPayload);

            foreach (var playerId in playersId)
            {
                if (playerId != null && ((ClassicServer)server).IsPlayerConnectedToServer(playerId, out _))
                {
                    server.TrySendMessage(playerId, gameCancelledMessage);
                }
            }
        }

        /// <summary>
        /// After the base refresh only the creator is expected. A second persistent player is added
        /// so that ShufflePlayersOrder, which looks up "virtual_mm" or the invited id, and the join
        /// swap both find two entries.
        /// </summary>
        protected override void RefreshPersistentGamePlayersInfos(IServer server)
        {
            base.RefreshPersistentGamePlayersInfos(server);

            AssertTool.AssertIsTrue(PersistentGamePlayersInfos.Count == 1);
            AssertTool.AssertIsTrue(IsMatchmakingGame || PlayerToInvite != null);

            var playerToInvite = IsMatchmakingGame
                ? ClassicOnlinePlayer.InstantiateMatchmakingPlayer()
                : PlayerToInvite;
            AddPersistentPlayerInfo(playerToInvite);
        }

        protected override TalreLia.connection.clientserver.SettingsPayload CreateSettingsPayload()
        {
            return new ClassicDgSettingsPayload(RoomId, Settings);
        }
    }
}

/*
 * Classic game room that sends each backup event to one of two places, chosen by the server's
 * IsLocal flag at each call: LocalServerBackup, or a remote path (the ServerBackup* runners or the
 * base-class implementation). The room state passed along (settings, player order, hand letters,
 * letters pool) comes from the base room. Adjournment, contest and contest-timeout backups exist
 * only remotely; on a local server they trip an assertion and do nothing. On disconnect it runs
 * the base handling first, may accept adjournment when the last present player leaves, then queues
 * the remote disconnect backup. It also builds the join and settings payloads sent to clients.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.tools;
using Classic.connection.serverbackup;
using Classic.game;

namespace Classic.connection
{
    public class ClassicGameRoom : ClassicBaseGameRoom<MatchSettingsBackupJson, ClassicSettings> 
    {
        public ClassicGameRoom(string roomId, string roomName, GameSettings gameSettings, bool isJokerGame, int odsNum, ClassicTimeSettings timeSettings, ChronoOptions chronoOptions, ClassicSettings settings, bool isLocal) : base(roomId, roomName, gameSettings, isJokerGame, odsNum, timeSettings, chronoOptions, settings, isLocal)
        {
        }

        /// <summary>
        /// Passes the caller's list object itself, so any reordering shows up in that list.
        /// </summary>
        protected override void ShufflePlayersOrder(List<PersistentPlayerInfo<ClassicOnlinePlayer>> players)
        {
            ListTool.Shuffle(players);
        }
        
        /// <summary>
        /// Both paths send the same room state and the same null argument; only the remote call
        /// also passes the room name.
        /// </summary>
        protected override void SendBackupStartGame(ClassicServer server)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.StartGame(server, this, Settings, TimeSettings, IsJokerGame, GameSettings, OdsNum, PersistentGamePlayersInfos, PlayersOrder, PlayersHandLetters, null, GameLettersPull);
            }
            else
            {
                ServerBackupCreateGame.Run(server, this, RoomName, Settings, TimeSettings, IsJokerGame, GameSettings, OdsNum, PersistentGamePlayersInfos, PlayersOrder, PlayersHandLetters, null, GameLettersPull);
            }
        }

        /// <summary>
        /// The local path ignores matchId, which only the remote base implementation uses.
        /// </summary>
        protected override void SendBackupNextRound(ClassicServer server, int matchId, int playerTurnIndex, int previousTurnPlayerIndex, HandLetters pickedHandLetters, List<char> gameLettersPull)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.NextRound(server, this, playerTurnIndex, previousTurnPlayerIndex, pickedHandLetters, gameLettersPull);
            }
            else
            {
                base.SendBackupNextRound(server, matchId, playerTurnIndex, previousTurnPlayerIndex, pickedHandLetters, gameLettersPull);
            }
        }
        
        /// <summary>
        /// isRanked and the two player ids are only passed to the remote base path; the local path
        /// needs just the canceled flag.
        /// </summary>
        protected override void ServerBackupEndGame(ClassicServer server, int matchId, bool isRanked, string playerId1, string playerId2, bool canceled)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.EndGame(server, this, canceled);
            }
            else
            {
                base.ServerBackupEndGame(server, matchId, isRanked, playerId1, playerId2, canceled);
            }
        }

        protected override bool IsContestManual => Settings.IsContestManual;

        protected override void ServerBackupPlayerReconnects(IServer server, int matchId, int playerIndex)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.PlayerReconnected(server, this, playerIndex);
            }
            else
            {
                base.ServerBackupPlayerReconnects(server, matchId, playerIndex);
            }
        }

        protected override void ServerBackupSendContinueMatch(IServer server, int matchId)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.ContinueMatch(server, this);
            }
            else
            {
                base.ServerBackupSendContinueMatch(server, matchId);
            }
        }

        protected override MessageType JoinRoomSuccessMessageType => MessageType.SE_JOINED_CLASSIC_ROOM_SUCCESS;

        /// <summary>
        /// A MatchId of 0 means no match id yet and is sent as null. Hand letters and player order
        /// are copied into new collections, so later changes to the room's collections do not
        /// change the payload already built.
        /// </summary>
        protected override Payload CreateJoinClassicRoomPayload(bool movedToCloneRoom,
            List<ClassicRoundResult> roundsResults, bool isGameEnded, string playerTurnId, IEnumerable<string> waitForPlayersNextRoundReady, Dictionary<string, ClassicSpecPlayerInfo> specPlayersInfo)
        {
            return new JoinClassicRoomPayload(RoomId, RoomName, movedToCloneRoom, Players.Values.ToList(), GameSettings,
                IsJokerGame, OdsNum, TimeSettings, ChronoOptions, Settings, MatchId == 0 ? (int?) null : MatchId, StartingPlayerId,
                CurrentPlayedRoundNum, PlayersLeftTimeMs, PersistentGamePlayersInfos.Values.ToList(), new Dictionary<string, HandLetters>(PlayersHandLetters),
                roundsResults, RoundSpentTimeMs, WaitReconnectionSpentTimeMs, specPlayersInfo, AdditionalMinuteCurrentlyTriggered, IsGameAdjourned, AskingGameFutureState, isGameEnded, new List<string>(PlayersOrder),
                playerTurnId, waitForPlayersNextRoundReady);
        }
        
        /// <summary>
        /// The local path unpacks the round result into separate arguments and casts to
        /// ClassicServer, so a local IServer here must be a ClassicServer.
        /// </summary>
        protected override void BackupRoundEnded(IServer server, ClassicRoundResult classicRoundResult, int matchId, int playerTurnIndex, int roundNum, HandLetters playerHandLetters, bool hasTimeExpired)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.RecordRound((ClassicServer)server, this, classicRoundResult.StartDate, playerTurnIndex, roundNum,
                    classicRoundResult.HandLetters, classicRoundResult.Word, classicRoundResult.LettersOnBoardYetIndices, classicRoundResult.SwitchedLetters, classicRoundResult.HasRoundBeenSkipped, classicRoundResult.TimeMs, playerHandLetters, hasTimeExpired, classicRoundResult.AdditionalMinuteTriggered);
            }
            else
            {
                base.BackupRoundEnded(server, classicRoundResult, matchId, playerTurnIndex, roundNum, playerHandLetters, hasTimeExpired);
            }
        }

        /// <summary>
        /// Local servers do not back up adjournment, so this asserts and returns before the remote
        /// call.
        /// </summary>
        protected override void SendBackupAdjournGame(ClassicServer server)
        {
            if (server.IsLocal)
            {
                AssertTool.ShouldNotBeCalled();
                return;
            }

            ServerBackupAdjournment.Run(server, this, MatchId);
        }

        protected override void ServerBackupSendForfeit(ClassicServer server, int matchId, int playerIndex, List<char> gameLettersPull)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.Forfeit(server, this, playerIndex, gameLettersPull);
            }
            else
            {
                base.ServerBackupSendForfeit(server, matchId, playerIndex, gameLettersPull);
            }
        }

        protected override void SendBackupContest(IServer server, string playerId, ClassicRoundResult roundResult)
        {
            if (server.IsLocal)
            {
                AssertTool.ShouldNotBeCalled();
                return;
            }

            // The player index comes from PlayersOrder (-1 if the id is absent). Hand letters and
            // the letters pool are sent only when the contest was rightly made; otherwise both are
            // null.
            ServerBackupContest.Run(server, this, MatchId, PlayersOrder.IndexOf(playerId), roundResult.HasBeenRightlyContested ? roundResult.HandLetters : null, roundResult.HasBeenRightlyContested ? GameLettersPull : null);
        }

        protected override void SendBackupContestTimeout(IServer server)
        {
            if (server.IsLocal)
            {
                AssertTool.ShouldNotBeCalled();
                return;
            }

            ServerBackupContestTimeout.Run(server, this, MatchId);
        }
        
        protected override void SendBackupAdditionalMinute(IServer server)
        {
            if (server.IsLocal)
            {
                LocalServerBackup.AdditionalMinute((ClassicServer) server, this);
            }
            else
            {
                ServerBackupAdditionalMinute.Run(server, this, MatchId);
            }
        }
        
        /// <summary>
        /// The base handling runs first. Only players in the persistent game list trigger the rest;
        /// spectators and other ids stop after the base call.
        /// </summary>
        protected override void ServerBackupDisconnectPlayer(IServer server, string playerId, int? roundSpentTimeMs)
        {
            base.ServerBackupDisconnectPlayer(server, playerId, roundSpentTimeMs);
            
            if (PersistentGamePlayerIds.Contains(playerId))
            {
                // If this player is the only one still present and the game is not yet adjourned,
                // adjournment is accepted for them.
                if (IsLastPlayerDisconnecting(playerId) && !IsGameAdjourned)
                {
                    AcceptAdjournGame((ClassicServer) server);
                }
                
                // MatchId and the player's index are copied into locals before queueing, so the
                // callback sends the values from the moment of disconnect. With no
                // ServerBackupHandler, nothing is queued.
                var matchId = MatchId;
                var playerIndex = PlayersOrder.IndexOf(playerId);
                ServerBackupHandler?.AddCallbackToQueue(() => SendBackupDisconnectPlayer(server, matchId, playerIndex, roundSpentTimeMs));
            }
        }

        private void SendBackupDisconnectPlayer(IServer server, int matchId, int playerIndex, int? roundSpentTimeMs)
        {
            // Local servers get no disconnect backup.
            if (!server.IsLocal)
            {
                ServerBackupPlayerDisconnected.Run((ClassicServer) server, this, matchId, playerIndex, roundSpentTimeMs);
            }
        }

        /// <summary>
        /// Counts persistent players who have not left the room. The result is true only when
        /// exactly one remains and it is playerId; with two players where one has left, the
        /// remaining one disconnecting gives true.
        /// </summary>
        private bool IsLastPlayerDisconnecting(string playerId)
        {
            var countedPlayerIds = PersistentGamePlayersInfos.Values.Where(playerInfo => !playerInfo.HasLeftRoom).Select(playerInfo => playerInfo.Id).ToList();
            return countedPlayerIds.Count == 1 && countedPlayerIds[0].Equals(playerId);
        }

        /// <summary>
        /// The time settings come straight from the backed-up match settings.
        /// </summary>
        protected override ClassicTimeSettings GetTimeSettings(MatchSettingsBackupJson matchSettings)
        {
            return matchSettings.TimeSettings;
        }
        
        protected override SettingsPayload CreateSettingsPayload()
        {
            return new ClassicSettingsPayload(RoomId, Settings);
        }
    }
}

/*
 * Runs the server side of a classic word-game room: the letter bag, the hands, turn order, round
 * results, contests, clocks, cancel/adjourn/abandon requests, reloading a saved match and saving
 * chat. StartGame clears the bag and hands, then SendGameStartMessage fixes PlayersOrder and deals
 * a hand to each player from GameLettersPull. Word, switch, skip and timeout requests all go
 * through RoundEnded, which records a ClassicRoundResult per round and takes the used letters out
 * of the hand. GoToNextRoundOrEndGame then refills that hand and moves PlayerTurnIndex on. The
 * bag, the hands, PlayersOrder and RoundsResults are cross-checked by TmpCheckLettersPull against
 * a bag rebuilt from scratch, and changes to the game are queued on ServerBackupHandler as
 * callbacks built from values copied when they are queued. Where locks nest, Players is taken
 * outside RoundNumLock, which is taken outside RoundsResults or RoundInfo.
 */
using TalreLia.board;
using TalreLia.battle;
using TalreLia.utils;
using TalreLia.game;
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;
using TalreLia.tools;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;
using TalreLia.pages;
using System.IO;
using SQLite;
using Classic.game;
using Classic.connection.serverbackup;
using static TalreLia.utils.Logger;

namespace Classic.connection
{
	/// <summary>
	/// Subclasses provide the player shuffle, whether contests are manual, the join-room payload
	/// and several backup messages. Msb is the saved match-settings type that LoadRoom reads and
	/// GetTimeSettings turns into clock settings.
	/// </summary>
	public abstract class ClassicBaseGameRoom<Msb, Cs> : GameRoom<Cs, ClassicTimeSettings, ClassicRoundPlayerInfo, ClassicRoundResult, ClassicSpecPlayerInfo, BestWordPayload, GameSettingsPayload, ClassicOnlinePlayer>, IClassicBaseGameRoom
		where Msb : MatchBaseSettingsBackupJson<Cs>
		where Cs : ClassicBaseSettings
	{
        /// <summary>
        /// Palette handed to the base class through PlayerColors. The order matters because
        /// ClassicTeamColors reuses entries 0 and 1, so reordering the list also changes the team
        /// colours.
        /// </summary>
        public static readonly List<Color> ClassicPlayerColors = new List<Color>() { Color.FromArgb("#22783D"), Color.FromArgb("#007BB0"), Color.FromArgb("#009346"), Color.FromArgb("#FFFF00"), Color.FromArgb("#DA4EC2"), Color.FromArgb("#8E6941"), Color.FromArgb("#FFFFFF"), Color.FromArgb("#5B5B5B"), Color.FromArgb("#000000") };
        /// <summary>
        /// Maps team ids "1" and "2" to the first two palette entries, so each team shares its
        /// colour with a player slot.
        /// </summary>
        private static readonly Dictionary<string, Color> ClassicTeamColors = new Dictionary<string, Color>() { { "1", ClassicPlayerColors[0] }, { "2", ClassicPlayerColors[1] } };

        protected override List<Color> PlayerColors => ClassicPlayerColors;
        protected override Dictionary<string, Color> TeamsColor => ClassicTeamColors;
        /// <summary>
        /// Stays 0 until MatchCreationSuccessful or LoadRoom sets a backup match id, and
        /// EndGenerateGame sets it back to 0. While it is 0, chat lines are kept in UnsavedTchat
        /// and TrySendTchatBackup sends nothing.
        /// </summary>
        public int MatchId { get; private set; }
        /// <summary>
        /// Set by AcceptAdjournGame or by loading an ADJOURNED match. While set, TryTriggerNewGame
        /// does nothing. It is cleared when the last disconnected player rejoins, and a
        /// continue-match backup is queued at that point.
        /// </summary>
        protected bool IsGameAdjourned { get; set; }
        /// <summary>
        /// True only for a match loaded in the ENDED state, and it makes IsGameEnded true whatever
        /// the board looks like.
        /// </summary>
        protected bool IsMatchStateEnded { get; set; }
        /// <summary>
        /// Index into PlayersOrder of the player whose turn it is. It is -1 before any game,
        /// StartGame sets it to 0 and LoadRoom restores it from the saved context.
        /// </summary>
        protected int PlayerTurnIndex { get; set; } = -1;
        /// <summary>
        /// The bag as a multiset of chars, with jokers stored as ' ' (saved strings use '?'). After
        /// each change it must match DynamicGameLettersPull, or TmpCheckLettersPull throws.
        /// </summary>
        protected List<char> GameLettersPull { get; } = new List<char>();
        /// <summary>
        /// Current hand of each player, keyed by player id. Entries are replaced with new
        /// HandLetters objects rather than shared, so a round result can keep a copy of the hand
        /// from before the move.
        /// </summary>
        protected ConcurrentDictionary<string, HandLetters> PlayersHandLetters { get; } = new ConcurrentDictionary<string, HandLetters>();
        /// <summary>
        /// Turn order, with index 0 playing first. Backup callbacks and saved rounds name players
        /// by their index in this list, so the list must not be reordered during a game.
        /// </summary>
        protected List<string> PlayersOrder { get; } = new List<string>();
        /// <summary>
        /// Whether the player whose turn it is has taken the extra minute this turn. It is copied
        /// into the round result, where it counts toward that player's total time, and cleared each
        /// time the turn advances.
        /// </summary>
        protected bool AdditionalMinuteCurrentlyTriggered { get; set; } = false;
        /// <summary>
        /// Players who forfeited during the current round. A copy goes into the round result, and
        /// the list is emptied when the turn advances.
        /// </summary>
        private List<string> ForfeitPlayerIds { get; } = new List<string>();
        /// <summary>
        /// Queue for backup callbacks, created in the constructor. Every caller goes through ?. so
        /// that a null handler simply skips the backups.
        /// </summary>
        protected ServerBackupHandler ServerBackupHandler { get; } = null;
        /// <summary>
        /// Player chosen in the lobby to move first. ShufflePlayersOrder puts this player at index
        /// 0, and EndGenerateGame clears the choice once the player is no longer a non-spectating
        /// room member.
        /// </summary>
        protected string StartingPlayerId { get; set; } = null;
        /// <summary>
        /// Latest rating change for each player as received from the end-of-match backup. It is
        /// cleared on start, on regeneration and on each refresh.
        /// </summary>
        private ConcurrentDictionary<string, int> PlayersEloEvol { get; } = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Chat lines received while MatchId is still 0. SaveAllTchat writes them once an id
        /// exists.
        /// </summary>
        private List<TchatLine> UnsavedTchat { get; } = new List<TchatLine>();
        /// <summary>
        /// Each match keeps its chat in its own SQLite file named after MatchId inside this folder.
        /// </summary>
        public static string GetTchatDbFolder => Path.Combine(FileTool.BaseAppDataSystemFolder, "server", "tchat");
        /// <summary>
        /// Keeps the delayed chat reader and TrySaveTchat from opening the same match file at the
        /// same time.
        /// </summary>
        private object TchatBackupLock { get; } = new object();

        /// <summary>
        /// Exposes the base room's RoomPlayerIds through the interface without making the base
        /// member public here.
        /// </summary>
        List<string> IClassicBaseGameRoom.RoomPlayerIds => RoomPlayerIds;

        /// <summary>
        /// The vocabulary level is fixed to ADULT for every classic room, and the backup queue is
        /// tied to the online mode and the room id.
        /// </summary>
        protected ClassicBaseGameRoom(string roomId, string roomName, GameSettings gameSettings, bool isJokerGame, int odsNum, ClassicTimeSettings timeSettings, ChronoOptions chronoOptions, Cs settings, bool isLocal) : 
			base(roomId, roomName, gameSettings, isJokerGame, odsNum, VocLevel.ADULT, timeSettings, chronoOptions, settings)
		{
            ServerBackupHandler = new ServerBackupHandler(OnlineMode, roomId);
        }
		
		protected override Payload CreateTimeSettingsPayload()
        {
            return new ClassicTimeSettingsPayload(RoomId, TimeSettings, ChronoOptions);
        }

        protected override GameSettingsPayload CreateGameSettingsPayload()
        {
            return new GameSettingsPayload(RoomId, GameSettings, IsJokerGame, OdsNum, false);
        }

        protected abstract void ShufflePlayersOrder(List<PersistentPlayerInfo<ClassicOnlinePlayer>> players);
        protected abstract void SendBackupStartGame(ClassicServer server);
        protected abstract bool IsContestManual { get; }
        protected abstract MessageType JoinRoomSuccessMessageType { get; }
        protected abstract Payload CreateJoinClassicRoomPayload(bool movedToCloneRoom, List<ClassicRoundResult> roundsResults, bool isGameEnded, string playerTurnId, IEnumerable<string> waitForPlayersNextRoundReady, Dictionary<string, ClassicSpecPlayerInfo> specPlayersInfo);
        protected abstract void SendBackupAdjournGame(ClassicServer server);
        protected abstract void SendBackupContest(IServer server, string playerId, ClassicRoundResult roundResult);
        protected abstract void SendBackupContestTimeout(IServer server);
        protected abstract void SendBackupAdditionalMinute(IServer server);
        protected abstract ClassicTimeSettings GetTimeSettings(Msb matchSettings);

        protected override string OnlineMode => ClassicConnector.OnlineMode;

        /// <summary>
        /// Runs before the base regeneration. It clears the match id, the adjourn and ended flags
        /// and the rating changes so that a new game starts without a backup identity.
        /// </summary>
        protected override void EndGenerateGame(bool newGameAsked, IServer server, bool success)
        {
            MatchId = 0;
            IsGameAdjourned = false;
            IsMatchStateEnded = false;
            PlayersEloEvol.Clear();
            // A chosen starter who has left or now spectates is cleared, and the change is
            // broadcast so clients stop showing the old choice.
            if (StartingPlayerId != null 
                && !Players.Values.Where(player => !player.IsSpectating).Select(player => player.PlayerId).Contains(StartingPlayerId))
            {
                StartingPlayerId = null;
                BroadcastStartingPlayer(server);
            }

            // On a local server with a bot, the bot's local match backup is deleted so the next
            // game does not reload it.
            if (server.IsLocal && BotPlayerIds.Any()) 
            { 
                LocalServerBackup.DeleteMatchBackup(BotPlayerIds.First());
            }

            base.EndGenerateGame(newGameAsked, server, success);
		}

        /// <summary>
        /// Stops queued backup callbacks after the base has removed the room, so no backup runs for
        /// a deleted room.
        /// </summary>
        public override void DeletingRoom(IServer server)
        {
            base.DeletingRoom(server);
            ServerBackupHandler?.CancelCallbacksExecution();
        }

        /// <summary>
        /// Stores a copy of a hand supplied at game start. An existing entry is overwritten. A
        /// failed TryAdd after the ContainsKey check can only come from a concurrent add, and that
        /// throws.
        /// </summary>
        protected override void TryInitStartGameHandLetters(string playerId, HandLetters handLetters)
        {
            base.TryInitStartGameHandLetters(playerId, handLetters);
            if (handLetters != null)
            {
                if (PlayersHandLetters.ContainsKey(playerId))
                {
                    PlayersHandLetters[playerId] = new HandLetters(handLetters);
                }
                else if (!PlayersHandLetters.TryAdd(playerId, new HandLetters(handLetters)))
                {
                    throw new Exception("HandLetters was not added to PlayersHandLetters");
                }
            }
        }

        /// <summary>
        /// Refills the bag, empties the hands and sets turn 0 before base.StartGame. Hands are
        /// dealt later in SendGameStartMessage, once the order is known.
        /// </summary>
        protected override void StartGame(IServer server)
        {
            ResetGameLettersPull();
            PlayersHandLetters.Clear();
            PlayerTurnIndex = 0;
            AdditionalMinuteCurrentlyTriggered = false;
            ForfeitPlayerIds.Clear();
            PlayersEloEvol.Clear();
            
            base.StartGame(server);
        }

        /// <summary>
        /// Refills from the same base bag that DynamicGameLettersPull starts from, so the
        /// consistency check holds at the start of a game.
        /// </summary>
        private void ResetGameLettersPull()
        {
            GameLettersPull.Clear();
            GameLettersPull.AddRange(BaseLettersPull.GetBase);
        }

        /// <summary>
        /// During a game the starting player cannot change. The requester is sent
        /// PLAYER_ASKS_BACK_TO_LOBBY instead. Players and then RoundNumLock are held so that
        /// IsGameInProgress cannot flip between the check and the update.
        /// </summary>
        public void TryUpdateStartingPlayer(IServer server, string playerId, string startingPlayerId)
        {
            Logger.TryLogLockInfo($"{RoomId} Players 1", true);
            lock (Players)
            {
                Logger.TryLogLockInfo($"{RoomId} Players 1", false);

                Logger.TryLogLockInfo($"{RoomId} RoundNumLock 12", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 12", false);

                    if (!IsGameInProgress)
                    {
                        StartingPlayerId = startingPlayerId;

                        BroadcastStartingPlayer(server);
                    }
                    else
                    {
                        Message msg = new Message(MessageType.PLAYER_ASKS_BACK_TO_LOBBY, server.Id, GameRoomIdPayload.Build(RoomId));
                        server.TrySendMessage(playerId, msg);
                    }
                }

                Logger.TryLogLockInfo($"{RoomId} RoundNumLock 12", LockState.RELEASED);
            }
            Logger.TryLogLockInfo($"{RoomId} Players 1", LockState.RELEASED);
        }

        private void BroadcastStartingPlayer(IServer server)
        {
            // Sends the current choice, possibly null, to every room player.
            Message msg = new Message(MessageType.CLASSIC_STARTING_PLAYER_CHANGED, server.Id, new ClassicChooseStartingPlayerPayload(StartingPlayerId, RoomId));
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        /// <summary>
        /// The order must be fixed before hands are dealt, because InitPlayersHandLetters walks
        /// PlayersOrder and deals from the bag in that order. The start backup is queued before
        /// clients get the message.
        /// </summary>
        protected override void SendGameStartMessage(IServer server)
        {
            ShufflePlayersOrder();
            InitPlayersHandLetters();

            TrySendBackupStartGame((ClassicServer)server);

            // The payload gets its own copy of the hands dictionary, so later changes to
            // PlayersHandLetters do not alter the message.
            Message msg = new Message(MessageType.CLASSIC_START_GAME, server.Id, new ClassicStartGamePayload(GetOrderedPersistentGamePlayersInfos, new Dictionary<string, HandLetters>(PlayersHandLetters)));
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        /// <summary>
        /// Infos in turn order. The indexer throws if PlayersOrder holds an id missing from
        /// PersistentGamePlayersInfos.
        /// </summary>
        private IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> GetOrderedPersistentGamePlayersInfos => PlayersOrder.Select(playerId => PersistentGamePlayersInfos[playerId]);

        /// <summary>
        /// Deals each player a full hand from an empty string with no exclusions, in turn order.
        /// PlayersHandLetters must be empty first, which StartGame ensures, or TryAdd fails and
        /// this throws.
        /// </summary>
        private void InitPlayersHandLetters()
        {
            void TryAddHandLetters(string playerId)
            {
                if (!PlayersHandLetters.TryAdd(playerId, TryGenerateNewHand("", new List<char>())))
                {
                    throw new Exception("HandLetters was not added to PlayersHandLetters");
                }
            }

            foreach (string playerId in PlayersOrder)
            {
                TryAddHandLetters(playerId);
            }
        }

        /// <summary>
        /// The subclass shuffles the list in place, and then the chosen starter is moved to the
        /// front. Example: shuffled [B, C, A] with StartingPlayerId A becomes [A, B, C].
        /// </summary>
        private void ShufflePlayersOrder()
        {
            PlayersOrder.Clear();
            List<PersistentPlayerInfo<ClassicOnlinePlayer>> persistentPlayers = PersistentGamePlayersInfos.Values.ToList();
            ShufflePlayersOrder(persistentPlayers);
            if (StartingPlayerId != null)
            {
                // The indexer throws if the chosen starter has no persistent info.
                PersistentPlayerInfo<ClassicOnlinePlayer> startingPlayer = PersistentGamePlayersInfos[StartingPlayerId];
                persistentPlayers.Remove(startingPlayer);
                persistentPlayers.Insert(0, startingPlayer);
            }

            foreach (PersistentPlayerInfo<ClassicOnlinePlayer> persistentPlayer in persistentPlayers)
            {
                PlayersOrder.Add(persistentPlayer.Id);
            }
        }

        /// <summary>
        /// MatchId is set before SaveAllTchat. Otherwise TrySaveTchat would see 0 and put the
        /// buffered lines back into UnsavedTchat. Ranks are forwarded only when the backup returned
        /// them, and the method returns null in every case.
        /// </summary>
        public virtual string MatchCreationSuccessful(ClassicServer server, int matchId, Dictionary<string, int> playersRank)
        {
            MatchId = matchId;
            if (playersRank != null)
            {
                server.RanksRetrieved(playersRank, false);
            }

            SendMatchId(server, matchId);
            SaveAllTchat();
            
            return null;
        }

        private void SendMatchId(ClassicServer server, int matchId)
        {
            Message msg = new Message(MessageType.CLASSIC_SENT_MATCH_ID, server.Id, new MatchIdPayload(matchId));
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        private void TrySendBackupStartGame(ClassicServer server)
        {
            // The subclass builds the start-game backup when the queued callback runs.
            ServerBackupHandler?.AddCallbackToQueue(() => SendBackupStartGame(server));
        }

        /// <summary>
        /// Builds a hand from the kept letters, sized to PulledLettersNumber, and tops it up from
        /// the bag only when the bag is non-empty and the hand is short. Example: 7 letters per
        /// hand and kept "ABC" means up to 4 letters are drawn. The excluded letters are handed to
        /// GenerateRandomClassicHand, and callers pass the letters just switched back in.
        /// </summary>
        private HandLetters TryGenerateNewHand(string handLettersStr, IEnumerable<char> excludedLetters)
        {
            HandLetters handLetters = new HandLetters(handLettersStr, GameSettings.PulledLettersNumber);
            if (GameLettersPull.Any() && handLetters.LettersNumber < GameSettings.PulledLettersNumber)
            {
                handLetters.GenerateRandomClassicHand(GameLettersPull, IsJokerGame, excludedLetters);
            }
            return handLetters;
        }

        /// <summary>
        /// Used when a client chose the new hand. The old hand goes back into the bag, then one
        /// copy of each new letter comes out. Example: old "ABC" and new "ABCDEFG" add A, B, C and
        /// remove A to G, a net removal of D, E, F and G. List.Remove ignores a letter that is not
        /// present.
        /// </summary>
        private HandLetters TryUpdateForcedNewHand(HandLetters oldHandLetters, HandLetters newHandLetters)
        {
            GameLettersPull.AddRange(oldHandLetters.GetEnumerableLetters);
            foreach (char newHandLetter in newHandLetters.GetEnumerableLetters)
            {
                GameLettersPull.Remove(newHandLetter);
            }
            return newHandLetters;
        }

        protected override ClassicRoundPlayerInfo CreateReadyForNextRoundInfo()
        {
            return ClassicRoundPlayerInfo.BuildIsReadyForNextRound();
        }

        /// <summary>
        /// Remaining base time per player, without the extra minute. Every value is 0 when the
        /// chrono is off, and null infos are logged and left out.
        /// </summary>
        protected Dictionary<string, int> PlayersLeftTimeMs
        {
            get 
            {
                Dictionary<string, int> playersLeftTimeMs = new Dictionary<string, int>();
                foreach (PersistentPlayerInfo<ClassicOnlinePlayer> playerInfo in PersistentGamePlayersInfos.Values)
                {
                    if (playerInfo == null || playerInfo.Player == null)
                    {
                        Logger.Log("CLASSIC ERROR: player should not be null");
                    }
                    else
                    {
                        playersLeftTimeMs.Add(playerInfo.Id, UseChrono ? GetPlayerTimeLeft(playerInfo.Id, false) : 0);
                    }
                }
                return playersLeftTimeMs;
            }
        }

        /// <summary>
        /// The incoming index is replaced by PlayerTurnIndex, the player who just ended the round,
        /// and nextPlayerId names that same player. Switched letters go back into the bag and are
        /// also passed as exclusions when that hand is refilled.
        /// </summary>
        protected override void GoToNextRoundOrEndGame(IServer server, string playerId, int previousTurnPlayerIndex, HandLetters chosenHandLetters)
        {
            previousTurnPlayerIndex = PlayerTurnIndex;
            string nextPlayerId = PlayersOrder[PlayerTurnIndex];
            List<char> switchedLetters = new List<char>();
            // RoundsResults must already hold the current round. RoundEnded adds it, and the
            // indexer throws otherwise.
            if (RoundsResults[CurrentPlayedRoundNum].HasLettersBeenSwitched)
            {
                foreach (char letter in RoundsResults[CurrentPlayedRoundNum].SwitchedLetters)
                {
                    GameLettersPull.Add(letter);
                    switchedLetters.Add(letter);
                }
            }
            // Only a player who is still playing and still has time gets a refill. A chosen hand
            // from the client takes priority over a random draw.
            if (IsPlaying(nextPlayerId) && HasPlayerTimeLeft(nextPlayerId))
            {
                HandLetters oldHandLetters = PlayersHandLetters[nextPlayerId];
                PlayersHandLetters[nextPlayerId] = chosenHandLetters != null
                    ? TryUpdateForcedNewHand(oldHandLetters, new HandLetters(chosenHandLetters))
                    : TryGenerateNewHand(((oldHandLetters)).ToString(), switchedLetters);
            }
            
            // Checks that the bag still matches what the board and hands imply, after both the
            // switch return and the refill.
            TmpCheckLettersPull();

            // Moves on cyclically and skips players who are not playing. Example: 3 players at
            // index 2 with player 0 forfeited go to 0, which is skipped, and land on 1. The loop
            // needs at least one playing player in PlayersOrder to stop.
            do
            {
                PlayerTurnIndex = (PlayerTurnIndex + 1) % PlayersOrder.Count;
            } 
            while (!IsPlaying(PlayersOrder[PlayerTurnIndex]));

            AdditionalMinuteCurrentlyTriggered = false;
            ForfeitPlayerIds.Clear();
            
            base.GoToNextRoundOrEndGame(server, playerId, previousTurnPlayerIndex, chosenHandLetters);
        }

        /// <summary>
        /// The game does not end while the round just recorded can still be contested.
        /// </summary>
        protected override bool ShouldEndGame => !IsContestPossible(CurrentPlayedRoundNum) && IsGameEnded;

        /// <summary>
        /// Applies a hand drawn on the client. A stale round number is logged and ignored, while an
        /// unknown player throws. The drawer's index is used as the previous-turn index for the
        /// next-round backup.
        /// </summary>
        public void PlayerLettersDrawn(ClassicServer server, string playerId, int roundNum, HandLetters handLetters)
        {
            Logger.TryLogLockInfo($"{RoomId} Players 2", true);
            lock (Players)
            {
                Logger.TryLogLockInfo($"{RoomId} Players 2", false);
                if (Players.ContainsKey(playerId))
                {
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 13", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo($"{RoomId} RoundNumLock 13", false);
                        if (roundNum == CurrentPlayedRoundNum)
                        {
                            if (IsPlaying(playerId) && HasPlayerTimeLeft(playerId))
                            {
                                HandLetters oldHandLetters = PlayersHandLetters[playerId];
                                PlayersHandLetters[playerId] = TryUpdateForcedNewHand(oldHandLetters, new HandLetters(handLetters));
                            }
                            
                            TmpCheckLettersPull();

                            Message msg = new Message(MessageType.CLASSIC_DRAW_LETTERS, server.Id, new ClassicDrawnLettersPayload(RoomId, playerId, CurrentPlayedRoundNum, handLetters));
                            server.TrySendMessage(msg, RoomPlayerIds);
                            HandleNextRoundServerBackup(server, PlayersOrder.IndexOf(playerId));
                        }
                        else
                        {
                            string logMsg = "wrong RoundNum (" + roundNum + " vs " + CurrentPlayedRoundNum + ") when PlayerLettersDrawn\n";
                            logMsg += playerId + " (" + string.Join(", ", Players.Keys) + ")";
                            Logger.Log($"{OnlineMode} ERROR | {logMsg}");
                        }
                    }
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 13", LockState.RELEASED);
                }
                else
                {
                    Logger.TryLogLockInfo($"{RoomId} Players 2-1", LockState.RELEASED);
                    throw new Exception("Players should contain player's ID");
                }
            }
            Logger.TryLogLockInfo($"{RoomId} Players 2-2", LockState.RELEASED);
        }

        /// <summary>
        /// A finished game queues the end-game backup, and any other outcome queues the next-round
        /// backup. On a remote server against a bot, a finished game also schedules a new game
        /// after 10 seconds.
        /// </summary>
        protected override Message HandleGoToNextRoundOrGameEndedMessage(IServer server, bool isGameEnded, int previousTurnPlayerIndex)
        {
            MessageType messageType = GetNextRoundOrEndedGameMessageType(isGameEnded);
            var payload = CreateGoToNextRoundPayload(previousTurnPlayerIndex);
            if (isGameEnded)
            {
                SendServerBackupEndGame((ClassicServer)server, canceled: false);
            }
            else
            {
                HandleNextRoundServerBackup((ClassicServer)server, previousTurnPlayerIndex);
            }
            
            if (isGameEnded && !server.IsLocal && IsAgainstBot)
            {
                DelayForceStartNewGame(server);
            }
            return new Message(messageType, server.Id, payload);
        }

        protected virtual MessageType GetNextRoundOrEndedGameMessageType(bool isGameEnded)
        {
            return isGameEnded ? MessageType.CLASSIC_GAME_ENDED_READY_TO_NEW_GAME : MessageType.CLASSIC_GO_TO_NEXT_ROUND;
        }

        /// <summary>
        /// Finds the letters the previous player picked by passing the unused letters of their
        /// latest round and their current hand to GetNewlyAddedLetters. Every value the callback
        /// needs is copied into locals first, because the callback runs later while the room state
        /// keeps changing. Last throws if that player has no round yet.
        /// </summary>
        private void HandleNextRoundServerBackup(ClassicServer server, int previousTurnPlayerIndex)
        {
            string playerId = PlayersOrder[previousTurnPlayerIndex];
            var reliquateHandLetters = RoundsResults.OrderBy(round => round.Key).Last(round => round.Value.PlayerId.Equals(playerId)).Value.HandLettersUnused;
            var newHandLetters = PlayersHandLetters[playerId];
            HandLetters pickedHandLetters = reliquateHandLetters.GetNewlyAddedLetters(newHandLetters);
            int matchId = MatchId;
            int playerTurnIndex = PlayerTurnIndex;
            List<char> gameLettersPull = new List<char>(GameLettersPull);
            Logger.Log($"playerId: {playerId} | reliquateHandLetters: {reliquateHandLetters} | newHandLetters: {newHandLetters} | pickedHandLetters: {pickedHandLetters} | playerTurnIndex: {playerTurnIndex} | gameLettersPull: {string.Join("", gameLettersPull)}");

            ServerBackupHandler?.AddCallbackToQueue(() => {
                Logger.Log($"playerTurnIndex2: {playerTurnIndex} | previousTurnPlayerIndex2: {previousTurnPlayerIndex} | pickedHandLetters2: {pickedHandLetters} | gameLettersPull2: {string.Join("", gameLettersPull)}");
                SendBackupNextRound(server, matchId, playerTurnIndex, previousTurnPlayerIndex, pickedHandLetters, gameLettersPull);
            });
        }

        protected virtual void SendBackupNextRound(ClassicServer server, int matchId, int playerTurnIndex, int previousTurnPlayerIndex, HandLetters pickedHandLetters, List<char> gameLettersPull)
        {
            ServerBackupNextRound.Run(server, this, matchId, playerTurnIndex, previousTurnPlayerIndex, pickedHandLetters, gameLettersPull);
        }

        /// <summary>
        /// Only the first two players in order are sent, and the second is null in a one-player
        /// game. canceled marks a cancelled rather than a finished match.
        /// </summary>
        private void SendServerBackupEndGame(ClassicServer server, bool canceled = false)
        {
            int matchId = MatchId;
            bool isRanked = Settings.IsRanked;
            string playerId1 = PlayersOrder[0];
            string playerId2 = PlayersOrder.Count > 1 ? PlayersOrder[1] : null;

            ServerBackupHandler?.AddCallbackToQueue(() => ServerBackupEndGame(server, matchId, isRanked, playerId1, playerId2, canceled));
        }

        protected virtual void ServerBackupEndGame(ClassicServer server, int matchId, bool isRanked, string playerId1, string playerId2, bool canceled)
        {
            Classic.connection.serverbackup.ServerBackupEndGame.Run(server, this, matchId, isRanked, playerId1, playerId2, canceled);
        }

        /// <summary>
        /// Asserts that someone is still playing. The payload carries the refilled hand of the
        /// previous player along with the id of the player to move next.
        /// </summary>
        protected virtual GoToNextClassicRoundPayload CreateGoToNextRoundPayload(int previousTurnPlayerIndex)
        {
			AssertTool.AssertIsTrue(IsStillPlayingPlayers);
            string previousTurnPlayerId = PlayersOrder[previousTurnPlayerIndex];
            return new GoToNextClassicRoundPayload(RoomId, CurrentPlayedRoundNum, PlayersOrder[PlayerTurnIndex], previousTurnPlayerId,
                PlayersHandLetters[previousTurnPlayerId]);
        }

        /// <summary>
        /// A round can be contested only in manual mode, with two or more players still playing and
        /// a result that still allows it.
        /// </summary>
        private bool IsContestPossible(int roundNum)
        {
            return IsContestManual && PlayingPlayersNumber > 1 && RoundsResults.ContainsKey(roundNum) && RoundsResults[roundNum].CanBeContested;
        }

        /// <summary>
        /// The same test applied to the round before the current one, which is the only round a
        /// player can contest.
        /// </summary>
        private bool IsContestTime => IsContestManual && PlayingPlayersNumber > 1 && RoundsResults.ContainsKey(CurrentPlayedRoundNum - 1) && RoundsResults[CurrentPlayedRoundNum - 1].CanBeContested;

        private bool IsPlaying(string playerId)
        {
            return IsPlaying(playerId, PersistentGamePlayersInfos);
        }

        /// <summary>
        /// Static so that the static end-of-game checks can use it with explicit state.
        /// </summary>
        private static bool IsPlaying(string playerId, ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos)
        {
            return persistentGamePlayersInfos.ContainsKey(playerId) && persistentGamePlayersInfos[playerId].IsPlaying;
        }

        protected override ClassicSpecPlayerInfo CreateSpecPlayerInfo(string playerId)
        {
            return new ClassicSpecPlayerInfo(playerId);
        }

        /// <summary>
        /// After the base, waits 1000 ms and then, if a match id exists, sends the saved chat to
        /// this player alone. The file is opened without being created, and nothing is sent when
        /// the table is missing or empty.
        /// </summary>
        protected override void TrySendTchatBackup(IServer server, string playerId)
		{
			base.TrySendTchatBackup(server, playerId);
			
            DelayTool.DelayAction(1000, () => 
			{
				if (MatchId != 0)
                {
					Logger.TryLogLockInfo($"{RoomId} TchatBackupLock 1", true);
                    lock (TchatBackupLock)
                    {
						Logger.TryLogLockInfo($"{RoomId} TchatBackupLock 1", false);
						var db = GetTchatBackupDb(false);
						if (db != null)
                        {
							if (DatabaseTool.DoesTableExist(db, "tchat_backup"))
                            {
								List<TchatLine> tchatLines = db.Table<TchatLine>().ToList();
								if (tchatLines.Any())
								{
									Message msg = new Message(MessageType.CLASSIC_TCHAT_BACKUP, server.Id, new TchatBackupPayload(MatchId, tchatLines));
									server.TrySendMessage(playerId, msg);
								}
							}

							DatabaseTool.CloseReadOnlyDatabase(db);
						}
					}
					Logger.TryLogLockInfo($"{RoomId} TchatBackupLock 1", LockState.RELEASED);
				}
			});
		}

		/// <summary>
		/// With tryCreate false this returns null unless both the folder and the
		/// "&lt;MatchId&gt;.db" file already exist. With true it creates the folder and the file as
		/// needed, and returns null only if the folder cannot be created.
		/// </summary>
		private SQLiteConnection GetTchatBackupDb(bool tryCreate)
		{
			SQLiteConnection db = null;

			string folder = GetTchatDbFolder;
            if (FileTool.DoesFolderExist(folder) || (tryCreate && FileTool.CreateDirectory(folder)))
            {
				string resourceName = $"{MatchId}.db";
				string path = Path.Combine(folder, resourceName);

				if (FileTool.DoesFileExist(path) || tryCreate)
				{
					db = new SQLiteConnection(path, true);
				}
			}
            else if (tryCreate)
            {
				Logger.Log($"Folder {folder} can't be created");
            }
			return db;
		}

        /// <summary>
        /// Handles a player rejoining a game they had started, while the game is still running. The
        /// round clock start is rebuilt from the time spent before the disconnect.
        /// </summary>
        protected override void HandleJoinRoomPersistentPlayerState(IServer server, string playerId)
        {
            base.HandleJoinRoomPersistentPlayerState(server, playerId);
            PersistentPlayerInfo<ClassicOnlinePlayer> persistentPlayerInfo = PersistentGamePlayersInfos[playerId];
            if (persistentPlayerInfo.PlayerGameState == PlayerGameState.STARTED_GAME && IsGameInProgressAndNotEnded)
            {
                TrySendServerBackupPlayerReconnected(server, playerId);
                long currentTimeMillis = TimeUtils.CurrentTickTimeMillis();
                // Sets the start only if unset: start = now - spent, e.g. now 50000 and spent
                // 12000 give 38000; no time spent (a round left as it began) gives now.
                StartRoundTimeMs ??= currentTimeMillis - (persistentPlayerInfo.TimeMsSpentInCurrentRound ?? 0);

                // Delayed games have no shared clock, so they are neither paused nor resumed here.
                if (!IsDelayedGame)
                {
                    // The game stays paused while any player is still away. When the last one
                    // returns, an adjourned game is un-adjourned with a continue backup, the clock
                    // resumes and the reconnection wait ends.
                    if (AreThereDisconnectedPlayers)
                    {
                        TryPauseGame(currentTimeMillis);
                    }
                    else 
                    {
                        if (IsGameAdjourned)
                        {
                            IsGameAdjourned = false;
                            TrySendBackupContinueMatch(server);
                        }
                        ResumeGame(currentTimeMillis);
                        WaitReconnectionStartTimeMs = null;
                    }
                }
                
                // Clears the stored spent time so that the next disconnect records a fresh value.
                persistentPlayerInfo.TimeMsSpentInCurrentRound = null;
            }
        }

        protected virtual void TrySendServerBackupPlayerReconnected(IServer server, string playerId)
        {
            // The match id and the player index are copied now because the callback runs later.
            int matchId = MatchId;
            int playerIndex = PlayersOrder.IndexOf(playerId);
            ServerBackupHandler?.AddCallbackToQueue(() => ServerBackupPlayerReconnects(server, matchId, playerIndex));
        }

        protected virtual void ServerBackupPlayerReconnects(IServer server, int matchId, int playerIndex)
        {
            ServerBackupPlayerReconnected.Run(server, this, matchId, playerIndex);
        }

        protected virtual void TrySendBackupContinueMatch(IServer server)
        {
            int matchId = MatchId;
            ServerBackupHandler?.AddCallbackToQueue(() => ServerBackupSendContinueMatch(server, matchId));
        }

        protected virtual void ServerBackupSendContinueMatch(IServer server, int matchId)
        {
            ServerBackupContinueMatch.Run(server, this, matchId);
        }

        /// <summary>
        /// True when any persistent player is in LEFT_ROOM, which keeps a rejoined game paused.
        /// </summary>
        private bool AreThereDisconnectedPlayers => PersistentGamePlayersInfos.Values.Any(playerInfo => playerInfo.PlayerGameState == PlayerGameState.LEFT_ROOM);

        /// <summary>
        /// Rounds are sent sorted by number. Only spectators get a copy of the spectator info, and
        /// the turn id is null outside a game.
        /// </summary>
        protected override void SendJoinRoomSuccessMessage(string playerId, IServer server, PlayerState playerState, bool isFirstPlayer, bool movedToCloneRoom)
        {
            List<ClassicRoundResult> roundsResults = RoundsResults.Keys.OrderBy(roundNum => roundNum).Select(roundNum => RoundsResults[roundNum]).ToList();
            Dictionary<string, ClassicSpecPlayerInfo> specPlayersInfo = (playerState == PlayerState.SPECTATING)
                ? new Dictionary<string, ClassicSpecPlayerInfo>(SpecPlayersInfo)
                : null;

            bool isGameEnded = IsGameInProgress && IsGameEnded;
            string playerTurnId = IsGameInProgress ? PlayersOrder[PlayerTurnIndex] : null;
            IEnumerable<string> waitForPlayersNextRoundReady = GetWaitForPlayersNextRoundReady;
            var payload = CreateJoinClassicRoomPayload(movedToCloneRoom, roundsResults, isGameEnded, playerTurnId,
                waitForPlayersNextRoundReady, specPlayersInfo);
            Message message = new Message(JoinRoomSuccessMessageType, server.Id, payload);
            
            server.TrySendMessage(playerId, message);
        }

        /// <summary>
        /// Yields ids only between rounds, when the current round already has a result: with round
        /// 5 and 5 results, that is each playing player without a ready flag. It assumes results
        /// are numbered 1 to n without gaps, and it is re-evaluated each time it is enumerated.
        /// </summary>
        private IEnumerable<string> GetWaitForPlayersNextRoundReady { get {
            if (IsGameInProgress && CurrentPlayedRoundNum == RoundsResults.Count)
            {
                foreach (PersistentPlayerInfo<ClassicOnlinePlayer> playerInfo in PersistentGamePlayersInfos.Values)
                {
                    if (playerInfo.IsPlaying &&
                        (!RoundInfo.ContainsKey(playerInfo.Id) || !RoundInfo[playerInfo.Id].IsReadyForNextRound))
                    {
                        yield return playerInfo.Id;
                    }
                }
            } } }

        /// <summary>
        /// Now minus round start minus the running pause. Example: start 10000, pause began at
        /// 35000 and now is 40000 give 40000 - 10000 - 5000 = 25000. With no pause the pause is 0,
        /// and it is null when no round start is set.
        /// </summary>
        protected int? RoundSpentTimeMs
        {
            get
            {
                long currentTime = TimeUtils.CurrentTickTimeMillis();
                int pauseTimeMs = (int)(currentTime - RoundStartPauseTimeMs).GetValueOrDefault();
                return (int?)(currentTime - StartRoundTimeMs - pauseTimeMs);
            }
        }

        /// <summary>
        /// Null when no reconnection wait is running.
        /// </summary>
        protected int? WaitReconnectionSpentTimeMs
        {
            get
            {
                long currentTime = TimeUtils.CurrentTickTimeMillis();
                return (int?)(currentTime - WaitReconnectionStartTimeMs);
            }
        }

        private bool IsTurnToPlay(string playerId)
        {
            return PlayersOrder[PlayerTurnIndex].Equals(playerId);
        }

        /// <summary>
        /// Records a skipped round: no word, no switch and a given time. Moving to spectator is not
        /// allowed through this path.
        /// </summary>
        public void RoundSkipped(IServer server, string playerId, int roundNum, int roundTimeMs, bool stopPlaying = false, bool switchingToSpectate = false, bool forfeited = false, bool sendDgNextRoundMessage = true)
        {
            AssertTool.AssertIsTrue(!switchingToSpectate);
            RoundEnded(server, playerId, roundNum, null, null, null, roundTimeMs, stopPlaying, null, forfeited, sendDgNextRoundMessage);
        }

        /// <summary>
        /// Checks the word against the player's hand and the board first. On failure only this
        /// player gets the error, and the round stays open.
        /// </summary>
        public void WordValidated(IServer server, string playerId, int roundNum, OnlineWord word, List<int> lettersOnBoardYetIndices, int roundTimeMs, List<string> invalidWords)
        {
            string checkResults = CheckWordToValidate(PlayersHandLetters[playerId], word, lettersOnBoardYetIndices);

            if (!string.IsNullOrWhiteSpace(checkResults))
            {
                Message msgFail = new Message(MessageType.ERROR_MESSAGE, server.Id, ErrorMessagePayload.Build(checkResults));
                server.TrySendMessage(playerId, msgFail);
            }
            else
            {
                RoundEnded(server, playerId, roundNum, word, lettersOnBoardYetIndices, null, roundTimeMs, invalidWords: invalidWords);
            }
        }

        /// <summary>
        /// Rejects the switch with an error to the player alone, and the round stays open.
        /// Otherwise the switch ends the round.
        /// </summary>
        public void SwitchLetters(IServer server, string playerId, int roundNum, IEnumerable<char> lettersToSwitch, int roundTimeMs)
        {
            string checkResults = CheckLettersToSwitch(PlayersHandLetters[playerId], lettersToSwitch);

            if (!string.IsNullOrWhiteSpace(checkResults))
            {
                Message msgFail = new Message(MessageType.ERROR_MESSAGE, server.Id, ErrorMessagePayload.Build(checkResults));
                server.TrySendMessage(playerId, msgFail);
            }
            else
            {
                RoundEnded(server, playerId, roundNum, null, null, lettersToSwitch, roundTimeMs);
            }
        }

        /// <summary>
        /// Walks the word's squares. An index listed as already on the board must match the board
        /// letter there. A joker uses up a ' ' from a working copy, and any other letter uses up
        /// itself. The original hand tells a letter that is missing from one with too few copies.
        /// Example: hand "AAB" and word "AAA" fail on the third A with the not-enough-copies
        /// message. Returns null when the word is valid.
        /// </summary>
        private string CheckWordToValidate(HandLetters playersHandLetter, OnlineWord word, ICollection<int> lettersOnBoardYetIndices)
        {
            HandLetters tmpHand = new HandLetters(playersHandLetter);
            SquareMove squareMove = new SquareMove(word.StartingSquare);
            for (int i = 0; i < word.Word.Length; i++)
            {
                char wordLetter = word.Word[i];
                bool isJoker = word.JokerIndices.Contains(i);
                if (lettersOnBoardYetIndices.Contains(i))
                {
                    if (GetBoardLetterAt(squareMove) != wordLetter)
                    {
                        return "Le mot entré est invalide.";
                    }
                }
                else if (isJoker)
                {
                    if (tmpHand.JokersNumber > 0)
                    {
                        tmpHand.Remove(' ');
                    }
                    else if (playersHandLetter.JokersNumber <= 0)
                    {
                        return "La main ne contient pas de joker.";
                    }
                    else
                    {
                        return "La main ne contient pas assez de jokers.";
                    }
                }
                else if (tmpHand.Contains(wordLetter))
                {
                    tmpHand.Remove(wordLetter);
                }
                else if (!playersHandLetter.Contains(wordLetter))
                {
                    return "La main ne contient pas de [" + wordLetter + "].";
                }
                else
                {
                    return "La main ne contient pas assez de fois la lettre [" + wordLetter + "].";
                }

                squareMove.GoNext();
            }
            return null;
        }

        /// <summary>
        /// Scans each round with a validated word that was not rightly contested and returns the
        /// first letter placed on the square. It returns null for an empty square.
        /// </summary>
        private char? GetBoardLetterAt(Square square)
        {
            foreach (ClassicRoundResult roundResult in RoundsResults.Values)
            {
                if (roundResult.HasWordBeenValidated && !roundResult.HasBeenRightlyContested)
                {
                    SquareMove squareMove = new SquareMove(roundResult.Word.StartingSquare);
                    string wordStr = roundResult.Word.Word;
                    for (int i = 0; i < wordStr.Length; i++)
                    {
                        char wordLetter = wordStr[i];
                        if (squareMove.LineIndex == square.LineIndex && squareMove.ColIndex == square.ColIndex)
                        {
                            return wordLetter;
                        }
                        squareMove.GoNext();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A switch needs at least PulledLettersNumber letters in the bag. Example: 7 per hand with
        /// 6 left is refused. Letters not in the hand are gathered into a single message, worded
        /// for one letter or several.
        /// </summary>
        private string CheckLettersToSwitch(HandLetters handLetters, IEnumerable<char> lettersToSwitch)
        {
            int letterPullNum = GameLettersPull.Count;
            if (letterPullNum < GameSettings.PulledLettersNumber)
            {
                return "Il ne reste plus assez de lettres dans le sac (" + letterPullNum + ") pour en échanger.";
            }

            HandLetters tmpHand = new HandLetters(handLetters);
            List<char> wrongLetters = new List<char>();
            foreach (char lettertoSwich in lettersToSwitch)
            {
                if (!handLetters.Contains(lettertoSwich))
                {
                    wrongLetters.Add(lettertoSwich);
                }
                else
                {
                    tmpHand.Remove(lettertoSwich);
                }
            }

            if (wrongLetters.Count == 1)
            {
                return "La lettre [" + wrongLetters.First() + "] ne peut pas être échangée car elle n'est pas dans la main.";
            }
            if (wrongLetters.Count > 1)
            {
                return "Les lettres [" + string.Join(", ", wrongLetters) + "] ne peuvent pas être échangées car elle ne sont pas dans la main.";
            }
            return null;
        }

        /// <summary>
        /// A null round time is what marks the round as expired in RoundEnded.
        /// </summary>
        public void TimeExpired(IServer server, string playerId, int roundNum)
        {
            RoundEnded(server, playerId, roundNum, null, null, null, null, invalidWords: null);
        }

        /// <summary>
        /// Every round outcome ends here. stopPlaying lets a player already removed from Players
        /// still close their round. The round number must be current or this throws. A second call
        /// for the same player or round is logged and ignored.
        /// </summary>
        private void RoundEnded(IServer server, string playerId, int roundNum, OnlineWord word,
            List<int> lettersOnBoardYetIndices, IEnumerable<char> lettersToSwitch, int? roundTimeMs, bool stopPlaying = false, 
            List<string> invalidWords = null, bool forfeited = false, bool sendDgNextRoundMessage = true)
        {
            Logger.TryLogLockInfo($"{RoomId} Players 3", true);
            lock (Players)
            {
                Logger.TryLogLockInfo($"{RoomId} Players 3", false);
                if (stopPlaying || Players.ContainsKey(playerId))
                {
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        bool hasTimeExpired = !roundTimeMs.HasValue;
                        // When time expired, the player's whole remaining time is recorded.
                        // Example: 300 s allowed with 250000 ms used records 50000, so their total
                        // reaches 300000 and no time is left.
                        int timeMs = UseChrono ? roundTimeMs ?? GetPlayerTimeLeft(playerId) : 0;
                        
                        Logger.TryLogLockInfo($"{RoomId} RoundInfo 1", true);
                        lock (RoundInfo)
                        {
                            Logger.TryLogLockInfo($"{RoomId} RoundInfo 1", false);
                            // RoundInfo is filled first so the same player cannot end the round
                            // twice. The result is added under RoundsResults afterwards.
                            if (!RoundInfo.ContainsKey(playerId))
                            {
                                if (!RoundInfo.TryAdd(playerId, ClassicRoundPlayerInfo.BuildRoundEnded()))
                                {
                                    Logger.TryLogLockInfo($"{RoomId} RoundInfo 1-1", LockState.RELEASED);
                                    Logger.TryLogLockInfo($"{RoomId} Players 3-1", LockState.RELEASED);
                                    throw new Exception("Round info was not added in RoundInfo");
                                }
                            }
                            else 
                            {
                                Logger.Log("CLASSIC ERROR: Round info has been registered yet for " + playerId);
                                Logger.TryLogLockInfo($"{RoomId} RoundInfo 1-2", LockState.RELEASED);
                                Logger.TryLogLockInfo($"{RoomId} Players 3-2", LockState.RELEASED);
                                return;
                            }
                        }

                        Logger.TryLogLockInfo($"{RoomId} RoundInfo 1-3", LockState.RELEASED);
                        Logger.TryLogLockInfo($"{RoomId} RoundsResults 3", true);
                        lock (RoundsResults)
                        {
                            Logger.TryLogLockInfo($"{RoomId} RoundsResults 3", false);
                            // Once the next player acts, the previous round can no longer be
                            // contested, so it is closed as NOT_CONTESTED.
                            if (RoundsResults.ContainsKey(roundNum - 1))
                            {
                                ClassicRoundResult prevRoundResult = RoundsResults[roundNum - 1];
                                if (prevRoundResult.CanBeContested)
                                {
                                    prevRoundResult.ContestState = ContestState.NOT_CONTESTED;
                                }
                            }
                            // The hand is copied before any letters are removed, so the result
                            // keeps the hand as it was before the move.
                            HandLetters handLetters = new HandLetters(PlayersHandLetters[playerId]);
                            // StartRoundTimeMs minus now is negative, which puts startDate back at
                            // the moment the round began.
                            DateTime? startDate = UseChrono ? DateTime.Now.AddMilliseconds((double)(StartRoundTimeMs - TimeUtils.CurrentTickTimeMillis())) : (DateTime?)null;
                            ClassicRoundResult classicRoundResult = new ClassicRoundResult(playerId, startDate, word, handLetters, lettersOnBoardYetIndices, lettersToSwitch, timeMs, invalidWords,
                                IsContestManual ? ContestState.CAN_BE_CONTESTED : ContestState.CANT_BE_CONTESTED, 
                                AdditionalMinuteCurrentlyTriggered, hasTimeExpired, new List<string>(ForfeitPlayerIds));
                            if (!RoundsResults.ContainsKey(CurrentPlayedRoundNum))
                            {
                                if (!RoundsResults.TryAdd(CurrentPlayedRoundNum, classicRoundResult))
                                {
                                    Logger.TryLogLockInfo($"{RoomId} RoundsResults 3-2", LockState.RELEASED);
                                    Logger.TryLogLockInfo($"{RoomId} Players 3-3", LockState.RELEASED);
                                    throw new Exception("Round result was not added in RoundsResults");
                                }
                            }
                            else 
                            {
                                Logger.Log("CLASSIC ERROR: Round result has been registered yet for round " + CurrentPlayedRoundNum);
                                Logger.TryLogLockInfo($"{RoomId} RoundsResults 3-1", LockState.RELEASED);
                                Logger.TryLogLockInfo($"{RoomId} Players 3-4", LockState.RELEASED);
                                return;
                            }

                            // Only the letters that left the hand are removed: those of a word, or
                            // the switched ones. A forfeit returns the whole hand to the bag
                            // instead.
                            if (word != null)
                            {
                                PlayersHandLetters[playerId].RemoveLetters(classicRoundResult.HandWordLettersUsed);
                            }
                            else if (lettersToSwitch != null)
                            {
                                PlayersHandLetters[playerId].RemoveLetters(lettersToSwitch);
                            }
                            else if (forfeited)
                            {
                                HandlePlayerForfeitHandLetters(playerId);
                            }

                            HandleRoundEndedLateStuff(server, playerId, classicRoundResult, hasTimeExpired, sendDgNextRoundMessage);
                        }
                        Logger.TryLogLockInfo($"{RoomId} RoundsResults 3-3", LockState.RELEASED);
                    }
                    else 
                    {
                        Logger.TryLogLockInfo($"{RoomId} Players 3-5", LockState.RELEASED);
                        throw new Exception("Bad RoundNum");
                    }
                }
                else 
                {
                    Logger.TryLogLockInfo($"{RoomId} Players 3-6", LockState.RELEASED);
                    throw new Exception("Players should contain player's ID");
                }
            }
            Logger.TryLogLockInfo($"{RoomId} Players 3-7", LockState.RELEASED);
        }

        /// <summary>
        /// The base version only broadcasts and backs up the result. sendDgNextRoundMessage is
        /// passed on for overrides.
        /// </summary>
        protected virtual void HandleRoundEndedLateStuff(IServer server, string playerId, ClassicRoundResult roundResult, bool hasTimeExpired, bool sendDgNextRoundMessage)
        {
            BroadcastRoundEndedInfo(server, roundResult, hasTimeExpired); 
        }

        private void BroadcastRoundEndedInfo(IServer server, ClassicRoundResult classicRoundResult, bool hasTimeExpired)
        {
			// The backup is queued before clients are told about the round.
			SendBackupRoundEnded(server, classicRoundResult, hasTimeExpired);
            CreateAndSendRoundEndedMessage(server, classicRoundResult);
        }

        protected virtual void CreateAndSendRoundEndedMessage(IServer server, ClassicRoundResult roundResult)
        {
            ClassicRoundEndedPayload payload = new ClassicRoundEndedPayload(RoomId, CurrentPlayedRoundNum, roundResult.Word, roundResult.HandLetters, roundResult.LettersOnBoardYetIndices, 
                roundResult.SwitchedLetters, roundResult.TimeMs, roundResult.InvalidWords, roundResult.HasTimeExpired, roundResult.ForfeitPlayerIds, roundResult.PlayerId);
            Message msg = new Message(MessageType.CLASSIC_ROUND_ENDED, server.Id, payload);
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        /// <summary>
        /// Copies the round state and the hand after the letters were removed, because the callback
        /// runs later.
        /// </summary>
        private void SendBackupRoundEnded(IServer server, ClassicRoundResult classicRoundResult, bool hasTimeExpired)
        {
            int matchId = MatchId;
            int playerTurnIndex = PlayerTurnIndex;
            int roundNum = CurrentPlayedRoundNum;
            HandLetters playerHandLetters = new HandLetters(PlayersHandLetters[classicRoundResult.PlayerId]);
            ServerBackupHandler?.AddCallbackToQueue(() => BackupRoundEnded(server, classicRoundResult, matchId, playerTurnIndex, roundNum, playerHandLetters, hasTimeExpired));
        }

        protected virtual void BackupRoundEnded(IServer server, ClassicRoundResult classicRoundResult, int matchId, int playerTurnIndex, int roundNum, HandLetters playerHandLetters, bool hasTimeExpired)
        {
            ServerBackupRecordRoundGame.Run((ClassicServer)server, this, matchId, classicRoundResult.StartDate, playerTurnIndex, roundNum, classicRoundResult.Word, classicRoundResult.InvalidWords,
                classicRoundResult.LettersOnBoardYetIndices, classicRoundResult.SwitchedLetters, classicRoundResult.HasRoundBeenSkipped, 
                classicRoundResult.TimeMs, playerHandLetters, hasTimeExpired);
        }

        /// <summary>
        /// Asks the other playing players still in the room. With nobody else there, the new game
        /// is accepted at once.
        /// </summary>
        public void AskStartNewGame(IServer server, string playerId, AskCancelAdjournOrNewGamePayload payload)
		{
			List<string> otherPlayerIds = StillInRoomPlayingPlayerIds(playerId);

			if (otherPlayerIds.Any())
			{
				Message msg = new Message(MessageType.ASK_RETRY, server.Id, payload);
				server.TrySendMessage(msg, otherPlayerIds);
			}
			else
			{
				AcceptStartNewGame(server);
			}
		}

        /// <summary>
        /// Sends REWARDED_AD_CONFIRMED to every room player except the first non-bot persistent
        /// player, then accepts a new game after 10000 ms.
        /// </summary>
        private void DelayForceStartNewGame(IServer server)
        {
            string humanPlayerId = PersistentGamePlayerIds.FirstOrDefault(id => !OnlineBotHelper.IsBot(id));
            Message msg = new Message(MessageType.REWARDED_AD_CONFIRMED, server.Id);
            server.TrySendMessage(msg, RoomPlayerIdsExcept(humanPlayerId));
            DelayTool.DelayAction(10000, () => AcceptStartNewGame(server));
        }

        /// <summary>
        /// Marks players who ended or left the game, and are still in the room as non-spectators,
        /// as waiting for the next game. It then tries to start one, which does nothing while
        /// adjourned, and broadcasts the states.
        /// </summary>
        public void AcceptStartNewGame(IServer server)
		{
			Logger.TryLogLockInfo($"{RoomId} Players 4", true);
			lock (Players)
			{
				Logger.TryLogLockInfo($"{RoomId} Players 4", false);
				foreach (PersistentPlayerInfo<ClassicOnlinePlayer> persistentPlayerInfo in PersistentGamePlayersInfos.Values)
				{
					if (persistentPlayerInfo.PlayerGameState == PlayerGameState.ENDED_GAME ||
                        persistentPlayerInfo.PlayerGameState == PlayerGameState.LEFT_ROOM)
					{
						if (Players.ContainsKey(persistentPlayerInfo.Id) && !Players[persistentPlayerInfo.Id].IsSpectating)
                        {
                            Players[persistentPlayerInfo.Id].SetWaitingForNextGame();
                        }
					}
				}

				TryTriggerNewGame(server);
				BroadcastPlayersState(server);
			}
			Logger.TryLogLockInfo($"{RoomId} Players 4", LockState.RELEASED);
		}

		public void DeclineStartNewGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload)
		{
			Message msg = new Message(MessageType.DECLINE_RETRY, server.Id, payload);
			server.TrySendMessage(msg, StillInRoomPlayingPlayerIds());
		}
		
		/// <summary>
		/// Pauses the clock before asking. A game with a single persistent player is cancelled at
		/// once.
		/// </summary>
		public void TryAskCancelGame(ClassicServer server, AskCancelAdjournOrNewGamePayload payload)
		{
			TryPauseGame(TimeUtils.CurrentTickTimeMillis());
			if (PersistentGamePlayerIds.Count() > 1)
			{
				AskCancelGame(server, payload);
			}
			else
			{
				AcceptCancelGame(server);
			}
		}

		protected virtual void AskCancelGame(ClassicServer server, AskCancelAdjournOrNewGamePayload payload)
        {
            AskingGameFutureState = AskingOnlineGameFutureState.ASKING_CANCEL;
            BroadcastAskCancelGame(server, payload);
        }

        protected virtual void BroadcastAskCancelGame(ClassicServer server, AskCancelAdjournOrNewGamePayload payload)
        {
            Message msg = new Message(MessageType.ASK_CANCEL_GAME, server.Id, payload);
            server.TrySendMessage(msg, RoomPlayerIdsExcept(payload.PlayerId));
        }

		/// <summary>
		/// The end-game backup with canceled true is queued before the room is cancelled.
		/// </summary>
		public virtual void AcceptCancelGame(ClassicServer server, bool tryTriggerNewGame = true)
		{
			AskingGameFutureState = AskingOnlineGameFutureState.NONE;
            SendServerBackupEndGame(server, true);
			CancelGame(server, tryTriggerNewGame);
		}

		/// <summary>
		/// Clears the pending request and restarts the clock paused by the request.
		/// </summary>
		public virtual void DeclineCancelGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload)
		{
			AskingGameFutureState = AskingOnlineGameFutureState.NONE;
			ResumeGame(TimeUtils.CurrentTickTimeMillis());
			BroadcastDeclineCancelGame(server, payload);
		}

		protected virtual void BroadcastDeclineCancelGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload)
		{
			Message msg = new Message(MessageType.DECLINE_CANCEL_GAME, server.Id, payload);
			server.TrySendMessage(msg, RoomPlayerIds);
		}

        /// <summary>
        /// Pauses first. With other players it waits for their answer, and with one player it
        /// adjourns at once.
        /// </summary>
        public void AskAdjournGame(ClassicServer server, string playerId, AskCancelAdjournOrNewGamePayload payload)
        {
            TryPauseGame(TimeUtils.CurrentTickTimeMillis());
            if (PersistentGamePlayerIds.Count() > 1)
            {
                AskingGameFutureState = AskingOnlineGameFutureState.ASKING_ADJOURN;
                Message msg = new Message(MessageType.ASK_ADJOURN_GAME, server.Id, payload);
                server.TrySendMessage(msg, RoomPlayerIdsExcept(playerId));
            }
            else
            {
                AcceptAdjournGame(server);
            }
        }

        /// <summary>
        /// Marks the game adjourned, refreshes each room player's last activity time, queues the
        /// adjourn backup and notifies the room.
        /// </summary>
        public void AcceptAdjournGame(ClassicServer server)
		{
			IsGameAdjourned = true;
            AskingGameFutureState = AskingOnlineGameFutureState.NONE;
            foreach (string playerId in RoomPlayerIds)
            {
                server.UpdateLastActivityTime(playerId);
            }
            TrySendBackupAdjournGame(server);
            Message msg = new Message(MessageType.GAME_ADJOURNED, server.Id);
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        private void TrySendBackupAdjournGame(ClassicServer server)
        {
            ServerBackupHandler?.AddCallbackToQueue(() => SendBackupAdjournGame(server));
        }

        /// <summary>
        /// Clears the pending request and resumes the clock paused by AskAdjournGame.
        /// </summary>
        public void DeclineAdjournGame(IServer server, DeclineCancelAdjournOrNewGamePayload payload)
        {
            AskingGameFutureState = AskingOnlineGameFutureState.NONE;
            ResumeGame(TimeUtils.CurrentTickTimeMillis());
            Message msg = new Message(MessageType.GAME_NOT_ADJOURNED, server.Id, payload);
            server.TrySendMessage(msg, RoomPlayerIds);
        }

		/// <summary>
		/// Between rounds an abandon only goes through with forceOpponentAbandon, which marks each
		/// waiting player ready. Without it the abandon is logged and dropped. AbandonGame takes
		/// RoundNumLock again, which works because C# locks are re-entrant.
		/// </summary>
		public void TryAbandonGame(ClassicServer server, string playerId, int roundNum, int roundTimeMs, bool forceOpponentAbandon)
		{
            if (PersistentGamePlayerIds.Contains(playerId))
			{
                lock (Players)
                {
                Logger.TryLogLockInfo($"{RoomId} RoundNumLock 14", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 14", false);
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        List<string> stillPlayingWaitForNextRoundIds = GetWaitForPlayersNextRoundReady.ToList();
                        if (stillPlayingWaitForNextRoundIds.Any())
                        {
                            if (forceOpponentAbandon)
                            {
                                Logger.Log(OnlineMode + " | Force opponent abandon while between two rounds");
                                foreach (string stillPlayingWaitForNextRoundId in stillPlayingWaitForNextRoundIds)
                                {
                                    ReadyForNextRound(server, stillPlayingWaitForNextRoundId, CurrentPlayedRoundNum, null, true);
                                }
                            }
                            else 
                            {
                                Logger.Log(OnlineMode + " WARNING | Abandon while between two rounds: next round not triggered");
                            }
                        }
                        else
                        {
                            AbandonGame(server, playerId, roundNum, roundTimeMs);
                        }
                    }
                    else 
                    {
                        Logger.TryLogLockInfo($"{RoomId} RoundNumLock 14-1", LockState.RELEASED);
                        throw new Exception("Bad RoundNum");
                    }
                }
                Logger.TryLogLockInfo($"{RoomId} RoundNumLock 14-2", LockState.RELEASED);
                }
            }
            else
            {
                throw new Exception("Players should contain player's ID");
            }
        }

        /// <summary>
        /// Marks the player FORFEIT and broadcasts it. If it is their turn, or only one player
        /// remains, the current round is forced to end as forfeited. Otherwise their hand goes back
        /// to the bag at once. A delayed game moves on right away after a forced round.
        /// </summary>
        private void AbandonGame(ClassicServer server, string playerId, int roundNum, int roundTimeMs)
        {
            if (PersistentGamePlayerIds.Contains(playerId))
			{
                Logger.TryLogLockInfo($"{RoomId} RoundNumLock 15", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 15", false);
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        HandlePlayerStoppedPlaying(server, playerId);
                        SpecPlayersInfo.TryRemove(playerId, out _);
                        PersistentGamePlayersInfos[playerId].PlayerGameState = PlayerGameState.FORFEIT;
                        ForfeitPlayerIds.Add(playerId);
                        BroadcastPersistentGamePlayersInfosUpdateMessage(server);

                        bool isForcedNextRound = false;
                        if (IsStillPlayingPlayers)
                        {
                            if (IsTurnToPlay(playerId))
                            {
                                isForcedNextRound = true;
                                TryForceTriggerNextRound(server, roundTimeMs, forfeited: true);
                            }
                            else if (PlayingPlayersNumber == 1) 
                            {
                                isForcedNextRound = true;
                                TryForceTriggerNextRound(server, roundTimeMs, forfeited: true);
                            }
                            else
                            {
                                HandlePlayerForfeitHandLetters(playerId);
                            }
                        }
                        else 
                        {
                            Logger.Log("Classic ERROR | Some players should still be playing");
                        }

                        SendForfeitToBackupServer(server, playerId);
                        if (isForcedNextRound && IsDelayedGame)
                        {
                            TryGoToNextRoundOrEndGame(server, playerId, null);
                        }
                    }
                    else 
                    {
                        Logger.TryLogLockInfo($"{RoomId} RoundNumLock 15-1", LockState.RELEASED);
                        throw new Exception("Bad RoundNum");
                    }
                }
                Logger.TryLogLockInfo($"{RoomId} RoundNumLock 15-2", LockState.RELEASED);
            }
            else 
            {
                throw new Exception("Players should contain player's ID");
            }
        }

        /// <summary>
        /// Cancels the last recorded round only when the caller is at the current round number, and
        /// throws otherwise.
        /// </summary>
        public void TryCancelPreviousRound(ClassicServer server, string playerId, int roundNum)
		{
			if (PersistentGamePlayerIds.Contains(playerId))
			{
				Logger.TryLogLockInfo($"{RoomId} RoundNumLock 16", true);
				lock (RoundNumLock)
				{
					Logger.TryLogLockInfo($"{RoomId} RoundNumLock 16", false);
					if (roundNum == CurrentPlayedRoundNum)
					{
						CancelPreviousRound(server);
					}
					else
					{
						Logger.TryLogLockInfo($"{RoomId} RoundNumLock 16-1", LockState.RELEASED);
						throw new Exception("Bad RoundNum");
					}
				}
				Logger.TryLogLockInfo($"{RoomId} RoundNumLock 16-2", LockState.RELEASED);
			}
			else
			{
				throw new Exception("Players should contain player's ID");
			}
		}

		/// <summary>
		/// Removes the last result and steps CurrentPlayedRoundNum back. The bag is fixed per case
		/// before the hand is restored to its pre-round copy.
		/// </summary>
		private void CancelPreviousRound(ClassicServer server)
		{
			int previousRoundNum = CurrentPlayedRoundNum - 1;
			
            Logger.TryLogLockInfo($"{RoomId} RoundsResults 4", true);
            lock (RoundsResults)
            {
                Logger.TryLogLockInfo($"{RoomId} RoundsResults 4", false);
                if (!RoundsResults.TryRemove(previousRoundNum, out ClassicRoundResult roundResultToCancel))
                {
                    throw new Exception("Round was not removed from RoundsResults");
                }

                CurrentPlayedRoundNum--;
                if (roundResultToCancel.HasWordBeenValidated)
                {
                    // For an accepted word, the letters drawn afterwards go back to the bag, and
                    // the word's own letters return through the restored hand. A rightly contested
                    // word already had both undone by HandleContestResult.
                    if (!roundResultToCancel.HasBeenRightlyContested)
                    {
                        foreach (char letter in roundResultToCancel.HandLettersUnused.GetNewlyAddedLetters(PlayersHandLetters[roundResultToCancel.PlayerId]).GetEnumerableLetters)
                        {
                            GameLettersPull.Add(letter);
                        }
                    }
                }
                else if (roundResultToCancel.HasLettersBeenSwitched)
                {
                    foreach (char letter in PlayersHandLetters[roundResultToCancel.PlayerId].GetEnumerableLetters)
                    {
                        GameLettersPull.Add(letter);
                    }
                    foreach (char letter in roundResultToCancel.HandLetters.GetEnumerableLetters)
                    {
                        GameLettersPull.Remove(letter);
                    }
                }
                PlayersHandLetters[roundResultToCancel.PlayerId] = new HandLetters(roundResultToCancel.HandLetters);

                // The round before becomes contestable again in manual mode when it was an
                // accepted word. It relies on round numbers having no gaps.
                if (RoundsResults.Any()) 
                {
                    ClassicRoundResult prevPrevRoundResult = RoundsResults[CurrentPlayedRoundNum - 1];
                    if (IsContestManual && prevPrevRoundResult.HasWordBeenValidated && !prevPrevRoundResult.HasBeenRightlyContested)
                    {
                        prevPrevRoundResult.ContestState = ContestState.CAN_BE_CONTESTED;
                    }
                }

                TmpCheckLettersPull();

                // The turn goes back to the player whose round was cancelled.
                PlayerTurnIndex = PlayersOrder.IndexOf(roundResultToCancel.PlayerId);
            }
            Logger.TryLogLockInfo($"{RoomId} RoundsResults 4", LockState.RELEASED);

            // The round clock restarts from now with no pause, and spectator word previews are
            // reset.
            StartRoundTimeMs = TimeUtils.CurrentTickTimeMillis();
            RoundStartPauseTimeMs = null;
            foreach (PersistentPlayerInfo<ClassicOnlinePlayer> playerInfo in PersistentGamePlayersInfos.Values)
            {
                if (SpecPlayersInfo.ContainsKey(playerInfo.Id))
                {
                    TryGetAddSpecPlayerInfo(playerInfo.Id).ResetWordValues();
                }
            }
            BroadcastCancelPreviousRoundMessage(server);
            // This should never be reached on a local server. The callback reads the round number,
            // bag and hands when it runs, and CurrentPlayedRoundNum + 1 is the round number as it
            // was before the cancel.
            ServerBackupHandler?.AddCallbackToQueue(() => {
                if (server.IsLocal)
                {
                    AssertTool.ShouldNotBeCalled();
                    return;
                }
                int roundNum = CurrentPlayedRoundNum + 1;
                List<char> gameLettersPull = new List<char>(GameLettersPull);
                List<HandLetters> playerHands = PlayersOrder.Select(playerId => PlayersHandLetters[playerId]).ToList();
                ServerBackupCancelPreviousRound.Run(server, this, MatchId, roundNum, playerHands, gameLettersPull);
            });
        }

        private void BroadcastCancelPreviousRoundMessage(IServer server)
        {
            RoundNumPayload roundNumPayload = new RoundNumPayload(RoomId, CurrentPlayedRoundNum);
            Message msgModify = new Message(MessageType.CANCEL_PREVIOUS_ROUND, server.Id, roundNumPayload);
            server.TrySendMessage(msgModify, RoomPlayerIds);
        }

        private void SendForfeitToBackupServer(ClassicServer server, string playerId)
        {
            // The match id, index and bag are copied for the later callback.
            int matchId = MatchId;
            int playerIndex = PlayersOrder.IndexOf(playerId);
            List<char> gameLettersPull = new List<char>(GameLettersPull);
            ServerBackupHandler?.AddCallbackToQueue(() => ServerBackupSendForfeit(server, matchId, playerIndex, gameLettersPull));
        }

        protected virtual void ServerBackupSendForfeit(ClassicServer server, int matchId, int playerIndex, List<char> gameLettersPull)
        {
            ServerBackupForfeit.Run(server, this, matchId, playerIndex, gameLettersPull);
        }

        /// <summary>
        /// Throws when the tracked bag and the rebuilt bag differ as multisets, with both sorted
        /// and blanks shown as '?'. It runs after every bag change.
        /// </summary>
        private void TmpCheckLettersPull()
        {
            List<char> dynamicGameLettersPull = DynamicGameLettersPull;
            List<char> gameLettersPull = new List<char>(GameLettersPull);
            dynamicGameLettersPull.Sort();
            gameLettersPull.Sort();
            if (!dynamicGameLettersPull.SequenceEqual(gameLettersPull))
            {
                throw new Exception("DynamicGameLettersPull != GameLettersPull:\n" + string.Join("", dynamicGameLettersPull).Replace(' ', '?') + "\n" + string.Join("", gameLettersPull).Replace(' ', '?'));
            }
        }

        /// <summary>
        /// Rebuilds the bag from the start set, minus the hand letters of each accepted,
        /// uncontested word, minus every current hand.
        /// </summary>
        private List<char> DynamicGameLettersPull
        {
            get
            {
                List<char> gameLettersPull = BaseLettersPull.GetBase;
			
                foreach (ClassicRoundResult classicRoundResult in RoundsResults.Values)
                {
                    if (classicRoundResult.HasWordBeenValidated && !classicRoundResult.HasBeenRightlyContested)
                    {
                        foreach (char letter in classicRoundResult.HandWordLettersUsed)
                        {
                            gameLettersPull.Remove(letter);
                        }
                    }
                }
                foreach (string playerId in PlayersOrder)
                {
                    foreach (char letter in PlayersHandLetters[playerId].GetEnumerableLetters)
                    {
                        gameLettersPull.Remove(letter);
                    }
                }
                return gameLettersPull;
            }
        }

        /// <summary>
        /// Allowed time plus extra minutes minus time spent in past rounds. Example: 600 s, one
        /// past extra minute and 400000 ms spent give 600000 + 60000 - 400000 = 260000. The result
        /// can be negative.
        /// </summary>
        protected virtual int GetPlayerTimeLeft(string playerId, bool includeAdditionalMinute = true)
        {
            return TimeSettings.PlayerTime * 1000
                + (includeAdditionalMinute ? GetAdditionalMinuteMs(playerId) : 0)
                - GetPastRoundsSpentTimeMs(playerId);
        }

        private int GetPastRoundsSpentTimeMs(string playerId)
        {
            // Sums TimeMs over this player's recorded rounds. TryModifyTime changes this total by
            // editing a round's TimeMs.
            return RoundsResults.Values.Where(roundResult => roundResult.PlayerId.Equals(playerId)).Sum(roundResult => roundResult.TimeMs);
        }

        private bool HasPlayerTimeLeft(string playerId)
        {
            // With no chrono, every player always has time left.
            return !UseChrono || GetPlayerTimeLeft(playerId) > 0;
        }

        private bool HasSomePlayerTimeLeft => !UseChrono || PlayersOrder.Where(IsPlaying).Any(playerId => GetPlayerTimeLeft(playerId) > 0);

        private bool UseChrono => ClassicClient.StaticUseChrono(IsDelayedGame);

        /// <summary>
        /// Counts one minute for the current turn if triggered and one for each past round that
        /// used it. Example: two past uses plus the current one count 3 minutes for
        /// TimeTool.MinToMs.
        /// </summary>
        private int GetAdditionalMinuteMs(string playerId)
        {
            return (int)TimeTool.MinToMs((IsTurnToPlay(playerId) && AdditionalMinuteCurrentlyTriggered ? 1 : 0) 
                + RoundsResults.Values.Where(roundResult => roundResult.PlayerId.Equals(playerId))
                .Sum(roundResult => roundResult.AdditionalMinuteTriggered ? 1 : 0));
        }

        /// <summary>
        /// Applies a contest on the previous round. An invalid word that is contested restores the
        /// pre-round hand and returns the letters drawn since to the bag. The state is then set, a
        /// contest or timeout backup is queued and the result is broadcast.
        /// </summary>
        public void HandleContestResult(IServer server, string playerId, int previousRoundNum, bool contest)
        {
            Logger.TryLogLockInfo($"{RoomId} Players 5", true);
            lock (Players)
            {
                Logger.TryLogLockInfo($"{RoomId} Players 5", false);
                if (Players.ContainsKey(playerId))
                {
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 17", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo($"{RoomId} RoundNumLock 17", false);
                        if (previousRoundNum == CurrentPlayedRoundNum - 1)
                        {
                            Logger.TryLogLockInfo($"{RoomId} RoundsResults 5", true);
                            lock (RoundsResults)
                            {
                                Logger.TryLogLockInfo($"{RoomId} RoundsResults 5", false);
                                if (!RoundsResults.ContainsKey(previousRoundNum))
                                {
                                    Logger.TryLogLockInfo($"{RoomId} RoundsResults 5-1", LockState.RELEASED);
                                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 17-2", LockState.RELEASED);
                                    Logger.TryLogLockInfo($"{RoomId} Players 5-1", LockState.RELEASED);
                                    throw new Exception("RoundsResults should contain previousRoundNum");
                                }

                                ClassicRoundResult roundResult = RoundsResults[previousRoundNum];
                                if (contest && roundResult.IsInvalid)
                                {
                                    HandLetters oldHandLetters = PlayersHandLetters[roundResult.PlayerId];
                                    HandLetters reliquateHandLetters = roundResult.HandLettersUnused.GetNewlyAddedLetters(oldHandLetters);
                                    PlayersHandLetters[roundResult.PlayerId] = new HandLetters(roundResult.HandLetters);
                                    GameLettersPull.AddRange(reliquateHandLetters.ToString());
                                }
                                roundResult.ContestState = contest ? ContestState.CONTESTED : ContestState.NOT_CONTESTED;

                                if (contest)
                                {
                                    ServerBackupHandler?.AddCallbackToQueue(() => SendBackupContest(server, playerId, roundResult));
                                }
                                else
                                {
                                    ServerBackupHandler?.AddCallbackToQueue(() => SendBackupContestTimeout(server));
                                }
                                
                                BroadcastContestResultInfo(server, contest);
                            }
                            Logger.TryLogLockInfo($"{RoomId} RoundsResults 5-2", LockState.RELEASED);
                        }
                        else 
                        {
                            Logger.TryLogLockInfo($"{RoomId} RoundNumLock 17-3", LockState.RELEASED);
                            Logger.TryLogLockInfo($"{RoomId} Players 5-2", LockState.RELEASED);
                            throw new Exception("Bad RoundNum");
                        }
                    }
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 17-1", LockState.RELEASED);
                }
                else 
                {
                    Logger.TryLogLockInfo($"{RoomId} Players 5-3", LockState.RELEASED);
                    throw new Exception("Players should contain player's ID");
                }
            }
            Logger.TryLogLockInfo($"{RoomId} Players 5-4", LockState.RELEASED);
        }

        private void BroadcastContestResultInfo(IServer server, bool contested)
        {
            ClassicContestResultPayload payload = new ClassicContestResultPayload(RoomId, CurrentPlayedRoundNum - 1, contested);
            Message msg = new Message(MessageType.CLASSIC_CONTEST_RESULT, server.Id, payload);
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        private void BroadcastAdditionalMinuteInfo(IServer server, string playerId)
        {
            // Broadcasts the extra minute for this round number and player.
            RoundNumPayload payload = new AdditionalMinuteInfoPayload(RoomId, CurrentPlayedRoundNum, playerId);
            Message msg = new Message(MessageType.ADDITIONAL_MINUTE_STARTED, server.Id, payload);
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        /// <summary>
        /// Starts the extra minute for the current turn. It is counted in the clock and recorded in
        /// the next round result.
        /// </summary>
        public void AddAdditionalMinute(IServer server, string playerId, int roundNum)
        {
            Logger.TryLogLockInfo($"{RoomId} Players 6", true);
            lock (Players)
            {
                Logger.TryLogLockInfo($"{RoomId} Players 6", false);
                if (Players.ContainsKey(playerId))
                {
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 18", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo($"{RoomId} RoundNumLock 18", false);
                        if (roundNum == CurrentPlayedRoundNum)
                        {
                            AdditionalMinuteCurrentlyTriggered = true;
                            ServerBackupHandler?.AddCallbackToQueue(() => SendBackupAdditionalMinute(server));
                            BroadcastAdditionalMinuteInfo(server, playerId);
                        }
                        else 
                        {
                            Logger.TryLogLockInfo($"{RoomId} RoundNumLock 18-2", LockState.RELEASED);
                            Logger.TryLogLockInfo($"{RoomId} Players 6-1", LockState.RELEASED);
                            throw new Exception("Bad RoundNum");
                        }
                    }
                    Logger.TryLogLockInfo($"{RoomId} RoundNumLock 18-1", LockState.RELEASED);
                }
                else 
                {
                    Logger.TryLogLockInfo($"{RoomId} Players 6-2", LockState.RELEASED);
                    throw new Exception("Players should contain player's ID");
                }
            }
            Logger.TryLogLockInfo($"{RoomId} Players 6-3", LockState.RELEASED);
        }
    
        /// <summary>
        /// Returns a spent time only for a player in STARTED_GAME during a running game. It is null
        /// otherwise.
        /// </summary>
        protected override int? GetRoundSpentTimeMs(string playerId)
        {
            int? spentRoundTimeMs = null;
            if (IsGameInProgressAndNotEnded 
                && PersistentGamePlayersInfos.ContainsKey(playerId)
                && PersistentGamePlayersInfos[playerId].PlayerGameState == PlayerGameState.STARTED_GAME)
            {
                if (RoundSpentTimeMs == null)
                {
                    Logger.Log("ERROR | RoundSpentTimeMs must not be null");
                }
                spentRoundTimeMs = RoundSpentTimeMs;
            }
            return spentRoundTimeMs;
        }

        /// <summary>
        /// During a running game, the disconnect backup with the spent time is queued before the
        /// base removes the player.
        /// </summary>
        protected override void RemovePlayer(IServer server, OnlinePlayer onlinePlayer, bool isRoomMaster, int? roundSpentTimeMs)
		{
            if (IsGameInProgressAndNotEnded)
            {
                ServerBackupDisconnectPlayer(server, onlinePlayer.Id, roundSpentTimeMs);
            }
            base.RemovePlayer(server, onlinePlayer, isRoomMaster, roundSpentTimeMs);
		}
		
		/// <summary>
		/// On the first disconnect, every player stores the same spent time, and later disconnects
		/// keep that first value. The reconnection wait starts only once.
		/// </summary>
		protected override void HandlePlayingPlayerDisconnected(string playerId, int? roundSpentTimeMs)
		{
			base.HandlePlayingPlayerDisconnected(playerId, roundSpentTimeMs);
            if (PersistentGamePlayersInfos[playerId].TimeMsSpentInCurrentRound == null)
            {
                foreach (PersistentPlayerInfo<ClassicOnlinePlayer> persistentPlayerInfo in PersistentGamePlayersInfos.Values)
                {
                    persistentPlayerInfo.TimeMsSpentInCurrentRound = roundSpentTimeMs;
                }
            }
			
			if (WaitReconnectionStartTimeMs == null)
			{
                WaitReconnectionStartTimeMs = TimeUtils.CurrentTickTimeMillis();
			}
		}
		
		protected override void HandlePlayerStoppedPlaying(IServer server, string playerId)
		{
            base.HandlePlayerStoppedPlaying(server, playerId);
        }

		/// <summary>
		/// Ends the current round as a skip for the player whose turn it is, but only if no result
		/// exists yet. It passes stopPlaying and no next-round message.
		/// </summary>
		protected override void TryForceTriggerNextRound(IServer server, int roundTimeMs = 0, bool forfeited = false)
		{
			if (!RoundsResults.ContainsKey(CurrentPlayedRoundNum))
			{
                RoundSkipped(server, PlayersOrder[PlayerTurnIndex], CurrentPlayedRoundNum, roundTimeMs, true, false, forfeited, false);
			}
		}

        /// <summary>
        /// Every non-null slot goes back to the bag, and the player is left with an empty hand of
        /// the usual size.
        /// </summary>
        private void HandlePlayerForfeitHandLetters(string playerId)
        {
            foreach (char? letter in PlayersHandLetters[playerId].LettersTable)
            {
                if (letter != null)
                {
                    GameLettersPull.Add((char)letter);
                }
            }
            PlayersHandLetters[playerId] = new HandLetters(GameSettings.PulledLettersNumber);
        }

        protected override void SendStartSpectateMessage(IServer server, string playerId)
        {
            // Sends the new spectator a copy of all spectator infos.
            Message msg = new Message(MessageType.CLASSIC_SPEC_INFO, server.Id, new ClassicSpecPlayersInfoPayload(RoomId, new Dictionary<string, ClassicSpecPlayerInfo>(SpecPlayersInfo)));
            server.TrySendMessage(playerId, msg);
        }

        /// <summary>
        /// An adjourned game blocks a new game until it is resumed.
        /// </summary>
        protected override void TryTriggerNewGame(IServer server)
        {
            if (!IsGameAdjourned)
            {
                base.TryTriggerNewGame(server);
            }
        }

        public override void BroadcastTchatMessage(IServer server, TchatMessagePayload tchatMessagePayload)
        {
            base.BroadcastTchatMessage(server, tchatMessagePayload);

            // Each chat line is stored with the sender id and a "yyyy-MM-dd HH:mm:ss" timestamp,
            // or buffered while MatchId is 0.
            TrySaveTchat(new TchatLine(tchatMessagePayload.Player.Id, DateTools.DateToString(DateTime.Now, "yyyy-MM-dd HH:mm:ss"), tchatMessagePayload.Text));
        }

        /// <summary>
        /// A loaded ENDED match is finished at once. Otherwise the state passes through the static
        /// checks.
        /// </summary>
        protected override bool IsGameEnded => IsMatchStateEnded || StaticIsGameEnded(PersistentGamePlayersInfos, RoundsResults, PlayersOrder, PlayersHandLetters, GameLettersPull, GetWaitForPlayersNextRoundReady, IsContestTime, HasSomePlayerTimeLeft);

        /// <summary>
        /// The game is over when only one of several players still plays, or when nobody owes a
        /// ready flag, no contest is open and either no one has time, every player skipped three
        /// times in a row or the letters are exhausted.
        /// </summary>
        private static bool StaticIsGameEnded(ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos, 
            ConcurrentDictionary<int, ClassicRoundResult> roundResults,
            List<string> playersOrder,
            ConcurrentDictionary<string, HandLetters> playersHandLetters,
            IEnumerable<char> gameLettersPull, IEnumerable<string> waitForPlayersNextRoundReady, bool isContestTime, bool hasSomePlayerTimeLeft)
        {
            return (persistentGamePlayersInfos.Count > 1 && GetPlayingPlayersNumber(persistentGamePlayersInfos) == 1)
                || (!waitForPlayersNextRoundReady.Any() 
                    && !isContestTime
                    && (!hasSomePlayerTimeLeft 
                        || WereLast3RoundsSkipped(persistentGamePlayersInfos, roundResults, playersOrder)
                        || AreThereNoMoreLetters(playersHandLetters, gameLettersPull)
                    )
                );
        }

        private static bool AreThereNoMoreLetters(ConcurrentDictionary<string, HandLetters> playersHandLetters, IEnumerable<char> gameLettersPull)
        {
            List<HandLetters> playersHandLettersList = playersHandLetters.Values.ToList();
            return LettersHelper.IsTheEndOfClassicGame(gameLettersPull, playersHandLettersList);
        }

        /// <summary>
        /// Walks back from the highest round while rounds were skipped, counting skips per playing
        /// player. It returns true once each count is exactly 3. Example: players A and B skipping
        /// rounds 5 to 10 alternately reach 3 and 3. Rounds of players no longer playing are passed
        /// over, and round numbers must have no gaps.
        /// </summary>
        private static bool WereLast3RoundsSkipped(ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos,
            ConcurrentDictionary<int, ClassicRoundResult> roundResults,
            List<string> playersOrder)
        {
            if (roundResults.Count >= 3)
            {
                Dictionary<string, int> consecutiveSkipRounds = playersOrder
                    .Where(playerId => IsPlaying(playerId, persistentGamePlayersInfos))
                    .ToDictionary(playerId => playerId, playerId => 0);

                for (int roundNum = roundResults.Keys.Max(); roundNum >= 1; roundNum--)
                {
                    if (!roundResults[roundNum].HasRoundBeenSkipped)
                    {
                        break;
                    }
                    string skippedRoundPlayerId = roundResults[roundNum].PlayerId;
                    if (consecutiveSkipRounds.ContainsKey(skippedRoundPlayerId))
                    {
                        consecutiveSkipRounds[skippedRoundPlayerId]++;
                        if (consecutiveSkipRounds.Values.All(skippedRoundNumber => skippedRoundNumber == 3))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds a room from a saved match. State flags and context come first, then players,
        /// then settings and rounds. It returns null on success or the exception text from round
        /// loading.
        /// </summary>
        public string LoadRoom<Gsb>(ClassicServer server, RetrievedBaseClassicMatchInfo<Gsb, Msb, Cs> match, int botLevel = 0) where Gsb : GameWithRoundSettingsBackupJson
        {
            Logger.Log($"Loading room with MatchId = {match.MatchId}...");

            MatchId = match.MatchId;
            IsGameAdjourned = match.State == MatchState.ADJOURNED;
            IsMatchStateEnded = match.State == MatchState.ENDED;
            UpdateLoadRoomAskingGameFutureState(match);

            UpdateWaitForOpponentAcceptRoomLoad(match.State);

            int roundsResultsCount = match.GameSettingsBackup.Rounds?.Count ?? 0;

            var gameContext = match.GameContext;
            PlayerTurnIndex = gameContext?.PlayerIndex ?? 0;
            AdditionalMinuteCurrentlyTriggered = gameContext?.HasAdditionalMinuteBeenTriggered ?? false;
            // Without a saved context, the round after the last saved one is used. Example: 12
            // saved rounds gives round 13.
            CurrentPlayedRoundNum = gameContext?.RoundNum ?? roundsResultsCount + 1;
            if (gameContext != null)
            {
                string lettresPull = gameContext.LettersPull;
                for (int i = 0; i < lettresPull.Length; i++) 
                {
                    char letter = lettresPull[i];
                    // Saved blanks '?' become the ' ' used for jokers in memory.
                    GameLettersPull.Add(letter == '?' ? ' ' : letter);
                }

                // Example: 20000 ms spent sets the start 20000 before now. A value of 0 or less
                // leaves no start time.
                StartRoundTimeMs = gameContext.RoundTimeSpentMs <= 0 ? null : (long?)(TimeUtils.CurrentTickTimeMillis() - gameContext.RoundTimeSpentMs);
            }

            UpdateLoadRoomPlayerAskingForCancelIndex(gameContext);

            LoadRoomPlayersInfo(server, match, PlayersOrder, PersistentGamePlayersInfos,
                PlayersHandLetters, ForfeitPlayerIds, CurrentPlayedRoundNum);

            var matchSettings = match.MatchSettings;
            Settings = matchSettings.ClassicSettings;
            TimeSettings = GetTimeSettings(matchSettings);

            var gsb = match.GameSettingsBackup;
            GameSettings = gsb.GameSettings;
            IsJokerGame = gsb.IsJokerGame;
            OdsNum = gsb.OdsNum;

            string errorMsg = LoadRoomRoundResults(match, RoundsResults, PlayersOrder);
            if (errorMsg == null)
            {   
                Logger.Log($"Room loaded (MatchId = {MatchId})");
            }
            else 
            {
                Logger.Log($"Room loading failed (MatchId = {MatchId})");
            }

            // For bot games, the bag is rebuilt from the board and hands instead of using the
            // saved string.
            if (botLevel > 0)
            {
                GameLettersPull.Clear();
                GameLettersPull.AddRange(DynamicGameLettersPull);
            }
            return errorMsg;
        }

        /// <summary>
        /// Hook for subclasses that track who asked for a cancel. The base has nothing to restore.
        /// </summary>
        protected virtual void UpdateLoadRoomPlayerAskingForCancelIndex(GameContextBackupJson gameContext)
        {
            // nothing to do
        }

        protected virtual void UpdateWaitForOpponentAcceptRoomLoad(MatchState matchState)
        {
            // nothing to do
        }

        /// <summary>
        /// The base version clears any pending request on load.
        /// </summary>
        protected virtual void UpdateLoadRoomAskingGameFutureState<Gsb>(RetrievedBaseClassicMatchInfo<Gsb, Msb, Cs> match) where Gsb : GameWithRoundSettingsBackupJson
        {
            AskingGameFutureState = AskingOnlineGameFutureState.NONE;
        }

        /// <summary>
        /// The order of the saved players becomes PlayersOrder, which is what maps each saved
        /// round's PlayerIndex to an id. A player with an empty id is loaded as a matchmaking
        /// placeholder keyed "virtual_mm" in STARTED_GAME.
        /// </summary>
        private static void LoadRoomPlayersInfo<Gsb>(ClassicServer server, RetrievedBaseClassicMatchInfo<Gsb, Msb, Cs> match,
            List<string> playersOrder, 
            ConcurrentDictionary<string, PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos, 
            ConcurrentDictionary<string, HandLetters> playersHandLetters,
            List<string> forfeitPlayerIds, int currentPlayedRoundNum) where Gsb : GameWithRoundSettingsBackupJson
        {
            foreach (PlayerInfoInBackupJson playerInfo in match.Players)
            {
                bool isMatchmakingPlayer = string.IsNullOrEmpty(playerInfo.Id);
                string playerId = isMatchmakingPlayer ? "virtual_mm" : playerInfo.Id;
                Color? color = playerInfo.HexaColor == null ? null : Color.FromArgb(playerInfo.HexaColor);
                ClassicOnlinePlayer onlinePlayer = isMatchmakingPlayer ? ClassicOnlinePlayer.InstantiateMatchmakingPlayer() : server.InstantiatePlayerFromId(playerId, playerInfo.FirstName, playerInfo.LastName, false);
                int? roundTimeSpentMs = match.GameContext?.RoundTimeSpentMs > 0 ? (int?)match.GameContext.RoundTimeSpentMs : null;
                PlayerGameState playerGameState = isMatchmakingPlayer ? PlayerGameState.STARTED_GAME : playerInfo.PlayerState;
                PersistentPlayerInfo<ClassicOnlinePlayer> persistentPlayerInfo = new PersistentPlayerInfo<ClassicOnlinePlayer>(onlinePlayer, playerGameState, teamId: null, color: color, timeMsSpentInCurrentRound: roundTimeSpentMs);

                playersOrder.Add(playerId);
                persistentGamePlayersInfos.TryAdd(playerId, persistentPlayerInfo);
                playersHandLetters.TryAdd(playerId, new HandLetters(playerInfo.HandLetters.Replace('?', ' '), match.GameSettingsBackup.PulledLetterNumber));
                if (playerInfo.ForfeitRoundNum == currentPlayedRoundNum)
                {
                    forfeitPlayerIds.Add(playerInfo.Id);
                }
            }
        }

        /// <summary>
        /// Saved rounds go in under their own keys. A switch string of "&gt;" counts as no switch.
        /// The first round that fails returns the exception text, and the rounds loaded before it
        /// are kept.
        /// </summary>
        private static string LoadRoomRoundResults<Gsb>(RetrievedBaseClassicMatchInfo<Gsb, Msb, Cs> match, 
            ConcurrentDictionary<int, ClassicRoundResult> roundsResults, List<string> playersOrder) where Gsb : GameWithRoundSettingsBackupJson
        {   
            if (match.GameSettingsBackup.Rounds != null)
            {
                foreach (var round in match.GameSettingsBackup.Rounds)
                {
                    int roundNum = round.Key;
                    var roundResult = round.Value;
                    OnlineWord word = string.IsNullOrEmpty(roundResult.Word) ? null : OnlineWord.BuildFromServerInfo(roundResult.Word, roundResult.Position, roundResult.Score, roundResult.IsScrabble);
                    
                    List<char> switchedLetters = null;
                    if (!string.IsNullOrEmpty(roundResult.SwitchedLetters) && !roundResult.SwitchedLetters.Equals(">"))
                    {
                        switchedLetters = roundResult.SwitchedLetters.ToList();
                    }

                    List<int> lettersOnBoardYetIndices = new List<int>();
                    if (roundResult.LettersOnBoardYetIndices != null)
                    {
                        lettersOnBoardYetIndices.AddRange(roundResult.LettersOnBoardYetIndices);
                    }
                    
                    List<string> invalidWords = roundResult.InvalidWords == null ? null : new List<string>(roundResult.InvalidWords);
                    
                    List<string> forfeitPlayerIds = match.Players.Where(player => player.ForfeitRoundNum == roundNum).Select((player => player.Id)).ToList();

                    DateTime? startDate = !string.IsNullOrEmpty(roundResult.StartDate)
                        ? (DateTime?)DateTools.ConvertToDateTime(roundResult.StartDate, "yyyy-MM-dd HH:mm:ss")
                        : null;

                    try 
                    {
                        // playersOrder must already be filled, since PlayerIndex is looked up
                        // there.
                        ClassicRoundResult classicRoundResult = new ClassicRoundResult(playersOrder[roundResult.PlayerIndex],
                            startDate, word, new HandLetters(roundResult.HandLetters.Replace('?', ' '), match.GameSettingsBackup.GameSettings.PulledLettersNumber),
                            lettersOnBoardYetIndices, switchedLetters, roundResult.TimeMs, invalidWords, roundResult.ContestState, roundResult.AdditionalMinuteTriggered, roundResult.HasTimeExpired, forfeitPlayerIds);

                        roundsResults.TryAdd(roundNum, classicRoundResult);
                    }
                    catch (Exception e)
                    {
                        Logger.Log($"CLASSIC ERROR: {roundResult.HandLetters} - {match.GameSettingsBackup.GameSettings.PulledLettersNumber}");
                        return e.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tells every room player which backup action failed and why.
        /// </summary>
        public void HandleBackupProblem(IServer server, string action, string errorMessage)
        {
            Message msg = new Message(MessageType.SERVER_BACKUP_PROBLEM, server.Id, ErrorMessagePayload.Build($"Problème lors de l'action [{action}] : {errorMessage}"));
            server.TrySendMessage(msg, RoomPlayerIds);
        }
        
        /// <summary>
        /// Only bots receive pause and resume, so their own play follows the room clock.
        /// </summary>
        public void PauseGame(IServer server)
        {
            Message msg = new Message(MessageType.PAUSE_GAME, server.Id, GameRoomIdPayload.Build(RoomId));
            server.TrySendMessage(msg, BotPlayerIds);
        }

        public void ResumeGame(IServer server)
        {
            Message msg = new Message(MessageType.RESUME_GAME, server.Id, GameRoomIdPayload.Build(RoomId));
            server.TrySendMessage(msg, BotPlayerIds);
        }

        /// <summary>
        /// For the player whose turn it is, moving StartRoundTimeMs earlier by the change lengthens
        /// the time spent: 30 s adds 30000 to RoundSpentTimeMs. Otherwise their last round must be
        /// the latest one, as asserted, and its TimeMs grows, which cuts their remaining time. A
        /// negative value gives time back.
        /// </summary>
        public void TryModifyTime(ClassicServer server, string playerId, int seconds)
		{
            Logger.TryLogLockInfo($"{RoomId} Players 7", true);
            lock (Players)
            {
                Logger.TryLogLockInfo($"{RoomId} Players 7", false);

                if (Players.ContainsKey(playerId))
                {
                    int ms = seconds * 1000;
                    
                    if (IsTurnToPlay(playerId))
                    {
                        StartRoundTimeMs -= ms;
                    }
                    else
                    {
                        Logger.TryLogLockInfo($"{RoomId} RoundsResults 6", true);
                        lock (RoundsResults)
                        {
                            Logger.TryLogLockInfo($"{RoomId} RoundsResults 6", false);
                            var lastRoundResult = RoundsResults.OrderBy(round => round.Key).Last().Value;
                            AssertTool.AssertIsTrue(lastRoundResult.PlayerId.Equals(playerId));
                            lastRoundResult.TimeMs += ms;
                        }
                        Logger.TryLogLockInfo($"{RoomId} RoundsResults 6", LockState.RELEASED);
                    }
                    
                    BroadcastModifyTimeMessage(server, playerId, seconds);
                }
			}
            Logger.TryLogLockInfo($"{RoomId} Players 7", LockState.RELEASED);
        }

        private void BroadcastModifyTimeMessage(IServer server, string playerId, int seconds)
        {
            ModifyPlayerTimePayload payload = new ModifyPlayerTimePayload(RoomId, playerId, seconds);
            Message msg = new Message(MessageType.CLASSIC_MODIFY_PLAYER_TIME, server.Id, payload);
            server.TrySendMessage(msg, RoomPlayerIds);
        }

        /// <summary>
        /// Only ratings for players of this game are forwarded, and nothing is sent when none
        /// match.
        /// </summary>
        public void TryUpdatePlayersElo(ClassicServer server, Dictionary<string, int> updatedPlayersElo)
        {
            Dictionary<string, int> newUpdatedPlayersElo = new Dictionary<string, int>();
            Logger.TryLogLockInfo($"{RoomId} PersistentGamePlayersInfos 2", true);
            lock (PersistentGamePlayersInfos)
            {
                Logger.TryLogLockInfo($"{RoomId} PersistentGamePlayersInfos 2", false);
                
                foreach (var playerInfo in PersistentGamePlayersInfos.Values)
                {
                    if (updatedPlayersElo.ContainsKey(playerInfo.Id))
                    {
                        newUpdatedPlayersElo.Add(playerInfo.Id, updatedPlayersElo[playerInfo.Id]);
                    }
                }
            }
            Logger.TryLogLockInfo($"{RoomId} PersistentGamePlayersInfos 2", LockState.RELEASED);
            if (newUpdatedPlayersElo.Any())
            {
                Message msgModify = new Message(MessageType.NEW_RANK, server.Id, new EloUpdatePayload(newUpdatedPlayersElo));
                server.TrySendMessage(msgModify, RoomPlayerIds);
            }
        }

        /// <summary>
        /// Replaces the stored changes and broadcasts them. A null map only clears them.
        /// </summary>
        private void RefreshEloEvol(IServer server, Dictionary<string, int> playersEloEvol)
        {
            PlayersEloEvol.Clear();
            if (playersEloEvol != null)
            {
                foreach (KeyValuePair<string, int> keyValuePair in playersEloEvol)
                {
                    if (!PlayersEloEvol.TryAdd(keyValuePair.Key, keyValuePair.Value))
                    {
                        Logger.Log($"Player's rank evolution of {keyValuePair.Key} was not added to PlayersEloEvol");
                    }
                }
                BroadcastEloEvol(server, playersEloEvol);
            }
        }

        private void BroadcastEloEvol(IServer server, Dictionary<string, int> playersEloEvol)
        {
            Message msgModify = new Message(MessageType.NEW_RANK_EVOL, server.Id, new EloUpdatePayload(playersEloEvol));
            server.TrySendMessage(msgModify, RoomPlayerIds);
        }

        /// <summary>
        /// Ranked matches push the new ratings and their changes before the room may move a human
        /// to a clone room.
        /// </summary>
        public void BackupEndGameSuccess(ClassicServer server, EndMatchResponse endMatchResponse, bool isRanked)
        {
            if (isRanked)
            {
                server.RanksRetrieved(endMatchResponse.PlayersElo, false);
                RefreshEloEvol(server, endMatchResponse.PlayersEloEvol);
            }
            
            TryMovePlayerToCloneRoom(server);
        }

        /// <summary>
        /// On a remote server with a playing bot, the playing human found last is moved to a clone
        /// room unless the server is in maintenance.
        /// </summary>
        private void TryMovePlayerToCloneRoom(ClassicServer server)
        {
            string humanPlayerId = null;
            bool contreTroll = false;
            if (!server.IsLocal)
            {
                foreach (PersistentPlayerInfo<ClassicOnlinePlayer> persistentPlayerInfo in PersistentGamePlayersInfos.Values)
                {
                    if (persistentPlayerInfo.IsPlaying)
                    {
                        if (OnlineBotHelper.IsBot(persistentPlayerInfo.Id))
                        {
                            contreTroll = true;
                        }
                        else 
                        {
                            humanPlayerId = persistentPlayerInfo.Id;
                        }
                    }
                }
            }

            if (humanPlayerId != null && contreTroll && !server.IsRennetoServerInMaintenance)
            {
                server.MoveToCloneRoom(humanPlayerId, RoomId);
            }
        }

        /// <summary>
        /// A running game against a bot is cancelled without starting a new one, and a running game
        /// between people is adjourned.
        /// </summary>
        public void ServerUpdateShutdown(ClassicServer server)
        {
            if (IsGameInProgressAndNotEnded)
            {
                if (IsAgainstBot)
                {
                    AcceptCancelGame(server, tryTriggerNewGame: false);
                }
                else 
                {
                    AcceptAdjournGame(server);
                }
            }
        }

        /// <summary>
        /// Writes the buffered lines, then empties the buffer.
        /// </summary>
        private void SaveAllTchat()
        {
            if (UnsavedTchat.Any())
            {
                TrySaveTchat(UnsavedTchat.ToArray());
                UnsavedTchat.Clear();
            }
        }

        /// <summary>
        /// With no match id the lines are buffered. Otherwise they go into the match's file in one
        /// transaction, creating the table on first use. Errors are logged rather than thrown.
        /// </summary>
        private void TrySaveTchat(params TchatLine[] tchatLines)
        {
            if (MatchId == 0)
            {
                UnsavedTchat.AddRange(tchatLines);
            }
            else 
            {
                try
                {
                    Logger.TryLogLockInfo($"{RoomId} TchatBackupLock 2", true);
                    lock (TchatBackupLock)
                    {
                        Logger.TryLogLockInfo($"{RoomId} TchatBackupLock 2", false);
                        var db = GetTchatBackupDb(true);
                        if (db != null)
                        {
                            db.BeginTransaction();
                            
                            if (!DatabaseTool.DoesTableExist(db, "tchat_backup"))
                            {
                                db.CreateTable<TchatLine>();
                            }

                            foreach (var tchatLine in tchatLines)
                            {
                                db.Insert(tchatLine);
                            }
                            
                            db.Commit();
                            DatabaseTool.CloseReadOnlyDatabase(db);
                        }
                    }
                    Logger.TryLogLockInfo($"{RoomId} TchatBackupLock 2", LockState.RELEASED);
                }
                catch (Exception e)
                {
                    Logger.Log($"Error while logging tchat line: {e}");
                }
            }
        }
    }
}

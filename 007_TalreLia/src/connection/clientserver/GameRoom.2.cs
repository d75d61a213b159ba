/*
 * Runs one multiplayer room on the server: it admits and removes members, moves them from a lobby
 * where each marks themselves ready into a game that advances round by round, and sends each
 * change to the room's clients through IServer. CurrentPlayedRoundNum drives it. It is 0 in the
 * lobby, 1 once all non-spectators are ready, rises by one at each round change, and goes back to
 * 0 when a new game is generated. Public entry points take the Players lock, then RoundNumLock,
 * then a narrower lock, logging each step through Logger.TryLogLockInfo. Subclasses supply the
 * mode-specific payloads, messages and end-of-game rule.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver
{
    /// <summary>
    /// The generic parameters let each game mode plug in its own settings, time settings, round
    /// info, round result, spectator info and payload types; this class only relies on the members
    /// of their constraint types.
    /// </summary>
    public abstract class GameRoom<Ogs, Ts, Rpi, Rr, Spi, Bwup, Gsp, Op> : IGameRoom
        where Ogs : OnlineGameSettings
        where Ts : TimeSettings
        where Rpi : BaseRoundPlayerInfo
        where Rr : BaseRoundResult
        where Spi : BaseSpecPlayerInfo
        where Bwup : BestWordPayload
        where Gsp : GameSettingsPayload
        where Op : OnlinePlayer
    {
        /// <summary>
        /// Candidate colors in preference order: GetFirstUnusedColor returns the earliest one that
        /// no room member currently holds.
        /// </summary>
        protected abstract List<Color> PlayerColors { get; }
        /// <summary>
        /// Looked up by team ID in PlayerJoinTeam; an ID missing from this dictionary makes the
        /// indexer throw there.
        /// </summary>
        protected abstract Dictionary<string, Color> TeamsColor { get; }
        /// <summary>
        /// Used as a prefix in error logs and exception messages, and passed to GameRoomHelper when
        /// the room master is looked up.
        /// </summary>
        protected abstract string OnlineMode { get; }
        
        /// <summary>
        /// Called by StartGame after round 1 is set and PersistentGamePlayersInfos has been
        /// rebuilt, so an implementation can read the starting roster.
        /// </summary>
        protected abstract void SendGameStartMessage(IServer server);

        /// <summary>
        /// Creates the RoundInfo entry for a player whose first ReadyForNextRound call arrives in
        /// the current round; later calls in the same round only set IsReadyForNextRound on that
        /// entry.
        /// </summary>
        protected abstract Rpi CreateReadyForNextRoundInfo();
        /// <summary>
        /// Read by GoToNextRoundOrEndGame before CurrentPlayedRoundNum is incremented, so it sees
        /// the round that has just finished.
        /// </summary>
        protected abstract bool ShouldEndGame { get; }
        /// <summary>
        /// Builds the message sent to the whole room at a round change; previousTurnPlayerIndex is
        /// -1 when the change comes from every playing roster member being ready.
        /// </summary>
        protected abstract Message HandleGoToNextRoundOrGameEndedMessage(IServer server, bool isGameEnded, int previousTurnPlayerIndex);
        protected abstract SettingsPayload CreateSettingsPayload();
        protected abstract Payload CreateTimeSettingsPayload();
        protected abstract Gsp CreateGameSettingsPayload();
        protected abstract Spi CreateSpecPlayerInfo(string playerId);
        
        protected abstract void SendJoinRoomSuccessMessage(string playerId, IServer server, PlayerState playerState, bool isFirstPlayer, bool movedToCloneRoom);

        /// <summary>
        /// Reached from PlayerStoppedPlaying only when it is asked to, while someone is still
        /// playing and the game has not ended.
        /// </summary>
        protected abstract void TryForceTriggerNextRound(IServer server, int roundTimeMs = 0, bool forfeited = false);
        
        protected abstract void SendStartSpectateMessage(IServer server, string playerId);

        protected abstract bool IsGameEnded { get; }

        /// <summary>
        /// Guards CurrentPlayedRoundNum and the in-progress checks that depend on it; in every
        /// acquisition in this class it is taken inside the Players lock.
        /// </summary>
        protected object RoundNumLock { get; } = new object();
        /// <summary>
        /// Serializes the background new-game generation started by TriggerNewGame with time and
        /// game settings changes, which take it innermost, after Players and RoundNumLock.
        /// </summary>
        protected object GameAndTimeSettingsLock { get; } = new object();
        
        /// <summary>
        /// A new room starts in lobby state, with round 0 and empty member, roster, round and
        /// spectator tables.
        /// </summary>
        protected GameRoom(string roomId, string roomName, GameSettings gameSettings,
            bool isJokerGame, int odsNum, VocLevel vocLevel, Ts timeSettings, ChronoOptions chronoOptions, Ogs settings)
        {
            RoomId = roomId;
            RoomName = roomName;
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            OdsNum = odsNum;
            VocLevel = vocLevel;
            TimeSettings = timeSettings;
            ChronoOptions = chronoOptions;
            Settings = settings;
            Players = new ConcurrentDictionary<string, GameRoomPlayer>();
            PersistentGamePlayersInfos = new ConcurrentDictionary<string, PersistentPlayerInfo<Op>>();
            RoundInfo = new ConcurrentDictionary<string, Rpi>();
            RoundsResults = new ConcurrentDictionary<int, Rr>();
            SpecPlayersInfo = new ConcurrentDictionary<string, Spi>();
            CurrentPlayedRoundNum = 0;
        }
        
        /// <summary>
        /// Overridden by delayed modes; in RemovePlayer it decides whether a leaving player's
        /// roster state is switched to LEFT_ROOM.
        /// </summary>
        public virtual bool IsDelayedGame => false;
        public string RoomId { get; }
        public string RoomName { get; }
        /// <summary>
        /// Everyone connected to the room, spectators included, keyed by player ID; the dictionary
        /// instance is also the outer lock object for every public entry point.
        /// </summary>
        public ConcurrentDictionary<string, GameRoomPlayer> Players { get; }
        
        /// <summary>
        /// Roster of the current game, built from ready members at StartGame. Entries stay after a
        /// player leaves Players, which is what CanReconnect and HandleInProgressGameJoiningPlayer
        /// check; they are cleared when a game is generated or started.
        /// </summary>
        protected ConcurrentDictionary<string, PersistentPlayerInfo<Op>> PersistentGamePlayersInfos { get; }
        
        /// <summary>
        /// Results keyed by round number; a result for the current round makes TryAddPlayer refuse
        /// joins until the round changes. Cleared by EndGenerateGame.
        /// </summary>
        protected ConcurrentDictionary<int, Rr> RoundsResults { get; }
        /// <summary>
        /// Per-player readiness for the current round only; cleared at StartGame and at every round
        /// change.
        /// </summary>
        protected ConcurrentDictionary<string, Rpi> RoundInfo { get; }
        /// <summary>
        /// Spectator view of each player's words, created lazily by TryGetAddSpecPlayerInfo, reset
        /// at each round change and dropped at game end.
        /// </summary>
        protected ConcurrentDictionary<string, Spi> SpecPlayersInfo { get; }
        /// <summary>
        /// 0 in the lobby, 1 from StartGame, then incremented once per round change in this class,
        /// including the change that ends the game; after the end it therefore stays above 0 and
        /// IsGameEnded tells the two apart.
        /// </summary>
        public int CurrentPlayedRoundNum { get; protected set; }
        /// <summary>
        /// Tick time at which the current round started; null in the lobby and after the game has
        /// ended.
        /// </summary>
        protected long? StartRoundTimeMs { get; set; }
        
        /// <summary>
        /// Only ever cleared in this class: when a game starts, a round changes or a new game is
        /// generated.
        /// </summary>
        protected long? WaitReconnectionStartTimeMs { get; set; }
        
        /// <summary>
        /// Tick time of the first pause in the current round; TryPauseGame keeps the earliest value
        /// and ResumeGame clears it.
        /// </summary>
        protected long? RoundStartPauseTimeMs { get; set; }
        protected AskingOnlineGameFutureState AskingGameFutureState { get; set; }
        
        /// <summary>
        /// Counts any member, spectators included, whose ID OnlineBotHelper recognises as a bot.
        /// </summary>
        protected bool IsAgainstBot => Players.Any(player => OnlineBotHelper.IsBot(player.Value.PlayerId));

        protected Ogs Settings { get; set; }
        protected Ts TimeSettings { get; set; }
        protected ChronoOptions ChronoOptions { get; set; }
        protected GameSettings GameSettings { get; set; }
        protected bool IsJokerGame { get; set; }
        protected int OdsNum { get; set; }
        protected VocLevel VocLevel { get; set; }

        /// <summary>
        /// Any round number above 0 counts as in progress, even after the last round has been
        /// played.
        /// </summary>
        protected bool IsGameInProgress => CurrentPlayedRoundNum > 0;

        public bool IsGameInProgressAndNotEnded => IsGameInProgress && !IsGameEnded;

        /// <summary>
        /// Never null; empty whenever the roster is empty, as in the lobby.
        /// </summary>
        public IEnumerable<string> PersistentGamePlayerIds => 
            PersistentGamePlayersInfos.Values.Select(player => player.Id);

        /// <summary>
        /// Returns the first entry of PlayerColors that no member's Color equals, or black when all
        /// are taken. For example, with colors [red, blue, green] and members holding red and
        /// green, it returns blue. Only Players is checked, not the roster.
        /// </summary>
        private Color GetFirstUnusedColor()
        {
            foreach (Color color in PlayerColors)
            {
                if (!Players.Values.Any(player => color.Equals(player.Color)))
                {
                    return color;
                }
            }

            return Microsoft.Maui.Graphics.Colors.Black;
        }
        
        /// <summary>
        /// A private room still admits players SecurityTool allows and anyone on the current game's
        /// roster.
        /// </summary>
        public virtual bool CanPlayerJoin(string playerId)
        {
            return IsPublic || SecurityTool.CanJoinPrivateRoom(playerId) || CanReconnect(playerId);
        }

        /// <summary>
        /// Notifies every member except the newcomer, who gets its own join-success message from
        /// SendJoinRoomSuccessMessage.
        /// </summary>
        private void BroadcastPlayerJoinedRoomMessage(IServer server, GameRoomPlayer newPlayer)
        {
            RoomPlayerPayload payload = new RoomPlayerPayload(RoomId, newPlayer);
            Message message = new Message(MessageType.SOME_PLAYER_JOINED_ROOM, server.Id, payload);
            IEnumerable<string> playerIds =
                Players.Values.Where(player => !newPlayer.PlayerId.Equals(player.PlayerId)).Select(player => player.PlayerId);
            server.TrySendMessage(message, playerIds);
        }

        /// <summary>
        /// Called after the player has been removed from Players, so the leaving player is not
        /// among the recipients.
        /// </summary>
        private void BroadcastPlayerLeftRoom(IServer server, OnlinePlayer player, string newRoomMasterId)
        {
            PlayerLeftRoomPayload payload = new PlayerLeftRoomPayload(RoomId, player, newRoomMasterId);
            Message message = new Message(MessageType.SOME_PLAYER_LEFT_ROOM, server.Id, payload);
            server.TrySendMessage(message, RoomPlayerIds);
        }

        /// <summary>
        /// Sends the full member list as a snapshot to all members; teamsUpdated only switches the
        /// message type to TEAMS_UPDATED.
        /// </summary>
        protected void BroadcastPlayersState(IServer server, bool teamsUpdated=false)
        {
            RoomPlayersPayload roomPlayersPayload =
                new RoomPlayersPayload(RoomId, Players.Values.ToList());
            MessageType messageType = teamsUpdated ? MessageType.TEAMS_UPDATED : MessageType.PLAYERS_STATE;
            Message message =
                new Message(messageType, server.Id, roomPlayersPayload);
            server.TrySendMessage(message, RoomPlayerIds);
        }

        /// <summary>
        /// Restarts the room once a game is under way and every member is spectating or waiting for
        /// a new game; in the lobby nothing happens. With a game in progress and no members at all,
        /// the loop rejects nobody and a new game is triggered.
        /// </summary>
        private void TriggerNewGameIfAllPlayersWaiting(IServer server)
        {
            bool isAllPlayersWainting = true;
            
            if (IsGameInProgress)
            {
                foreach (GameRoomPlayer player in Players.Values)
                {
                    if (!player.IsSpectatingOrWaitingForNewGame)
                    {
                        isAllPlayersWainting = false;
                        break;
                    }
                }
            }
            else
            {
                isAllPlayersWainting = false;
            }

            if (isAllPlayersWainting)
            {
                foreach (GameRoomPlayer player in Players.Values)
                {
                    // Spectators keep their state; everyone else goes back to not ready, so the
                    // next game needs a fresh ready from each of them.
                    if (!player.IsSpectating)
                    {
                        player.SetNotReadyToPlay();
                    }
                }
                // Assigns now free colors to players; in team mode the team colours stay
                if (!Settings.PlayInTeam)
                {
                    RefreshPlayersColor(server);
                }
                // newGameAsked is true, so the generation runs even though a game is still counted
                // as in progress.
                TriggerNewGame(true, server);
            }
        }

        /// <summary>
        /// Runs the generation on a thread-pool task, so the caller returns before the room is
        /// reset. GameAndTimeSettingsLock orders it against settings updates; the Players and round
        /// locks are not taken on this path in this class.
        /// </summary>
        protected void TriggerNewGame(bool newGameAsked, IServer server)
        {
            Task.Run(() =>
            {
                // Each lock is wrapped by Logger.TryLogLockInfo calls: true before waiting, false
                // once acquired, RELEASE after leaving. The same pattern surrounds every lock in
                // the class.
                Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 1", true);
                lock (GameAndTimeSettingsLock)
                {
                    Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 1", false);
                    // The room's first generation leaves alone a game its players started before it ran
                    // (a delayed game starts on its creator's ready alone).
                    if (newGameAsked || !IsGameInProgress)
                        GenerateAndBroadcastNewGame(newGameAsked, server);
                }
                Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 1", Logger.LockState.RELEASE);
            });
        }

        /// <summary>
        /// StartGenerateGame's return value sets the success flag passed to EndGenerateGame: null
        /// counts as success. The base StartGenerateGame returns null.
        /// </summary>
        private string GenerateAndBroadcastNewGame(bool newGameAsked, IServer server)
        {
            string jokerLetter = StartGenerateGame(newGameAsked, server);
            EndGenerateGame(newGameAsked, server, jokerLetter == null);
            return jokerLetter;
        }

        /// <summary>
        /// Clears the previous game's roster and spectator data; when a new game was asked, warns
        /// every member and refreshes their activity time on the server.
        /// </summary>
        protected virtual string StartGenerateGame(bool newGameAsked, IServer server)
        {
            ResetPersistentGamePlayersInfos();
            SpecPlayersInfo.Clear();
        
            if (newGameAsked)
            {
                SendNewGameStarting(server, RoomPlayerIds);
                
                foreach (string playerId in RoomPlayerIds)
                {
                    server.UpdateLastActivityTime(playerId);
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Puts the room back in lobby state: round 0 makes IsGameInProgress false, and timers,
        /// round results and the pending future-state question are cleared. Server room lists are
        /// refreshed only for an asked new game.
        /// </summary>
        protected virtual void EndGenerateGame(bool newGameAsked, IServer server, bool success)
        {
            StartRoundTimeMs = null;
            WaitReconnectionStartTimeMs = null;
            RoundStartPauseTimeMs = null;
            CurrentPlayedRoundNum = 0;
            
            RoundsResults.Clear();
            AskingGameFutureState = AskingOnlineGameFutureState.NONE;

            if (newGameAsked)
            {
                server.RoomsListUpdated();
                server.RoomPlayerInfosUpdated();
            }
        }

        /// <summary>
        /// On a local server the room's bots are destroyed with it; on a remote server nothing
        /// happens here.
        /// </summary>
        public virtual void DeletingRoom(IServer server)
        {
            if (server.IsLocal)
            {
                // Destroying bots
                foreach (GameRoomPlayer player in Players.Values)
                {
                    if (OnlineBotHelper.IsBot(player.PlayerId))
                    {
                        server.DestroyBot(player.PlayerId);
                    }
                }
            }
        }

        /// <summary>
        /// Every color is cleared first so GetFirstUnusedColor sees all colors as free while
        /// AssignPlayerColors hands them out again.
        /// </summary>
        private void RefreshPlayersColor(IServer server)
        {
            foreach (GameRoomPlayer player in Players.Values)
            {
                player.SetColor(null);
            }
            AssignPlayerColors(server);
        }

        /// <summary>
        /// Roster members still in the room and playing are moved to waiting-for-next-game before
        /// TryTriggerNewGame checks whether everyone is waiting. The state broadcast comes last,
        /// after any restart has been triggered.
        /// </summary>
        protected virtual void CancelGame(IServer server, bool tryTriggerNewGame=true)
        {
            Logger.TryLogLockInfo(RoomId + " Players 13", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 13", false);
                foreach (string playerId in StillInRoomPlayingPlayerIds())
                {
                    Players[playerId].SetWaitingForNextGame();
                }
        
                if (tryTriggerNewGame)
                {
                    TryTriggerNewGame(server);
                }
                BroadcastPlayersState(server);
            }
            Logger.TryLogLockInfo(RoomId + " Players 13", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Marks the player ready, lets a subclass store its starting hand, broadcasts the new
        /// state, then starts the game if every non-spectator is ready. An ID not in Players
        /// throws.
        /// </summary>
        public virtual void SetPlayerReadyToStartGame(IServer server, string playerId, HandLetters handLetters=null)
        {
            Logger.TryLogLockInfo(RoomId + " Players 14", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 14", false);
                if (Players.TryGetValue(playerId, out GameRoomPlayer gameRoomPlayer))
                {
                    gameRoomPlayer.SetReadyToPlay();
                    TryInitStartGameHandLetters(playerId, handLetters);
                    
                    BroadcastPlayersState(server);
                    
                    // Throws if a game is already in progress, after the ready state has been set
                    // and broadcast.
                    TryBroadcastStartGame(server);
                }
                else
                {
                    // The lock statement releases the lock when the exception leaves it; this
                    // RELEASE entry is logged first because the log call after the block will not
                    // run.
                    Logger.TryLogLockInfo(RoomId + " Players 14-1", Logger.LockState.RELEASE);
                    throw new Exception("Players should contain client's ID");
                }
            }
            Logger.TryLogLockInfo(RoomId + " Players 14-2", Logger.LockState.RELEASE);
        }

        protected virtual void TryInitStartGameHandLetters(string playerId, HandLetters handLetters)
        {
            // Online versions don't need hand letters
        }

        /// <summary>
        /// Ignored once a game is in progress, even for an ID not in Players; in the lobby an
        /// unknown ID throws.
        /// </summary>
        public void SetPlayerNotReadyToStartGame(IServer server, string playerId)
        {
            Logger.TryLogLockInfo(RoomId + " Players 15", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 15", false);
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 1", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 1", false);
                    // Can happen when game is started and clients spam the NEW_GAME_STARTED message and can happen when a 2nd connection time out
                    if (!IsGameInProgress)
                    {
                        if (Players.TryGetValue(playerId, out GameRoomPlayer gameRoomPlayer))
                        {
                            gameRoomPlayer.SetNotReadyToPlay();
                            BroadcastPlayersState(server);
                        }
                        else
                        {
                            Logger.TryLogLockInfo(RoomId + " RoundNumLock 1-2", Logger.LockState.RELEASE);
                            Logger.TryLogLockInfo(RoomId + " Players 15-1", Logger.LockState.RELEASE);
                            throw new Exception("Players should contain client's ID");
                        }
                    }
                }
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 1-1", Logger.LockState.RELEASE);
            }
            Logger.TryLogLockInfo(RoomId + " Players 15-2", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Starts the game when every member is READY_TO_PLAY or spectating. A room whose members
        /// all spectate, or an empty one, passes the check and starts as well. Runs under
        /// RoundNumLock inside the caller's Players lock.
        /// </summary>
        private void TryBroadcastStartGame(IServer server)
        {
            Logger.TryLogLockInfo(RoomId + " RoundNumLock 2", true);
            lock (RoundNumLock)
            {
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 2", false);
                if (IsGameInProgress)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 2-2", Logger.LockState.RELEASE);
                    throw new Exception(OnlineMode + " ERROR | Game should not be started yet");
                }

                bool isAllPlayersReady = true;
                foreach (GameRoomPlayer player in Players.Values)
                {
                    if (player.State != PlayerState.READY_TO_PLAY && !player.IsSpectating)
                    {
                        isAllPlayersReady = false;
                        break;
                    }
                }

                if (isAllPlayersReady)
                {
                    StartGame(server);
                }
            }
            Logger.TryLogLockInfo(RoomId + " RoundNumLock 2-1", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// The roster is rebuilt before SendGameStartMessage, so the start message can be built
        /// from it.
        /// </summary>
        protected virtual void StartGame(IServer server)
        {
            RoundInfo.Clear();
            SpecPlayersInfo.Clear();
            CurrentPlayedRoundNum = 1;
            // Only ready members join the roster; spectators and members who are not ready are
            // left out of the game.
            RefreshPersistentGamePlayersInfos(server);
            // Starts the round clock and clears any pause or reconnection wait left over from
            // before.
            StartRoundTimeMs = TimeUtils.CurrentTickTimeMillis();
            RoundStartPauseTimeMs = null;
            WaitReconnectionStartTimeMs = null;
            SendGameStartMessage(server);
            foreach (string playerId in RoomPlayerIds)
            {
                server.UpdateLastActivityTime(playerId);
            }
            
            server.RoomsListUpdated();
            server.RoomPlayerInfosUpdated();;
        }

        /// <summary>
        /// Builds the roster from members marked ready, keeping their lobby color and team. Each
        /// one must resolve to an online player on the server, cast to Op; a missing one throws.
        /// </summary>
        protected virtual void RefreshPersistentGamePlayersInfos(IServer server) 
        {
            ResetPersistentGamePlayersInfos();
            foreach (GameRoomPlayer player in Players.Values)
            {
                if (player.IsReadyToPlay)
                {
                    Op onlinePlayer = (Op)server.GetOnlinePlayerFromId(player.PlayerId);
                    if (onlinePlayer == null)
                    {
                        throw new Exception("OnlinePlayer should not be null");
                    }
                    AddPersistentPlayerInfo(onlinePlayer, player.Color, player.TeamId);
                }
            }
        }

        /// <summary>
        /// Each new entry starts as STARTED_GAME; without a color, the first color unused by room
        /// members is taken. Adding the same player ID twice throws.
        /// </summary>
        protected void AddPersistentPlayerInfo(Op player, Color? color = null, string teamId=null)
        {
            if (!PersistentGamePlayersInfos.TryAdd(player.Id, new PersistentPlayerInfo<Op>(player, PlayerGameState.STARTED_GAME, teamId, color ?? GetFirstUnusedColor())))
            {
                throw new Exception("Player was not added to PersistentGamePlayersInfos");
            }
        }

        private void ResetPersistentGamePlayersInfos()
        {
            PersistentGamePlayersInfos.Clear();
        }
        
        /// <summary>
        /// Tells the given players a new game is starting; only the room ID is sent.
        /// </summary>
        protected virtual void SendNewGameStarting(IServer server, IEnumerable<string> playerIds)
        {
            Message message = new Message(MessageType.NEW_GAME_STARTING, server.Id,
                GameRoomIdPayload.Build(RoomId));
            server.TrySendMessage(message, playerIds);
        }

        /// <summary>
        /// In the lobby, applies new room settings and resets readiness; once a game is in progress
        /// the settings are refused and only the requester is told.
        /// </summary>
        public void TryUpdateSettings(IServer server, string playerId, OnlineGameSettings settings)
        {
            Logger.TryLogLockInfo(RoomId + " Players 16", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 16", false);
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 3", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 3", false);
                    if (!IsGameInProgress)
                    {
                        bool shouldBroadcastPlayersState = false;
                        
                        // Removing teams if setting was false and now not or resetting colors if setting is now true
                        if (Settings.PlayInTeam && !settings.PlayInTeam)
                        {
                            shouldBroadcastPlayersState = true;
                            
                            foreach (GameRoomPlayer player in Players.Values)
                            {
                                player.TeamId = null;
                            }
                            RefreshPlayersColor(server);
                        }
                        else if (!Settings.PlayInTeam && settings.PlayInTeam)
                        {
                            // Entering team mode clears colors without reassigning them; a player
                            // gets its team's color later through PlayerJoinTeam.
                            shouldBroadcastPlayersState = true;
                            
                            foreach (GameRoomPlayer player in Players.Values)
                            {
                                player.SetColor(null);
                            }
                        }
                        // Cancel ready to start for all (except spectators)
                        shouldBroadcastPlayersState = TryCancelPlayersReadyState() || shouldBroadcastPlayersState;
                        
                        if (shouldBroadcastPlayersState)
                        {
                            BroadcastPlayersState(server);
                        }

                        // Computed before Settings is overwritten, since afterwards both sides
                        // would be the new value.
                        bool shouldBroadcastRoomPlayerInfosUpdated = Settings.IsRoomPublic != settings.IsRoomPublic;

                        Settings = settings as Ogs;
                        BroadcastSettings(server);
                        
                        server.RoomsListUpdated();
                        // Room player infos are refreshed only when the public/private flag
                        // changed; the room list is refreshed every time.
                        if (shouldBroadcastRoomPlayerInfosUpdated)
                        {
                            server.RoomPlayerInfosUpdated();
                        }
                    }
                    else
                    {
                        Message message = new Message(MessageType.ONLINE_SETTINGS_CANT_BE_UPDATED, server.Id,
                            GameRoomIdPayload.Build(RoomId));
                        server.TrySendMessage(playerId, message);
                    }
                }
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 3", Logger.LockState.RELEASE);
            }
            Logger.TryLogLockInfo(RoomId + " Players 16", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Bots are colored first through OnlineBotHelper, so the humans' GetFirstUnusedColor calls
        /// skip colors the bots took. Human spectators get no color; bots are colored whether
        /// spectating or not.
        /// </summary>
        private void AssignPlayerColors(IServer server)
        {
            // Assigning bot colors first if we have any
            foreach (GameRoomPlayer player in Players.Values)
            {
                // Assigning a different color for bots in team mode
                if (OnlineBotHelper.IsBot(player.PlayerId))
                {
                    player.SetColor(OnlineBotHelper.GetBotColor(server.IsLocal, OnlineBotHelper.GetBotLevel(player.PlayerId), PlayerColors));
                }
            }
            
            foreach (GameRoomPlayer player in Players.Values)
            {
                if (!OnlineBotHelper.IsBot(player.PlayerId) && !player.IsSpectating)
                {
                    player.SetColor(GetFirstUnusedColor());
                }
            }
        }

        /// <summary>
        /// Lobby only: swaps time settings and chrono options under GameAndTimeSettingsLock, clears
        /// human readiness and broadcasts the new time settings. During a game, only the requester
        /// gets TIME_SETTINGS_CANT_BE_UPDATED.
        /// </summary>
        public void TryUpdateTimeSettings(IServer server, string playerId, TimeSettings timeSettings, ChronoOptions chronoOptions)
        {
            Logger.TryLogLockInfo(RoomId + " Players 17", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 17", false);
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 4", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 4", false);
                    if (!IsGameInProgress)
                    {
                        Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 2", true);
                        lock (GameAndTimeSettingsLock)
                        {
                            Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 2", false);
                            // The cast requires the argument to be this room's Ts; any other
                            // TimeSettings subtype throws InvalidCastException.
                            UpdateTimeSettings((Ts)timeSettings, chronoOptions);
                            // Cancel ready to start for all (except spectators)
                            if (TryCancelPlayersReadyState())
                            {
                                BroadcastPlayersState(server);
                            }
                            BroadcastTimeSettings(server);
                            server.RoomsListUpdated();
                        }
                        Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 2", Logger.LockState.RELEASE);
                    }
                    else
                    {
                        Message message = new Message(MessageType.TIME_SETTINGS_CANT_BE_UPDATED, server.Id, 
                            GameRoomIdPayload.Build(RoomId));
                        server.TrySendMessage(playerId, message);
                    }
                }
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 4", Logger.LockState.RELEASE);
            }
            Logger.TryLogLockInfo(RoomId + " Players 17", Logger.LockState.RELEASE);
        }
        
        private void UpdateTimeSettings(Ts timeSettings, ChronoOptions chronoOptions)
        {
            TimeSettings = timeSettings;
            ChronoOptions = chronoOptions;
        }

        /// <summary>
        /// Same pattern as TryUpdateTimeSettings, applied to the game settings, joker flag, OdsNum
        /// and VocLevel, with GAME_SETTINGS_CANT_BE_UPDATED as the refusal.
        /// </summary>
        public void TryUpdateGameSettings(IServer server, string playerId, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
        {
            Logger.TryLogLockInfo(RoomId + " Players 18", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 18", false);
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 5", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 5", false);
                    if (!IsGameInProgress)
                    {
                        Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 3", true);
                        lock (GameAndTimeSettingsLock)
                        {
                            Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 3", false);
                            UpdateGameSettings(gameSettings, isJokerGame, odsNum, vocLevel);
                            // Cancel ready to start for all (except spectators)
                            if (TryCancelPlayersReadyState())
                            {
                                BroadcastPlayersState(server);
                            }
                            BroadcastGameSettings(server);
                            server.RoomsListUpdated();
                        }
                        Logger.TryLogLockInfo(RoomId + " GameAndTimeSettingsLock 3", Logger.LockState.RELEASE);
                    }
                    else
                    {
                        Message message = new Message(MessageType.GAME_SETTINGS_CANT_BE_UPDATED, server.Id,
                            GameRoomIdPayload.Build(RoomId));
                        server.TrySendMessage(playerId, message);
                    }
                }
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 5", Logger.LockState.RELEASE);
            }
            Logger.TryLogLockInfo(RoomId + " Players 18", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Virtual so a mode can store more fields; the base copies the four values as given.
        /// </summary>
        protected virtual void UpdateGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
        {
            GameSettings = gameSettings;
            IsJokerGame = isJokerGame;
            OdsNum = odsNum;
            VocLevel = vocLevel;
        }
        
        /// <summary>
        /// Records that a player finished the current round and advances once every playing roster
        /// member has. force skips the membership check, so an ID no longer in Players can still be
        /// marked. A roundNum other than the current one is logged and ignored, which drops late or
        /// repeated messages for a round that has already changed.
        /// </summary>
        public void ReadyForNextRound(IServer server, string playerId, int roundNum, HandLetters chosenHandLetters, bool force=false)
        {
            Logger.TryLogLockInfo(RoomId + " Players 19", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 19", false);
                if (force || Players.ContainsKey(playerId))
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 6", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 6", false);
                        if (roundNum == CurrentPlayedRoundNum)
                        {
                            // Third lock level: Players, then RoundNumLock, then RoundInfo.
                            Logger.TryLogLockInfo(RoomId + " RoundInfo 5", true);
                            lock (RoundInfo)
                            {
                                Logger.TryLogLockInfo(RoomId + " RoundInfo 5", false);
                                // The first call in a round creates the entry; repeated calls only
                                // set the flag again.
                                if (!RoundInfo.ContainsKey(playerId))
                                {
                                    if (!RoundInfo.TryAdd(playerId, CreateReadyForNextRoundInfo()))
                                    {
                                        Logger.TryLogLockInfo(RoomId + " RoundInfo 5-2", Logger.LockState.RELEASE);
                                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 6-2", Logger.LockState.RELEASE);
                                        Logger.TryLogLockInfo(RoomId + " Players 19-1", Logger.LockState.RELEASE);
                                        throw new Exception("Round info was not added in RoundInfo");
                                    }
                                }
                                else
                                {
                                    RoundInfo[playerId].IsReadyForNextRound = true;
                                }
                                
                                // Checked after every ready call, so whichever player completes
                                // the set triggers the round change on its own thread.
                                TryGoToNextRoundOrEndGame(server, playerId, chosenHandLetters);
                            }
                            Logger.TryLogLockInfo(RoomId + " RoundInfo 5-1", Logger.LockState.RELEASE);
                        }
                        else
                        {
                            string logWarn = "wrong RoundNum (" + roundNum + " vs " + CurrentPlayedRoundNum +
                                             ") when ReadyForNextRound\n";
                            logWarn += playerId + " (" + string.Join(", ", Players.Keys) + ")";
                            Logger.Log(OnlineMode + " ERROR | " + logWarn);
                        }
                    }
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 6-1", Logger.LockState.RELEASE);
                }
                else
                {
                    Logger.TryLogLockInfo(RoomId + " Players 19-2", Logger.LockState.RELEASE);
                    throw new Exception("Players should contain player's ID");
                }
            }
            Logger.TryLogLockInfo(RoomId + " Players 19-3", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Only roster entries that report IsPlaying are waited for, so left or finished players do
        /// not hold the round. Example: roster A and B playing, C not; once A and B have ready
        /// entries, C is ignored and the round advances. With nobody playing, the loop finds no one
        /// missing and the round changes at once.
        /// </summary>
        protected void TryGoToNextRoundOrEndGame(IServer server, string playerId, HandLetters chosenHandLetters)
        {
            bool goToNextRoundOrEndGame = true;
            
            foreach (PersistentPlayerInfo<Op> playerInfo in PersistentGamePlayersInfos.Values)
            {
                if (playerInfo.IsPlaying)
                {
                    if (!RoundInfo.ContainsKey(playerInfo.Id) || !RoundInfo[playerInfo.Id].IsReadyForNextRound)
                    {
                        goToNextRoundOrEndGame = false;
                        break;
                    }
                }
            }

            if (goToNextRoundOrEndGame)
            {
                GoToNextRoundOrEndGame(server, playerId, -1, chosenHandLetters);
            }
        }
        
        /// <summary>
        /// Advances by one round or ends the game. Example: at round 3 with ShouldEndGame false,
        /// the round becomes 4, the clock restarts and spectator words are reset; with it true the
        /// round still becomes 4, but the clock is null, spectator data is dropped and each
        /// STARTED_GAME entry turns ENDED_GAME.
        /// </summary>
        protected virtual void GoToNextRoundOrEndGame(IServer server, string playerId, int previousTurnPlayerIndex, HandLetters chosenHandLetters)
        {
            bool isGameEnded = ShouldEndGame;

            CurrentPlayedRoundNum++;
            StartRoundTimeMs = isGameEnded ? (long?)null : TimeUtils.CurrentTickTimeMillis();
            RoundStartPauseTimeMs = null;
            WaitReconnectionStartTimeMs = null;

            RoundInfo.Clear();
            if (isGameEnded)
            {
                SpecPlayersInfo.Clear();
            }
            else
            {
                foreach (Spi specPlayerInfo in SpecPlayersInfo.Values)
                {
                    ResetSpecPlayerInfo(specPlayerInfo);
                }
            }
            
            // Built after the state changes above, so the subclass sees the new round number and
            // the cleared RoundInfo.
            Message message = 
                HandleGoToNextRoundOrGameEndedMessage(server, isGameEnded, previousTurnPlayerIndex);
            server.TrySendMessage(message, RoomPlayerIds);

            if (isGameEnded)
            {
                bool hasUpdatedPersistentPlayerInfos = false;
                foreach (PersistentPlayerInfo<Op> playerInfo in PersistentGamePlayersInfos.Values)
                {
                    if (playerInfo.PlayerGameState == PlayerGameState.STARTED_GAME)
                    {
                        playerInfo.PlayerGameState = PlayerGameState.ENDED_GAME;
                        hasUpdatedPersistentPlayerInfos = true;
                    }
                }

                // The roster goes out only if some entry actually changed state.
                if (hasUpdatedPersistentPlayerInfos)
                {
                    BroadcastPersistentGamePlayersInfosUpdateMessage(server);
                }
                
                foreach (string playingPlayerId in RoomPlayerIds)
                {
                    server.UpdateLastActivityTime(playingPlayerId);
                }
            }

            if (isGameEnded)
            {
                server.RoomsListUpdated();
                server.RoomPlayerInfosUpdated();
            }
        }

        /// <summary>
        /// Per-round reset of one spectator entry's word values; the entry itself stays in
        /// SpecPlayersInfo.
        /// </summary>
        protected virtual void ResetSpecPlayerInfo(Spi specPlayerInfo)
        {
            specPlayerInfo.ResetWordValues();
        }

        private void BroadcastSettings(IServer server)
        {
            SendSettings(server, RoomPlayerIds, CreateSettingsPayload());
        }

        private void BroadcastTimeSettings(IServer server)
        {
            SendTimeSettings(server, RoomPlayerIds);
        }

        private void BroadcastGameSettings(IServer server)
        {
            SendGameSettings(server, RoomPlayerIds);
        }

        /// <summary>
        /// The message type comes from GetSettingsMessageType, which a mode can override.
        /// </summary>
        private void SendSettings(IServer server, IEnumerable<string> playerIds, Payload settingsPayload)
        {
            Message message = new Message(GetSettingsMessageType(), server.Id, settingsPayload);
            server.TrySendMessage(message, playerIds);
        }

        protected virtual MessageType GetSettingsMessageType()
        {
            return MessageType.SETTINGS;
        }
        
        private void SendTimeSettings(IServer server, IEnumerable<string> playerIds)
        {
            Message message = new Message(MessageType.TIME_SETTINGS, server.Id, 
                CreateTimeSettingsPayload());
            server.TrySendMessage(message, playerIds);
        }

        private void SendGameSettings(IServer server, IEnumerable<string> playerIds)
        {
            GameSettingsPayload gameSettingsPayload = (GameSettingsPayload)CreateGameSettingsPayload();
            Message message = new Message(MessageType.GAME_SETTINGS, server.Id,
                gameSettingsPayload);
            server.TrySendMessage(message, playerIds);
        }

        /// <summary>
        /// Stores a player's new best word for spectators and forwards it to them. Unlike
        /// ReadyForNextRound, a player outside the room or a stale round number throws instead of
        /// being logged. The payload must be this mode's Bwup type.
        /// </summary>
        public void SpecNewBestWord(IServer server, BestWordPayload inBestWordUpdatePayload)
        {
            string playerId = inBestWordUpdatePayload.PlayerId;
            
            Logger.TryLogLockInfo(RoomId + " Players 20", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 20", false);
                if (Players.ContainsKey(playerId))
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 7", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 7", false);
                        if (inBestWordUpdatePayload.RoundNum == CurrentPlayedRoundNum)
                        {
                            Logger.TryLogLockInfo(RoomId + " SpecPlayersInfo 2", true);
                            // Third lock level here: Players, then RoundNumLock, then
                            // SpecPlayersInfo.
                            lock (SpecPlayersInfo)
                            {
                                Logger.TryLogLockInfo(RoomId + " SpecPlayersInfo 2", false);
                                Bwup bestWordUpdatePayload = inBestWordUpdatePayload as Bwup;
                                AssertTool.AssertNotNull(bestWordUpdatePayload);
                                UpdateSpecBestWord(playerId, bestWordUpdatePayload);
                                // A new best word also clears the player's current word and square
                                // in the spectator view.
                                UpdateSpecCurrentWord(playerId, null, null);
                                TryBroadcastSpecBestWordUpdate(server, bestWordUpdatePayload);
                            }
                            Logger.TryLogLockInfo(RoomId + " SpecPlayersInfo 2", Logger.LockState.RELEASE);
                        }
                        else
                        {
                            Logger.TryLogLockInfo(RoomId + " RoundNumLock 7-2", Logger.LockState.RELEASE);
                            Logger.TryLogLockInfo(RoomId + " Players 20-1", Logger.LockState.RELEASE);
                            throw new Exception("Bad RoundNum");
                        }
                    }
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 7-1", Logger.LockState.RELEASE);
                }
                else
                {
                    Logger.TryLogLockInfo(RoomId + " Players 20-2", Logger.LockState.RELEASE);
                    throw new Exception("Players should contain player's ID");
                }
            }
            Logger.TryLogLockInfo(RoomId + " Players 20-3", Logger.LockState.RELEASE);
        }
        
        private void UpdateSpecCurrentWord(string playerId, OnlineWord word, SquareMove currentSquare)
        {
            Spi specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
            specPlayerInfo.CurrentWord = word;
            specPlayerInfo.CurrentSquare = currentSquare;
        }

        private void UpdateSpecBestWord(string playerId, Bwup payload)
        {
            Spi specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
            UpdateSpecPlayerInfo(specPlayerInfo, payload);
        }

        protected virtual void UpdateSpecPlayerInfo(Spi specPlayerInfo, Bwup payload)
        {
            specPlayerInfo.BestWord = payload.Word;
        }

        /// <summary>
        /// Creates and stores the entry on first access; otherwise returns the stored one.
        /// </summary>
        protected Spi TryGetAddSpecPlayerInfo(string playerId)
        {
            Spi specPlayerInfo = SpecPlayersInfo.ContainsKey(playerId) ? SpecPlayersInfo[playerId] : default(Spi);
            if (specPlayerInfo == null)
            {
                specPlayerInfo = CreateSpecPlayerInfo(playerId);
                SpecPlayersInfo.TryAdd(playerId, specPlayerInfo);
            }

            return specPlayerInfo;
        }

        /// <summary>
        /// Admits a player and returns null, or returns a refusal message for the caller to show.
        /// The join state is chosen and the member inserted under RoundNumLock inside the Players
        /// lock. An ID already in Players throws.
        /// </summary>
        public string TryAddPlayer(IServer server, OnlinePlayer player, JoiningRoomPlayerState joiningRoomPlayerState, bool moveToCloneRoom=false)
        {
            Logger.TryLogLockInfo(RoomId + " Players 21", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 21", false);
                bool reconnect = false;
                if (IsGameInProgress)
                {
                    // While the current round already has a result and the game is not over, joins
                    // are refused; the caller gets a message asking to retry shortly.
                    if (!IsGameEnded && RoundsResults.ContainsKey(CurrentPlayedRoundNum))
                    {
                        Logger.TryLogLockInfo(RoomId + " Players 21-1", Logger.LockState.RELEASE);
                        return "Un match ne peut pas être rejoint entre deux coups, veuillez réessayer dans quelques instants ou contacter la RenneTo si le problème persiste.";
                    }

                    // Decides reconnection and may rewrite the requested join state: roster
                    // members come back as DEFAULT, other joiners of an unfinished game become
                    // SPECTATOR.
                    Pair<bool, JoiningRoomPlayerState> handleInProgressGameJoiningPlayerPair =
                        HandleInProgressGameJoiningPlayer(server, (Op)player, joiningRoomPlayerState);
                    reconnect = handleInProgressGameJoiningPlayerPair.first;
                    joiningRoomPlayerState = handleInProgressGameJoiningPlayerPair.second;
                }

                // A reconnecting player gets back its roster color. Otherwise only a non-spectator
                // joining a free-for-all lobby gets a color now: a bot its level's color, a human
                // the first free one. Everyone else starts with no color.
                Color? playerColor = reconnect ? PersistentGamePlayersInfos[player.Id].Color :
                    ((!IsGameInProgress && !Settings.PlayInTeam && joiningRoomPlayerState != JoiningRoomPlayerState.SPECTATOR)
                        // Assigning a different color for bots in free for all mode only so they do not choose the same colors as players because they emit first
                        ? (player.IsBot ? OnlineBotHelper.GetBotColor(server.IsLocal, OnlineBotHelper.GetBotLevel(player.Id), PlayerColors) : GetFirstUnusedColor())
                        : (Color?)null);
                // Capacity counts players and spectators together; a reconnecting roster member
                // bypasses it.
                if (IsRoomFull && !reconnect)
                {
                    Logger.TryLogLockInfo(RoomId + " Players 21-2", Logger.LockState.RELEASE);
                    return BasePage.Connector.IsRoomNameArena ? "L'arène est pleine."
                        : "Le match est plein.";
                }
                
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 8", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 8", false);
                    // A spectator request gives SPECTATING unless spectator slots are full; full
                    // player slots give SPECTATING for anyone. Otherwise DEFAULT gives
                    // READY_TO_PLAY on reconnect, WAITING_FOR_NEW_GAME during a game, NOT_READY in
                    // the lobby. Any other request, such as SPECTATOR with full spectator slots
                    // but free player slots, gives NOT_READY. Counts exclude the newcomer.
                    PlayerState state = ((joiningRoomPlayerState == JoiningRoomPlayerState.SPECTATOR && !IsRoomFullOfSpecs) || IsRoomFullOfPlayers)
                        ? PlayerState.SPECTATING
                        : (joiningRoomPlayerState == JoiningRoomPlayerState.DEFAULT ? (reconnect ? PlayerState.READY_TO_PLAY : (IsGameInProgress ? PlayerState.WAITING_FOR_NEW_GAME : PlayerState.NOT_READY)) : PlayerState.NOT_READY);

                    // The newcomer becomes room master in an empty room or when it joins as
                    // FIRST_PLAYER.
                    bool roomMaster = Players.Count == 0 || joiningRoomPlayerState == JoiningRoomPlayerState.FIRST_PLAYER;
                    if (Players.TryAdd(player.Id, new GameRoomPlayer(player.Id, roomMaster, playerColor, state)))
                    {
                        bool isFirstPlayer = joiningRoomPlayerState == JoiningRoomPlayerState.FIRST_PLAYER;
                        
                        // Short-circuit && means readiness is cleared only for a newcomer that is
                        // not the first player joining a lobby; every human's ready flag is then
                        // dropped.
                        bool broadcastPlayerState = !isFirstPlayer && !IsGameInProgress && TryCancelPlayersReadyState();

                        SendJoinRoomSuccessMessage(player.Id, server, state, isFirstPlayer, moveToCloneRoom);

                        BroadcastPlayerJoinedRoomMessage(server, Players[player.Id]);

                        if (isFirstPlayer)
                        {
                            // The first player starts background generation without asking for a
                            // new game, so an already started game is left alone.
                            TriggerNewGame(false, server);
                        }
                        else
                        {
                            // To prevent wrong color or no color with late connection (after game starting) AFK player
                            if (OnlineBotHelper.IsBot(player.Id))
                            {
                                broadcastPlayerState = true;
                                RefreshPlayersColor(server);
                            }

                            NotFirstPlayerAddedToRoom(server, player.Id);
                        }
                        
                        if (broadcastPlayerState)
                        {
                            BroadcastPlayersState(server);
                        }
                        
                        // The roster entry's state was refreshed by
                        // HandleJoinRoomPersistentPlayerState, so the room is sent the updated
                        // roster.
                        if (reconnect)
                        {
                            BroadcastPersistentGamePlayersInfosUpdateMessage(server);
                        }
                        
                        // Hook for modes with a Tchat backup; the base does nothing.
                        TrySendTchatBackup(server, player.Id);

                        server.RoomsListUpdated();
                        server.RoomPlayerInfosUpdated();
                        
                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 8-2", Logger.LockState.RELEASE);
                        Logger.TryLogLockInfo(RoomId + " Players 21-3", Logger.LockState.RELEASE);
                        return null;
                    }
                    else
                    {
                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 8-1", Logger.LockState.RELEASE);
                        Logger.TryLogLockInfo(RoomId + " Players 21-4", Logger.LockState.RELEASE);
                        throw new Exception("Player was not added to Players list");
                    }
                }
            }
        }

        protected virtual void TrySendTchatBackup(IServer server, string playerId) { }

        /// <summary>
        /// Roster members reconnect: their persistent state is refreshed and their request becomes
        /// DEFAULT. Anyone else joining an unfinished game is made a spectator; once the game has
        /// ended, their request is kept as given.
        /// </summary>
        protected virtual Pair<bool, JoiningRoomPlayerState> HandleInProgressGameJoiningPlayer(IServer server, Op player, JoiningRoomPlayerState joiningRoomPlayerState)
        {
            bool reconnect = false;
            if (PersistentGamePlayersInfos.ContainsKey(player.Id))
            {
                reconnect = true;
                HandleJoinRoomPersistentPlayerState(server, player.Id);
                joiningRoomPlayerState = JoiningRoomPlayerState.DEFAULT;
            }
            else if (!IsGameEnded)
            {
                joiningRoomPlayerState = JoiningRoomPlayerState.SPECTATOR;
            }

            return new Pair<bool, JoiningRoomPlayerState>(reconnect, joiningRoomPlayerState);
        }

        protected virtual void HandleJoinRoomPersistentPlayerState(IServer server, string playerId)
        {
            UpdateStartedEndedPlayerState(playerId);
        }

        private void UpdateStartedEndedPlayerState(string playerId)
        {
            UpdateStartedEndedPlayerState(playerId, PersistentGamePlayersInfos, IsGameEnded);
        }

        /// <summary>
        /// Acts only on an entry that reports IsPlaying: the state becomes ENDED_GAME if the game
        /// is over, STARTED_GAME otherwise.
        /// </summary>
        private static void UpdateStartedEndedPlayerState(string playerId, ConcurrentDictionary<string, PersistentPlayerInfo<Op>> persistentGamePlayersInfos, bool isGameEnded)
        {
            if (persistentGamePlayersInfos[playerId].IsPlaying)
            {
                persistentGamePlayersInfos[playerId].PlayerGameState =
                    isGameEnded ? PlayerGameState.ENDED_GAME : PlayerGameState.STARTED_GAME;
            }
        }
        
        protected virtual void NotFirstPlayerAddedToRoom(IServer server, string playerId) {}
        
        /// <summary>
        /// Limits come from BasePage.Connector; each count is taken at call time, so in
        /// TryAddPlayer it excludes the joiner.
        /// </summary>
        private bool IsRoomFull => Players.Count >= BasePage.Connector.MaxRoomPlayersAndSpecsNumber;
        public bool IsRoomFullOfPlayers => 
            Players.Values.Count(player => !player.IsSpectating) >= BasePage.Connector.MaxPlayersNumber;
        public bool IsRoomFullOfSpecs => 
            Players.Values.Count(player => player.IsSpectating) >= BasePage.Connector.MaxSpecsNumber;
        
        public bool IsPublic => Settings.IsRoomPublic;
            
        /// <summary>
        /// True for anyone on the current game's roster, even after they left the room.
        /// </summary>
        public bool CanReconnect(string playerId)
        {
            return PersistentGamePlayerIds != null && PersistentGamePlayerIds.Contains(playerId);
        }

        /// <summary>
        /// Removes the member, pauses the round clock if a started roster player left mid-game,
        /// then runs RemovePlayer. Returns whether the room still has members that count. An ID not
        /// in Players throws.
        /// </summary>
        public bool TryRemovePlayer(IServer server, OnlinePlayer onlinePlayer)
        {
            Logger.TryLogLockInfo(RoomId + " Players 22", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 22", false);
                if (Players.ContainsKey(onlinePlayer.Id))
                {
                    if (Players.TryRemove(onlinePlayer.Id, out GameRoomPlayer oldGameRoomPlayer))
                    {
                        // Checked before RemovePlayer can turn the player's state to LEFT_ROOM,
                        // since CanPauseGame requires STARTED_GAME.
                        if (CanPauseGame(onlinePlayer.Id))
                        {
                            TryPauseGame(TimeUtils.CurrentTickTimeMillis());
                        }

                        // Taken after removal; the base returns null, which RemovePlayer passes on
                        // as 0 ms.
                        int? roundSpentTimeMs = GetRoundSpentTimeMs(onlinePlayer.Id);

                        RemovePlayer(server, onlinePlayer, oldGameRoomPlayer.IsRoomMaster, roundSpentTimeMs);
                        Logger.TryLogLockInfo(RoomId + " Players 22-1", Logger.LockState.RELEASE);
                        return IsStillPlayers(server);
                    }
                    else
                    {
                        Logger.TryLogLockInfo(RoomId + " Players 22-2", Logger.LockState.RELEASE);
                        throw new Exception("Player was not removed from Players list");
                    }
                }
                else
                {
                    Logger.TryLogLockInfo(RoomId + " Players 22-3", Logger.LockState.RELEASE);
                    throw new Exception("Players should contain player ID");
                }
            }
        }

        /// <summary>
        /// On a local server bots do not count, so a room left with only bots reports none; on a
        /// remote server any member counts.
        /// </summary>
        public bool IsStillPlayers(IServer server)
        {
            return server.IsLocal ? Players.Any(gameRoomPlayer => !OnlineBotHelper.IsBot(gameRoomPlayer.Value.PlayerId))
                : Players.Any();
        }

        /// <summary>
        /// A pause applies only while a game runs and has not ended, and only for a roster player
        /// still in STARTED_GAME.
        /// </summary>
        private bool CanPauseGame(string playerId)
        {
            return IsGameInProgressAndNotEnded
                   && PersistentGamePlayersInfos.ContainsKey(playerId)
                   && PersistentGamePlayersInfos[playerId].PlayerGameState == PlayerGameState.STARTED_GAME;
        }

        /// <summary>
        /// Only the first pause in a round is kept; later calls while already paused change
        /// nothing.
        /// </summary>
        protected virtual void TryPauseGame(long currentTickTimeMs)
        {
            if (!RoundStartPauseTimeMs.HasValue)
            {
                RoundStartPauseTimeMs = currentTickTimeMs;
            }
        }

        /// <summary>
        /// Moves the round start forward by the length of the pause. For example, a start of 10000,
        /// a pause at 15000 and a resume at 18000 give a start of 13000, so the 5000 ms already
        /// played are kept. With no pause recorded (a match loaded from its backup, whose clock the
        /// first player back has just set) the start stays as it is.
        /// </summary>
        protected virtual void ResumeGame(long currentTickTimeMs)
        {
            // When StartRoundTimeMs is null, the nullable addition leaves it null.
            StartRoundTimeMs += currentTickTimeMs - (RoundStartPauseTimeMs ?? currentTickTimeMs);
            RoundStartPauseTimeMs = null;
        }

        /// <summary>
        /// The base class tracks no per-player round time.
        /// </summary>
        protected virtual int? GetRoundSpentTimeMs(string playerId)
        {
            return null;
        }

        /// <summary>
        /// Called with the player already gone from Players; if nobody is left, nothing happens
        /// here. Otherwise it refreshes lobby state, picks a random new master if needed, drops
        /// spectator data, broadcasts the departure and states, lets a new game trigger, and
        /// updates the roster if the player had STARTED_GAME.
        /// </summary>
        protected virtual void RemovePlayer(IServer server, OnlinePlayer onlinePlayer, bool isRoomMaster, int? roundSpentTimeMs)
        {
            if (Players.Any())
            {
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 9", true);
                lock (RoundNumLock)
                {
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 9", false);
                    // Refreshing all other player states when a player leaves the game
                    HandlePlayerStoppedPlaying(server, onlinePlayer.Id);
                    string newRoomMasterId = null;
                    if (isRoomMaster)
                    {
                        newRoomMasterId = Players.ElementAt(ThreadSafeRandom.GetInt(0, Players.Count - 1)).Value
                            .PlayerId;
                        Players[newRoomMasterId].IsRoomMaster = true;
                    }

                    SpecPlayersInfo.TryRemove(onlinePlayer.Id, out Spi _);
                    // The master ID sent to clients is read back through GameRoomHelper rather
                    // than taken from newRoomMasterId.
                    string roomMasterPlayerId = GameRoomHelper.GetRoomMasterPlayerId(Players, OnlineMode);

                    BroadcastPlayerLeftRoom(server, onlinePlayer, roomMasterPlayerId);

                    // tryTriggerNextRound is false, so this call only runs TryTriggerNewGame.
                    PlayerStoppedPlaying(server, tryTriggerNextRound: false,
                        roundTimeMs: roundSpentTimeMs ?? 0);
                    BroadcastPlayersState(server);

                    if (PersistentGamePlayersInfos.ContainsKey(onlinePlayer.Id) 
                        && PersistentGamePlayersInfos[onlinePlayer.Id].PlayerGameState == PlayerGameState.STARTED_GAME)
                    {
                        // In a delayed game the leaver stays STARTED_GAME; otherwise it becomes
                        // LEFT_ROOM and any pending AskingGameFutureState goes back to NONE.
                        if (!IsDelayedGame)
                        {
                            AskingGameFutureState = AskingOnlineGameFutureState.NONE;
                            PersistentGamePlayersInfos[onlinePlayer.Id].PlayerGameState = PlayerGameState.LEFT_ROOM;
                        }

                        HandlePlayingPlayerDisconnected(onlinePlayer.Id, roundSpentTimeMs);
                        
                        BroadcastPersistentGamePlayersInfosUpdateMessage(server);
                    }
                }
                Logger.TryLogLockInfo(RoomId + " RoundNumLock 9", Logger.LockState.RELEASE);
            }
        }

        protected virtual void ServerBackupDisconnectPlayer(IServer server, string playerId, int? roundSpentTimeMs) {}

        protected virtual void HandlePlayingPlayerDisconnected(string playerId, int? roundSpentTimeMs) {}
        
        /// <summary>
        /// Lobby only: human ready flags are cleared and, in free-for-all mode, colors are handed
        /// out again and the state is broadcast. During a game the base class does nothing.
        /// </summary>
        protected virtual void HandlePlayerStoppedPlaying(IServer server, string playerId)
        {
            if (!IsGameInProgress)
            {
                bool broadcastMessage = TryCancelPlayersReadyState();
                
                if (!Settings.PlayInTeam)
                {
                    broadcastMessage = true;
                    RefreshPlayersColor(server);
                }
                
                if (broadcastMessage)
                {
                    BroadcastPlayersState(server);
                }
            }
        }

        protected void PlayerStoppedPlaying(IServer server, bool tryTriggerNextRound, int roundTimeMs=0)
        {
            // Forcing the next round is skipped when nobody is playing or the game has ended;
            // TryTriggerNewGame runs either way.
            if (tryTriggerNextRound && IsStillPlayingPlayers && !IsGameEnded)
            {
                TryForceTriggerNextRound(server, roundTimeMs);
            }
        
            TryTriggerNewGame(server);
        }

        /// <summary>
        /// Moves a member to spectating, removing its color and team, then lets lobby and new-game
        /// logic react. An ID not in Players throws.
        /// </summary>
        public void StartSpectate(IServer server, string playerId)
        {
            Logger.TryLogLockInfo(RoomId + " Players 23", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 23", false);
                if (Players.ContainsKey(playerId))
                {
                    // Read before SetSpectating changes the state.
                    bool lastOneWantedToPlay = Players[playerId].State == PlayerState.READY_TO_PLAY;

                    Players[playerId].SetSpectating();
                    Players[playerId].SetColor(null);
                    Players[playerId].TeamId = null;

                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 10", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 10", false);
                        HandlePlayerStoppedPlaying(server, playerId);
                        
                        if (lastOneWantedToPlay)
                        {
                            if (IsGameInProgressAndNotEnded)
                            {
                                AssertTool.ShouldNotBeCalled();
                            }

                            SpecPlayersInfo.TryRemove(playerId, out Spi _);
                            // Broadcast early when the roster has nobody playing; the state is
                            // broadcast again below in every case.
                            if (!IsStillPlayingPlayers)
                            {
                                BroadcastPlayersState(server);
                            }
                        }

                        // With this member now spectating, every member may be spectating or
                        // waiting, which lets a new game start.
                        TryTriggerNewGame(server);
                    }
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 10", Logger.LockState.RELEASE);

                    BroadcastPlayersState(server);
            
                    server.RoomsListUpdated();
                    
                    SendStartSpectateMessage(server, playerId);
                }
                else
                {
                    Logger.TryLogLockInfo(RoomId + " Players 23-1", Logger.LockState.RELEASE);
                    throw new Exception("Players should contain player ID");
                }
            }
            Logger.TryLogLockInfo(RoomId + " Players 23-2", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Sends the whole roster, not just the changed entry, to every room member.
        /// </summary>
        protected void BroadcastPersistentGamePlayersInfosUpdateMessage(IServer server)
        {
            Message message = new Message(MessageType.UPDATE_PERSISTENT_PLAYERS_INFOS, server.Id, 
                new PersistentGamePlayersInfosPayload<Op>(PersistentGamePlayersInfos.Values.ToList()));
            server.TrySendMessage(message, RoomPlayerIds);
        }

        /// <summary>
        /// Clears READY_TO_PLAY for each human member and leaves bots ready; returns whether any
        /// flag changed. Example: two ready humans and a ready bot leave two humans not ready, the
        /// bot still ready, and return true.
        /// </summary>
        protected bool TryCancelPlayersReadyState()
        {
            bool canceledState = false;

            foreach (GameRoomPlayer player in Players.Values)
            {
                if (player.State == PlayerState.READY_TO_PLAY && !OnlineBotHelper.IsBot(player.PlayerId))
                {
                    player.SetNotReadyToPlay();
                    canceledState = true;
                }
            }

            return canceledState;
        }

        /// <summary>
        /// During a game the member waits for the next one; in the lobby it becomes not ready and,
        /// in free-for-all mode, takes the first free color. An ID not in Players throws.
        /// </summary>
        public void StopSpectate(IServer server, string playerId)
        {
            Logger.TryLogLockInfo(RoomId + " Players 24", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 24", false);
                if (Players.ContainsKey(playerId))
                {
                    if (IsGameInProgress)
                    {
                        Players[playerId].SetWaitingForNextGame();
                    }
                    else
                    {
                        Players[playerId].SetNotReadyToPlay();

                        // Setting now a free color to the player
                        if (!Settings.PlayInTeam)
                        {
                            Players[playerId].SetColor(GetFirstUnusedColor());
                        }
                    }
            
                    BroadcastPlayersState(server);
            
                    server.RoomsListUpdated();
                }
                else
                {
                    Logger.TryLogLockInfo(RoomId + " Players 24-1", Logger.LockState.RELEASE);
                    throw new Exception("Players should contain player ID");
                }
            }
            Logger.TryLogLockInfo(RoomId + " Players 24-2", Logger.LockState.RELEASE);
        }

        /// <summary>
        /// Mode hook; the base restarts only when every member is spectating or waiting.
        /// </summary>
        protected virtual void TryTriggerNewGame(IServer server)
        {
            TriggerNewGameIfAllPlayersWaiting(server);
        }

        /// <summary>
        /// Recipients are members spectating or waiting for a new game; with none, no message is
        /// built. The spectator table is not updated here.
        /// </summary>
        public void TryBroadcastSpecCurrentWordUpdate(IServer server, CurrentWordUpdatePayload currentWordUpdatePayload)
        {
            IEnumerable<string> specsIds = SpectatorIds;
            if (specsIds.Any())
            {
                Message message = new Message(MessageType.SPEC_CURRENT_WORD_UPDATE, server.Id, currentWordUpdatePayload);
                server.TrySendMessage(message, specsIds);
            }
        }

        protected void TryBroadcastSpecBestWordUpdate(IServer server, Bwup bestWordUpdatePayload)
        {
            IEnumerable<string> specsIds = SpectatorIds;
            if (specsIds.Any())
            {
                Message message = new Message(MessageType.SPEC_BEST_WORD_UPDATE, server.Id, bestWordUpdatePayload);
                server.TrySendMessage(message, specsIds);
            }
        }

        /// <summary>
        /// The server stamps the message with its own local time and sends it to every member,
        /// sender included.
        /// </summary>
        public virtual void BroadcastTchatMessage(IServer server, TchatMessagePayload payload)
        {
            TchatTimestampMessagePayload tchatMessagePayload =
                new TchatTimestampMessagePayload(payload.GameRoomId, payload.Player, payload.Text, DateTime.Now);
            Message message = new Message(MessageType.TCHAT_MESSAGE, server.Id, tchatMessagePayload);
            server.TrySendMessage(message, RoomPlayerIds);
        }

        /// <summary>
        /// Roster players who are still members and currently playing, optionally without one ID.
        /// </summary>
        protected List<string> StillInRoomPlayingPlayerIds(string exceptPlayerId = null)
        {
            return PersistentGamePlayersInfos.Values
                .Where(playerInfo => exceptPlayerId == null || !playerInfo.Id.Equals(exceptPlayerId))
                .Where(playerInfo => Players.ContainsKey(playerInfo.Id) && Players[playerInfo.Id].IsPlaying)
                .Select(playerInfo => playerInfo.Id).ToList();
        }

        /// <summary>
        /// Materialized into a list, so callers get a snapshot rather than a live query;
        /// RoomPlayerIds below does the same.
        /// </summary>
        protected IEnumerable<string> SpectatorIds => Players.Values.Where(player => player.IsSpectatingOrWaitingForNewGame)
            .Select(player => player.PlayerId).ToList();

        public List<string> RoomPlayerIds => Players.Values.Select(player => player.PlayerId).ToList();
        
        /// <summary>
        /// Not materialized: the filter runs again each time the result is enumerated.
        /// </summary>
        public IEnumerable<string> BotPlayerIds => Players.Values.Where(player => OnlineBotHelper.IsBot(player.PlayerId)).Select(player => player.PlayerId);
        
        protected IEnumerable<string> RoomPlayerIdsExcept(string exceptPlayerId) => Players.Values.Where(player => exceptPlayerId == null || !player.PlayerId.Equals(exceptPlayerId))
            .Select(player => player.PlayerId).ToList();

        protected IEnumerable<string> PersistentPlayerIdsExcept(string exceptPlayerId) => PersistentGamePlayersInfos.Values.Where(info => exceptPlayerId == null || !info.Player.Id.Equals(exceptPlayerId))
            .Select(info => info.Player.Id).ToList();

        /// <summary>
        /// Marks the member as finished, drops its spectator data and broadcasts. The dictionary
        /// indexer throws KeyNotFoundException for an ID not in Players.
        /// </summary>
        public void PlayerEndedGame(IServer server, string playerId)
        {
            Logger.TryLogLockInfo(RoomId + " Players 25", true);
            lock (Players)
            {
                Logger.TryLogLockInfo(RoomId + " Players 25", false);
                Players[playerId].SetEndedGame();

                // Removing specInfo for this player
                SpecPlayersInfo.TryRemove(playerId, out Spi _);
                
                BroadcastPlayersState(server);
            }
            Logger.TryLogLockInfo(RoomId + " Players 25", Logger.LockState.RELEASE);
        }

        protected bool IsStillPlayingPlayers => PlayingPlayersNumber > 0;
        
        /// <summary>
        /// Counts roster entries reporting IsPlaying, whether or not the player is still in the
        /// room.
        /// </summary>
        protected int PlayingPlayersNumber => PersistentGamePlayersInfos.Values.Count(player => player.IsPlaying);

        /// <summary>
        /// Static form of the same count for a roster passed in by the caller.
        /// </summary>
        protected static int GetPlayingPlayersNumber(ConcurrentDictionary<string, PersistentPlayerInfo<Op>> persistentGamePlayersInfos) 
            => persistentGamePlayersInfos.Values.Count(player => player.IsPlaying);

        /// <summary>
        /// Snapshot of the room's public state for the server; TimeSettings?.Time passes null when
        /// no time settings are set.
        /// </summary>
        public GameRoomTransfer CreateGameRoomTransfer(IServer server)
        {
            return new GameRoomTransfer(RoomId, RoomName, RoomPlayerIds, IsPublic, IsRoomFullOfPlayers, IsRoomFullOfSpecs,
                IsGameInProgressAndNotEnded, GameSettings, IsJokerGame, OdsNum, VocLevel, TimeSettings?.Time,
                Settings.PlayInTeam,PersistentGamePlayerIds, GetRoomPlayersElo(server));
        }

        /// <summary>
        /// During a game the roster's players are listed, including any who left; in the lobby
        /// every non-spectator member. Each value is whatever server.GetPlayerElo returns.
        /// </summary>
        private Dictionary<string, int?> GetRoomPlayersElo(IServer server)
        {
            Dictionary<string, int?> playerIdsElo = new Dictionary<string, int?>();
            if (IsGameInProgress)
            {
                foreach (string playerId in PersistentGamePlayerIds)
                {
                    playerIdsElo.Add(playerId, server.GetPlayerElo(playerId));
                }
            }
            else
            {
                foreach (GameRoomPlayer gameRoomPlayer in Players.Values)
                {
                    if (!gameRoomPlayer.IsSpectating)
                    {
                        playerIdsElo.Add(gameRoomPlayer.PlayerId, server.GetPlayerElo(gameRoomPlayer.PlayerId));
                    }
                }
            }
            return playerIdsElo;
        }

        /// <summary>
        /// Team choice needs team mode, or it throws, and is refused during a game. The player
        /// takes its team's color and the update goes out as TEAMS_UPDATED; a teamId missing from
        /// TeamsColor throws from the indexer.
        /// </summary>
        public void PlayerJoinTeam(IServer server, string playerId, string teamId)
        {
            if (Settings.PlayInTeam)
            {
                Logger.TryLogLockInfo(RoomId + " Players 27", true);
                lock (Players)
                {
                    Logger.TryLogLockInfo(RoomId + " Players 27", false);
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 11", true);
                    lock (RoundNumLock)
                    {
                        Logger.TryLogLockInfo(RoomId + " RoundNumLock 11", false);
                        if (!IsGameInProgress)
                        {
                            Players[playerId].TeamId = teamId;
                            Players[playerId].SetColor(TeamsColor[teamId]);
                            BroadcastPlayersState(server, true);
                        }
                        else
                        {
                            Message message = new Message(MessageType.TEAMS_CANT_BE_UPDATED, server.Id, 
                                GameRoomIdPayload.Build(RoomId));
                            server.TrySendMessage(playerId, message);
                        }
                    }
                    Logger.TryLogLockInfo(RoomId + " RoundNumLock 11", Logger.LockState.RELEASE);
                }
                Logger.TryLogLockInfo(RoomId + " Players 27", Logger.LockState.RELEASE);
            }
            else
            {
                throw new Exception("Player should not be able to choose a team");
            }
        }
    }
}

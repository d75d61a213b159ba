/*
 * Keeps one online game room on the server: who is in it, each member's ready, spectating and
 * waiting state, their colors or teams, and the game's progress from lobby through rounds to game
 * end. Every change is pushed to clients as IServer messages. The shown entry points lock Players
 * first, then RoundNumLock, then GameAndTimeSettingsLock or a dictionary, in that order when
 * nested. A game starts once every non-spectating member is ready. StartGame then snapshots those
 * members into PersistentGamePlayersInfos, which later decides reconnection, round advancement and
 * who still plays. Subclasses supply the mode-specific messages, payloads, round info and
 * end-of-game rules through the abstract and virtual members.
 */
using TalreLia.board;
using TalreLia.utils;
using TalreLia.game;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.battle;

namespace TalreLia.connection.clientserver;

public abstract class GameRoom<Ogs, Ts, Rpi, Rr, Spi, Bwup, Gsp>
    where Ogs : OnlineGameSettings
    where Ts : TimeSettings
    where Rpi : BaseRoundPlayerInfo
    where Rr : BaseRoundResult
    where Spi : BaseSpecPlayerInfo
    where Bwup : BestWordPayload
    where Gsp : GameSettingsPayload
{
    /// <summary>
    /// Order matters: GetFirstUnusedColor scans this list from the start, so earlier entries are
    /// handed out first. The first two entries double as the team colors below. With more
    /// non-spectators than entries, later players fall back to Colors.Black.
    /// </summary>
    public static readonly List<Color> PlayerColors = [
    // Colors https://www.c-el.com/fr/color
    Color.FromArgb("#3760A8"), // Blue - Pantone 19-4051 TCX, Medieval Blue
    Color.FromArgb("#B53D19"), // Red - Pantone 18-1950 TCX, Valiant Poppy
    Color.FromArgb("#009346"), // Green - Pantone 17-6153 TCX, Ultramarine Green
    Color.FromArgb("#FFFF00"), // Yellow - Pantone 13-0755 TCX, Illuminating
    Color.FromArgb("#DA4EC2"), // Pink - Pantone 17-3228 TCX, Fandango
    Color.FromArgb("#8E6941"), // Brown - Pantone 17-1335 TCX, Bracken
    Color.FromArgb("#FFFFFF"), // White - Pantone 11-0601 TCX, Bright White
    Color.FromArgb("#5B5B5B"),// Black - Pantone 18-0306 TCX, Black
    ];

    /// <summary>
    /// Keyed by the team id strings "1" and "2". PlayerJoinTeam indexes this directly, so any other
    /// team id throws KeyNotFoundException there.
    /// </summary>
    public static readonly Dictionary<string, Color> TeamsColor = new()
    {
        { "1", PlayerColors[0] },
        { "2", PlayerColors[1] }
    };

    /// <summary>
    /// Stores the initial settings and creates empty collections. CurrentPlayedRoundNum starts at
    /// 0, which IsGameInProgress reads as "no game yet", so the room opens in lobby mode.
    /// </summary>
    protected GameRoom(string roomId, string roomName, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel, Ts timeSettings, ChronoOptions chronoOptions, Ogs settings)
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
        PersistentGamePlayersInfos = new ConcurrentDictionary<string, PersistentPlayerInfo>();
        RoundInfo = new ConcurrentDictionary<string, Rpi>();
        RoundsResults = new ConcurrentDictionary<int, Rr>();
        SpecPlayersInfo = new ConcurrentDictionary<string, Spi>();
        CurrentPlayedRoundNum = 0;
    }

    public string RoomId { get; }
    public string RoomName { get; }
    /// <summary>
    /// Every member of the room, spectators included, keyed by player id. The dictionary object
    /// also serves as the outermost lock for all member and state changes.
    /// </summary>
    public ConcurrentDictionary<string, GameRoomPlayer> Players { get; }
    /// <summary>
    /// Snapshot of the members who were ready when the game started. Entries outlive a departure
    /// (state LEFT_ROOM), which is what lets TryAddPlayer and CanReconnect recognise a returning
    /// player. Cleared whenever a new game is generated.
    /// </summary>
    protected ConcurrentDictionary<string, PersistentPlayerInfo> PersistentGamePlayersInfos { get; }
    /// <summary>
    /// Results per round number. This base only clears it in EndGenerateGame; filling it is left to
    /// subclasses.
    /// </summary>
    protected ConcurrentDictionary<int, Rr> RoundsResults { get; }
    /// <summary>
    /// Per-round entries keyed by player id. A player counts as ready for the next round only when
    /// an entry exists and its IsReadyForNextRound is true. Cleared at game start and on every
    /// round change.
    /// </summary>
    protected ConcurrentDictionary<string, Rpi> RoundInfo { get; }
    /// <summary>
    /// Word data per player that is relayed to spectators. Entries are created on demand by
    /// TryGetAddSpecPlayerInfo and are removed when a player leaves, starts spectating or ends the
    /// game.
    /// </summary>
    protected ConcurrentDictionary<string, Spi> SpecPlayersInfo { get; }
    
    /// <summary>
    /// 0 means lobby. StartGame sets it to 1 and each GoToNextRoundOrEndGame adds one, including
    /// the final call that ends the game. So it stays above 0 after the game ends, until
    /// EndGenerateGame resets it.
    /// </summary>
    protected int CurrentPlayedRoundNum { get; set; }
    /// <summary>
    /// Tick time at which the current round started, shifted forward by ResumeGame so that paused
    /// time is not counted. Null in the lobby and after the game ends.
    /// </summary>
    protected long? StartRoundTimeMs { get; set; }
    protected long? WaitReconnectionStartTimeMs { get; set; }
    /// <summary>
    /// Tick time at which a pause began, or null when not paused. TryPauseGame only sets it when it
    /// is null, so the earliest pause time is kept.
    /// </summary>
    protected long? RoundStartPauseTimeMs { get; set; }
    protected AskingOnlineGameFutureState AskingGameFutureState { get; set; }
    /// <summary>
    /// Guards CurrentPlayedRoundNum and the round transitions. In the shown code it is taken while
    /// lock(Players) is already held.
    /// </summary>
    protected object RoundNumLock { get; } = new();
    /// <summary>
    /// Held while settings change and while a new game is generated, so a game is never built from
    /// half-applied time or game settings.
    /// </summary>
    protected object GameAndTimeSettingsLock { get; } = new();
    protected Ogs Settings { get; set; }
    protected Ts TimeSettings { get; set; }
    protected ChronoOptions ChronoOptions { get; set; }
    protected GameSettings GameSettings { get; set; }
    protected bool IsJokerGame { get; set; }
    protected int OdsNum { get; set; }
    protected VocLevel VocLevel { get; set; }
    protected abstract string OnlineMode { get; }
    /// <summary>
    /// Still true once the game has ended, until the next game is generated. Use
    /// IsGameInProgressAndNotEnded to exclude that phase.
    /// </summary>
    protected bool IsGameInProgress => CurrentPlayedRoundNum > 0;
    public bool IsGameInProgressAndNotEnded => IsGameInProgress && !IsGameEnded;
    public IEnumerable<string> PersistentGamePlayerIds => PersistentGamePlayersInfos.Values.Select(player => player.Id);

    /// <summary>
    /// Returns the first palette color no member currently holds; members with a null color are
    /// ignored. For example, if members hold entries 0 and 2, entry 1 is returned. When all entries
    /// are taken, it returns Colors.Black, which is not in the palette, so several players can
    /// share it.
    /// </summary>
    private Color GetFirstUnusedColor()
    {
        foreach (var color in PlayerColors)
        {
            if (!Players.Values.Any(player => player.Color is not null && player.Color.Equals(color)))
            {
                return color;
            }
        }
        return Colors.Black;
    }

    /// <summary>
    /// The newcomer is excluded from this broadcast; TryAddPlayer sends them
    /// SendJoinRoomSuccessMessage instead.
    /// </summary>
    private void BroadcastPlayerJoinedRoomMessage(IServer server, GameRoomPlayer newPlayer)
    {
        var roomPlayerPayload = new RoomPlayerPayload(RoomId, newPlayer);
        var message = new Message(MessageType.SOME_PLAYER_JOINED_ROOM, server.Id, roomPlayerPayload);
        // Called after the newcomer was added to Players, so the filter is needed to leave them
        // out.
        var playerIds = Players.Values.Where(player => !newPlayer.PlayerId.Equals(player.PlayerId)).Select(player => player.PlayerId);

        server.TrySendMessage(message, playerIds);
    }

    private void BroadcastPlayerLeftRoom(IServer server, OnlinePlayer player, string newRoomMasterId)
    {
        var message = new Message(MessageType.SOME_PLAYER_LEFT_ROOM, server.Id, new PlayerLeftRoomPayload(RoomId, player, newRoomMasterId));

        server.TrySendMessage(message, RoomPlayerIds);
    }

    /// <summary>
    /// Sends the full member list to everyone in the room. teamsUpdated only selects TEAMS_UPDATED
    /// instead of PLAYERS_STATE; the payload is the same.
    /// </summary>
    protected void BroadcastPlayersState(IServer server, bool teamsUpdated = false)
    {
        var roomPlayersPayload = new RoomPlayersPayload(RoomId, Players.Values.ToList());
        var message = new Message(teamsUpdated ? MessageType.TEAMS_UPDATED : MessageType.PLAYERS_STATE, server.Id, roomPlayersPayload);

        server.TrySendMessage(message, RoomPlayerIds);
    }

    /// <summary>
    /// Starts a new game only when a game exists (round above 0) and every member is spectating or
    /// waiting for a new game. In the lobby the flag is forced false.
    /// </summary>
    private void TriggerNewGameIfAllPlayersWaiting(IServer server)
    {
        var allPlayersWaiting = true;
        if (IsGameInProgress)
        {
            foreach (var player in Players.Values)
            {
                if (!player.IsSpectatingOrWaitingForNewGame)
                {
                    allPlayersWaiting = false;
                    break;
                }
            }
        }
        else
        {
            allPlayersWaiting = false;
        }
        if (allPlayersWaiting)
        {
            // Non-spectators are reset to not ready so that the new lobby needs fresh ready
            // confirmations. Outside team mode their colors are recompacted from the start of the
            // palette.
            foreach (var player in Players.Values)
            {
                if (!player.IsSpectating)
                {
                    player.SetNotReadyToPlay();
                }
            }

            if (!Settings.PlayInTeam)
            {
                RefreshPlayersColor();
            }
            TriggerNewGame(true, server);
        }
    }

    /// <summary>
    /// Runs on the thread pool, so a caller that already holds lock(Players) returns first. The
    /// task then waits for those locks, because Monitor locks are per thread. It takes the locks in
    /// the same order as the other entry points, and the game is generated after this method
    /// returns.
    /// </summary>
    protected void TriggerNewGame(bool newGameAsked, IServer server)
    {
        Task.Run(() =>
        {
            lock (Players)
            {
                lock (RoundNumLock)
                {
                    lock (GameAndTimeSettingsLock)
                    {
                        GenerateAndBroadcastNewGame(newGameAsked, server);
                    }
                }
            }
        });
    }

    /// <summary>
    /// StartGenerateGame's error (null on success) is turned into the success flag. EndGenerateGame
    /// runs either way, so round state is always reset.
    /// </summary>
    private string GenerateAndBroadcastNewGame(bool newGameAsked, IServer server)
    {
        var error = StartGenerateGame(newGameAsked, server);

        EndGenerateGame(newGameAsked, server, error == null);

        return error;
    }

    /// <summary>
    /// Clears the previous game's persistent and spectator data. NEW_GAME_STARTING is only sent
    /// when a new game was asked for, not when the first player creates the room. Overrides may
    /// return an error text to report a failure.
    /// </summary>
    protected virtual string StartGenerateGame(bool newGameAsked, IServer server)
    {
        ResetPersistentGamePlayersInfos();
        SpecPlayersInfo.Clear();

        if (newGameAsked)
        {
            SendNewGameStarting(server, RoomPlayerIds);
        }

        return null;
    }

    /// <summary>
    /// Puts the room back into lobby state: round 0, no timers, no results, no pending future-state
    /// question. The room list and player infos are only re-announced for an asked-for new game;
    /// TryAddPlayer announces them itself for the first player.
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

    public virtual void DeletingRoom()
    {
    }

    /// <summary>
    /// Clearing every color first lets AssignPlayerColors hand them out again from the start of the
    /// palette. For example, three non-spectators holding entries 0, 3 and 5 end up with 0, 1 and
    /// 2, in Players enumeration order. Spectators stay colorless.
    /// </summary>
    private void RefreshPlayersColor()
    {
        foreach (var player in Players.Values)
        {
            player.SetColor(null);
        }

        AssignPlayerColors();
    }

    /// <summary>
    /// Moves every snapshot player who has not left the room to waiting-for-next-game.
    /// TryTriggerNewGame can then find the members all waiting and schedule a fresh game. The final
    /// broadcast shows the new states.
    /// </summary>
    protected void CancelGame(IServer server)
    {
        lock (Players)
        {
            foreach (var playerId in StillInRoomPlayersIds())
            {
                Players[playerId].SetWaitingForNextGame();
            }

            TryTriggerNewGame(server);

            BroadcastPlayersState(server);
        }
    }

    // --- Room players methods ---

    public void SetPlayerReadyToStartGame(IServer server, string playerId)
    {
        // Marks the player ready, shows it to everyone, then checks whether the game can start.
        // TryBroadcastStartGame throws if a game is already in progress, after the state was
        // already broadcast. An unknown player id throws.
        lock (Players)
        {
            if (Players.TryGetValue(playerId, out var player))
            {
                player.SetReadyToPlay();
                BroadcastPlayersState(server);
                TryBroadcastStartGame(server);
            }
            else
            {
                throw new Exception("Players should contain client's ID");
            }
        }
    }

    public void SetPlayerNotReadyToStartGame(IServer server, string playerId)
    {
        lock (Players)
        {
            lock (RoundNumLock)
            {
                // During a game the request is silently ignored, so a player cannot drop out of a
                // started game this way.
                if (!IsGameInProgress)
                {
                    if (Players.TryGetValue(playerId, out var player))
                    {
                        player.SetNotReadyToPlay();
                        BroadcastPlayersState(server);
                    }
                    else
                    {
                        throw new Exception("Players should contain client's ID");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the game when every non-spectating member is READY_TO_PLAY. Spectators are skipped.
    /// Any other state, for example NOT_READY, blocks the start. Callers hold lock(Players); this
    /// takes RoundNumLock.
    /// </summary>
    private void TryBroadcastStartGame(IServer server)
    {
        lock (RoundNumLock)
        {
            if (IsGameInProgress)
            {
                throw new Exception(OnlineMode + " ERROR | Game should not be started yet");
            }

            var playersReadyToBroadcast = true;
            foreach (var player in Players.Values)
            {
                if (player.State != PlayerState.READY_TO_PLAY && !player.IsSpectating)
                {
                    playersReadyToBroadcast = false;
                    break;
                }
            }

            if (playersReadyToBroadcast)
            {
                StartGame(server);
            }
        }
    }

    /// <summary>
    /// Order matters: the round is set to 1 before the snapshot, so the room counts as in progress
    /// from this point. Only members who are ready to play are copied into
    /// PersistentGamePlayersInfos. The round clock starts now, and the subclass's start message is
    /// sent before the room list is re-announced.
    /// </summary>
    protected virtual void StartGame(IServer server)
    {
        RoundInfo.Clear();
        SpecPlayersInfo.Clear();
        CurrentPlayedRoundNum = 1;
        RefreshPersistentGamePlayersInfos(server);
        StartRoundTimeMs = TimeUtils.CurrentTickTimeMillis();
        RoundStartPauseTimeMs = null;
        WaitReconnectionStartTimeMs = null;
        SendGameStartMessage(server);
        server.RoomsListUpdated();
        server.RoomPlayerInfosUpdated();
    }

    /// <summary>
    /// Rebuilds the game snapshot from scratch, keeping each ready member's team and color. It
    /// throws if the server has no online player for a member, or if the same id is added twice.
    /// </summary>
    private void RefreshPersistentGamePlayersInfos(IServer server)
    {
        ResetPersistentGamePlayersInfos();

        foreach (var player in Players.Values)
        {
            if (player.IsReadyToPlay)
            {
                var onlinePlayer = server.GetOnlinePlayerFromId(player.PlayerId) ?? throw new Exception("OnlinePlayer should not be null");
                var persistentGamePlayerInfo = new PersistentPlayerInfo(onlinePlayer, PlayerGameState.STARTED_GAME, player.TeamId, player.Color);
                if (!PersistentGamePlayersInfos.TryAdd(player.PlayerId, persistentGamePlayerInfo))
                {
                    throw new Exception("Player was not added to PersistentGamePlayersInfos");
                }
            }
        }
    }

    private void ResetPersistentGamePlayersInfos()
    {
        PersistentGamePlayersInfos.Clear();
    }

    protected abstract void SendGameStartMessage(IServer server);

    protected virtual void SendNewGameStarting(IServer server, IEnumerable<string> playerIds)
    {
        var message = new Message(MessageType.NEW_GAME_STARTING, server.Id, GameRoomIdPayload.Build(RoomId));

        server.TrySendMessage(message, playerIds);
    }

    /// <summary>
    /// Only allowed in the lobby; during a game just the requester gets
    /// ONLINE_SETTINGS_CANT_BE_UPDATED. Leaving team mode drops every team id and reassigns palette
    /// colors. Entering team mode clears colors so that PlayerJoinTeam can set the team colors. Any
    /// ready state is cancelled, so players confirm again under the new settings.
    /// </summary>
    public void TryUpdateSettings(IServer server, string playerId, Ogs settings)
    {
        lock (Players)
        {
            lock (RoundNumLock)
            {
                if (!IsGameInProgress)
                {
                    var broadcastPlayersState = false;

                    // Compares the current Settings with the incoming ones, so this must happen
                    // before Settings is replaced below.
                    if (Settings.PlayInTeam && !settings.PlayInTeam)
                    {
                        broadcastPlayersState = true;

                        foreach (var player in Players.Values)
                        {
                            player.TeamId = null;
                        }

                        RefreshPlayersColor();
                    }
                    else if (!Settings.PlayInTeam && settings.PlayInTeam)
                    {
                        broadcastPlayersState = true;

                        foreach (var player in Players.Values)
                        {
                            player.SetColor(null);
                        }
                    }

                    // Cancel "ReadyToPlay" state
                    broadcastPlayersState = TryCancelPlayersReadyState() || broadcastPlayersState;

                    if (broadcastPlayersState)
                    {
                        BroadcastPlayersState(server);
                    }

                    // Captured before Settings is overwritten. Player infos are only re-announced
                    // when the room's public flag actually flips.
                    var broadcastRoomPlayersInfos = Settings.IsRoomPublic != settings.IsRoomPublic;
                    Settings = settings;
                    BroadcastSettings(server);
                    server.RoomsListUpdated();

                    if (broadcastRoomPlayersInfos)
                    {
                        server.RoomPlayerInfosUpdated();
                    }
                }
                else
                {
                    var message = new Message(MessageType.ONLINE_SETTINGS_CANT_BE_UPDATED, server.Id, GameRoomIdPayload.Build(RoomId));
                    
                    server.TrySendMessage(message, [playerId]);
                }
            }
        }
    }

    /// <summary>
    /// Colors are assigned one member at a time, and GetFirstUnusedColor sees the colors already
    /// given in this loop, so no two non-spectators get the same palette entry while entries
    /// remain.
    /// </summary>
    private void AssignPlayerColors()
    {
        foreach (var player in Players.Values)
        {
            if (!player.IsSpectating)
            {
                player.SetColor(GetFirstUnusedColor());
            }
        }
    }

    /// <summary>
    /// Lobby only; during a game the requester alone gets TIME_SETTINGS_CANT_BE_UPDATED.
    /// GameAndTimeSettingsLock keeps a pending TriggerNewGame task from reading the settings
    /// mid-update. Ready states are cancelled and re-broadcast only if any existed.
    /// </summary>
    public void TryUpdateTimeSettings(IServer server, string playerId, Ts timeSettings, ChronoOptions chronoOptions)
    {
        lock (Players)
        {
            lock (RoundNumLock)
            {
                if (!IsGameInProgress)
                {
                    lock (GameAndTimeSettingsLock)
                    {
                        UpdateTimeSettings(timeSettings, chronoOptions);
                        if (TryCancelPlayersReadyState())
                        {
                            BroadcastPlayersState(server);
                        }
                        BroadcastTimeSettings(server);
                        server.RoomsListUpdated();
                    }
                }
                else
                {
                    var message = new Message(MessageType.TIME_SETTINGS_CANT_BE_UPDATED, server.Id, GameRoomIdPayload.Build(RoomId));

                    server.TrySendMessage(message, [playerId]);
                }
            }
        }
    }

    private void UpdateTimeSettings(Ts timeSettings, ChronoOptions chronoOptions)
    {
        TimeSettings = timeSettings;
        ChronoOptions = chronoOptions;
    }

    /// <summary>
    /// Same flow as TryUpdateTimeSettings, for the game options. Ready players lose their ready
    /// state so that nobody starts under options they did not accept.
    /// </summary>
    public void TryUpdateGameSettings(IServer server, string playerId, GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
    {
        lock (Players)
        {
            lock (RoundNumLock)
            {
                if (!IsGameInProgress)
                {
                    lock (GameAndTimeSettingsLock)
                    {
                        UpdateGameSettings(gameSettings, isJokerGame, odsNum, vocLevel);
                        if (TryCancelPlayersReadyState())
                        {
                            BroadcastPlayersState(server);
                        }
                        BroadcastGameSettings(server);
                        server.RoomsListUpdated();
                    }
                }
                else
                {
                    var message = new Message(MessageType.GAME_SETTINGS_CANT_BE_UPDATED, server.Id, GameRoomIdPayload.Build(RoomId));

                    server.TrySendMessage(message, [playerId]);
                }
            }
        }
    }

    /// <summary>
    /// Virtual so that a mode can store extra data derived from the new options; overrides are
    /// called under GameAndTimeSettingsLock.
    /// </summary>
    protected virtual void UpdateGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
    {
        GameSettings = gameSettings;
        IsJokerGame = isJokerGame;
        OdsNum = odsNum;
        VocLevel = vocLevel;
    }

    /// <summary>
    /// A round number that does not match the current round is only logged, not thrown. For
    /// example, a late message for round 3 arriving when the room is at round 4 is dropped. A
    /// missing player id throws. The readiness check runs inside lock(RoundInfo), so the entries
    /// cannot change while they are scanned.
    /// </summary>
    public void ReadyForNextRound(IServer server, string playerId, int roundNum)
    {
        lock (Players)
        {
            if (Players.ContainsKey(playerId))
            {
                lock (RoundNumLock)
                {
                    if (roundNum == CurrentPlayedRoundNum)
                    {
                        lock (RoundInfo)
                        {
                            if (!RoundInfo.ContainsKey(playerId))
                            {
                                // The first readiness message of a round creates the entry through
                                // the subclass. Later ones only set the flag on the existing
                                // entry.
                                if (!RoundInfo.TryAdd(playerId, CreateReadyForNextRoundInfo()))
                                {
                                    throw new Exception("Round info was not added in RoundInfo");
                                }
                            }
                            else
                            {
                                RoundInfo[playerId].IsReadyForNextRound = true;
                            }
                            // Player is marked as "ready for next round" in RoundInfo only when he effectively press the "GO FOR NEXT ROUND" button
                            PlayerIsReadyForNextRound(playerId);

                            TryGoToNextRoundOrEndGame(server);
                        }
                    }
                    else
                    {
                        var error = "wrong RoundNum (" + roundNum + " vs " + CurrentPlayedRoundNum + ") when ReadyForNextRound\n";
                        error += playerId + " (" + string.Join(", ", Players.Keys) + ")";
                        Logger.Log(OnlineMode + " ERROR | " + error);
                    }
                }
            }
            else
            {
                throw new Exception("Players should contain player's ID");
            }
        }
    }

    protected virtual void PlayerIsReadyForNextRound(string playerId)
    {
    }

    /// <summary>
    /// Only snapshot players for whom IsPlayerStillActiveForNextRound is true must be ready; the
    /// others never block. For example, with active players A and B where only A has a ready entry,
    /// it waits. If no snapshot player is active, it advances at once. It passes -1 as
    /// previousTurnPlayerIndex.
    /// </summary>
    protected void TryGoToNextRoundOrEndGame(IServer server)
    {
        var tryNextRound = true;
        foreach (var persistentPlayerInfo in PersistentGamePlayersInfos.Values)
        {
            if (IsPlayerStillActiveForNextRound(persistentPlayerInfo))
            {
                if (!RoundInfo.ContainsKey(persistentPlayerInfo.Id) || !RoundInfo[persistentPlayerInfo.Id].IsReadyForNextRound)
                {
                    tryNextRound = false;
                    break;
                }
            }
        }

        if (tryNextRound)
        {
            GoToNextRoundOrEndGame(server, -1);
        }
    }

    protected virtual bool IsPlayerStillActiveForNextRound(PersistentPlayerInfo playerInfo)
    {
        return playerInfo.IsPlaying;
    }

    /// <summary>
    /// ShouldEndGame is read before the round number is incremented, so it judges the round that
    /// just finished. The number grows even when the game ends, and the round clock is then cleared
    /// instead of restarted. Spectator data is wiped at the end and only reset between rounds. The
    /// subclass builds the message after this state has changed.
    /// </summary>
    protected virtual void GoToNextRoundOrEndGame(IServer server, int previousTurnPlayerIndex)
    {
        var isGameEnded = ShouldEndGame;
        CurrentPlayedRoundNum++;
        StartRoundTimeMs = !isGameEnded ? TimeUtils.CurrentTickTimeMillis() : null;
        RoundStartPauseTimeMs = null;
        WaitReconnectionStartTimeMs = null;
        RoundInfo.Clear();
        if (isGameEnded)
        {
            SpecPlayersInfo.Clear();
        }
        else
        {
            foreach (var specPlayerInfo in SpecPlayersInfo.Values)
            {
                ResetSpecPlayerInfo(specPlayerInfo);
            }
        }

        var message = HandleGoToNextRoundOrGameEndedMessage(server, isGameEnded, previousTurnPlayerIndex);
        server.TrySendMessage(message, RoomPlayerIds);

        if (isGameEnded)
        {
            // At game end, every player still in STARTED_GAME moves to ENDED_GAME. The snapshot is
            // only re-broadcast if at least one entry changed.
            var updatedGamePlayersInfos = false;
            foreach (var persistentPlayerInfo in PersistentGamePlayersInfos.Values)
            {
                if (persistentPlayerInfo.PlayerGameState == PlayerGameState.STARTED_GAME)
                {
                    persistentPlayerInfo.PlayerGameState = PlayerGameState.ENDED_GAME;
                    updatedGamePlayersInfos = true;
                }
            }

            if (updatedGamePlayersInfos)
            {
                BroadcastPersistentGamePlayersInfosUpdateMessage(server);
            }
        }

        if (isGameEnded)
        {
            server.RoomsListUpdated();
            server.RoomPlayerInfosUpdated();
        }
    }

    /// <summary>
    /// Hook run for each spectator entry between rounds; the base only clears the word values.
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
    /// Static because the payload is built by the caller, BroadcastSettings, through the abstract
    /// CreateSettingsPayload.
    /// </summary>
    private static void SendSettings(IServer server, IEnumerable<string> playerIds, SettingsPayload settingsPayload)
    {
        var message = new Message(MessageType.SETTINGS, server.Id, settingsPayload);

        server.TrySendMessage(message, playerIds);
    }

    private void SendTimeSettings(IServer server, IEnumerable<string> playerIds)
    {
        var message = new Message(MessageType.TIME_SETTINGS, server.Id, CreateTimeSettingsPayload());

        server.TrySendMessage(message, playerIds);
    }

    private void SendGameSettings(IServer server, IEnumerable<string> playerIds)
    {
        var gameSettingsPayload = (Payload)CreateGameSettingsPayload();
        var message = new Message(MessageType.GAME_SETTINGS, server.Id, gameSettingsPayload);

        server.TrySendMessage(message, playerIds);
    }

    /// <summary>
    /// Spec received a new best word validated by a player
    /// </summary>
    /// <param name="server"></param>
    /// <param name="bestWordUpdatePayload"></param>
    public void SpecNewBestWord(IServer server, Bwup bestWordUpdatePayload)
    {
        // A newly validated best word also clears that player's current-word preview, and then
        // both are relayed to spectators. Unlike ReadyForNextRound, a round-number mismatch throws
        // here rather than being logged.
        var playerId = bestWordUpdatePayload.PlayerId;

        lock (Players)
        {
            if (Players.ContainsKey(playerId))
            {
                lock (RoundNumLock)
                {
                    if (bestWordUpdatePayload.RoundNum == CurrentPlayedRoundNum)
                    {
                        lock (SpecPlayersInfo)
                        {
                            UpdateSpecBestWord(playerId, bestWordUpdatePayload);
                            UpdateSpecCurrentWord(playerId, null, null);
                            TryBroadcastSpecBestWordUpdate(server, bestWordUpdatePayload);
                        }
                    }
                    else
                    {
                        throw new Exception("Bad RoundNum");
                    }
                }
            }
            else
            {
                throw new Exception("Players should contain player's ID");
            }
        }
    }

    /// <summary>
    /// A null word and square clear the preview shown to spectators.
    /// </summary>
    private void UpdateSpecCurrentWord(string playerId, OnlineWord word, SquareMove currentSquare)
    {
        var specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
        specPlayerInfo.CurrentWord = word;
        specPlayerInfo.CurrentSquare = currentSquare;
    }

    private void UpdateSpecBestWord(string playerId, Bwup payload)
    {
        var specPlayerInfo = TryGetAddSpecPlayerInfo(playerId);
        UpdateSpecPlayerInfo(specPlayerInfo, payload);
    }

    /// <summary>
    /// Virtual so that modes whose payload carries more than the word can copy the extra fields.
    /// </summary>
    protected virtual void UpdateSpecPlayerInfo(Spi specPlayerInfo, Bwup payload)
    {
        specPlayerInfo.BestWord = payload.Word;
    }

    /// <summary>
    /// Creates the entry lazily through CreateSpecPlayerInfo. The result of TryAdd is ignored and
    /// the new instance is returned either way. Callers in this class hold lock(SpecPlayersInfo)
    /// around it.
    /// </summary>
    protected Spi TryGetAddSpecPlayerInfo(string playerId)
    {
        var specPlayerInfo = SpecPlayersInfo.ContainsKey(playerId) ? SpecPlayersInfo[playerId] : null;
        if (specPlayerInfo == null)
        {
            specPlayerInfo = CreateSpecPlayerInfo(playerId);
            SpecPlayersInfo.TryAdd(playerId, specPlayerInfo);
        }
        return specPlayerInfo;
    }

    /// <summary>
    /// Returns null on success, or the French text shown to the user when the room is full. During
    /// a game, a snapshot player rejoins as DEFAULT with their stored color, becomes READY_TO_PLAY
    /// and is let in even when the room is full. Any other newcomer becomes a spectator until the
    /// game has ended. Colors are only given in the lobby, outside team mode, to non-spectators.
    /// </summary>
    public string TryAddPlayer(IServer server, OnlinePlayer player, JoiningRoomPlayerState joiningRoomPlayerState)
    {
        lock (Players)
        {
            var hasPersistentPlayerInfo = false;

            if (IsGameInProgress)
            {
                // Reconnection (if the player had already played before)
                if (PersistentGamePlayersInfos.ContainsKey(player.Id))
                {
                    hasPersistentPlayerInfo = true;

                    HandleJoinRoomPersistentPlayerState(server, player.Id);

                    joiningRoomPlayerState = JoiningRoomPlayerState.DEFAULT;
                }
                // Spectator
                else if (!IsGameEnded)
                {
                    joiningRoomPlayerState = JoiningRoomPlayerState.SPECTATOR;
                }
            }

            Color color;

            if (hasPersistentPlayerInfo)
            {
                color = PersistentGamePlayersInfos[player.Id].Color;
            }
            else
            {
                color = !IsGameInProgress && !Settings.PlayInTeam && joiningRoomPlayerState != JoiningRoomPlayerState.SPECTATOR
                    ? GetFirstUnusedColor()
                    : null;
            }

            if (IsRoomFull && !hasPersistentPlayerInfo)
            {
                return BasePage.Connector.IsRoomNameArena ? "L'arène est pleine." : "Le match est plein.";
            }
            else
            {
                lock (RoundNumLock)
                {
                    PlayerState playerState;

                    // A full player side forces spectating whatever was requested. A requested
                    // spectator whose spectator side is full falls through to the final else and
                    // becomes NOT_READY.
                    if ((joiningRoomPlayerState == JoiningRoomPlayerState.SPECTATOR && !IsRoomFullOfSpecs) || IsRoomFullOfPlayers)
                    {
                        playerState = PlayerState.SPECTATING;
                    }
                    else if (joiningRoomPlayerState == JoiningRoomPlayerState.DEFAULT)
                    {
                        if (hasPersistentPlayerInfo)
                        {
                            playerState = PlayerState.READY_TO_PLAY;
                        }
                        else
                        {
                            // For example, after the game has ended but before a new one is
                            // generated, a DEFAULT newcomer is WAITING_FOR_NEW_GAME. In the lobby
                            // they start NOT_READY.
                            playerState = IsGameInProgress ? PlayerState.WAITING_FOR_NEW_GAME : PlayerState.NOT_READY;
                        }
                    }
                    else
                    {
                        playerState = PlayerState.NOT_READY;
                    }

                    // The member becomes room master when the room was empty or when they are
                    // explicitly joining as FIRST_PLAYER.
                    var isRoomMaster = Players.Count == 0 || joiningRoomPlayerState == JoiningRoomPlayerState.FIRST_PLAYER;
                    if (Players.TryAdd(player.Id, new GameRoomPlayer(player.Id, isRoomMaster, color, playerState)))
                    {
                        var isFirstPlayer = joiningRoomPlayerState == JoiningRoomPlayerState.FIRST_PLAYER;
                        // Evaluated before any message is sent. Joining a lobby cancels the
                        // others' ready state, so a game cannot start before the newcomer is
                        // ready. Short-circuiting means nothing is cancelled for the first player
                        // or during a game.
                        var playersStateToUpdate = !isFirstPlayer && !IsGameInProgress && TryCancelPlayersReadyState();

                        SendJoinRoomSuccessMessage(player.Id, server, playerState, isFirstPlayer);

                        BroadcastPlayerJoinedRoomMessage(server, Players[player.Id]);

                        // The first player causes the room's initial game to be generated, with no
                        // NEW_GAME_STARTING message. The room list and player infos are announced
                        // a few lines below instead.
                        if (isFirstPlayer)
                        {
                            TriggerNewGame(false, server);
                        }
                        else
                        {
                            NotFirstPlayerAddedToRoom(server, player.Id);
                        }

                        if (playersStateToUpdate)
                        {
                            BroadcastPlayersState(server);
                        }

                        if (hasPersistentPlayerInfo)
                        {
                            BroadcastPersistentGamePlayersInfosUpdateMessage(server);
                        }

                        server.RoomsListUpdated();
                        server.RoomPlayerInfosUpdated();

                        return null;
                    }
                    else
                    {
                        throw new Exception("Player was not added to Players list");
                    }
                }
            }
        }
    }

    /// <summary>
    /// For snapshot entries whose IsPlaying is true, the state is restored to ENDED_GAME or
    /// STARTED_GAME depending on whether the game has already ended. Virtual for modes that track
    /// more per player.
    /// </summary>
    protected virtual void HandleJoinRoomPersistentPlayerState(IServer server, string playerId)
    {
        if (PersistentGamePlayersInfos[playerId].IsPlaying)
        {
            PersistentGamePlayersInfos[playerId].PlayerGameState = IsGameEnded ? PlayerGameState.ENDED_GAME : PlayerGameState.STARTED_GAME;
        }
    }

    protected virtual void NotFirstPlayerAddedToRoom(IServer server, string playerId)
    {
    }

    /// <summary>
    /// The limits come from BasePage.Connector. IsRoomFull counts members of both kinds, so it can
    /// refuse entry even when neither side is full on its own.
    /// </summary>
    public bool IsRoomFullOfPlayers => Players.Values.Count(player => !player.IsSpectating) >= BasePage.Connector.MaxPlayersNumber;
    public bool IsRoomFullOfSpecs => Players.Values.Count(player => player.IsSpectating) >= BasePage.Connector.MaxSpecsNumber;
    private bool IsRoomFull => Players.Count >= BasePage.Connector.MaxRoomPlayersAndSpecsNumber;
    public bool IsPublic => Settings.IsRoomPublic;
    public bool CanReconnect(string playerId) => PersistentGamePlayerIds is not null && PersistentGamePlayerIds.Contains(playerId);

    /// <summary>
    /// Returns whether anyone is still in the room. If the leaver was playing an unfinished game,
    /// the round clock is paused first. The round time is asked of the subclass after removal, and
    /// then RemovePlayer handles the rest. An unknown id throws.
    /// </summary>
    public bool TryRemovePlayer(IServer server, OnlinePlayer onlinePlayer)
    {
        lock (Players)
        {
            if (Players.ContainsKey(onlinePlayer.Id))
            {
                if (Players.TryRemove(onlinePlayer.Id, out var player))
                {
                    if (IsGameInProgressAndNotEnded && PersistentGamePlayersInfos.ContainsKey(onlinePlayer.Id) && PersistentGamePlayersInfos[onlinePlayer.Id].PlayerGameState == PlayerGameState.STARTED_GAME)
                    {
                        TryPauseGame(TimeUtils.CurrentTickTimeMillis());
                    }

                    var roundSpentTimeMs = GetRoundSpentTimeMs(onlinePlayer.Id);
                    RemovePlayer(server, onlinePlayer, player.IsRoomMaster, roundSpentTimeMs);

                    return Players.Any();
                }
                throw new Exception("Player was not removed from Players list");
            }
            throw new Exception("Players should contain player ID");
        }
    }

    /// <summary>
    /// Keeps the first pause time, so repeated pauses during one interruption do not shorten the
    /// time ResumeGame later skips.
    /// </summary>
    protected void TryPauseGame(long currentTickTimeMs)
    {
        if (RoundStartPauseTimeMs is null)
        {
            RoundStartPauseTimeMs = currentTickTimeMs;
        }
    }

    /// <summary>
    /// Shifts the round start by the paused length. For example, start 10000, pause at 15000,
    /// resume at 18000 gives start 13000, so 5000 ms have still elapsed. If either value is null,
    /// the lifted arithmetic makes StartRoundTimeMs null.
    /// </summary>
    protected void ResumeGame(long currentTickTimeMs)
    {
        StartRoundTimeMs += currentTickTimeMs - RoundStartPauseTimeMs;
        RoundStartPauseTimeMs = null;
    }

    /// <summary>
    /// The base has no round timing, so RemovePlayer ends up passing 0 to PlayerStoppedPlaying.
    /// </summary>
    protected virtual int? GetRoundSpentTimeMs(string playerId)
    {
        return null;
    }

    /// <summary>
    /// Does nothing once the room is empty. If the master left, a random remaining member is
    /// promoted before GameRoomHelper reads the master id for the broadcast. A leaver who was in
    /// STARTED_GAME is marked LEFT_ROOM, which keeps the slot for reconnection. Any pending
    /// future-state question is dropped, and the subclass hook and a snapshot broadcast follow.
    /// </summary>
    protected virtual void RemovePlayer(IServer server, OnlinePlayer onlinePlayer, bool isRoomMaster, int? roundSpentTimeMs)
    {
        if (Players.Any()) // Room still available
        {
            lock (RoundNumLock)
            {
                HandlePlayerStoppedPlaying(server, onlinePlayer.Id);

                var newMasterPlayerId = string.Empty;
                if (isRoomMaster)
                {
                    var newMasterPlayer = Players.ElementAt(ThreadSafeRandom.GetInt(0, Players.Count - 1));
                    newMasterPlayer.Value.IsRoomMaster = true;
                }

                SpecPlayersInfo.TryRemove(onlinePlayer.Id, out _);
                newMasterPlayerId = GameRoomHelper.GetRoomMasterPlayerId(Players, OnlineMode);
                BroadcastPlayerLeftRoom(server, onlinePlayer, newMasterPlayerId);
                PlayerStoppedPlaying(server, false, roundSpentTimeMs ?? 0);
                BroadcastPlayersState(server);

                if (PersistentGamePlayersInfos.ContainsKey(onlinePlayer.Id) && PersistentGamePlayersInfos[onlinePlayer.Id].PlayerGameState == PlayerGameState.STARTED_GAME)
                {
                    AskingGameFutureState = AskingOnlineGameFutureState.NONE;
                    PersistentGamePlayersInfos[onlinePlayer.Id].PlayerGameState = PlayerGameState.LEFT_ROOM;
                    HandlePlayingPlayerDisconnected(onlinePlayer.Id, roundSpentTimeMs);

                    BroadcastPersistentGamePlayersInfosUpdateMessage(server);
                }
            }
        }
    }

    protected virtual void ServerBackupDisconnectPlayer(IServer server, string playerId, int? roundSpentTimeMs)
    {
    }

    protected virtual void HandlePlayingPlayerDisconnected(string playerId, int? roundSpentTimeMs)
    {
    }

    /// <summary>
    /// In the lobby, a departure cancels everyone's ready state. Outside team mode it recompacts
    /// the colors, which is why a broadcast then always happens. During a game the base does
    /// nothing.
    /// </summary>
    protected virtual void HandlePlayerStoppedPlaying(IServer server, string playerId)
    {
        if (!IsGameInProgress)
        {
            var broadcastPlayersState = TryCancelPlayersReadyState();
            if (!Settings.PlayInTeam)
            {
                broadcastPlayersState = true;
                RefreshPlayersColor();
            }
            if (broadcastPlayersState)
            {
                BroadcastPlayersState(server);
            }
        }
    }

    /// <summary>
    /// Forces the next round only when asked, when someone still plays and the game has not ended.
    /// A new game may then be triggered if everyone is now waiting.
    /// </summary>
    protected void PlayerStoppedPlaying(IServer server, bool tryTriggerNextRound, int roundTimeMs = 0)
    {
        if (tryTriggerNextRound && IsStillPlayingPlayers && !IsGameEnded)
        {
            TryForceTriggerNextRound(server, roundTimeMs);
        }
        TryTriggerNewGame(server);
    }

    protected abstract void TryForceTriggerNextRound(IServer server, int roundTimeMs = 0, bool forfeited = false);

    /// <summary>
    /// Drops the member's color and team before any lobby recomputation. A member who was ready
    /// during an unfinished game is treated as unreachable through AssertTool.ShouldNotBeCalled.
    /// Their spectator word entry is removed, a new game is attempted, and finally the subclass
    /// tells the member they are spectating.
    /// </summary>
    public void StartSpectate(IServer server, string playerId)
    {
        lock (Players)
        {
            if (Players.ContainsKey(playerId))
            {
                var isReadyToPlay = Players[playerId].State == PlayerState.READY_TO_PLAY;

                Players[playerId].SetSpectating();
                Players[playerId].SetColor(null);
                Players[playerId].TeamId = null;

                lock (RoundNumLock)
                {
                    HandlePlayerStoppedPlaying(server, playerId);

                    if (isReadyToPlay)
                    {
                        if (IsGameInProgressAndNotEnded)
                        {
                            AssertTool.ShouldNotBeCalled();
                        }
                        SpecPlayersInfo.TryRemove(playerId, out _);
                        if (!IsStillPlayingPlayers)
                        {
                            BroadcastPlayersState(server);
                        }
                    }

                    TryTriggerNewGame(server);
                }

                BroadcastPlayersState(server);
                server.RoomsListUpdated();
                SendStartSpectateMessage(server, playerId);
            }
            else
            {
                throw new Exception("Players should contain player ID");
            }
        }
    }

    protected abstract void SendStartSpectateMessage(IServer server, string playerId);

    protected void BroadcastPersistentGamePlayersInfosUpdateMessage(IServer server)
    {
        var payload = new PersistentGamePlayersInfosPayload(PersistentGamePlayersInfos.Values.ToList());
        var message = new Message(MessageType.UPDATE_PERSISTENT_PLAYERS_INFOS, server.Id, payload);

        server.TrySendMessage(message, RoomPlayerIds);
    }

    /// <summary>
    /// Returns true when at least one member was reset, so callers broadcast the player states only
    /// when something actually changed.
    /// </summary>
    protected bool TryCancelPlayersReadyState()
    {
        var cancelledReadyState = false;

        foreach (var player in Players.Values)
        {
            if (player.State == PlayerState.READY_TO_PLAY)
            {
                player.SetNotReadyToPlay();
                cancelledReadyState = true;
            }
        }

        return cancelledReadyState;
    }

    /// <summary>
    /// During a game, the former spectator waits for the next game. In the lobby they become
    /// NOT_READY and get a palette color outside team mode; in team mode they stay teamless until
    /// PlayerJoinTeam.
    /// </summary>
    public void StopSpectate(IServer server, string playerId)
    {
        lock (Players)
        {
            if (Players.TryGetValue(playerId, out var player))
            {
                if (IsGameInProgress)
                {
                    player.SetWaitingForNextGame();
                }
                else
                {
                    player.SetNotReadyToPlay();
                    if (!Settings.PlayInTeam)
                    {
                        player.SetColor(GetFirstUnusedColor());
                    }
                }

                BroadcastPlayersState(server);
                server.RoomsListUpdated();
            }
            else
            {
                throw new Exception("Players should contain player ID");
            }
        }
    }

    /// <summary>
    /// Virtual so that a mode can add its own conditions before the default all-waiting check.
    /// </summary>
    protected virtual void TryTriggerNewGame(IServer server)
    {
        TriggerNewGameIfAllPlayersWaiting(server);
    }

    protected abstract Message HandleGoToNextRoundOrGameEndedMessage(IServer server, bool isGameEnded, int previousTurnPlayerIndex);

    /// <summary>
    /// Spectators here include members waiting for a new game. The list is materialized once, so
    /// the emptiness check and the send use the same snapshot.
    /// </summary>
    public void TryBroadcastSpecCurrentWordUpdate(IServer server, CurrentWordUpdatePayload currentWordUpdatePayload)
    {
        var spectatorIds = SpectatorIds;

        if (spectatorIds.Any())
        {
            var message = new Message(MessageType.SPEC_CURRENT_WORD_UPDATE, server.Id, currentWordUpdatePayload);

            server.TrySendMessage(message, spectatorIds);
        }
    }

    protected void TryBroadcastSpecBestWordUpdate(IServer server, Bwup bestWordUpdatePayload)
    {
        var spectatorIds = SpectatorIds;

        if (spectatorIds.Any())
        {
            var message = new Message(MessageType.SPEC_BEST_WORD_UPDATE, server.Id, bestWordUpdatePayload);

            server.TrySendMessage(message, spectatorIds);
        }
    }

    public void BroadcastTchatMessage(IServer server, TchatMessagePayload tchatMessagePayload)
    {
        var message = new Message(MessageType.TCHAT_MESSAGE, server.Id, tchatMessagePayload);

        server.TrySendMessage(message, RoomPlayerIds);
    }

    /// <summary>
    /// Snapshot players who have not left the room, optionally minus one id. Because it reads the
    /// snapshot, not Players, it only lists members of the current game.
    /// </summary>
    protected List<string> StillInRoomPlayersIds(string exceptPlayerId = null)
    {
        return PersistentGamePlayersInfos.Values
            .Where(playerInfo => (exceptPlayerId == null || !playerInfo.Id.Equals(exceptPlayerId)) && !playerInfo.HasLeftRoom)
            .Select(playerInfo => playerInfo.Id)
            .ToList();
    }

    /// <summary>
    /// Each of these builds a new list on every access, so callers can send to it while Players
    /// keeps changing.
    /// </summary>
    protected IEnumerable<string> SpectatorIds => Players.Values.Where(player => player.IsSpectatingOrWaitingForNewGame).Select(player => player.PlayerId).ToList();
    protected List<string> RoomPlayerIds => Players.Values.Select(player => player.PlayerId).ToList();
    protected IEnumerable<string> RoomPlayerIdsExcept(string exceptPlayerId) => Players.Values
        .Where(player => exceptPlayerId == null || !player.PlayerId.Equals(exceptPlayerId))
        .Select(player => player.PlayerId).ToList();

    /// <summary>
    /// Marks one member as having finished the game and drops their spectator word entry. The
    /// indexer throws KeyNotFoundException for an unknown id.
    /// </summary>
    public void PlayerEndedGame(IServer server, string playerId)
    {
        lock (Players)
        {
            Players[playerId].SetEndedGame();

            SpecPlayersInfo.TryRemove(playerId, out _);
            BroadcastPlayersState(server);
        }
    }

    protected bool IsStillPlayingPlayers => PlayingPlayersNumber > 0;
    protected abstract bool ShouldEndGame { get; }
    protected abstract bool IsGameEnded { get; }
    /// <summary>
    /// Counts snapshot entries whose IsPlaying is true, whether or not that player is still in
    /// Players.
    /// </summary>
    protected int PlayingPlayersNumber => PersistentGamePlayersInfos.Values.Count(player => player.IsPlaying);
    protected abstract Rpi CreateReadyForNextRoundInfo();

    /// <summary>
    /// Summary used for room listings, built fresh on each access from the current settings and
    /// members.
    /// </summary>
    public GameRoomTransfer GameRoomTransfer => new(RoomId, RoomName, RoomPlayerIds, IsPublic, IsRoomFullOfPlayers, IsRoomFullOfSpecs,
        IsGameInProgressAndNotEnded, GameSettings, IsJokerGame, OdsNum, VocLevel, TimeSettings.Time, Settings.PlayInTeam, PersistentGamePlayerIds);

    protected abstract SettingsPayload CreateSettingsPayload();

    protected abstract Payload CreateTimeSettingsPayload();

    protected abstract Gsp CreateGameSettingsPayload();

    protected abstract Spi CreateSpecPlayerInfo(string playerId);

    protected abstract void SendJoinRoomSuccessMessage(string playerId, IServer server, PlayerState playerState, bool isFirstPlayer);

    /// <summary>
    /// Only valid in team mode and in the lobby. The member gets the team's color from TeamsColor,
    /// and TEAMS_UPDATED is sent to everyone. During a game only the requester gets
    /// TEAMS_CANT_BE_UPDATED; outside team mode the call throws.
    /// </summary>
    public void PlayerJoinTeam(IServer server, string playerId, string teamId)
    {
        if (Settings.PlayInTeam)
        {
            lock (Players)
            {
                lock (RoundNumLock)
                {
                    if (!IsGameInProgress)
                    {
                        Players[playerId].TeamId = teamId;
                        Players[playerId].SetColor(TeamsColor[teamId]);
                        BroadcastPlayersState(server, true);
                    }
                    else
                    {
                        var message = new Message(MessageType.TEAMS_CANT_BE_UPDATED, server.Id, GameRoomIdPayload.Build(RoomId));

                        server.TrySendMessage(message, [playerId]);
                    }
                }
            }
        }
        else
        {
            throw new Exception("Player should not be able to choose a team");
        }
    }
}

/*
 * Declares what pages need from an online client. This covers setting up the connection, tracking
 * connected players and room members, and room membership and spectating state. It also covers
 * teams, scores per player, team and round, and chat. Actions sent through it include creating or
 * joining rooms, invitations, readiness, settings broadcasts and disconnection. Most properties
 * are get-only; SpecFollowedPlayerId, OnlineGameSettings and IsGameEnded can also be set, and
 * IsBeingManuallyDestructed can only be set. LocalMessageReceived has an empty default body, so an
 * implementation that doesn't override it ignores local messages.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Graphics;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver;

public interface IClient
{

    /// <summary>
    /// Takes the server address as a string and the port as an int; how the connection is opened is
    /// left to the implementation.
    /// </summary>
    void Init(string ipAddress, int port);

    /// <summary>
    /// A local client (Classic's training game) gets the local server's messages in memory.
    /// </summary>
    void LocalMessageReceived(Message message) { }

    /// <summary>
    /// These collections are concurrent dictionaries keyed by string, so they can be read and
    /// changed from several threads without extra locking.
    /// </summary>
    public System.Collections.Concurrent.ConcurrentDictionary<string, OnlinePlayer> ConnectedPlayers { get; }

    /// <summary>
    /// ConcurrentQueue hands messages back in the order they were enqueued.
    /// </summary>
    public System.Collections.Concurrent.ConcurrentQueue<TchatMessage> TchatMessages { get; }

    public string PlayerId { get; }

    public bool IsGameRoomFull { get; }

    public bool IsInRoom { get; }

    public bool IsSpectatingOrWaitingForNewGame { get; }

    public int CurrentPlayedRoundNum { get; }

    /// <summary>
    /// Settable, unlike most members here, so callers can change which player is followed.
    /// </summary>
    public string SpecFollowedPlayerId { get; set; }

    public bool IsGameInProgress { get; }

    public bool IsPlayerInRoom(string playerId);

    /// <summary>
    /// Because of params, callers can pass one player, several players or an array; passing none
    /// gives an empty array.
    /// </summary>
    public void InvitePlayerToPlay(params OnlinePlayer[] playersToInvite);

    public bool IsSpecFollowedPlayer(string playerId);

    public OnlinePlayer GetOnlinePlayerFromId(string playerId);

    public void TrySendGameEnded();

    public void SetUiReadyForNextRound();

    public void RequestStartNewGame();

    public void TryJoinTeam(string teamId);

    public bool PlayInTeam { get; }
    public System.Collections.Concurrent.ConcurrentDictionary<string, GameRoomPlayer> GameRoomPlayers { get; }
    public System.Collections.Concurrent.ConcurrentDictionary<string, PersistentPlayerInfo> PersistentGamePlayersInfos { get; }
    public System.Collections.Generic.IEnumerable<OnlinePlayer> SpectatablePlayers { get; }
    public bool IsSpectating { get; }
    public bool AreOnlySpectators { get; }
    public bool IsWaitingForNewGame { get; }
    public bool IsRoomMaster { get; }
    public string GameRoomId { get; }
    public string GameRoomName { get; }
    public bool IsInTeam { get; }
    public bool AreTeamsValid { get; }
    /// <summary>
    /// Write-only: callers can set the manual-teardown flag but cannot read it back through this
    /// interface.
    /// </summary>
    public bool IsBeingManuallyDestructed { set; }
    public OnlineGameSettings OnlineGameSettings { get; set; }
    public TalreLia.game.GameSettings GameSettings { get; }
    public TalreLia.game.TimeSettings BaseTimeSettings { get; }
    public TalreLia.game.ChronoOptions ChronoOptions { get; }
    public bool IsJokerGame { get; }
    public int OdsNum { get; }
    public TalreLia.utils.VocLevel VocLevel { get; }
    public bool IsLastActivePlayer { get; }
    /// <summary>
    /// Nullable long, so an implementation can report a missing round start time as null.
    /// </summary>
    public long? StartRoundTimeMs { get; }
    public bool IsConnectedAsPlayer { get; }
    public bool IsConnectedAsClient { get; }
    public string OnlineMode { get; }
    public string CurrentTeamId { get; }
    public BaseSpecPlayerInfo SpecFollowedPlayerInfo { get; }
    public string CanEnterWord { get; }
    public int MaxHistoryRoundNumToDisplay { get; }
    public bool AreThereDisconnectedPlayers { get; }
    public bool IsGameEnded { get; set; }
    public bool IsGameInProgressAndNotEnded { get; }
    
    /// <summary>
    /// Omitting untilRoundNum passes -1.
    /// </summary>
    public float GetScore(string playerId, int untilRoundNum = -1);

    public string GetTeamName(string teamId);

    public float GetTeamScore(string teamId);

    /// <summary>
    /// PlayerState is nullable, so a null state can be passed along with whether a game is running.
    /// </summary>
    public string GetOnlinePlayerStateText(PlayerState? playerState, bool isGameInProgress);

    public Microsoft.Maui.Graphics.Color GetPlayerColor(string playerId);

    /// <summary>
    /// Called with no argument, includingMe is false.
    /// </summary>
    public bool IsEveryoneReadyToStart(bool includingMe = false);

    public bool IsPlayerPlaying(string playerId);

    public void TrySendSpecCurrentWord(TalreLia.battle.OnlineWord word, TalreLia.board.SquareMove currentSquare);

    public void TrySendNotReadyToStartGame();

    public void SendTryConnectAsPlayer(bool forceConnection);

    /// <summary>
    /// Takes every setting of the new room and the players to invite in one call.
    /// </summary>
    public void AskCreateRoom(string roomName, TalreLia.game.GameSettings gameSettings, bool isJokerGame, TalreLia.game.TimeSettings timeSettings, TalreLia.game.ChronoOptions chronoOptions, int odsNum, TalreLia.utils.VocLevel vocLevel, OnlineGameSettings onlineGameSettings, IEnumerable<OnlinePlayer> playerToInviteIds);

    /// <summary>
    /// Room-list updates and room-player-info updates each have a matching Unsubscribe method
    /// below.
    /// </summary>
    public void SubscribeToRoomsListUpdate();

    public void UnsubscribeFromRoomsListUpdate();

    public void SubscribeToRoomPlayerInfosListUpdate();

    public void UnsubscribeFromRoomPlayerInfosListUpdate();
    
    public void LeaveGameRoom();

    public void TrySwitchSpectate(bool askConfirmation);

    public void DeclineInvitation(string inviterPlayerId);

    public void AcceptInvitation(OnlinePlayer inviterPlayer);

    public void TryJoinRoom(string roomId, bool asSpectator);

    public void BroadcastGameSettings(TalreLia.game.GameSettings gameSettings, bool isJokerGame, int odsNum, TalreLia.utils.VocLevel vocLevel);

    public void BroadcastSettings(OnlineGameSettings gameSettings);

    public void SendReadyToStartGame();

    public void 
DisconnectFromServer();

    public void TryBroadcastTchatMessage(string text);

    public BaseSpecPlayerInfo GetSpecPlayerInfo(string playerId);

    public BaseRoundResult GetRoundResults(int roundNum);

    public Dictionary<string, float> GetRoundPoints(int roundNum);

    /// <summary>
    /// Returns whether an extra start condition holds and gives the reason through errorMessage; as
    /// an out parameter, every implementation must assign it before returning.
    /// </summary>
    public bool CanStartGameAdditionalCheck(out string errorMessage);

    public void BroadcastTimeSettings(TalreLia.game.TimeSettings timeSettings, ChronoOptions chronoOptions);

    public Color GetSquareTileColor(int lineIndex, int colIndex);

    /// <summary>
    /// Returns a comparer, so callers can sort OnlinePlayer collections for the spectate layout
    /// with List.Sort or OrderBy.
    /// </summary>
    public IComparer<OnlinePlayer> BuildSpectateLayoutPlayersComparer();

    public bool CanDisplayNewTchatMessage(string senderId);

    /// <summary>
    /// Members Classic's pages and views reach through the current client.
    /// </summary>
    public bool IsLocal { get; }
    public bool IsAgainstBot { get; }
    public bool IsRennetoServerInMaintenance { get; }
    public string WindowTitleMatchText { get; }

    /// <summary>
    /// isDg: the match is a delayed game.
    /// </summary>
    public void JoinBackupGame(int matchId, bool isDg);

    public void RetrieveRanking(bool topRanking);

    /// <summary>
    /// Returns the IOnlinePlayer interface type rather than OnlinePlayer, unlike
    /// GetOnlinePlayerFromId.
    /// </summary>
    public IOnlinePlayer GetGenericOnlinePlayerFromId(string playerId);

    /// <summary>
    /// Moves the player's clock by the given seconds (negative gives time back).
    /// </summary>
    public void SendTimeModified(int seconds);

    public bool IsConnected(string playerId);

}

using System.Collections.Generic;

namespace TalreLia.connection.clientserver;

/// <summary>
/// Server side of online play: owns the port, player lookup and message dispatch.
/// </summary>
public interface IServer
{

    public int Port { get; }

    public bool IsBeingManuallyDestructed { get; set; }

    public bool IsOnline { get; }

    public string Id { get; }

    public void Destroy();

    /// <summary>
    /// Sends one message to every listed player id.
    /// </summary>
    public void TrySendMessage(Message message, IEnumerable<string> playerIds);

    public OnlinePlayer GetOnlinePlayerFromId(string playerId);

    /// <summary>
    /// A null dstId, the default, means no single destination is given.
    /// </summary>
    public void RoomsListUpdated(string dstId = null);

    public void RoomPlayerInfosUpdated(string dstId = null);
}

/// <summary>
/// Message kinds exchanged between client and server; ordinals are implicit, so append new kinds at
/// the end if values travel over the network.
/// </summary>
public enum MessageType
{
    TRY_CONNECT_AS_PLAYER, FORCE_CONNECT_AS_PLAYER, CHOOSE_COLOR, PLAYER_READY_TO_START_GAME, PLAYER_NOT_READY_TO_START_GAME,
    READY_FOR_NEXT_ROUND,
    SUBSCRIBE_TO_ROOMS_LIST_UPDATE, UNSUBSCRIBE_FROM_ROOMS_LIST_UPDATE,
    SUBSCRIBE_TO_ROOM_PLAYER_INFOS_LIST_UPDATE, UNSUBSCRIBE_FROM_ROOM_PLAYER_INFOS_LIST_UPDATE,
    ACCEPT_INVITATION, DECLINE_INVITATION, TRY_JOIN_ROOM, LEAVE_GAME_ROOM, PLAYER_ENDED_GAME, JOIN_TEAM, START_SPECTATE, STOP_SPECTATE,

    CREATE_ROOM, JOIN_BACKUP_GAME, REQUEST_START_NEW_GAME,

    PLAYER_REQUEST_GAME,

    GENERATE_NEW_GAME,

    TOP_FOUND, TOP_NOT_FOUND,
    TRIGGER_PENALTY,
    VALIDATE_WORD, SKIP_ROUND, SWITCH_LETTERS,
    CONTEST_RESULT,
    ADD_ADDITIONAL_MINUTE, TIME_EXPIRED,
    ABANDON_GAME, ACCEPT_NEW_GAME, ACCEPT_CANCEL_GAME, ACCEPT_ADJOURN_GAME,

    /// <summary>
    /// Replies to a connection attempt, including refusal when the online mode version differs.
    /// </summary>
    NOT_WHITELISTED_PLAYER, ALREADY_CONNECTED_PLAYER, PLAYER_CONNECTION_KO, WRONG_ONLINE_MODE_VERSION,
    PLAYER_CONNECTION_OK, NEW_CLIENT_CONNECTED, CLIENT_DISCONNECTED,
    ROOM_CREATION_FAILED, JOIN_ROOM_SUCCESS, SOME_PLAYER_JOINED_ROOM, SOME_PLAYER_LEFT_ROOM,
    NEW_GAME_STARTING, PLAYERS_STATE,
    START_GAME, GO_TO_NEXT_ROUND, GAME_ENDED,
    INVITATION_SENT, INVITATION_FAILED, INVITATION_CANT_BE_ACCEPTED, INVITATION_DECLINED,
    ROOMS_LIST, ROOM_PLAYER_INFOS_LIST, ROOM_CANT_BE_JOINED, ROOM_LEFT, ONLINE_SETTINGS_CANT_BE_UPDATED,
    TIME_SETTINGS_CANT_BE_UPDATED, GAME_SETTINGS_CANT_BE_UPDATED,
    TEAMS_UPDATED, TEAMS_CANT_BE_UPDATED,
    ACCEPT_SPECTATE,
    UPDATE_PERSISTENT_PLAYERS_INFOS,
    JOIN_BACKUP_GAME_SUCCESS, JOIN_BACKUP_GAME_FAILED, BACKUP_GAME_PROBLEM, GAME_DATA,
    TOP_FOUND_INFO, TOP_NOT_FOUND_INFO, SPEC_PENALTY_TRIGGERED, ROUND_ENDED_INFO, CONTEST_TIME_ENDED_INFO,
    ADDITIONAL_MINUTE_INFO, ADJOURN_GAME,

    STARTING_PLAYER_CANT_BE_UPDATED, KEEP_ALIVE,
    INVITE_TO_PLAY, SETTINGS,

    TIME_SETTINGS, GAME_SETTINGS, SPEC_CURRENT_WORD_UPDATE, SPEC_BEST_WORD_UPDATE, TCHAT_MESSAGE,

    STARTING_PLAYER_ID,
    /// <summary>
    /// Requests to start, cancel or adjourn a game each pair with an ASK and a DECLINE message.
    /// </summary>
    ASK_START_NEW_GAME, DECLINE_NEW_GAME, ASK_CANCEL_GAME, DECLINE_CANCEL_GAME, ASK_ADJOURN_GAME, DECLINE_ADJOURN_GAME

}

/// <summary>
/// A player's state in a room, as shown to others.
/// </summary>
public enum PlayerState
{
    NOT_READY, READY_TO_PLAY, WAITING_FOR_NEW_GAME, ENDED_GAME, SPECTATING
}

public enum PlayerGameState
{
    STARTED_GAME, ENDED_GAME, LEFT_ROOM, FORFEIT
}

/// <summary>
/// Per player state during a game, including a disconnected player who has not left.
/// </summary>
public enum PlayerGameStateIn
{
    PLAYING, DISCONNECTED, ENDED_GAME, FORFEIT
}

/// <summary>
/// NONE means the spectate state is unchanged.
/// </summary>
public enum SpectateUpdateType
{
    NONE, SWITCH_TO_SPECTATOR, SWITCH_TO_PLAYER, SWITCH_TO_WAITING_FOR_NEW_GAME
}

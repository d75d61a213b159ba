/*
 * Holds the per-player records that client and server pass to each other: a player's state within
 * a game, the room status a player sees, the server's record of a connection, and a snapshot of
 * one player's words. Each type stores a few JSON-named fields and works out the rest on demand,
 * such as a colour rebuilt from its hex string or flags computed from a state or from null fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.battle;
using TalreLia.board;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver;

/// <summary>
/// A player's in-game record. Only the hex form of the colour is stored, and Color rebuilds a Color
/// object each time it is read.
/// </summary>
public class PersistentPlayerInfo : IPersistentPlayerInfo
{
    public PersistentPlayerInfo(OnlinePlayer player, PlayerGameState playerGameState, string teamId, Microsoft.Maui.Graphics.Color color, int? timeMsSpentInCurrentRound=null) 
    {
        Player = player;
        PlayerGameState = playerGameState;
        TeamId = teamId;
        // A null colour is kept as a null hex string, and Color returns null for it, so a missing
        // colour stays missing through the round trip.
        HexaColor = color == null ? null : utils.Colors.GetHexString(color);
        TimeMsSpentInCurrentRound = timeMsSpentInCurrentRound;
    }

    #region Serialized fields

    [JsonProperty("player")]
    public OnlinePlayer Player { get; }
                             
    [JsonProperty("state")]
    public PlayerGameState PlayerGameState { get; set; }
    
    [JsonProperty("team_id")]
    public string TeamId { get; set; }
    
    [JsonProperty("hexa_color")]
    public string HexaColor { get; set; }
    
    [JsonProperty("time_spent_in_round")]
    public int? TimeMsSpentInCurrentRound { get; set; }

    #endregion

    #region Unserialized fields
    
    /// <summary>
    /// Reads through to Player, so Player must be set before Id is used.
    /// </summary>
    [JsonIgnore]
    public string Id => Player.Id;
    
    [JsonIgnore]
    public Microsoft.Maui.Graphics.Color Color => HexaColor == null ? null : Microsoft.Maui.Graphics.Color.FromArgb(HexaColor);

    [JsonIgnore]
    public bool IsStillInGame => PlayerGameState == PlayerGameState.STARTED_GAME || PlayerGameState == PlayerGameState.ENDED_GAME;

    [JsonIgnore]
    public bool HasLeftRoom => PlayerGameState == PlayerGameState.LEFT_ROOM;

    /// <summary>
    /// IsStillInGame is true only in STARTED_GAME or ENDED_GAME, while IsPlaying is false only in
    /// FORFEIT. A player in LEFT_ROOM is therefore playing but not still in game.
    /// </summary>
    [JsonIgnore]
    public bool IsPlaying => PlayerGameState != PlayerGameState.FORFEIT;

    #endregion
}

/// <summary>
/// What a player sees of a room. A null RoomId means the player is not in a room, and a null
/// RoomName makes the room neither joinable nor invitable.
/// </summary>
[Serializable]
public class RoomPlayerInfo : IRoomPlayerInfo
{
    public RoomPlayerInfo(OnlinePlayer player, string roomId, string roomName, bool isPlayingGame, bool isRoomPublic, bool isRoomFullOfPlayers, bool isRoomFullOfSpecs, IEnumerable<string> disconnectedPlayerIds)
    {
        Player = player;
        RoomId = roomId;
        RoomName = roomName;
        IsPlayingGame = isPlayingGame;
        IsRoomPublic = isRoomPublic;
        IsRoomFullOfPlayers = isRoomFullOfPlayers;
        IsRoomFullOfSpecs = isRoomFullOfSpecs;
        DisconnectedPlayerIds = disconnectedPlayerIds;
    }
    
    #region Serialized fields

    [JsonProperty("player")]
    public OnlinePlayer Player { get; }

    /// <summary>
    /// The cast assumes the player implements IOnlinePlayer. Otherwise this throws at access time.
    /// </summary>
    [JsonIgnore]
    public IOnlinePlayer GetPlayer => (IOnlinePlayer)Player;
    
    [JsonProperty("room_id")]
    public string RoomId { get; }
    
    [JsonProperty("room_name")]
    public string RoomName { get; }

    [JsonProperty("is_playing_game")]
    public bool IsPlayingGame { get; }

    [JsonIgnore]
    public bool IsInRoom => RoomId != null;

    [JsonProperty("is_room_public")]
    public bool IsRoomPublic { get; }

    [JsonProperty("is_full_of_players")]
    public bool IsRoomFullOfPlayers { get; }
    
    [JsonProperty("is_full_of_specs")]
    public bool IsRoomFullOfSpecs { get; }

    /// <summary>
    /// True only when both flags are set; a room full of players but not of specs gives false.
    /// </summary>
    [JsonIgnore]
    public bool IsRoomFull => IsRoomFullOfPlayers && IsRoomFullOfSpecs;

    [JsonIgnore]
    public bool IsJoinableOrInvitable => RoomName != null;

    [JsonProperty("disconnected_players")]
    public IEnumerable<string> DisconnectedPlayerIds { get; }

    #endregion

    /// <summary>
    /// Returns false when the list is null; otherwise returns whether the id is among the
    /// disconnected players.
    /// </summary>
    public bool CanReconnect(string playerId)
    {
        return DisconnectedPlayerIds != null && DisconnectedPlayerIds.Contains(playerId);
    }
}

/// <summary>
/// The server's record of a connected client. Only Player goes into JSON; the socket and both
/// subscription flags stay in memory.
/// </summary>
[Serializable]
public class ServerPlayerInfo
{
    public ServerPlayerInfo(OnlinePlayer player, System.Net.Sockets.Socket socket)
    {
        Player = player;
        Socket = socket;
        IsSubscribedToRoomsListUpdate = false;
    }

    #region Serialized fields
    
    [JsonProperty("player")]
    public OnlinePlayer Player { get; set; }
    
    #endregion

    #region Unserialized fields
    
    [JsonIgnore]
    public System.Net.Sockets.Socket Socket { get; set; }
    
    [JsonIgnore]
    public bool IsSubscribedToRoomsListUpdate { get; set; }

    /// <summary>
    /// The constructor does not set this flag, so it starts at the bool default, false.
    /// </summary>
    [JsonIgnore]
    public bool IsSubscribedToRoomPlayerInfosListUpdate { get; set; }

    #endregion
}

/// <summary>
/// A snapshot of one player's best word, current word, current square, time of the best word and
/// penalty state. BestWordFoundTimeMs is nullable, so that time can be absent.
/// </summary>
[Serializable]
public class SpecPlayerInfoTransfer
{
    public SpecPlayerInfoTransfer(OnlineWord bestWord, OnlineWord currentWord, SquareMove currentSquare, int? bestWordFoundTimeMs, BattlePenaltyTransferState penaltyTransferState)
    {
        BestWord = bestWord;
        CurrentWord = currentWord;
        CurrentSquare = currentSquare;
        BestWordFoundTimeMs = bestWordFoundTimeMs;
        PenaltyTransferState = penaltyTransferState;
    }
    
    #region Serialized fields
    
    [JsonProperty("best_word")]
    public OnlineWord BestWord { get; set; }

    [JsonProperty("current_word")]
    public OnlineWord CurrentWord { get; set; }

    [JsonProperty("current_square")]
    public SquareMove CurrentSquare { get; set; }

    [JsonProperty("time_ms")]
    public int? BestWordFoundTimeMs { get; set; }

    [JsonProperty("penalty_state")]
    public BattlePenaltyTransferState PenaltyTransferState { get; set; }

    #endregion
}

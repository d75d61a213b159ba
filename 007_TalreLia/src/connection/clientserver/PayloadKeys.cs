/*
 * Defines the JSON message bodies that client and server exchange, as small classes that each add
 * a few named fields to a shared base. Each class can be built in two ways: a value constructor or
 * a static Build to create it for sending, and a string constructor marked JsonConstructor that
 * rebuilds it from the raw JSON text through JObject. One constant supplies both the JsonProperty
 * name written on output and the key looked up on input, so changing that constant keeps the
 * writer and the reader in step. Derived classes chain to their base's string constructor, so each
 * shown level parses the same text again and reads only the keys it declares.
 */
using System;
using System.Collections.Generic;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.game;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

#region Player info

/// <summary>
/// A body carrying one player id under "player_id". The value constructor is protected, so Build is
/// the way to create one for sending.
/// </summary>
[Serializable]
public class PlayerIdPayload : Payload
{
    private const string PLAYER_ID_KEY = "player_id";
    
    // Constructeur pour classe de Build
    protected PlayerIdPayload(string playerId, bool ignored) // id ignoré permet de désambiguer l'appel
    {
        PlayerId = playerId;
    }
    
    // Constructeur pour désérialisation
    [JsonConstructor]
    public PlayerIdPayload(string payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        // The string cast gives null when "player_id" is absent, so a message without that key
        // yields a null PlayerId rather than an error.
        PlayerId = (string) payloadJObject[PLAYER_ID_KEY];
    }
    
    #region Serialized fields
    
    [JsonProperty(PLAYER_ID_KEY)] public string PlayerId { get; set; }
    
    #endregion
    
    /// <summary>
    /// Passes false only to reach the protected two-argument constructor; that flag's value is
    /// never read.
    /// </summary>
    public static PlayerIdPayload Build(string playerId)
    {
        return new PlayerIdPayload(playerId, false);
    }
}

/// <summary>
/// Adds an "error" text to the player id. On the JSON path the base reads "player_id" first, then
/// this class reads "error" from its own parse of the same text.
/// </summary>
[Serializable]
public class NotWhitelistedPlayerPayload : PlayerIdPayload
{
    private const string ERROR_KEY = "error";
    
    public NotWhitelistedPlayerPayload(string playerId, string errorMessage) : base(playerId,false)
    {
        ErrorMessage = errorMessage;
    }

    // Constructeur pour désérialisation
    [JsonConstructor]
    public NotWhitelistedPlayerPayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        ErrorMessage = (string) payloadJObject[ERROR_KEY];
    }
    
    #region Serialized fields

    [JsonProperty(ERROR_KEY)] public string ErrorMessage { get; set; }
    
    #endregion
}

#endregion

#region Room info

/// <summary>
/// Abstract base for room-creation requests: room name, game settings, chrono options, joker flag,
/// ODS number and the players to invite. Every key constant is public except the one for the
/// invited players.
/// </summary>
[Serializable]
public abstract class CreateRoomPayload : Payload
{
    public const string ROOM_NAME_KEY = "room_name";
    public const string GAME_SETTINGS_KEY = "game_settings";
    public const string CHRONO_OPTIONS_KEY = "chrono_options";
    public const string IS_JOKER_GAME_KEY = "is_joker_game";
    public const string ODS_NUM_KEY = "ods_num";
    private const string PLAYERS_KEY = "player_ids";
    
    /// <summary>
    /// Protected because the class is abstract; subclasses must pass every field, and nothing here
    /// checks the values.
    /// </summary>
    protected CreateRoomPayload(string roomName, GameSettings gameSettings, ChronoOptions chronoOptions, bool isJokerGame, int odsNum, IEnumerable<OnlinePlayer> playersToInvite)
    {
        RoomName = roomName;
        GameSettings = gameSettings;
        ChronoOptions = chronoOptions;
        IsJokerGame = isJokerGame;
        OdsNum = odsNum;
        PlayersToInvite = playersToInvite;
    }

    [JsonConstructor]
    protected CreateRoomPayload(string payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);
       
        RoomName = (string) payloadJObject[ROOM_NAME_KEY];
        
        // The ToObject calls and the bool and int casts need their keys present. Only the room
        // name falls back to null; a missing settings, chrono, joker, ODS or players key fails
        // instead of giving a default.
        GameSettings = payloadJObject[GAME_SETTINGS_KEY].ToObject<GameSettings>();
        
        ChronoOptions = payloadJObject[CHRONO_OPTIONS_KEY].ToObject<ChronoOptions>();
        
        IsJokerGame = (bool) payloadJObject[IS_JOKER_GAME_KEY];
        
        OdsNum = (int)payloadJObject[ODS_NUM_KEY];

        PlayersToInvite = payloadJObject[PLAYERS_KEY].ToObject<IEnumerable<OnlinePlayer>>();
    }

    #region Serialized fields

    [JsonProperty(ROOM_NAME_KEY)]
    public string RoomName { get; set; }
    
    [JsonProperty(GAME_SETTINGS_KEY)]
    public GameSettings GameSettings { get; set; }
    
    [JsonProperty(CHRONO_OPTIONS_KEY)]
    public ChronoOptions ChronoOptions { get; set; }
    
    [JsonProperty(IS_JOKER_GAME_KEY)]
    public bool IsJokerGame { get; set; }
    
    [JsonProperty(ODS_NUM_KEY)]
    public int OdsNum { get; set; }

    [JsonProperty(PLAYERS_KEY)]
    public IEnumerable<OnlinePlayer> PlayersToInvite { get; set; }
    
    #endregion
}
#endregion

#region Game info

/// <summary>
/// A round-scoped message that carries one word. The room id and round number come from
/// RoundNumPayload, whose JSON constructor runs before "word" is read here.
/// </summary>
[Serializable]
public class WordPayload : RoundNumPayload
{
    private const string WORD_KEY = "word";
    
    public WordPayload(string gameRoomId, int roundNum, OnlineWord word) : base(gameRoomId, roundNum)
    {
        Word = word;
    }

    [JsonConstructor]
    public WordPayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);
        
        Word = payloadJObject[WORD_KEY].ToObject<OnlineWord>();
    }

    #region Serialized fields

    [JsonProperty(WORD_KEY)]
    public OnlineWord Word { get; set; }
    
    #endregion
}

/// <summary>
/// Adds the id of the player who found the word. It declares its own "player_id" constant, with the
/// same text as in PlayerIdPayload, because it does not derive from that class.
/// </summary>
[Serializable]
public class BestWordPayload : WordPayload
{
    private const string PLAYER_ID_KEY = "player_id";
    
    public BestWordPayload(string gameRoomId, int roundNum, OnlineWord word, string playerId) : base(gameRoomId, roundNum, word)
    {
        PlayerId = playerId;
    }

    [JsonConstructor]
    public BestWordPayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        // Player id

        PlayerId = (string) payloadJObject[PLAYER_ID_KEY];
    }

    #region Serialized fields

    [JsonProperty(PLAYER_ID_KEY)]
    public string PlayerId { get; set; }
    
    #endregion
}

/// <summary>
/// Adds "time_ms". On the JSON path the constructors run in the order RoundNumPayload, WordPayload,
/// BestWordPayload, then this class, and each one parses the same text.
/// </summary>
[Serializable]
public class BestTimedWordPayload : BestWordPayload
{
    private const string TIME_MS_KEY = "time_ms";
    
    public BestTimedWordPayload(string gameRoomId, int roundNum, OnlineWord word, int timeMs, string playerId) : base(gameRoomId, roundNum, word, playerId)
    {
        TimeMs = timeMs;
    }

    [JsonConstructor]
    public BestTimedWordPayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        // Time ms
        
        TimeMs = (int) payloadJObject[TIME_MS_KEY];
    }

    #region Serialized fields

    [JsonProperty(TIME_MS_KEY)]
    public int TimeMs { get; set; }
    
    #endregion
}

/// <summary>
/// A live update of the word a player is building, together with the board square of that move. It
/// is tied to a room and a round through WordPayload.
/// </summary>
[Serializable]
public class CurrentWordUpdatePayload : WordPayload
{
    private const string CURRENT_SQUARE_KEY = "current_square";
    private const string PLAYER_ID_KEY = "player_id";
    
    public CurrentWordUpdatePayload(string gameRoomId, int roundNum, OnlineWord word, SquareMove currentSquare, string playerId) : base(gameRoomId, roundNum, word)
    {
        CurrentSquare = currentSquare;
        PlayerId = playerId;
    }

    [JsonConstructor]
    public CurrentWordUpdatePayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        // Current square

        CurrentSquare = payloadJObject[CURRENT_SQUARE_KEY].ToObject<SquareMove>();
        
        // Player id

        PlayerId = (string) payloadJObject[PLAYER_ID_KEY];
    }

    #region Serialized fields

    /// <summary>
    /// Both keys are read only after WordPayload has filled the room, the round and the word.
    /// </summary>
    [JsonProperty(CURRENT_SQUARE_KEY)] public SquareMove CurrentSquare { get; set; }
    [JsonProperty(PLAYER_ID_KEY)] public string PlayerId { get; set; }
    
    #endregion
}

#endregion

#region Error info

/// <summary>
/// Follows the same pattern as PlayerIdPayload for a bare error text under "error": a protected
/// value constructor, a public Build, and a string constructor for incoming JSON.
/// </summary>
[Serializable]
public class ErrorMessagePayload: Payload
{
    private const string ERROR_KEY = "error";
    
    // Constructeur pour classe de Build
    protected ErrorMessagePayload(string errorMessage, bool ignored) // id ignoré permet de désambiguer l'appel
    {
        ErrorMessage = errorMessage;
    }
    
    // Constructeur pour désérialisation
    [JsonConstructor]
    public ErrorMessagePayload(string payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        ErrorMessage = (string) payloadJObject[ERROR_KEY];
    }

    #region Serialized fields

    [JsonProperty(ERROR_KEY)] public string ErrorMessage { get; set; }

    #endregion

    public static ErrorMessagePayload Build(string errorMessage)
    {
        return new ErrorMessagePayload(errorMessage, false);
    }
}

/// <summary>
/// Pairs an error text with the player it concerns; the player fields are handled by
/// OnlinePlayerPayload.
/// </summary>
[Serializable]
public class PlayerErrorMessagePayload : OnlinePlayerPayload
{
    private const string ERROR_KEY = "error";

    public PlayerErrorMessagePayload(OnlinePlayer player, string errorMessage) : base(player)
    {
        ErrorMessage = errorMessage;
    }

    // Constructeur pour désérialisation
    [JsonConstructor]
    public PlayerErrorMessagePayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        ErrorMessage = (string) payloadJObject[ERROR_KEY];
    }
    
    #region Serialized fields

    [JsonProperty(ERROR_KEY)] public string ErrorMessage { get; set; }
    
    #endregion
}

#endregion

#region Room Payloads

/// <summary>
/// The list of rooms, under "rooms"; on receipt the array becomes a new List of GameRoomTransfer.
/// </summary>
[Serializable]
public class RoomsListPayload : Payload
{
    private const string ROOMS_KEY = "rooms";
    
    public RoomsListPayload(List<GameRoomTransfer> rooms)
    {
        Rooms = rooms;
    }

    // Constructeur pour désérialisation
    [JsonConstructor]
    public RoomsListPayload(string payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        // Needs the "rooms" key present: a missing key makes the indexer return null, and the
        // ToObject call then fails.
        Rooms = payloadJObject[ROOMS_KEY].ToObject<List<GameRoomTransfer>>();
    }
    
    #region Serialized fields
    
    [JsonProperty(ROOMS_KEY)] public List<GameRoomTransfer> Rooms { get; set; }
    
    #endregion
}

#endregion

#region Room player info

/// <summary>
/// A list of per-player room status entries, stored under the key "infos_key".
/// </summary>
[Serializable]
public class RoomPlayerInfosPayload : Payload
{
    private const string ROOM_PLAYER_INFOS_KEY = "infos_key";
    
    public RoomPlayerInfosPayload(List<RoomPlayerInfo> roomPlayerInfos)
    {
        RoomPlayerInfos = roomPlayerInfos;
    }

    // Constructeur pour désérialisation
    [JsonConstructor]
    public RoomPlayerInfosPayload(string payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        RoomPlayerInfos = payloadJObject[ROOM_PLAYER_INFOS_KEY].ToObject<List<RoomPlayerInfo>>();
    }
    
    #region Serialized fields
    
    [JsonProperty(ROOM_PLAYER_INFOS_KEY)] public List<RoomPlayerInfo> RoomPlayerInfos { get; set; }
    
    #endregion
}

#endregion

#region Tchat messages

/// <summary>
/// A chat line for a game room: the sender and the text. The room id is held by GameRoomIdPayload.
/// </summary>
[Serializable]
public class TchatMessagePayload : GameRoomIdPayload
{
    private const string PLAYER_KEY = "player";
    private const string TEXT_KEY = "text";
    
    public TchatMessagePayload(string gameRoomId, OnlinePlayer player, string text) : base(gameRoomId, false)
    {
        Player = player;
        Text = text;
    }

    [JsonConstructor]
    public TchatMessagePayload(string payloadJson) : base(payloadJson)
    {
        JObject payloadJObject = JObject.Parse(payloadJson);

        // The sender is read as a full OnlinePlayer object, not just as an id.
        Player = payloadJObject[PLAYER_KEY].ToObject<OnlinePlayer>();

        Text = (string) payloadJObject[TEXT_KEY];
    }

    #region Serialized fields

    [JsonProperty(PLAYER_KEY)]
    public OnlinePlayer Player { get; set; }
    
    [JsonProperty(TEXT_KEY)]
    public string Text { get; set; }
    
    #endregion
}

#endregion

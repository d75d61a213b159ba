/*
 * Bundles a game room's state: room name, current round, persistent player infos, per-round
 * results, the asking-game future state, whether the game has ended, and the game, chrono, joker,
 * ods and vocabulary settings. It extends RoomPlayersPayload, so the same JSON also carries
 * game_room_id and the players list, and each base constructor reads its own keys. The class is
 * abstract and generic in Rr, so a concrete subclass fixes which BaseRoundResult type the round
 * results are read into.
 */
using System.Collections.Generic;
using TalreLia.battle;
using TalreLia.game;
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public abstract class JoinRoomPayload<Rr> : RoomPlayersPayload where Rr : BaseRoundResult
{
    private const string GAME_ROOM_NAME_KEY = "game_room_name";
    /// <summary>
    /// Same "round_num" key as RoundNumPayload, although this class does not derive from it.
    /// </summary>
    private const string ROUND_NUM_KEY = "round_num";
    private const string GAME_PLAYERS_INFOS = "game_players_infos";

    private const string ROUNDS_RESULTS_KEY = "round_results";
    private const string ASKING_GAME_FUTURE_STATE_KEY = "asking_game_future_state";
    /// <summary>
    /// game_settings, is_joker_game, ods_num and chrono_options match the keys in
    /// GameSettingsPayload and TimeSettingsPayload, so these settings use the same field names
    /// across those messages.
    /// </summary>
    public const string IS_GAME_ENDED_KEY = "is_game_ended";
    public const string GAME_SETTINGS_KEY = "game_settings";
    public const string IS_JOKER_GAME_KEY = "is_joker_game";
    public const string ODS_NUM_KEY = "ods_num";
    public const string VOC_LEVEL_KEY = "voc_level";
    public const string CHRONO_OPTIONS_KEY = "chrono_options";

    [JsonProperty(GAME_ROOM_NAME_KEY)] public string GameRoomName { get; set; }
    [JsonProperty(ROUND_NUM_KEY)] public int CurrentGameRoundNum { get; set; }
    [JsonProperty(GAME_PLAYERS_INFOS)] public List<PersistentPlayerInfo> PersistentGamePlayersInfos { get; set; }
    [JsonProperty(ROUNDS_RESULTS_KEY)] public List<Rr> RoundsResults { get; set; }
    [JsonProperty(ASKING_GAME_FUTURE_STATE_KEY)] public AskingOnlineGameFutureState AskingGameFutureState { get; set; }
    
    [JsonProperty(IS_GAME_ENDED_KEY)] public bool IsGameEnded { get; set; }
    [JsonProperty(GAME_SETTINGS_KEY)] public GameSettings GameSettings { get; set; }
    [JsonProperty(CHRONO_OPTIONS_KEY)] public ChronoOptions ChronoOptions { get; set; }
    [JsonProperty(IS_JOKER_GAME_KEY)] public bool IsJokerGame { get; set; }
    [JsonProperty(ODS_NUM_KEY)] public int OdsNum { get; set; }
    [JsonProperty(VOC_LEVEL_KEY)] public VocLevel VocLevel { get; set; }

    /// <summary>
    /// Sets every field directly; the room id and roomPlayers go up to RoomPlayersPayload.
    /// </summary>
    protected JoinRoomPayload(string gameRoomId,
        string gameRoomName,
        List<GameRoomPlayer> roomPlayers,
        int currentGameRoundNum,
        List<PersistentPlayerInfo> persistentGamePlayersInfos,
        List<Rr> roundsResults,
        AskingOnlineGameFutureState askingGameFutureState,
        bool isGameEnded,
        GameSettings gameSettings,
        ChronoOptions chronoOptions,
        bool isJokerGame,
        int odsNum,
        VocLevel vocLevel) : base(gameRoomId, roomPlayers)
    {
        this.GameRoomName = gameRoomName;
        this.CurrentGameRoundNum = currentGameRoundNum;
        this.PersistentGamePlayersInfos = persistentGamePlayersInfos;
        this.RoundsResults = roundsResults;
        this.AskingGameFutureState = askingGameFutureState;
        this.IsGameEnded = isGameEnded;
        this.GameSettings = gameSettings;
        this.ChronoOptions = chronoOptions;
        this.IsJokerGame = isJokerGame;
        this.OdsNum = odsNum;
        this.VocLevel = vocLevel;
    }

    [JsonConstructor]
    protected JoinRoomPayload(string payloadJson) : base(payloadJson)
    {
        // Each level parses payloadJson on its own, so GameRoomIdPayload, RoomPlayersPayload and
        // this constructor parse the string at least three times in all.
        JObject jObject = JObject.Parse(payloadJson);
        this.GameRoomName = (string)jObject[GAME_ROOM_NAME_KEY];
        // Apart from voc_level, every key is required: a missing int or bool key makes its cast
        // throw, and a missing object or list key makes ToObject fail on a null token.
        this.CurrentGameRoundNum = (int)jObject[ROUND_NUM_KEY];
        this.PersistentGamePlayersInfos = jObject[GAME_PLAYERS_INFOS].ToObject<List<PersistentPlayerInfo>>();
        // Each element is read as the concrete Rr, so the JSON entries must match that type's
        // shape.
        this.RoundsResults = jObject[ROUNDS_RESULTS_KEY].ToObject<List<Rr>>();
        this.AskingGameFutureState = jObject[ASKING_GAME_FUTURE_STATE_KEY].ToObject<AskingOnlineGameFutureState>();
        this.IsGameEnded = (bool) jObject[IS_GAME_ENDED_KEY];
        this.GameSettings = jObject[GAME_SETTINGS_KEY].ToObject<GameSettings>();
        this.ChronoOptions = jObject[CHRONO_OPTIONS_KEY].ToObject<ChronoOptions>();
        IsJokerGame = (bool) jObject[IS_JOKER_GAME_KEY];
        OdsNum = (int) jObject[ODS_NUM_KEY];
        // Vocabulary level is the only optional field: when absent it falls back to
        // ADULT, and when present it is read as an integer enum value.
        VocLevel = jObject.ContainsKey(VOC_LEVEL_KEY) ? (VocLevel) (int) jObject[VOC_LEVEL_KEY] : VocLevel.ADULT;
    }
}

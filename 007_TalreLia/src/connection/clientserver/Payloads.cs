/*
 * Message payloads that round-trip as JSON through Newtonsoft property names. Each one is built
 * either from values before sending or from the raw JSON string when it arrives. The string
 * constructors parse the text into a JObject and read their own keys. Derived payloads first let
 * the base constructor parse the same string for its keys, then parse it again for theirs. Keys
 * read with a direct cast or ToObject are expected in every message, while keys tested with
 * TryGetValue or ContainsKey keep a default when they are absent.
 */
using System;
using System.Collections.Generic;
using TalreLia.game;
using Newtonsoft.Json.Linq;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver
{
    /// <summary>
    /// Each key constant feeds both the JsonProperty attribute used on write and the indexer used
    /// on read, so renaming one changes both directions together.
    /// </summary>
    [Serializable]
    public class ConnectAsLicenciePayload : Payload
    {
        private const string VERSION_KEY = "version";
        private const string DEVICE_ID_KEY = "device_id";
        private const string TOKEN_KEY = "token";
        private const string FORCE_CONNECTION_KEY = "force_connection";

        public ConnectAsLicenciePayload(string version, string deviceId, string firebaseToken, bool forceConnection)
        {
            Version = version;
            DeviceId = deviceId;
            FirebaseToken = firebaseToken;
            ForceConnection = forceConnection;
        }

        /// <summary>
        /// Missing string keys read as null. force_connection is cast straight to bool, so it is
        /// expected in every message.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConnectAsLicenciePayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            Version = (string)jsonObject[VERSION_KEY];
            DeviceId = (string)jsonObject[DEVICE_ID_KEY];
            FirebaseToken = (string)jsonObject[TOKEN_KEY];
            ForceConnection = (bool)jsonObject[FORCE_CONNECTION_KEY];
        }

        [Newtonsoft.Json.JsonProperty(VERSION_KEY)] public string Version { get; set; }

        [Newtonsoft.Json.JsonProperty(DEVICE_ID_KEY)] public string DeviceId { get; set; }

        [Newtonsoft.Json.JsonProperty(TOKEN_KEY)] public string FirebaseToken { get; set; }

        [Newtonsoft.Json.JsonProperty(FORCE_CONNECTION_KEY)] public bool ForceConnection { get; set; }
    }

    /// <summary>
    /// Adds first and last name to the connection payload. Its JSON is the base object plus these
    /// two keys.
    /// </summary>
    [Serializable]
    public class ConnectAsNotLicenciePayload : ConnectAsLicenciePayload
    {
        private const string FIRST_NAME_KEY = "first_name";
        private const string LAST_NAME_KEY = "last_name";

        public ConnectAsNotLicenciePayload(string version, string deviceId, string firebaseToken, bool forceConnection, string firstName, string lastName)
            : base(version, deviceId, firebaseToken, forceConnection)
        {
            FirstName = firstName;
            LastName = lastName;
        }

        /// <summary>
        /// The base constructor has already parsed this same text for the four shared keys. It is
        /// parsed again here for the names, which are null when absent.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConnectAsNotLicenciePayload(string payloadJson)
            : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            FirstName = (string)jsonObject[FIRST_NAME_KEY];
            LastName = (string)jsonObject[LAST_NAME_KEY];
        }

        [Newtonsoft.Json.JsonProperty(FIRST_NAME_KEY)] public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty(LAST_NAME_KEY)] public string LastName { get; set; }
    }

    /// <summary>
    /// Carries a room snapshot: room name, round number, per-player persistent infos, round
    /// results, future-state request, settings, chrono options, joker flag, ods number and voc
    /// level. Rr and Op fix the concrete types that the result and player lists are deserialised
    /// into.
    /// </summary>
    [Serializable]
    public abstract class JoinRoomPayload<Rr, Op> : RoomPlayersPayload, IJoinRoomPayload where Rr : BaseRoundResult where Op : OnlinePlayer
    {
        private const string GAME_ROOM_NAME_KEY = "game_room_name";
        private const string ROUND_NUM_KEY = "round_num";
        private const string GAME_PLAYERS_INFOS = "game_players_infos";
        private const string ROUNDS_RESULTS_KEY = "round_results";
        private const string ASKING_GAME_FUTURE_STATE_KEY = "asking_game_future_state";
        /// <summary>
        /// Unlike the other keys, these five are public, so code outside the class can refer to
        /// them.
        /// </summary>
        public const string GAME_SETTINGS_KEY = "game_settings";
        public const string IS_JOKER_GAME_KEY = "is_joker_game";
        public const string ODS_NUM_KEY = "ods_num";
        public const string VOC_LEVEL_KEY = "voc_level";
        public const string CHRONO_OPTIONS_KEY = "chrono_options";

        protected JoinRoomPayload(string gameRoomId,
                                  string gameRoomName,
                                  List<GameRoomPlayer> roomPlayers,
                                  int currentGameRoundNum,
                                  List<PersistentPlayerInfo<Op>> persistentGamePlayersInfos,
                                  List<Rr> roundsResults,
                                  AskingOnlineGameFutureState askingGameFutureState,
                                  GameSettings gameSettings,
                                  ChronoOptions chronoOptions,
                                  bool isJokerGame,
                                  int odsNum,
                                  VocLevel vocLevel)
            : base(gameRoomId, roomPlayers)
        {

            GameRoomName = gameRoomName;
            CurrentGameRoundNum = currentGameRoundNum;
            PersistentGamePlayersInfos = persistentGamePlayersInfos;
            RoundsResults = roundsResults;
            AskingGameFutureState = askingGameFutureState;
            GameSettings = gameSettings;
            ChronoOptions = chronoOptions;
            IsJokerGame = isJokerGame;
            OdsNum = odsNum;
            VocLevel = vocLevel;

        }

        [Newtonsoft.Json.JsonConstructor]
        protected JoinRoomPayload(string payloadJson)
            : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            GameRoomName = (string)jsonObject[GAME_ROOM_NAME_KEY];
            CurrentGameRoundNum = (int)jsonObject[ROUND_NUM_KEY];
            // ToObject is called straight on the indexer result, so game_players_infos,
            // round_results, asking_game_future_state, game_settings and chrono_options must all
            // be present.
            PersistentGamePlayersInfos = jsonObject[GAME_PLAYERS_INFOS].ToObject<List<PersistentPlayerInfo<Op>>>();
            RoundsResults = jsonObject[ROUNDS_RESULTS_KEY].ToObject<List<Rr>>();
            AskingGameFutureState = jsonObject[ASKING_GAME_FUTURE_STATE_KEY].ToObject<AskingOnlineGameFutureState>();
            GameSettings = jsonObject[GAME_SETTINGS_KEY].ToObject<GameSettings>();
            ChronoOptions = jsonObject[CHRONO_OPTIONS_KEY].ToObject<ChronoOptions>();
            IsJokerGame = (bool)jsonObject[IS_JOKER_GAME_KEY];
            OdsNum = (int)jsonObject[ODS_NUM_KEY];
            // voc_level is read as an integer and cast to the enum. Text without that key ends up
            // with ADULT.
            VocLevel = jsonObject.ContainsKey(VOC_LEVEL_KEY) ? (VocLevel)(int)jsonObject[VOC_LEVEL_KEY] : VocLevel.ADULT;
        }

        [Newtonsoft.Json.JsonProperty(GAME_ROOM_NAME_KEY)]
        public string GameRoomName { get; set; }

        [Newtonsoft.Json.JsonProperty(ROUND_NUM_KEY)]
        public int CurrentGameRoundNum { get; set; }

        [Newtonsoft.Json.JsonProperty(GAME_PLAYERS_INFOS)]
        public List<PersistentPlayerInfo<Op>> PersistentGamePlayersInfos { get; set; }

        [Newtonsoft.Json.JsonProperty(ROUNDS_RESULTS_KEY)]
        public List<Rr> RoundsResults { get; set; }

        [Newtonsoft.Json.JsonProperty(ASKING_GAME_FUTURE_STATE_KEY)]
        public AskingOnlineGameFutureState AskingGameFutureState { get; set; }

        [Newtonsoft.Json.JsonProperty(GAME_SETTINGS_KEY)]
        public GameSettings GameSettings { get; set; }

        [Newtonsoft.Json.JsonProperty(CHRONO_OPTIONS_KEY)]
        public ChronoOptions ChronoOptions { get; set; }

        [Newtonsoft.Json.JsonProperty(IS_JOKER_GAME_KEY)]
        public bool IsJokerGame { get; set; }

        [Newtonsoft.Json.JsonProperty(ODS_NUM_KEY)]
        public int OdsNum { get; set; }

        [Newtonsoft.Json.JsonProperty(VOC_LEVEL_KEY)]
        public VocLevel VocLevel { get; set; }
    }

    /// <summary>
    /// Wraps a list of players of the caller-chosen type under the "players" key.
    /// </summary>
    [Serializable]
    public class OnlinePlayersPayload<Op> : Payload where Op : OnlinePlayer
    {
        private const string PLAYERS_KEY = "players";

        public OnlinePlayersPayload(List<Op> players)
        {
            Players = players;
        }

        [Newtonsoft.Json.JsonConstructor]
        public OnlinePlayersPayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            Players = jsonObject[PLAYERS_KEY].ToObject<List<Op>>();
        }

        [Newtonsoft.Json.JsonProperty(PLAYERS_KEY)] public List<Op> Players { get; set; }
    }

    /// <summary>
    /// Adds the match and ranked-match flags, the maintenance flag and an optional info message to
    /// the player list.
    /// </summary>
    [Serializable]
    public class PlayerConnectedPayload<Op> : OnlinePlayersPayload<Op> where Op : OnlinePlayer
    {
        private const string IS_MATCH_ENABLED_KEY = "is_match_enabled";
        private const string IS_RANKED_MATCH_ENABLED_KEY = "is_ranked_match_enabled";
        private const string IS_RENNETO_SERVER_IN_MAINTENANCE_KEY = "is_renneto_server_in_maintenance";
        private const string INFO_MESSAGE_KEY = "info_message";

        public PlayerConnectedPayload(List<Op> players, bool isMatchEnabled,
            bool isRankedMatchEnabled, bool isRennetoServerInMaintenance, string infoMessage)
            : base(players)
        {
            Players = players;
            IsMatchEnabled = isMatchEnabled;
            IsRankedMatchEnabled = isRankedMatchEnabled;
            IsRennetoServerInMaintenance = isRennetoServerInMaintenance;
            InfoMessage = infoMessage;
        }

        [Newtonsoft.Json.JsonConstructor]
        public PlayerConnectedPayload(string payloadJson)
            : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            IsMatchEnabled = (bool)jsonObject[IS_MATCH_ENABLED_KEY];
            IsRankedMatchEnabled = (bool)jsonObject[IS_RANKED_MATCH_ENABLED_KEY];
            // The maintenance flag and info message are optional on read. If absent, they stay
            // false and null.
            if (jsonObject.TryGetValue(IS_RENNETO_SERVER_IN_MAINTENANCE_KEY, out JToken isRennetoServerInMaintenanceValue))
            {
                IsRennetoServerInMaintenance = (bool)isRennetoServerInMaintenanceValue;
            }

            if (jsonObject.TryGetValue(INFO_MESSAGE_KEY, out JToken infoMessageValue))
            {
                InfoMessage = (string)infoMessageValue;
            }
        }

        [Newtonsoft.Json.JsonProperty(IS_MATCH_ENABLED_KEY)]
        public bool IsMatchEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty(IS_RANKED_MATCH_ENABLED_KEY)]
        public bool IsRankedMatchEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty(IS_RENNETO_SERVER_IN_MAINTENANCE_KEY)] public bool IsRennetoServerInMaintenance { get; set; }

        [Newtonsoft.Json.JsonProperty(INFO_MESSAGE_KEY)]
        public string InfoMessage { get; set; }
    }

    /// <summary>
    /// Uses the same three flag keys as PlayerConnectedPayload but without a player list. The key
    /// strings are separate constants in each class, so both must be changed together to stay in
    /// step.
    /// </summary>
    [Serializable]
    public class MaintenanceStateChangePayload : Payload
    {
        private const string IS_MATCH_ENABLED_KEY = "is_match_enabled";
        private const string IS_RANKED_MATCH_ENABLED_KEY = "is_ranked_match_enabled";
        private const string IS_RENNETO_SERVER_IN_MAINTENANCE_KEY = "is_renneto_server_in_maintenance";

        public MaintenanceStateChangePayload(bool isMatchEnabled, bool isRankedMatchEnabled, bool isRennetoServerInMaintenance)
        {
            IsMatchEnabled = isMatchEnabled;
            IsRankedMatchEnabled = isRankedMatchEnabled;
            IsRennetoServerInMaintenance = isRennetoServerInMaintenance;
        }

        [Newtonsoft.Json.JsonConstructor]
        public MaintenanceStateChangePayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            IsMatchEnabled = (bool)jsonObject[IS_MATCH_ENABLED_KEY];
            IsRankedMatchEnabled = (bool)jsonObject[IS_RANKED_MATCH_ENABLED_KEY];
            if (jsonObject.TryGetValue(IS_RENNETO_SERVER_IN_MAINTENANCE_KEY, out JToken isRennetoServerInMaintenanceValue))
            {
                // An absent maintenance key leaves the flag false, as in PlayerConnectedPayload.
                IsRennetoServerInMaintenance = (bool)isRennetoServerInMaintenanceValue;
            }
        }

        [Newtonsoft.Json.JsonProperty(IS_MATCH_ENABLED_KEY)]
        public bool IsMatchEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty(IS_RANKED_MATCH_ENABLED_KEY)]
        public bool IsRankedMatchEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty(IS_RENNETO_SERVER_IN_MAINTENANCE_KEY)] public bool IsRennetoServerInMaintenance { get; set; }
    }

    /// <summary>
    /// The infos are exposed as IEnumerable, both when built from values and when deserialised with
    /// ToObject.
    /// </summary>
    [Serializable]
    public class PersistentGamePlayersInfosPayload<Op> : Payload where Op : OnlinePlayer
    {
        private const string GAME_PLAYERS_INFOS = "game_players_infos";

        public PersistentGamePlayersInfosPayload(IEnumerable<PersistentPlayerInfo<Op>> persistentGamePlayersInfos)
        {
            PersistentGamePlayersInfos = persistentGamePlayersInfos;
        }

        [Newtonsoft.Json.JsonConstructor]
        public PersistentGamePlayersInfosPayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            PersistentGamePlayersInfos =
                jsonObject[GAME_PLAYERS_INFOS].ToObject<IEnumerable<PersistentPlayerInfo<Op>>>();
        }

        [Newtonsoft.Json.JsonProperty(GAME_PLAYERS_INFOS)]
        public IEnumerable<PersistentPlayerInfo<Op>> PersistentGamePlayersInfos { get; set; }
    }

    /// <summary>
    /// Adds no keys of its own, so its JSON has the same shape as
    /// PersistentGamePlayersInfosPayload.
    /// </summary>
    [Serializable]
    public class StartGamePayload<Op> : PersistentGamePlayersInfosPayload<Op> where Op : OnlinePlayer
    {
        public StartGamePayload(IEnumerable<PersistentPlayerInfo<Op>> persistentGamePlayersInfos)
            : base(persistentGamePlayersInfos)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public StartGamePayload(string payloadJson)
            : base(payloadJson)
        {
        }
    }

    /// <summary>
    /// Wraps a single player of the caller-chosen type under the "player" key.
    /// </summary>
    [Serializable]
    public class OnlinePlayerPayload<Op> : Payload where Op : OnlinePlayer
    {
        private const string PLAYER_KEY = "player";

        public OnlinePlayerPayload(Op player)
        {
            Player = player;
        }

        [Newtonsoft.Json.JsonConstructor]
        public OnlinePlayerPayload(string payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            Player = jsonObject[PLAYER_KEY].ToObject<Op>();
        }

        [Newtonsoft.Json.JsonProperty(PLAYER_KEY)] public Op Player { get; set; }
    }

    /// <summary>
    /// The player id is passed to the AbandonGamePayload base and also written under "player_id" by
    /// this class. On read, it is taken from that key after the base has parsed the text.
    /// </summary>
    [Serializable]
    public class TryAbandonGamePayload : AbandonGamePayload
    {
        private const string PLAYER_ID_KEY = "player_id";

        public TryAbandonGamePayload(string gameRoomId, int roundNum, string playerId, int timeMs)
            : base(gameRoomId, roundNum, playerId, timeMs)
        {
            PlayerId = playerId;
        }

        [Newtonsoft.Json.JsonConstructor]
        public TryAbandonGamePayload(string payloadJson)
            : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            PlayerId = (string)jsonObject[PLAYER_ID_KEY];
        }

        [Newtonsoft.Json.JsonProperty(PLAYER_ID_KEY)] public string PlayerId { get; set; }
    }

    [Serializable]
    public class ModifyPlayerTimePayload : GameRoomIdPayload
    {
        private const string PLAYER_ID_KEY = "player_id";
        private const string SECONDS_KEY = "seconds";

        /// <summary>
        /// The room id goes to GameRoomIdPayload with false as its second argument. Only the player
        /// id and seconds belong to this class.
        /// </summary>
        public ModifyPlayerTimePayload(string gameRoomId, string playerId, int seconds)
            : base(gameRoomId, false)
        {
            PlayerId = playerId;
            Seconds = seconds;
        }

        [Newtonsoft.Json.JsonConstructor]
        public ModifyPlayerTimePayload(string payloadJson)
            : base(payloadJson)
        {
            JObject jsonObject = JObject.Parse(payloadJson);

            PlayerId = (string)jsonObject[PLAYER_ID_KEY];
            // seconds is cast straight to int, so it is expected in every message.
            Seconds = (int)jsonObject[SECONDS_KEY];
        }

        [Newtonsoft.Json.JsonProperty(PLAYER_ID_KEY)]
        public string PlayerId { get; set; }

        [Newtonsoft.Json.JsonProperty(SECONDS_KEY)]
        public int Seconds { get; set; }
    }
}

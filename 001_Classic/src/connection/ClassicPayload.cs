/*
 * Builds the game-state snapshot that a client receives when it joins a classic game room. Each
 * class has two constructors: one takes live values on the sending side, and one parses JSON text
 * key by key on the receiving side. Both constructors use the same key constants, and those
 * constants also name the opt-in JsonProperty members, so each key binds one property for both
 * writing and reading. Hand letters travel as strings and become HandLetters again only when
 * GetPlayersHandLetters is called with a pulled-letters limit. The generic base holds the state
 * common to both variants. JoinClassicRoomPayload adds timing and spectator data, while
 * JoinClassicDgRoomPayload answers those members with fixed false or null values.
 */
using Classic.game;
using TalreLia.battle;
using TalreLia.board;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using static TalreLia.connection.clientserver.SettingsPayload;

namespace Classic.connection
{
    /// <summary>
    /// Holds the join-room state shared by both classic variants. It is typed by the settings class
    /// Cs, so each subclass carries its own settings type under the same key.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class JoinClassicBaseRoomPayload<Cs> : JoinRoomPayload<ClassicRoundResult, ClassicOnlinePlayer>, IJoinClassicRoomPayload
        where Cs : ClassicBaseSettings
    {
        /// <summary>
        /// Each key constant names one JSON field and is used both in a JsonProperty attribute and
        /// in the string constructor, so renaming a constant changes what both sides write and
        /// read. In this payload the settings key is the same for regular and Dg settings, while
        /// ClassicDgSettingsPayload uses a different key.
        /// </summary>
        public const string MATCH_ID_KEY = "match_id";
        public const string SETTINGS_KEY = "classic_settings";
        const string PLAYERS_LEFT_TIME_MS_KEY = "players_left_time_ms";
        const string ROUND_SPENT_TIME_MS_KEY = "round_spent_time_ms";
        const string WAIT_RECONNECTION_SPENT_TIME_MS_KEY = "wait_reconnection_spent_time_ms";
        public const string PLAYERS_HAND_LETTERS_KEY = "hand_letters";
        public const string IS_GAME_ENDED_KEY = "is_game_ended";
        const string PLAYERS_ORDER_KEY = "players_order";
        public const string PLAYER_TURN_KEY = "player_turn";
        const string STARTING_PLAYER_ID_KEY = "starting_player_id";
        const string WAITING_FOR_PLAYERS_NEXT_ROUND_READY_KEY = "wait_players_next_round_ready";

        /// <summary>
        /// Sender-side constructor. The vocabulary level passed to the base is fixed to ADULT, and
        /// the Dg subclass passes null for the room name and the chrono options.
        /// </summary>
        protected JoinClassicBaseRoomPayload(string gameRoomId, string gameRoomName,  List<GameRoomPlayer> roomPlayers, GameSettings gameSettings, bool isJokerGame,
            int odsNum, ChronoOptions chronoOptions, Cs classicSettings, int? matchId,
            string startingPlayerId, int currentGameRoundNum, Dictionary<string, int> playersLeftTimeMs, List<PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos,
            Dictionary<string, HandLetters> playersHandLetters, List<ClassicRoundResult> roundResults, int? roundSpentTimeMs, int? waitReconnectionSpentTimeMs,
            AskingOnlineGameFutureState askingGameFutureState, bool isGameEnded,
            List<string> playersPlayOrder, string playerTurn, IEnumerable<string> waitForPlayerNextRoundReadyIds) : base(gameRoomId, gameRoomName, roomPlayers, currentGameRoundNum, persistentGamePlayersInfos, roundResults,
            askingGameFutureState, gameSettings, chronoOptions, isJokerGame, odsNum, VocLevel.ADULT)
        {
            ClassicSettings = classicSettings;

            MatchId = matchId;

            StartingPlayerId = startingPlayerId;
            PlayersLeftTimeMs = playersLeftTimeMs;
            RoundSpentTimeMs = roundSpentTimeMs;
            WaitReconnectionSpentTimeMs = waitReconnectionSpentTimeMs;
            IsGameEnded = isGameEnded;
            PlayersPlayOrder = playersPlayOrder;
            PlayerTurn = playerTurn;
            WaitForPlayersNextRoundReadyIds = waitForPlayerNextRoundReadyIds;

            // Hand letters are stored in string form. A null HandLetters becomes a null entry
            // rather than being dropped, so the key set matches playersHandLetters; for example,
            // {A: hand, B: null} becomes {A: hand.ToString(), B: null}.
            PlayersHandLettersStr = new Dictionary<string, string>();
            foreach (var kvp in playersHandLetters)
            {
                PlayersHandLettersStr.Add(kvp.Key, kvp.Value?.ToString());
            }
        }

        /// <summary>
        /// Receiver-side constructor. The base constructor parses the same text for its own fields,
        /// and then this level parses it again and reads only the keys declared here.
        /// </summary>
        [JsonConstructor]
        public JoinClassicBaseRoomPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            // ToObject is called on the indexer result, so the settings, players-left-time,
            // hand-letters, players-order and ready-ids keys must be present. A JSON null at any
            // of those keys yields a null property.
            ClassicSettings = jPayload[SETTINGS_KEY].ToObject<Cs>();

            // The nullable casts give null when the key is missing or holds null, so an absent
            // match id or elapsed time reads as not set.
            MatchId = (int?)jPayload[MATCH_ID_KEY];

            StartingPlayerId = (string)jPayload[STARTING_PLAYER_ID_KEY];

            PlayersLeftTimeMs = jPayload[PLAYERS_LEFT_TIME_MS_KEY].ToObject<Dictionary<string, int>>();

            RoundSpentTimeMs = (int?)jPayload[ROUND_SPENT_TIME_MS_KEY];

            WaitReconnectionSpentTimeMs = (int?)jPayload[WAIT_RECONNECTION_SPENT_TIME_MS_KEY];

            PlayersHandLettersStr = jPayload[PLAYERS_HAND_LETTERS_KEY].ToObject<Dictionary<string, string>>();

            // Unlike the nullable reads above, this flag has no null fallback.
            IsGameEnded = (bool)jPayload[IS_GAME_ENDED_KEY];

            PlayersPlayOrder = jPayload[PLAYERS_ORDER_KEY].ToObject<List<string>>();

            PlayerTurn = (string)jPayload[PLAYER_TURN_KEY];

            WaitForPlayersNextRoundReadyIds = jPayload[WAITING_FOR_PLAYERS_NEXT_ROUND_READY_KEY].ToObject<IEnumerable<string>>();
        }

        [JsonProperty(SETTINGS_KEY)]
        public Cs ClassicSettings { get; set; }

        [JsonProperty(MATCH_ID_KEY)]
        public int? MatchId { get; set; }
        [JsonProperty(STARTING_PLAYER_ID_KEY)]
        public string StartingPlayerId { get; set; }
        [JsonProperty(PLAYERS_LEFT_TIME_MS_KEY)]
        public Dictionary<string, int> PlayersLeftTimeMs { get; set; }
        [JsonProperty(ROUND_SPENT_TIME_MS_KEY)]
        public int? RoundSpentTimeMs { get; set; }
        [JsonProperty(WAIT_RECONNECTION_SPENT_TIME_MS_KEY)]
        public int? WaitReconnectionSpentTimeMs { get; set; }
        [JsonProperty(PLAYERS_HAND_LETTERS_KEY)]
        public Dictionary<string, string> PlayersHandLettersStr { get; set; }
        [JsonProperty(IS_GAME_ENDED_KEY)]
        public bool IsGameEnded { get; set; }
        [JsonProperty(PLAYERS_ORDER_KEY)]
        public List<string> PlayersPlayOrder { get; set; }
        [JsonProperty(PLAYER_TURN_KEY)]
        public string PlayerTurn { get; set; }
        [JsonProperty(WAITING_FOR_PLAYERS_NEXT_ROUND_READY_KEY)]
        public IEnumerable<string> WaitForPlayersNextRoundReadyIds { get; set; }

        /// <summary>
        /// Each subclass supplies these: the regular room reports false and its TimeSettings, and
        /// the Dg room reports true and no time settings.
        /// </summary>
        [JsonIgnore] public abstract bool IsDelayedGame { get; }
        [JsonIgnore] public abstract ClassicTimeSettings ClassicTimeSettings { get; }

        /// <summary>
        /// Rebuilds HandLetters from the stored strings using the caller's pulled-letters limit,
        /// and null entries stay null. A new dictionary is built on each call, so changing it does
        /// not touch PlayersHandLettersStr.
        /// </summary>
        public Dictionary<string, HandLetters> GetPlayersHandLetters(int maxPulledLettersNumber) =>
            PlayersHandLettersStr.ToDictionary(kvp => kvp.Key, kvp => kvp.Value is not null 
                ? new HandLetters(kvp.Value, maxPulledLettersNumber) 
                : null);

        public ClassicBaseSettings GetClassicSettings<Cbs>() where Cbs : ClassicBaseSettings => ClassicSettings;

        public IEnumerable<PersistentPlayerInfo<ClassicOnlinePlayer>> GetPersistentGamePlayersInfos() => PersistentGamePlayersInfos;
        public List<ClassicRoundResult> GetRoundResults() => RoundsResults;

        /// <summary>
        /// These abstract getters let callers read variant-specific state without knowing the
        /// variant. The Dg room answers them with false or null.
        /// </summary>
        public abstract IEnumerable<KeyValuePair<string, ClassicSpecPlayerInfo>> GetSpecPlayersInfo();
        public abstract bool GetAdditionalMinuteCurrentlyTriggered();
        public abstract bool GetIsGameAdjourned();
        public abstract bool GetMovedToCloneRoom();
    }

    /// <summary>
    /// Regular classic room. It adds the clone-room flag, spectator info, time settings, and the
    /// extra-minute and adjournment flags, each stored under its own key.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class JoinClassicRoomPayload : JoinClassicBaseRoomPayload<ClassicSettings>
    {
        public const string MOVED_TO_CLONE_ROOM_KEY = "clone_room";
        const string SPEC_PLAYERS_INFO_KEY = "spec_players_info";
        public const string TIME_SETTINGS_KEY = "time_settings";
        public const string ADDITIONAL_MINUTE_TRIGGERED_KEY = "additional_minute";
        public const string IS_GAME_ADJOURNED_KEY = "is_game_adjourned";

        /// <summary>
        /// Forwards the shared state to the base and keeps the regular-room extras here.
        /// timeSettings and chronoOptions are separate parameters, and only chronoOptions goes to
        /// the base.
        /// </summary>
        public JoinClassicRoomPayload(string gameRoomId, string gameRoomName, bool movedToCloneRoom, List<GameRoomPlayer> roomPlayers, GameSettings gameSettings, bool isJokerGame, 
            int odsNum, ClassicTimeSettings timeSettings, ChronoOptions chronoOptions, ClassicSettings classicSettings, int? matchId,
            string startingPlayerId, int currentGameRoundNum, Dictionary<string, int> playersLeftTimeMs, List<PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos,
            Dictionary<string, HandLetters> playersHandLetters, List<ClassicRoundResult> roundResults, int? roundSpentTimeMs, int? waitReconnectionSpentTimeMs,
            Dictionary<string, ClassicSpecPlayerInfo> specPlayersInfo, bool additionalMinuteCurrentlyTriggered, bool isGameAdjourned,
            AskingOnlineGameFutureState askingGameFutureState, bool isGameEnded,
            List<string> playersPlayOrder, string playerTurn, IEnumerable<string> waitForPlayerNextRoundReadyIds) : base(gameRoomId, gameRoomName, roomPlayers, gameSettings, isJokerGame,
            odsNum, chronoOptions, classicSettings, matchId,
            startingPlayerId, currentGameRoundNum, playersLeftTimeMs, persistentGamePlayersInfos,
            playersHandLetters, roundResults, roundSpentTimeMs, waitReconnectionSpentTimeMs,
            askingGameFutureState, isGameEnded,
            playersPlayOrder, playerTurn, waitForPlayerNextRoundReadyIds)
        {
            MovedToCloneRoom = movedToCloneRoom;
            SpecPlayersInfo = specPlayersInfo;
            TimeSettings = timeSettings;
            AdditionalMinuteCurrentlyTriggered = additionalMinuteCurrentlyTriggered;
            IsGameAdjourned = isGameAdjourned;
        }

        /// <summary>
        /// Reads the extra keys after the base has read the shared ones. The spectator-info and
        /// time-settings keys must be present for ToObject, and the three flags have no null
        /// fallback.
        /// </summary>
        [JsonConstructor]
        public JoinClassicRoomPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            MovedToCloneRoom = (bool)jPayload[MOVED_TO_CLONE_ROOM_KEY];

            SpecPlayersInfo = jPayload[SPEC_PLAYERS_INFO_KEY].ToObject<Dictionary<string, ClassicSpecPlayerInfo>>();

            TimeSettings = jPayload[TIME_SETTINGS_KEY].ToObject<ClassicTimeSettings>();

            AdditionalMinuteCurrentlyTriggered = (bool)jPayload[ADDITIONAL_MINUTE_TRIGGERED_KEY];

            IsGameAdjourned = (bool)jPayload[IS_GAME_ADJOURNED_KEY];
        }

        [JsonProperty(MOVED_TO_CLONE_ROOM_KEY)]
        public bool MovedToCloneRoom { get; set; }
        [JsonProperty(SPEC_PLAYERS_INFO_KEY)]
        public Dictionary<string, ClassicSpecPlayerInfo> SpecPlayersInfo { get; set; }
        [JsonProperty(TIME_SETTINGS_KEY)]
        public ClassicTimeSettings TimeSettings { get; set; }
        [JsonProperty(ADDITIONAL_MINUTE_TRIGGERED_KEY)]
        public bool AdditionalMinuteCurrentlyTriggered { get; set; }
        [JsonProperty(IS_GAME_ADJOURNED_KEY)]
        public bool IsGameAdjourned { get; set; }

        [JsonIgnore] public override bool IsDelayedGame => false;
        /// <summary>
        /// Exposes TimeSettings through the base's abstract member, so shared code can read time
        /// settings from either variant.
        /// </summary>
        [JsonIgnore] public override ClassicTimeSettings ClassicTimeSettings => TimeSettings;

        public override bool GetAdditionalMinuteCurrentlyTriggered() => AdditionalMinuteCurrentlyTriggered;
        public override bool GetIsGameAdjourned() => IsGameAdjourned;
        public override bool GetMovedToCloneRoom() => MovedToCloneRoom;

        public override IEnumerable<KeyValuePair<string, ClassicSpecPlayerInfo>> GetSpecPlayersInfo() => SpecPlayersInfo;
    }

    /// <summary>
    /// Dg room variant. It has no room name, chrono options, time settings or spectator data, and
    /// it adds the index of the player asking to cancel.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class JoinClassicDgRoomPayload : JoinClassicBaseRoomPayload<ClassicDgSettings>
    {
        public const string PLAYER_ASK_CANCEL_INDEX_KEY = "cancel_player_index";

        /// <summary>
        /// Passes null for the room name and the chrono options to the base, and keeps the
        /// cancelling index as given.
        /// </summary>
        public JoinClassicDgRoomPayload(string gameRoomId, List<GameRoomPlayer> roomPlayers, GameSettings gameSettings,
            bool isJokerGame, int odsNum, ClassicDgSettings classicSettings, int? matchId,
           string startingPlayerId, int currentGameRoundNum, Dictionary<string, int> playersLeftTimeMs, List<PersistentPlayerInfo<ClassicOnlinePlayer>> persistentGamePlayersInfos,
           Dictionary<string, HandLetters> playersHandLetters, List<ClassicRoundResult> roundResults, int? roundSpentTimeMs, int? waitReconnectionSpentTimeMs,
           AskingOnlineGameFutureState askingGameFutureState, bool isGameEnded,
           List<string> playersPlayOrder, string playerTurn, IEnumerable<string> waitForPlayerNextRoundReadyIds, int cancellingPlayerIndex) : base(gameRoomId, null, roomPlayers, gameSettings, isJokerGame,
               odsNum, null, classicSettings, matchId,
               startingPlayerId, currentGameRoundNum, playersLeftTimeMs, persistentGamePlayersInfos,
               playersHandLetters, roundResults, roundSpentTimeMs, waitReconnectionSpentTimeMs,
               askingGameFutureState, isGameEnded,
               playersPlayOrder, playerTurn, waitForPlayerNextRoundReadyIds)
        {
            CancellingPlayerIndex = cancellingPlayerIndex;
        }

        [JsonConstructor]
        public JoinClassicDgRoomPayload(string payloadJson) : base(payloadJson)
        {
            var jPayload = JObject.Parse(payloadJson);

            // The index is a non-nullable int, so unlike the match id this key has no null
            // fallback.
            CancellingPlayerIndex = (int)jPayload[PLAYER_ASK_CANCEL_INDEX_KEY];
        }

        [JsonProperty(PLAYER_ASK_CANCEL_INDEX_KEY)]
        public int CancellingPlayerIndex { get; set; }

        /// <summary>
        /// Fixed answers: the Dg room counts as delayed and has no time settings, extra minute,
        /// adjournment, clone-room move or spectator info. Callers must therefore handle the null
        /// returns.
        /// </summary>
        [JsonIgnore] public override bool IsDelayedGame => true;
        [JsonIgnore] public override ClassicTimeSettings ClassicTimeSettings => null;

        public override bool GetAdditionalMinuteCurrentlyTriggered() => false;
        public override bool GetIsGameAdjourned() => false;
        public override bool GetMovedToCloneRoom() => false;

        public override IEnumerable<KeyValuePair<string, ClassicSpecPlayerInfo>> GetSpecPlayersInfo() => null;
    }
}

/*
 * Snapshot sent to a player joining a battle room. It adds to the base join data the battle and
 * time settings, points per round, spectator info per player, the time left in the current round
 * and whether the server is generating a new game. It is built either from live room values or
 * parsed back from JSON, reading each battle field by its key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalreLia.game;
using TalreLia.utils;
using System;
using TalreLia.tools;
using TalreLia.battle;

namespace TalreLia.connection.clientserver
{
    [Serializable]
    public class JoinBattleRoomPayload : JoinRoomPayload<BattleRoundResult>
    {
        [JsonProperty(BATTLE_SETTINGS_KEY)]
        public BattleSettings BattleSettings { get; set; }
        [JsonProperty(SERVER_GENERATING_NEW_GAME_KEY)]
        public bool ServerGeneratingNewGame { get; set; }
        [JsonProperty(ROUNDS_POINTS_KEY)]
        public List<Dictionary<string, float>> RoundsPoints { get; set; }
        [JsonProperty(SPEC_PLAYERS_INFO_KEY)]
        public Dictionary<string, SpecPlayerInfoTransfer> SpecPlayersInfoTransfer { get; set; }
        [JsonProperty(ROUND_LEFT_TIME_MS_KEY)]
        public int? RoundLeftTimeMs { get; set; }
        [JsonProperty(TIME_SETTINGS_KEY)]
        public DuplicateTimeSettings TimeSettings { get; set; }

        public const string BATTLE_SETTINGS_KEY = "battle_settings";
        private const string SERVER_GENERATING_NEW_GAME_KEY = "server_generating_new_game";
        /// <summary>
        /// Same text as the key GoToNextBattleRoundPayload uses for one round's points; here it
        /// holds a list with one dictionary per round.
        /// </summary>
        private const string ROUNDS_POINTS_KEY = "round_points";
        private const string SPEC_PLAYERS_INFO_KEY = "spec_players_info";
        private const string ROUND_LEFT_TIME_MS_KEY = "round_left_time_ms";
        public const string TIME_SETTINGS_KEY = "time_settings";

        public JoinBattleRoomPayload(string gameRoomId,
            string gameRoomName,
            List<GameRoomPlayer> roomPlayers,
            bool isGameEnded,
            GameSettings gameSettings,
            bool isJokerGame,
            int odsNum,
            VocLevel vocLevel,
            DuplicateTimeSettings timeSettings,
            ChronoOptions chronoOptions,
            BattleSettings battleSettings,
            int currentGameRoundNum,
            int? roundLeftTimeMs,
            bool serverGeneratingNewGame,
            List<PersistentPlayerInfo> startedGamePlayers,
            List<BattleRoundResult> roundsResults,
            List<Dictionary<string, float>> roundsPoints,
            Dictionary<string, SpecPlayerInfoTransfer> specPlayersInfoTransfer) :
            base(gameRoomId,
                gameRoomName,
                roomPlayers,
                currentGameRoundNum,
                startedGamePlayers,
                roundsResults,
                AskingOnlineGameFutureState.NONE,
                isGameEnded,
                gameSettings,
                chronoOptions,
                isJokerGame,
                odsNum,
                vocLevel)
        {
            BattleSettings = battleSettings;
            ServerGeneratingNewGame = serverGeneratingNewGame;
            RoundsPoints = roundsPoints;
            SpecPlayersInfoTransfer = specPlayersInfoTransfer;
            RoundLeftTimeMs = roundLeftTimeMs;
            TimeSettings = timeSettings;
        }

        [JsonConstructor]
        public JoinBattleRoomPayload(string payloadJson) : base(payloadJson)
        {
            JObject payloadObject = JObject.Parse(payloadJson);
            BattleSettings = payloadObject[BATTLE_SETTINGS_KEY].ToObject<BattleSettings>();
            // Casting a missing key to bool throws, so the JSON must contain
            // server_generating_new_game.
            ServerGeneratingNewGame = (bool)payloadObject[SERVER_GENERATING_NEW_GAME_KEY];
            RoundsPoints = payloadObject[ROUNDS_POINTS_KEY].ToObject<List<Dictionary<string, float>>>();
            SpecPlayersInfoTransfer =
                payloadObject[SPEC_PLAYERS_INFO_KEY].ToObject<Dictionary<string, SpecPlayerInfoTransfer>>();
            // The nullable cast gives null for a missing key or a JSON null, so RoundLeftTimeMs
            // stays optional.
            RoundLeftTimeMs = (int?)payloadObject[ROUND_LEFT_TIME_MS_KEY];
            // Missing battle_settings, round_points, spec_players_info or time_settings keys make
            // ToObject throw on the null token.
            TimeSettings = payloadObject[TIME_SETTINGS_KEY].ToObject<DuplicateTimeSettings>();
        }
    }
}

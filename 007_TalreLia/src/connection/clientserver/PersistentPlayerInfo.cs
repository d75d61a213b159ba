/*
 * Pairs a player with their game state, team, colour and time spent in the current round, so the
 * record can be saved with a room. Properties marked JsonIgnore are worked out from the stored
 * values each time they are read. The state drives IsStillInGame, HasLeftRoom and IsPlaying, and
 * the colour is rebuilt from HexaColor.
 */
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver
{
    /// <summary>
    /// Player state saved with a room. The colour is stored as a hex string so it survives JSON,
    /// where a Color object would not.
    /// </summary>
    public class PersistentPlayerInfo<Op> : IPersistentPlayerInfo where Op : OnlinePlayer
    {

        public PersistentPlayerInfo(Op player, PlayerGameState playerGameState, string teamId, Color? color, int? timeMsSpentInCurrentRound=null)
        {
            Player = player;
            PlayerGameState = playerGameState;
            TeamId = teamId;
            // A null colour stays null rather than being converted, so the Color property below
            // then also returns null.
            HexaColor = color == null ? null : utils.Colors.GetHexString(color);
            TimeMsSpentInCurrentRound = timeMsSpentInCurrentRound;
        }
        

        [JsonProperty(PropertyName = "player")]
        public Op Player { get; }

        [JsonProperty(PropertyName = "state")]
        public PlayerGameState PlayerGameState { get; set; }

        [JsonProperty(PropertyName = "team_id")]
        public string TeamId { get; set; }

        [JsonProperty(PropertyName = "hexa_color")]
        public string HexaColor { get; set; }

        /// <summary>
        /// Null when the constructor is given no round time, which is its default.
        /// </summary>
        [JsonProperty(PropertyName = "time_spent_in_round")]
        public int? TimeMsSpentInCurrentRound { get; set; }



        [JsonIgnore]
        public string Id => Player.Id;

        [JsonIgnore]
        public bool IsVirtualPlayer => Player.IsVirtualPlayer;

        [JsonIgnore]
        public Color? Color => HexaColor == null ? (Color?)null : Color.FromArgb(HexaColor);

        /// <summary>
        /// True only for STARTED_GAME and ENDED_GAME. Every other state, including LEFT_ROOM and
        /// FORFEIT, gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsStillInGame => PlayerGameState == PlayerGameState.STARTED_GAME || PlayerGameState == PlayerGameState.ENDED_GAME;

        [JsonIgnore]
        public bool HasLeftRoom => PlayerGameState == PlayerGameState.LEFT_ROOM;

        /// <summary>
        /// True for every state except FORFEIT, so a player in LEFT_ROOM still counts as playing.
        /// </summary>
        [JsonIgnore]
        public bool IsPlaying => !(PlayerGameState == PlayerGameState.FORFEIT);

    }
}

/*
 * Matchmaking settings that add classic delayed-game settings to the global game settings and
 * decide whether two offers can be paired.
 */
using TalreLia.connection.clientserver;
using TalreLia.game;
using Newtonsoft.Json;

namespace Classic.connection
{
    [System.Serializable]
    public class MatchmakingGameSettings : GlobalGameSettings
    {
        [JsonProperty("dg_settings")]
        public ClassicDgSettings Settings { get; }

        /// <summary>
        /// Json.NET builds instances through this constructor, matching its parameter names to the
        /// JSON fields.
        /// </summary>
        [JsonConstructor]
        public MatchmakingGameSettings(ClassicDgSettings settings, GameSettings gameSettings, bool isJokerGame,
            int odsNum) : base(gameSettings, isJokerGame, odsNum)
        {
            Settings = settings;
        }

        /// <summary>
        /// Copies the three global values out of an existing settings object.
        /// </summary>
        public MatchmakingGameSettings(ClassicDgSettings settings, GlobalGameSettings gameSettings) : this(settings, gameSettings.GameSettings, gameSettings.IsJokerGame, gameSettings.OdsNum)
        { }

        /// <summary>
        /// The base check runs first, then the exact runtime types must be equal, which also makes
        /// the cast below succeed. After that only the ranked and dictionary flags are compared.
        /// </summary>
        public override bool Corresponds(GlobalGameSettings otherBaseGameSettings)
        {
            if (!base.Corresponds(otherBaseGameSettings))
                return false;

            if (GetType() != otherBaseGameSettings.GetType())
                return false;
            
			MatchmakingGameSettings otherMatchmakingGameSettings = (MatchmakingGameSettings) otherBaseGameSettings;
			
			if (Settings.IsRanked != otherMatchmakingGameSettings.Settings.IsRanked
				|| Settings.CanConsultDictionary != otherMatchmakingGameSettings.Settings.CanConsultDictionary)
				return false;
			
			return true;
        }
    }
}

/*
 * Describes a classic match's full options: the shared room flags plus the additional minute,
 * contest mode and penalties, and instant play. Three static properties each build a new instance
 * on every read. One takes values from stored preferences, one is for training and one is for
 * online bot games. Penalty values are negative point amounts.
 */
using TalreLia.connection.clientserver;
using TalreLia.pages;
using Newtonsoft.Json;

using static TalreLia.pages.BasePage;

namespace Classic.connection
{
    [System.Serializable]
    public class ClassicSettings : ClassicBaseSettings
    {
        /// <summary>
        /// Default contest penalty of minus 5 points, used when no stored value exists.
        /// </summary>
        [JsonIgnore]
        public const int DEFAULT_CONTEST_PENALTY_POINTS = -5;
        [JsonIgnore]
        public const int DEFAULT_ADDITIONAL_MINUTE_PENALTY = -10;

        /// <summary>
        /// The shared options go to the base constructor and the rest are kept here, so argument
        /// order must match the parameter list exactly.
        /// </summary>
        public ClassicSettings(bool isRoomPublic, bool playInTeam, bool isAdditionalMinuteEnabled,
            int additionalMinutePenaltyPoints, bool isContestManual, int contestPenaltyPoints, bool canConsultDictionary, bool isRanked, bool instantPlay) : base(isRoomPublic, playInTeam, canConsultDictionary, isRanked)
        {
            IsAdditionalMinuteEnabled = isAdditionalMinuteEnabled;
            AdditionalMinutePenaltyPoints = additionalMinutePenaltyPoints;
            IsContestManual = isContestManual;
            ContestPenaltyPoints = contestPenaltyPoints;
            InstantPlay = instantPlay;
        }

        /// <summary>
        /// Whether the extra minute can be used in a match; its cost is
        /// AdditionalMinutePenaltyPoints.
        /// </summary>
        [JsonProperty("additional_minute")]
        public bool IsAdditionalMinuteEnabled { get; }

        // if an additional minute is triggered
        [JsonProperty("additional_minute_penalty")]
        public int AdditionalMinutePenaltyPoints { get; }

        /// <summary>
        /// Whether contests are made by hand; ContestPenaltyPoints is the automatic-contest
        /// counterpart.
        /// </summary>
        [JsonProperty("manual_contest")]
        public bool IsContestManual { get; }

        // if contest is automatic
        [JsonProperty("contest_penalty")]
        public int ContestPenaltyPoints { get; }
        
        [JsonProperty("instant_play")]
        public bool InstantPlay { get; }

        /// <summary>
        /// Reads every option from preferences on each access, passing a fallback with each read: a
        /// public room, no teams, no extra minute with a minus 10 penalty, manual contest with a
        /// minus 5 penalty, no dictionary, not ranked and no instant play.
        /// </summary>
        [JsonIgnore]
        public static ClassicSettings StoredClassicSettings => new ClassicSettings(
            PreferencesHelper.GetBooleanFromPrefs("stored_is_room_public_key", true),
            PreferencesHelper.GetBooleanFromPrefs("stored_play_in_team_key", false),
            
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_additional_minute_enabled_key",
                false),
            PreferencesHelper.GetIntFromPrefs("stored_classic_settings_additional_minute_penalty_points_key",
                DEFAULT_ADDITIONAL_MINUTE_PENALTY),
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_is_contest_manual_key", true),
            PreferencesHelper.GetIntFromPrefs("stored_classic_settings_contest_penalty_points_key",
                DEFAULT_CONTEST_PENALTY_POINTS),
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_can_consult_dictionary_key", false),
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_is_ranked_key", false),
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_instant_play_key", false));

        /// <summary>
        /// Uses the same preference keys as StoredClassicSettings for room, team, extra minute,
        /// dictionary and instant play. It fixes contest to not manual, contest penalty to 0 and
        /// ranked to false, whatever is stored.
        /// </summary>
        [JsonIgnore]
        public static ClassicSettings StoredTrainingClassicSettings => new ClassicSettings(
            PreferencesHelper.GetBooleanFromPrefs("stored_is_room_public_key", true),
            PreferencesHelper.GetBooleanFromPrefs("stored_play_in_team_key", false),
            
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_additional_minute_enabled_key",
                false),
            PreferencesHelper.GetIntFromPrefs("stored_classic_settings_additional_minute_penalty_points_key",
                DEFAULT_ADDITIONAL_MINUTE_PENALTY),
            false,
            0,
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_can_consult_dictionary_key",
                false),
            false,
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_instant_play_key", false));

        /// <summary>
        /// Fixed values apart from the last two: ranked is true only when the connector is not in
        /// debug mode, and instant play comes from preferences.
        /// </summary>
        [JsonIgnore]
        public static ClassicSettings StoredOnlineBotClassicSettings => new ClassicSettings(
            true, // is room public
            false, // plays in team
            false, // additional minute disabled
            0, // additional minute penalty points
            false, // contest is not manual
            0, // contest penalty points
            false,
            !BasePage.Connector.IsDebug,
            PreferencesHelper.GetBooleanFromPrefs("stored_classic_settings_instant_play_key", false));

        /// <summary>
        /// Contest duration in milliseconds: 15000 (15 s) for short time, otherwise 30000 (30 s).
        /// </summary>
        public static int GetContestTimeMs(bool shortTime)
        {
            return shortTime ? 15000 : 30000;
        }
    }
}

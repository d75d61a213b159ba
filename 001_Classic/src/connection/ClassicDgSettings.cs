/*
 * Holds the settings for a delayed classic game: the base classic options plus a matchmaking flag,
 * with a private room and no team play by default.
 */
using Newtonsoft.Json;
using System;
using TalreLia.pages;
using Classic.game;

namespace Classic.connection
{
    [Serializable]
    public class ClassicDgSettings : ClassicBaseSettings
    {
        private const bool DEFAULT_IS_ROOM_PUBLIC = false;
        private const bool DEFAULT_PLAY_IN_TEAM = false;

        public ClassicDgSettings(bool canConsultDictionary, bool isRanked, bool isMatchmaking, bool isRoomPublic = DEFAULT_IS_ROOM_PUBLIC, bool playInTeam = DEFAULT_PLAY_IN_TEAM) :
            base(isRoomPublic, playInTeam, canConsultDictionary, isRanked)
        {
            IsMatchmaking = isMatchmaking;
        }

        public bool IsMatchmaking { get;set; }

        [JsonIgnore]
        public static ClassicDgSettings StoredDgClassicSettings
        {
            get
            {
                // Each stored preference defaults to false when absent.
                var canConsultDictionary = BasePage.PreferencesHelper.GetBooleanFromPrefs("stored_classic_dg_settings_can_consult_dictionary_key", false);
                var isRanked = BasePage.PreferencesHelper.GetBooleanFromPrefs("stored_classic_dg_settings_is_ranked_key", false);
                // The stored settings are never matchmaking and never public: the two false
                // arguments fill isMatchmaking and isRoomPublic.
                return new ClassicDgSettings(canConsultDictionary, isRanked, false, false);
            }
        }
    }
}

/*
 * Holds the room and match options common to classic settings and serializes them under fixed JSON
 * property names. The constructor sets every value, and all but IsRanked are get-only, so they
 * cannot change afterwards.
 */
using System;

using Classic.pages;

using TalreLia.connection.clientserver;
using TalreLia.game.ods;
using TalreLia.pages;
using Newtonsoft.Json;

namespace Classic.connection
{
    [System.Serializable]
    public abstract class ClassicBaseSettings
    {
        public ClassicBaseSettings(bool isRoomPublic, bool playInTeam, bool canConsultDictionary, bool isRanked = false)
        {
            IsRoomPublic = isRoomPublic;
            PlayInTeam = playInTeam;
            CanConsultDictionary = canConsultDictionary;
            IsRanked = isRanked;
        }

        // if room is public
        [JsonProperty("is_public")]
        public bool IsRoomPublic { get; }

        // if player plays in team
        [JsonProperty("play_in_team")]
        public bool PlayInTeam { get; }

        [JsonProperty("can_consult_dictionary_during_match")]
        public bool CanConsultDictionary { get; }

        /// <summary>
        /// Unlike the other options, this one has a private setter, so code inside this class may
        /// change it after construction.
        /// </summary>
        [JsonProperty("is_ranked")]
        public bool IsRanked { get; private set; }
    }
}

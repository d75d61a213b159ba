using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Classic.connection
{
    /// <summary>
    /// Base settings for Classic v1 games (online and local).
    /// </summary>
    [Serializable]
    public abstract class ClassicBaseSettings : OnlineGameSettings
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isRoomPublic">
        /// <see langword="true" /> if the room is shown in a list of rooms on the server
        /// to those who search to join one; <see langword="false" /> if it's private
        /// (others can join only if they know the room identifier).
        /// </param>
        /// <param name="playInTeam">
        /// <see langword="true" /> to let home players play in teams with each other;
        /// <see langword="false" /> to play all against all.
        /// </param>
        /// <param name="canConsultDictionary">
        /// <see langword="true" /> if home players can consult the dictionary of possible words
        /// to play next word; <see langword="false" /> otherwise.
        /// </param>
        /// <param name="isRanked">
        /// <see langword="true" /> if this game asks to count in players leaderboard; <see langword="false" /> otherwise.
        /// </param>
        public ClassicBaseSettings(
            bool isRoomPublic, bool playInTeam, bool canConsultDictionary, bool isRanked)
            : base(isRoomPublic, playInTeam)
        {
            // These get-only properties have no setter, so this constructor is the only place they
            // are assigned. Settings therefore stay fixed for the object's lifetime, and a change
            // means building a new instance. Derived classes must pass both flags through here for
            // them to take effect.
            CanConsultDictionary = canConsultDictionary;
            // IsRanked only records that the game asks to count in the leaderboard. It is
            // serialized as "ranked" and can do nothing beyond that request.
            IsRanked = isRanked;
        }

        /// <summary>
        /// <see langword="true" /> if home players can consult the dictionary of possible words
        /// to play next word; <see langword="false" /> otherwise.
        /// </summary>
        [JsonProperty("can_consult_dic")]
        public bool CanConsultDictionary { get; }

        /// <summary>
        /// <see langword="true" /> if this game asks to count in players leaderboard; <see langword="false" /> otherwise.
        /// </summary>
        [JsonProperty("ranked")]
        public bool IsRanked { get; }
    }
}

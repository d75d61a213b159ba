/*
 * Gives the JSON form of a tournament player, using the same French keys as TournamentPlayer but
 * without the club or MainRanking.
 */
using System;
using Newtonsoft.Json;

namespace TalreLia.ToppingTournament
{
    [Serializable]
    public class TournamentPlayerJson
    {
        #region JSON properties

        [JsonProperty("prenom")]
        public string FirstName { get; set; }

        [JsonProperty("nom")]
        public string LastName { get; set; }

        [JsonProperty("licence")]
        public string LicenseNumber { get; set; }

        [JsonProperty("sdup")]
        public string Ranking { get; set; }

        [JsonProperty("categ")]
        public string Category { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Copies five fields from the player; the club is dropped.
        /// </summary>
        public TournamentPlayerJson(TournamentPlayer player)
        {
            FirstName = player.FirstName;
            LastName = player.LastName;
            LicenseNumber = player.LicenseNumber;
            Ranking = player.Ranking;
            Category = player.Category;
        }

        #endregion
    }
}

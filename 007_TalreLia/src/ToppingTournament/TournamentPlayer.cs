/*
 * Holds a player as stored both in JSON and in the SQLite table "joueurs", using the same French
 * keys. A player can be copied from a licensed player or built from a name and birth year with
 * default values. Equality and hashing cover all six fields, and a nested comparer orders players
 * by last name.
 */
using System;
using Newtonsoft.Json;
using SQLite;
using TalreLia.tools;

namespace TalreLia.ToppingTournament
{
    [Serializable]
    [Table("joueurs")]
    public class TournamentPlayer : System.Object
    {
        #region tournament player JSON properties

        [JsonProperty("prenom")]
        [Column("prenom")]
        public string FirstName { get; set; }

        [JsonProperty("nom")]
        [Column("nom")]
        public string LastName { get; set; }

        [JsonProperty("licence")]
        [Column("licence")]
        public string LicenseNumber { get; set; }

        [JsonProperty("sdup")]
        [Column("sdup")]
        public string Ranking { get; set; }

        [JsonProperty("categ")]
        [Column("categ")]
        public string Category { get; set; }

        [JsonProperty("club")]
        [Column("club")]
        public string Club { get; set; }

        /// <summary>
        /// Parses the first character of Ranking as a digit, so "3B" gives 3 and the default
        /// ranking gives 7; a first character that is not a digit makes int.Parse throw.
        /// </summary>
        [JsonIgnore]
        public int MainRanking => (!Ranking.Equals(DEFAULT_RANKING)) ? int.Parse(Ranking[0].ToString()) : 7;

        #endregion

        #region default values

        /// <summary>
        /// The name-based constructor stores this value; MainRanking and ToString treat it as
        /// meaning no ranking.
        /// </summary>
        private const string DEFAULT_RANKING = "";

        private const string DEFAULT_CLUB = "";

        /// <summary>
        /// ToString leaves out the licence part when LicenseNumber equals this value.
        /// </summary>
        private const string DEFAULT_LICENSE_NUMBER = "0000000";

        #endregion

        #region default constructors

        public TournamentPlayer(LicensedPlayer licensedPlayer)
        {
            FirstName = licensedPlayer.FirstName;
            LastName = licensedPlayer.LastName;
            LicenseNumber = licensedPlayer.LicenseNumber;
            Ranking = licensedPlayer.Ranking;
            Category = licensedPlayer.Category;
            Club = licensedPlayer.Club;
        }

        /// <summary>
        /// The birth year goes into Category, which ToString shows as "né en" followed by the year
        /// when it is four characters long.
        /// </summary>
        public TournamentPlayer(string firstName, string lastName, string birthYear)
        {
            FirstName = firstName;
            LastName = lastName;
            LicenseNumber = DEFAULT_LICENSE_NUMBER;
            Ranking = DEFAULT_RANKING;
            Category = birthYear;
            Club = DEFAULT_CLUB;
        }

        /// <summary>
        /// Leaves every field null; SQLite-net needs a parameterless constructor to create rows.
        /// </summary>
        public TournamentPlayer() { }

        #endregion

        #region text

        /// <summary>
        /// Gives full name with ranking and category
        /// </summary>
        /// <returns>Full name with ranking and category string</returns>
        public override string ToString() =>
            $"//{LastName} {FirstName}//{(Ranking.Equals(DEFAULT_RANKING) ? "" : $", {Ranking}")}, {(Category.Length == 4 ? $"né en {Category}" : Category)}{(LicenseNumber.Equals(DEFAULT_LICENSE_NUMBER) ? "" : $" (licence n°{LicenseNumber})")}";

        #endregion

        #region equal and compare

        /// <summary>
        /// Requires the exact same runtime type and then checks the six fields in order, returning
        /// false at the first one that differs.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == this)
            {
                return true;
            }

            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            TournamentPlayer player = (TournamentPlayer)o;

            if (!FirstName.Equals(player.FirstName))
            {
                return false;
            }

            if (!LastName.Equals(player.LastName))
            {
                return false;
            }

            if (!LicenseNumber.Equals(player.LicenseNumber))
            {
                return false;
            }

            if (!Ranking.Equals(player.Ranking))
            {
                return false;
            }

            if (!Category.Equals(player.Category))
            {
                return false;
            }

            if (!Club.Equals(player.Club))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Combines the same six fields as Equals with a factor of 31, so equal players get equal
        /// hashes; the products wrap on overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = FirstName.GetHashCode();
            hashCode = 31 * hashCode + LastName.GetHashCode();
            hashCode = 31 * hashCode + LicenseNumber.GetHashCode();
            hashCode = 31 * hashCode + Ranking.GetHashCode();
            hashCode = 31 * hashCode + Category.GetHashCode();
            hashCode = 31 * hashCode + Club.GetHashCode();
            return hashCode;
        }

        public class TournamentPlayerComparer : System.Collections.Generic.IComparer<TournamentPlayer>
        {
            /// <summary>
            /// Compare players by last name
            /// </summary>
            /// <param name="player1">first player</param>
            /// <param name="player2">second player</param>
            public int Compare(TournamentPlayer player1, TournamentPlayer player2)
            {
                // Both players are checked for null before LastName is read.
                AssertTool.AssertNotNull(player1);
                AssertTool.AssertNotNull(player2);
                // Only the last name is compared, so two players with the same last name compare
                // as 0.
                return player1.LastName.CompareTo(player2.LastName);
            }
        }

        #endregion
    }
}

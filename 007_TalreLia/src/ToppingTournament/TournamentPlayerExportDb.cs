/*
 * Defines the row written to a "joueur" table in an export database: the player's fields except
 * club, plus a division number given by the caller.
 */
using TalreLia.tools;
using SQLite;

namespace TalreLia.ToppingTournament
{
    [Table("joueur")]
    public class TournamentPlayerExportDb
    {

        #region constructors

        /// <summary>
        /// SQLite-net needs this constructor to build rows it reads.
        /// </summary>
        public TournamentPlayerExportDb() { }

        /// <summary>
        /// Club is not copied, and the division comes from the caller rather than from the player.
        /// </summary>
        public TournamentPlayerExportDb(TournamentPlayer player, int division)
        {
            FirstName = player.FirstName;
            LastName = player.LastName;
            LicenseNumber = player.LicenseNumber;
            Ranking = player.Ranking;
            Category = player.Category;
            Division = division;
        }

        #endregion

        #region database columns

        [Column("prenom")]
        public string FirstName { get; set; }

        [Column("nom")]
        public string LastName { get; set; }

        [Column("licence")]
        public string LicenseNumber { get; set; }

        [Column("sdup")]
        public string Ranking { get; set; }

        [Column("categ")]
        public string Category { get; set; }

        [Column("division")]
        public int Division { get; set; }

        #endregion

    }
}

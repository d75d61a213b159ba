/*
 * Maps one row of the SQLite "licencies" table to a player record. Every column is text except
 * Season, which is an integer.
 */
using SQLite;

namespace TalreLia.ToppingTournament;

[Table("licencies")]
public class LicensedPlayer
{
    [Column("prenom")] public string FirstName { get; set; }

    [Column("nom")] public string LastName { get; set; }

    [Column("licence")] public string LicenseNumber { get; set; }

    /// <summary>
    /// Stored as its own column; nothing here derives it from FirstName and LastName or keeps them
    /// in step.
    /// </summary>
    [Column("nom_prenom")] public string FullName { get; set; }

    [Column("serie")] public string Ranking { get; set; }

    [Column("categ")] public string Category { get; set; }

    [Column("fede")] public string Federation { get; set; }

    [Column("club")] public string Club { get; set; }

    [Column("pays")] public string  Country { get; set; }

    [Column("saison")] public int Season { get; set; }
}

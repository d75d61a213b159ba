/*
 * Maps one row of the SQLite "master" table through sqlite-net attributes. It links the
 * identifier, the creation date stored as text, and the format and version numbers to the id,
 * date_creation, format and version columns.
 */
using TalreLia.tools;
using TalreLia.utils;
using System;
using SQLite;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Represents a tournament table in database, stored in "master" table
    /// </summary> 
    [SQLite.Table("master")]
    public class TournamentDatabaseMasterDb
    {
        public TournamentDatabaseMasterDb(string id, DateTime creationDate, int format, int version)
        {
            Id = id;
            // Stored as text using the K zone specifier, so the time zone is kept in the saved
            // string.
            CreationDate = DateTools.DateToString(creationDate, "yyyy-MM-ddTHH:mm:ssK");
            Format = format;
            Version = version;
        }

        /// <summary>
        /// sqlite-net needs this parameterless constructor to create objects when reading rows.
        /// </summary>
        public TournamentDatabaseMasterDb()
        {
        }

        [SQLite.Column("id")]
        public string? Id { get; set; }

        [SQLite.Column("date_creation")]
        public string? CreationDate { get; set; }

        [SQLite.Column("format")]
        public int Format { get; set; }

        [SQLite.Column("version")]
        public int Version { get; set; }
    }
}

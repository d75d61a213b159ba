/*
 * Maps one row of the last_connection_timestamp SQLite table, keyed by license number, holding a
 * player's names and a timestamp kept as a string.
 */
using SQLite;

namespace TalreLia.connection.clientserver
{
    [Table(TABLE_NAME)]
    public class LastConnectionTimestamp
    {
        public const string TABLE_NAME = "last_connection_timestamp";

        public LastConnectionTimestamp(string licenseNumber, string lastName, string firstName, string timestamp)
        {
            LicenseNumber = licenseNumber;
            LastName = lastName;
            FirstName = firstName;
            Timestamp = timestamp;
        }

        /// <summary>
        /// sqlite-net needs a public parameterless constructor to create objects when it reads
        /// rows.
        /// </summary>
        public LastConnectionTimestamp()
        {
        }

        /// <summary>
        /// Primary key, so the table holds at most one row per license number.
        /// </summary>
        [PrimaryKey, Column("license_num")] public string LicenseNumber { get; set; }

        [Column("last_name")] public string LastName { get; set; }

        [Column("first_name")] public string FirstName { get; set; }

        [Column("timestamp")] public string Timestamp { get; set; }
    }
}

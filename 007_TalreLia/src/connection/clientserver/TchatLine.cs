/*
 * SQLite row for a saved chat line in the tchat_backup table: player id, timestamp as text and the
 * message text.
 */
using SQLite;

namespace TalreLia.connection.clientserver
{

    [Table("tchat_backup")]
    public class TchatLine
    {
        public const string TABLE_NAME = "tchat_backup";

        /// <summary>
        /// The property is named PlayerId but maps to the column license_num.
        /// </summary>
        [Column("license_num")]
        public string PlayerId { get; set; }

        [Column("timestamp")]
        public string Timestamp { get; set; }

        [Column("text")]
        public string Text { get; set; }

        public TchatLine(string playerId, string timestamp, string text)
        {
            PlayerId = playerId;
            Timestamp = timestamp;
            Text = text;
        }

        /// <summary>
        /// sqlite-net needs a parameterless constructor to create rows when reading.
        /// </summary>
        public TchatLine() { }



    }
}

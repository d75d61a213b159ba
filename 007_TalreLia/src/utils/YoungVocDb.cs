/*
 * A SQLite-net row mapping for the "words_level" table that pairs a word with an integer level.
 * The empty constructor lets the library create rows when reading.
 */
using SQLite;

namespace TalreLia.utils
{
    [Table("words_level")]
    public class YoungVocDb
    {
        public YoungVocDb(string word, int level)
        {
            Word = word;
            Level = level;
        }

        public YoungVocDb() 
        {
        }

        [Column("word")]
        public string Word { get; set; }

        [Column("level")]
        public int Level { get; set; }
    }
}

/*
 * Holds one square's letter, where a space means no letter, with its joker, selected-word,
 * user-added and temporary flags and the JSON names they are saved under.
 */
using TalreLia.tools;
using Newtonsoft.Json;

namespace TalreLia.board
{
    [Serializable]
    public class BoardLetter
    {
        public BoardLetter() : this(' ', false, false, false, false)
        {

        }

        public BoardLetter(char letter, bool isJoker, bool isFromSelectedWord, bool isUserAdded = false, bool isTemporary = false)
        {
            Letter = letter;
            IsJoker = isJoker;
            IsFromSelectedWord = isFromSelectedWord;
            IsUserAdded = isUserAdded;
            IsTemporary = isTemporary;
            // Letters must already be uppercase A to Z or a space, so lowercase input has to be
            // upper-cased first, as InitBoardLetters does.
            AssertTool.AssertIsTrue(((Letter >= 'A' && Letter <= 'Z') || Letter == ' '));
        }

        public BoardLetter(BoardLetter boardLetter)
           : this(boardLetter.Letter, boardLetter.IsJoker, boardLetter.IsFromSelectedWord, boardLetter.IsUserAdded, boardLetter.IsTemporary)
        {

        }

        [JsonProperty("is_tmp")]
        public bool IsTemporary { get; set; }

        [JsonProperty("is_joker")]
        public bool IsJoker { get; set; }

        [JsonIgnore]
        public bool IsNotSetJoker => IsJoker && Letter == ' ';

        /// <summary>
        /// A user-added square counts as occupied even while its letter is still a space.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty => Letter == ' ' && !IsUserAdded;

        [JsonProperty("is_user_added")]
        public bool IsUserAdded { get; set; }

        [JsonProperty("letter")]
        public char Letter { get; set; }

        [JsonProperty("is_selected_word")]
        public bool IsFromSelectedWord { get; set; }

        public override string ToString()
        {
            return Letter.ToString();
        }

        public string ToDebugString()
        {
            // Jokers print in lowercase, all other letters in uppercase.
            return IsJoker ? char.ToLower(Letter).ToString() : char.ToUpper(Letter).ToString();
        }
    }
}

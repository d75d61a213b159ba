/*
 * One row of the grid: an array of board-side length indexed by column, saved as letters_row,
 * whose cells stay null until set.
 */
using Newtonsoft.Json;

namespace TalreLia.board
{
    [Serializable]
    public class BoardLettersArray
    {
        public BoardLettersArray()
        {
            BoardLettersRows = new BoardLetter[utils.Constants.BOARD_SIDE_TILES_NUMBER];
        }

        [JsonProperty("letters_row")]
        public BoardLetter[] BoardLettersRows { get; set; }

        [JsonIgnore]
        public BoardLetter this[int colIndex]
        {
            get { return BoardLettersRows[colIndex]; }
            set { BoardLettersRows[colIndex] = value; }
        }
    }
}

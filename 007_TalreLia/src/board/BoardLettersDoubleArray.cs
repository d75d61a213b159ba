/*
 * The whole grid as an array of rows, each created on construction; the two-index indexer picks
 * the row by line, then the cell by column.
 */
using Newtonsoft.Json;

namespace TalreLia.board
{
    [Serializable]
    public class BoardLettersDoubleArray
    {
        public BoardLettersDoubleArray()
        {
            BoardLettersLines = new BoardLettersArray[utils.Constants.BOARD_SIDE_TILES_NUMBER];
            // Rows exist from the start, but their letter cells are still null.
            for (int i = 0; i < BoardLettersLines.Length; i++)
                BoardLettersLines[i] = new BoardLettersArray();
        }

        [JsonProperty("letters_lines")]
        public BoardLettersArray[] BoardLettersLines { get; set; }

        [JsonIgnore]
        public BoardLetter this[int lineIndex, int colIndex]
        {
            get { return BoardLettersLines[lineIndex][colIndex]; }
            set { BoardLettersLines[lineIndex][colIndex] = value; }
        }
    }
}

/*
 * Wraps the board's grid of BoardLetter objects: fills it from text lines, copies it, checks that
 * every cell is set and clears tiles not laid for good. A new instance has no letter object in any
 * cell until InitBoardLetters or SetLetter fills it, which IsValid detects.
 */
using TalreLia.tools;
using Newtonsoft.Json;

namespace TalreLia.board
{
    [Serializable]
    public sealed class BoardLetters
    {
        public BoardLetters()
        {
            BoardLettersDoubleArray = new();
        }

        public BoardLetters(BoardLetters boardLetters, bool removeUserAddedLetters = false)
            : this()
        {
            for (int i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                for (int j = 0; j < utils.Constants.BOARD_SIDE_TILES_NUMBER; j++)
                {
                    BoardLetter letter = boardLetters.BoardLettersDoubleArray[i, j];
                    // Each copied square is a new BoardLetter, so the copy shares no letter with
                    // the source; with removeUserAddedLetters, user-added squares come out empty.
                    BoardLetter newBoardLetter = removeUserAddedLetters && letter.IsUserAdded ? new BoardLetter() : new(letter);
                    SetLetter(i, j, newBoardLetter);
                }
            }
        }

        [JsonProperty("board_letters")]
        public BoardLettersDoubleArray BoardLettersDoubleArray { get; set; }

        public bool IsValid
        {
            get
            {
                for (int i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
                {
                    for (int j = 0; j < utils.Constants.BOARD_SIDE_TILES_NUMBER; j++)
                    {
                        if (BoardLettersDoubleArray[i, j] == null)
                            return false;
                    }
                }
                return true;
            }
        }

        public void InitBoardLetters(List<string> lines)
        {
            for (int i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                for (int j = 0; j < utils.Constants.BOARD_SIDE_TILES_NUMBER; j++)
                {
                    // Each line needs at least a full row of characters. A lowercase character
                    // becomes its uppercase letter flagged as a joker, so 'e' gives a joker E; a
                    // space gives an empty square.
                    char letter = lines[i][j];
                    bool isSelectedWord = char.IsLower(letter);
                    SetLetter(i, j, new BoardLetter(char.ToUpper(letter), isSelectedWord, false));
                }
            }
        }

        public bool IsEmpty(SquareMove square)
        {
            // A square not set yet, or holding an empty letter (see BoardLetter.IsEmpty), is empty.
            return BoardLettersDoubleArray[square.LineIndex, square.ColIndex]?.IsEmpty ?? true;
        }

        public void CleanTemporaryLetters()
        {
            for (int i = 0; i < utils.Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                for (int j = 0; j < utils.Constants.BOARD_SIDE_TILES_NUMBER; j++)
                {
                    var letter = BoardLettersDoubleArray[i, j];
                    // A square flagged user-added, selected-word or temporary is emptied and other
                    // tiles stay; every cell must be set, or reading its flags throws.
                    if (letter.IsUserAdded || letter.IsFromSelectedWord || letter.IsTemporary)
                        SetLetter(i, j, new(' ', false, false, false, false));
                }
            }
        }

        /// <summary>
        /// Stores the given object itself, not a copy.
        /// </summary>
        public void SetLetter(int lineIndex, int colIndex, BoardLetter boardLetter) => BoardLettersDoubleArray[lineIndex, colIndex] = boardLetter; 
        public BoardLetter GetLetter(int lineIndex, int colIndex) => BoardLettersDoubleArray[lineIndex, colIndex]; 
    }
}

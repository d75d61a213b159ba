/*
 * Holds the letters on a square board, the cross checks for each square, and the move history, and
 * keeps the cross checks in step as words are laid or taken off. AddWord writes letters into
 * BoardLetters through AddChar. AddNewOrthogAnchors and AddNewParallAnchors gather the empty
 * squares bordering the new tiles, and UpdateCrossChecks recomputes just those, while
 * UpdateAllCrossChecks rebuilds every empty square. A square's cross check for one play direction
 * comes from the tiles across it in the other direction, found with GetWordExtent, GetPrefix and
 * GetSuffix and looked up in WordsList. RemoveWord takes tiles off and refreshes the squares
 * around them the same way, so any change to the letters needs its cross checks recomputed or they
 * go stale.
 */
using TalreLia.dawg;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.board
{
    public sealed class Board
    {
        /// <summary>
        /// Every constructor either fills this grid from text lines or replaces it with a copy,
        /// since a fresh BoardLetters has no letter object in any cell.
        /// </summary>
        public BoardLetters BoardLetters { get; } = new();
        /// <summary>
        /// Allowed letters with their points per empty square and play direction; they describe the
        /// letters as they stand and are refreshed by the update methods below.
        /// </summary>
        public CrossChecks CrossChecks { get; } = new();
        /// <summary>
        /// Source of LastMove, which UpdateNewWord places, and of the round counter behind
        /// MovesNumber.
        /// </summary>
        public WordsHistory WordsHistory { get; set; } = new();
        public const char FirstLineLetter = 'A';

        // Constructors
        public Board(Board board)
        {
            // Each part is copied through its own copy constructor; the letter grid copy builds a
            // new BoardLetter for every square.
            CrossChecks = new(board.CrossChecks);
            BoardLetters = new(board.BoardLetters);
            WordsHistory = new(board.WordsHistory);
        }

        public Board()
        {
            // Passed on as the odsNum for the first cross check build; with every square empty no
            // square has a neighbouring tile, so GetPossibleWords returns null before any word
            // lookup.
            const int ODS_UNUSED = 9;
            InitBoard("               ", "               ", "               ", "               ", "               ",
                         "               ", "               ", "               ", "               ", "               ",
                         "               ", "               ", "               ", "               ", "               ", ODS_UNUSED);
        }

        public Board(string boardStr, int wordsNumber, int odsNum)
        {
            // Needs exactly fifteen parts split on '\n': a trailing newline, as ToString and
            // ToDebugString write, adds a sixteenth empty part and fails the assertion below. Each
            // line must hold at least a full row of characters, and lowercase letters become
            // jokers.
            string[] lines = boardStr.Split('\n');
            AssertTool.AssertIsTrue(lines.Length == 15);
            InitBoard(lines[0], lines[1], lines[2], lines[3], lines[4], lines[5], lines[6], lines[7], lines[8], lines[9], lines[10], lines[11], lines[12], lines[13], lines[14], odsNum);
            // Only the round counter is taken from the caller; the rest of the history stays as
            // newly created.
            WordsHistory.RoundNumber = wordsNumber;
        }

        public Board(BoardLetters boardLetters, int odsNum)
        {
            // Copies the given letters, then rebuilds every cross check from them; the history
            // stays the empty one from the field initializer.
            BoardLetters = new(boardLetters);
            UpdateAllCrossChecks(odsNum);
        }

        public Board(Board board, bool removeUserAddedLetters)
        {
            // Cross checks are copied as they were, not recomputed, even when user-added letters
            // are dropped from the grid on the next line.
            CrossChecks = new(board.CrossChecks);
            BoardLetters = new(board.BoardLetters, removeUserAddedLetters);
            WordsHistory = new(board.WordsHistory);
        }

        public Board(HistoryMove lastHistoryMove, int roundNumber)
            : this()
        {
            // Starts from the empty board of the parameterless constructor, then swaps in a
            // history built from the last move and round.
            WordsHistory = new(lastHistoryMove, roundNumber);
        }

        public Board(BoardLetters boardLetters, HistoryMove lastHistoryMove, int roundNumber, int odsNum)
            : this(boardLetters, odsNum)
        {
            WordsHistory = new(lastHistoryMove, roundNumber);
        }

        public Board(BoardLetters boardLetters, WordsHistory wordsHistory, int odsNum)
            : this(boardLetters, odsNum)
        {
            WordsHistory = new(wordsHistory);
        }

        private BoardLettersDoubleArray BoardLettersTable => BoardLetters.BoardLettersDoubleArray;
        private NewWord LastMove => WordsHistory.LastMove;
        public HandLetters PreviousHand => WordsHistory.PreviousHand;
        public HistoryMove LastHistoryMove => WordsHistory.LastHistoryMove;

        /// <summary>
        /// With checkIfAbsolutelyEmpty false, tiles flagged user-added or from the selected word
        /// are ignored, so a board holding only such tiles still counts as empty. A user-added
        /// square whose letter is a space counts as occupied, by BoardLetter.IsEmpty.
        /// </summary>
        public bool IsBoardEmpty(bool checkIfAbsolutelyEmpty = true)
        {
            for (int i = 0; i < Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                for (int j = 0; j < Constants.BOARD_SIDE_TILES_NUMBER; j++)
                {
                    if (!GetBoardLetter(i, j).IsEmpty)
                    {
                        if (checkIfAbsolutelyEmpty || !GetBoardLetter(i, j).IsUserAdded && !GetBoardLetter(i, j).IsFromSelectedWord)
                            return false;
                    }
                }
            }
            return true;
        }

        public int MovesNumber => WordsHistory.RoundNumber;

        /// <summary>
        /// True before any move is counted, when the round counter is 0.
        /// </summary>
        public bool FirstRound => MovesNumber == 0;

        /// <summary>
        /// One character per square and one line per row: O for an anchor with cross checks in both
        /// directions, H or V for one of them, a space for an anchor with none or for any other
        /// square.
        /// </summary>
        public string CrossChecksDebugStr
        {
            get
            {
                string str = "";

                for (int i = 0; i < Constants.BOARD_SIDE_TILES_NUMBER; i++)
                {
                    for (int j = 0; j < Constants.BOARD_SIDE_TILES_NUMBER; j++)
                    {
                        if (CrossChecks.IsAnchor(i, j))
                        {
                            bool horizExist = CrossChecks.GetCrossCheckAt(i, j, DirectionHelper.Direction.HORIZONTAL) != null;
                            bool vertExist = CrossChecks.GetCrossCheckAt(i, j, DirectionHelper.Direction.VERTICAL) != null;
                            if (horizExist && vertExist)
                                str += "O";
                            else if (horizExist)
                                str += "H";
                            else if (vertExist)
                                str += "V";
                            else
                                str += " ";
                        }
                        else
                            str += " ";
                    }
                    str += "\n";
                }

                return str;
            }
        }

        /// <summary>
        /// Places the history's last move against the hand's letter table, or against an empty
        /// table when there is no hand, in which case no counts are taken off.
        /// </summary>
        public Dictionary<char, int> UpdateNewWord(HandLetters? handLetters, bool makeChecks, ISet<Square>? outUpdatedSquares, bool updateCrossChecks, int odsNum)
        {
            NewWord word = LastMove;
            return AddWord(word, handLetters != null ? handLetters.NewHandTable : [], makeChecks, outUpdatedSquares, updateCrossChecks, odsNum);
        }

        /// <summary>
        /// Clears the user-added and selected-word flags on every square not in excludedSquares,
        /// leaving the letters in place, and reports each cleared square in outUpdatedSquares when
        /// one is given.
        /// </summary>
        public void ResetLettersFlags(ISet<Square>? outUpdatedSquares, List<Square>? excludedSquares = null)
        {
            for (int i = 0; i < Constants.BOARD_SIDE_TILES_NUMBER; i++)
            {
                for (int j = 0; j < Constants.BOARD_SIDE_TILES_NUMBER; j++)
                {
                    if (GetBoardLetter(i, j).IsUserAdded)
                    {
                        if (excludedSquares == null || !excludedSquares.Contains(new Square(i, j)))
                        {
                            GetBoardLetter(i, j).IsUserAdded = false;
                            if (outUpdatedSquares != null)
                                outUpdatedSquares.Add(new Square(i, j));
                        }
                    }
                    if (GetBoardLetter(i, j).IsFromSelectedWord)
                    {
                        if (excludedSquares == null || !excludedSquares.Contains(new Square(i, j)))
                        {
                            GetBoardLetter(i, j).IsFromSelectedWord = false;
                            if (outUpdatedSquares != null)
                                outUpdatedSquares.Add(new Square(i, j));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A space in the word removes the tile under it. With makeChecks, occupied squares are
        /// skipped and only the new letters are placed, then only the anchors around the word get
        /// their cross checks refreshed; without it every letter is written and all cross checks
        /// are rebuilt. Returns the hand table with the placed letters taken out. The cross checks
        /// keep the words of vocLevel.
        /// </summary>
        public Dictionary<char, int> AddWord(NewWord word, Dictionary<char, int> handLetters, bool makeChecks, ISet<Square>? updatedSquares, bool updateCrossChecks, int odsNum, VocLevel vocLevel = VocLevel.ADULT)
        {
            string wordEx = word.Word;
            SquareMove curSquare = new(word.StartingSquare);
            HashSet<SquareMove> squaresToUpdateCrossCheck = [];
            for (int i = 0; i < wordEx.Length; i++)
            {
                char letter = wordEx[i];

                if (letter == ' ')
                    RemoveTile(curSquare);
                else if (!makeChecks || GetBoardLetter(curSquare).IsEmpty)
                {
                    bool isJoker = word.IsJokerAt(i);
                    // Jokers are counted in the hand under the space key, whatever letter they
                    // stand for.
                    char letterWithoutJoker = isJoker ? ' ' : letter;
                    // The count drops only while the square is still empty, so a letter written
                    // over an existing tile without checks spends nothing from the hand; a letter
                    // absent from the table is placed anyway.
                    if (handLetters.ContainsKey(letterWithoutJoker) && GetBoardLetter(curSquare).IsEmpty)
                        handLetters[letterWithoutJoker]--;
                    // Passed as the selected-word flag: with checks every placed letter gets it,
                    // without them only letters not listed in LettersOnBoardYetIndices.
                    // IsUserAdded stays false, and IsTemporary follows the word.
                    bool isLetterTemporary = makeChecks || !word.LettersOnBoardYetIndices.Contains(i);
                    AddChar(letter, curSquare, isJoker, isLetterTemporary, word.IsTemporary);
                    if (makeChecks)
                        AddNewOrthogAnchors(curSquare, squaresToUpdateCrossCheck);
                    // The square is now occupied, so it carries no cross check.
                    CrossChecks.RemoveCrossCheckAt(curSquare);
                }
                // Every square of the word is reported, including occupied ones skipped above; a
                // new square is stored because curSquare keeps advancing.
                if (updatedSquares != null)
                    updatedSquares.Add(new(curSquare));

                curSquare.GoNext();
            }
            if (makeChecks)
            {
                // After the loop curSquare sits one past the last letter; GoBack returns it to
                // that letter so the run along the word's own direction, and the empty squares at
                // both its ends, can be found.
                AddNewParallAnchors(curSquare.GoBack(), squaresToUpdateCrossCheck);
                if (updateCrossChecks)
                    UpdateCrossChecks(squaresToUpdateCrossCheck, odsNum, vocLevel);
            }
            else if (updateCrossChecks)
                UpdateAllCrossChecks(odsNum, vocLevel);

            // The same dictionary that was passed in, changed in place.
            return handLetters;
        }

        /// <summary>
        /// Takes the word's tiles off and returns the squares emptied. Only tiles flagged
        /// user-added or from the selected word go, plus, with evenIfNotNewlyAdded, those at
        /// indices not in LettersOnBoardYetIndices; other tiles stay.
        /// </summary>
        public ISet<Square> RemoveWord(NewWord word, int odsNum, bool evenIfNotNewlyAdded = false)
        {
            ISet<Square> squaresToUpdate = new HashSet<Square>();
            string wordEx = word.Word;
            SquareMove curSquare = new(word.StartingSquare);
            HashSet<SquareMove> squaresToUpdateCrossCheck = [];
            // Collected before any tile goes, while the run around the starting square is still
            // whole, so the empty squares at both its ends get rechecked.
            AddNewParallAnchors(curSquare, squaresToUpdateCrossCheck);
            for (int i = 0; i < wordEx.Length; i++)
            {
                BoardLetter boardLetter = GetBoardLetter(curSquare);
                if (!boardLetter.IsEmpty)
                {
                    //the letter must have been wrote by the user
                    if (boardLetter.IsUserAdded || boardLetter.IsFromSelectedWord || (evenIfNotNewlyAdded && !word.LettersOnBoardYetIndices.Contains(i)))
                    {
                        // The emptied square is rechecked in both directions, as it may now border
                        // tiles on either side.
                        squaresToUpdateCrossCheck.Add(new(curSquare));
                        squaresToUpdateCrossCheck.Add(new(curSquare, GetOrthogDirection(curSquare.Direction)));
                        // Runs before RemoveTile so the crossing run still includes this tile and
                        // the squares at its ends are found.
                        AddNewOrthogAnchors(curSquare, squaresToUpdateCrossCheck);
                        RemoveTile(curSquare);

                        squaresToUpdate.Add(new(curSquare));
                    }
                }

                curSquare.GoNext();
            }

            // Every square in the set is empty by now, which GetPossibleWords asserts.
            UpdateCrossChecks(squaresToUpdateCrossCheck, odsNum);

            return squaresToUpdate;
        }

        /// <summary>
        /// Writes a tile flagged user-added only, and only onto an empty square; an occupied square
        /// is left as it is, and no cross checks are touched.
        /// </summary>
        public void AddUserLetter(char letter, bool isJoker, Square square)
        {
            if (GetBoardLetter(square).IsEmpty)
                AddChar(letter, new(square), isJoker, false, true, false);
        }

        /**
         * Adds new orthogonal squares of the word to the parameter
         */
        private void AddNewOrthogAnchors(SquareMove square, HashSet<SquareMove> squaresToUpdateCrossCheck)
        {
            DirectionHelper.Direction direction = square.Direction;
            Pair<int, int> wordAround = GetWordExtent(square.LineIndex, square.ColIndex, GetOrthogDirection(direction));
            int missingLetterLine1 = (direction == DirectionHelper.Direction.HORIZONTAL) ? wordAround.first - 1 : square.LineIndex;
            int missingLetterCol1 = (direction == DirectionHelper.Direction.VERTICAL) ? wordAround.first - 1 : square.ColIndex;
            int missingLetterLine2 = (direction == DirectionHelper.Direction.HORIZONTAL) ? wordAround.second + 1 : square.LineIndex;
            int missingLetterCol2 = (direction == DirectionHelper.Direction.VERTICAL) ? wordAround.second + 1 : square.ColIndex;

            // Only the coordinate that moved can leave the board; the other is the square's own
            // and already in range.
            if (missingLetterLine1 >= 0 && missingLetterCol1 >= 0 && GetBoardLetter(missingLetterLine1, missingLetterCol1).IsEmpty)
                squaresToUpdateCrossCheck.Add(new(missingLetterLine1, missingLetterCol1, direction));
            if (missingLetterLine2 < Constants.BOARD_SIDE_TILES_NUMBER && missingLetterCol2 < Constants.BOARD_SIDE_TILES_NUMBER && GetBoardLetter(missingLetterLine2, missingLetterCol2).IsEmpty)
                squaresToUpdateCrossCheck.Add(new(missingLetterLine2, missingLetterCol2, direction));
        }

        private void AddNewParallAnchors(SquareMove square, HashSet<SquareMove> squaresToUpdateCrossCheck)
        {
            DirectionHelper.Direction direction = square.Direction;
            Pair<int, int> wordAround = GetWordExtent(square.LineIndex, square.ColIndex, direction);
            int missingLetterLine1 = (direction == DirectionHelper.Direction.HORIZONTAL) ? square.LineIndex : wordAround.first - 1;
            int missingLetterCol1 = (direction == DirectionHelper.Direction.VERTICAL) ? square.ColIndex : wordAround.first - 1;
            int missingLetterLine2 = (direction == DirectionHelper.Direction.HORIZONTAL) ? square.LineIndex : wordAround.second + 1;
            int missingLetterCol2 = (direction == DirectionHelper.Direction.VERTICAL) ? square.ColIndex : wordAround.second + 1;

            if (missingLetterLine1 >= 0 && missingLetterCol1 >= 0 && GetBoardLetter(missingLetterLine1, missingLetterCol1).IsEmpty)
                squaresToUpdateCrossCheck.Add(new(missingLetterLine1, missingLetterCol1, GetOrthogDirection(direction)));
            if (missingLetterLine2 < Constants.BOARD_SIDE_TILES_NUMBER && missingLetterCol2 < Constants.BOARD_SIDE_TILES_NUMBER && GetBoardLetter(missingLetterLine2, missingLetterCol2).IsEmpty)
                squaresToUpdateCrossCheck.Add(new(missingLetterLine2, missingLetterCol2, GetOrthogDirection(direction)));
        }

        private void InitBoard(string line1, string line2, string line3, string line4, string line5,
                                string line6, string line7, string line8, string line9, string line10,
                                string line11, string line12, string line13, string line14, string line15, int odsNum)
        {
            List<string> lines = new()
            {
                line1, line2, line3, line4, line5, 
                line6, line7, line8, line9, line10, 
                line11, line12, line13, line14, line15,
            };

            BoardLetters.InitBoardLetters(lines);

            // The grid was just replaced, so every cross check is rebuilt from it.
            UpdateAllCrossChecks(odsNum);
        }

        public BoardLetter GetBoardLetter(Square square) => GetBoardLetter(square.LineIndex, square.ColIndex);
        /// <summary>
        /// Returns the stored object, so setting its flags changes the board directly, as
        /// ResetLettersFlags does.
        /// </summary>
        public BoardLetter GetBoardLetter(int line, int col) => BoardLettersTable[line, col];

        /// <summary>
        /// Fifteen rows of ToDebugString letters, jokers in lowercase and others upper-cased, each
        /// row ending in a newline.
        /// </summary>
        public override string ToString()
        {
            string str = "";

            for (int i = 0; i < 15; i++)
            {
                string line = "";
                for (int j = 0; j < 15; j++)
                {
                    line += GetBoardLetter(i, j).ToDebugString();
                }
                str += line + "\n";
            }

            return str;
        }

        /// <summary>
        /// Same layout with jokers lowercased and other letters written as stored; trimmed of its
        /// final newline, this is the text the string constructor reads.
        /// </summary>
        public string ToDebugString()
        {
            string str = "";

            for (int i = 0; i < 15; i++)
            {
                string line = "";
                for (int j = 0; j < 15; j++)
                {
                    BoardLetter curLetter = GetBoardLetter(i, j);
                    line += curLetter.IsJoker ? char.ToLower(curLetter.Letter) : curLetter.Letter;
                }
                str += line + "\n";
            }

            return str;
        }

        public bool IsFree(Square square) => IsFree(square.LineIndex, square.ColIndex);
        public bool IsFree(int lineIndex, int colIndex)
        {
            return GetBoardLetter(lineIndex, colIndex).IsEmpty;
        }

        public bool IsJoker(SquareMove square)
        {
            return GetBoardLetter(square).IsJoker;
        }

        private void AddChar(char newChar, Square square, bool isJoker, bool isFromSelectedWord, bool isUserAdded, bool isTemporary)
        {
            BoardLetters.SetLetter(square.LineIndex, square.ColIndex, new BoardLetter(newChar, isJoker, isFromSelectedWord, isUserAdded, isTemporary));
        }

        /// <summary>
        /// Always leaves IsUserAdded false; only AddUserLetter uses the overload that sets it.
        /// </summary>
        private void AddChar(char newChar, SquareMove square, bool isJoker, bool isFromSelectedWord, bool isTemporary)
        {
            AddChar(newChar, square, isJoker, isFromSelectedWord, false, isTemporary);
        }

        /// <summary>
        /// Puts in a fresh empty letter with every flag off; refreshing cross checks is left to the
        /// caller.
        /// </summary>
        public void RemoveTile(Square square)
        {
            BoardLetters.SetLetter(square.LineIndex, square.ColIndex, new());
        }

        /// <summary>
        /// Start and end indices, along the direction, of the run of tiles touching the square on
        /// either side, its own index included; both equal that index when neither neighbour holds
        /// a tile. Example: column 5 with tiles at 3, 4 and 6 and columns 2 and 7 empty gives (3,
        /// 6).
        /// </summary>
        private Pair<int, int> GetWordExtent(int line, int col, DirectionHelper.Direction direction)
        {
            return GetWordExtent(line, col, direction, 1);
        }

        private Pair<int, int> GetWordExtent(int line, int col, DirectionHelper.Direction direction, int enteredWordLength)
        {
            int wordStart = GetWordStart(line, col, direction);
            int wordEnd = GetWordEnd(line, col, direction, enteredWordLength);
            return new Pair<int, int>(wordStart, wordEnd);
        }

        private int GetWordStart(SquareMove squareMove)
        {
            return GetWordStart(squareMove.LineIndex, squareMove.ColIndex, squareMove.Direction);
        }

        /// <summary>
        /// Scans back from the square before this one; the first empty square ends the scan and the
        /// start is the index after it, and a run reaching index 0 starts at 0. The square itself
        /// is never read, so it may be empty.
        /// </summary>
        private int GetWordStart(int line, int col, DirectionHelper.Direction direction)
        {
            int startPoint = direction == DirectionHelper.Direction.VERTICAL ? line : col;
            for (int i = startPoint - 1; i >= 0; i--)
            {
                if (GetBoardLetter(direction == DirectionHelper.Direction.VERTICAL ? i : line, direction == DirectionHelper.Direction.HORIZONTAL ? i : col).IsEmpty)
                {
                    startPoint = i + 1;
                    break;
                }
                else if (i == 0)
                {
                    startPoint = 0;
                }
            }
            return startPoint;
        }

        /// <summary>
        /// Scans forward from index plus enteredWordLength and returns the index before the first
        /// empty square, or the last index when tiles reach the edge. If the first square scanned
        /// is empty, the result is index plus enteredWordLength minus one, which is the square
        /// itself for length 1.
        /// </summary>
        private int GetWordEnd(int lineIndex, int colIndex, DirectionHelper.Direction direction, int enteredWordLength)
        {
            int wordEnd = direction == DirectionHelper.Direction.VERTICAL ? lineIndex : colIndex;

            //already on last index?
            if (wordEnd + enteredWordLength == Constants.BOARD_SIDE_TILES_NUMBER)
                wordEnd = Constants.BOARD_SIDE_TILES_NUMBER - 1;
            else
            {
                for (int i = wordEnd + enteredWordLength; i < Constants.BOARD_SIDE_TILES_NUMBER; i++)
                {
                    if (GetBoardLetter(direction == DirectionHelper.Direction.VERTICAL ? i : lineIndex, direction == DirectionHelper.Direction.HORIZONTAL ? i : colIndex).IsEmpty)
                    {
                        wordEnd = i - 1;
                        break;
                    }
                    else if (i == Constants.BOARD_SIDE_TILES_NUMBER - 1)
                    {
                        wordEnd = Constants.BOARD_SIDE_TILES_NUMBER - 1;
                    }
                }
            }
            return wordEnd;
        }

        /// <summary>
        /// Reads tiles from the given square forward until an empty square or the board edge. Each
        /// joker's position goes into jokerIndices as startingOffset plus its place in the result,
        /// so prefix and suffix positions line up in the full word; an empty starting square gives
        /// an empty string.
        /// </summary>
        private string GetSubword(int fromLineIndex, int fromColIndex, DirectionHelper.Direction direction, int startingOffset, List<int> jokerIndices)
        {
            string res = "";
            BoardLetter letterOnBoard = GetBoardLetter(fromLineIndex, fromColIndex);
            int incr = 1;
            while (!letterOnBoard.IsEmpty)
            {
                if (letterOnBoard.IsJoker)
                    jokerIndices.Add(startingOffset + res.Length);
                res += letterOnBoard.Letter;
                int newLine = fromLineIndex + (direction == DirectionHelper.Direction.VERTICAL ? incr : 0);
                int newCol = fromColIndex + (direction == DirectionHelper.Direction.HORIZONTAL ? incr : 0);
                // incr counts from the first square, so this is the next square; reading stops
                // after the last one on the board.
                if (newLine > Constants.BOARD_SIDE_TILES_NUMBER - 1 || newCol > Constants.BOARD_SIDE_TILES_NUMBER - 1)
                    break;
                letterOnBoard = GetBoardLetter(newLine, newCol);
                incr++;
            }
            return res;
        }

        private static DirectionHelper.Direction GetOrthogDirection(DirectionHelper.Direction direction)
        {
            // Anything other than VERTICAL maps to VERTICAL.
            return direction != DirectionHelper.Direction.VERTICAL ? DirectionHelper.Direction.VERTICAL : DirectionHelper.Direction.HORIZONTAL;
        }

        public Dictionary<int, Dictionary<char, int>>? GetCrossChecks(int lineColIndex, DirectionHelper.Direction direction)
        {
            return CrossChecks.GetCrossCheck(lineColIndex, direction);
        }

        /// <summary>
        /// Clears every cross check, then recomputes each empty square for both play directions;
        /// squares with no tile next to them across a direction get no cross check for it.
        /// </summary>
        public void UpdateAllCrossChecks(int odsNum, VocLevel vocLevel = VocLevel.ADULT)
        {
            CrossChecks.Clear();

            var directions = new DirectionHelper.Direction[] { DirectionHelper.Direction.HORIZONTAL, DirectionHelper.Direction.VERTICAL };
            foreach (var direction in directions)
            {
                for (int line = 0; line < Constants.BOARD_SIDE_TILES_NUMBER; line++)
                {
                    for (int col = 0; col < Constants.BOARD_SIDE_TILES_NUMBER; col++)
                    {
                        if (IsFree(line, col))
                            UpdateCrossCheck(line, col, direction, odsNum, vocLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Each square is recomputed only for the direction it carries; since the old check is
        /// removed first, a square that no longer touches tiles across that direction is left with
        /// none.
        /// </summary>
        private void UpdateCrossChecks(IEnumerable<SquareMove> squares, int odsNum, VocLevel vocLevel = VocLevel.ADULT)
        {
            foreach (var square in squares)
            {
                // Remove existing cross checks
                CrossChecks.RemoveCrossCheckAt(square, square.Direction);
                UpdateCrossCheck(square.LineIndex, square.ColIndex, square.Direction, odsNum, vocLevel);
            }
        }

        /// <summary>
        /// The check stored for a play direction comes from the tiles across it: a square tagged
        /// HORIZONTAL is tested against the vertical run through it, so a horizontal play can only
        /// put letters there that keep that vertical word valid.
        /// </summary>
        private void UpdateCrossCheck(int lineIndex, int colIndex, DirectionHelper.Direction direction, int odsNum, VocLevel vocLevel = VocLevel.ADULT)
        {
            var dicoLetters = GetPossibleWords(lineIndex, colIndex, GetOrthogDirection(direction), odsNum, vocLevel);
            if (dicoLetters != null)
                CrossChecks.AddCrossCheckAtSquare(lineIndex, colIndex, direction, dicoLetters);
        }

        private Dictionary<char, int>? GetPossibleWords(int lineIndex, int colIndex, DirectionHelper.Direction direction, int odsNum, VocLevel vocLevel)
        {
            AssertTool.AssertIsTrue(GetBoardLetter(lineIndex, colIndex).IsEmpty);
            var wordExtent = GetWordExtent(lineIndex, colIndex, direction);
            // Equal ends mean neither neighbour along the direction holds a tile, so no word forms
            // through the square.
            if (!wordExtent.first.Equals(wordExtent.second))
            {
                List<int> jokerIndices = [];
                string prefix = GetPrefix(wordExtent, lineIndex, colIndex, direction, jokerIndices);
                string suffix = GetSuffix(prefix.Length + 1, lineIndex, colIndex, direction, jokerIndices);
                var possibleWords = WordsList.GetPossibleWords(prefix, suffix, odsNum, vocLevel);
                Dictionary<char, int> chars = [];

                foreach (var word in possibleWords)
                {
                    // The gap's position inside the word, equal to the prefix length; in the
                    // example above 7 minus 5 is 2, so word[2] is an allowed letter.
                    int index = (int)((direction == DirectionHelper.Direction.HORIZONTAL) ? colIndex : lineIndex) - wordExtent.first;
                    char letter = word[index];
                    // Points come per word from GetWordPartialPoints with the joker positions
                    // found above.
                    int points = Points.GetWordPartialPoints(word, index, jokerIndices);
                    // Dictionary.Add throws on a key already present, so each returned word has to
                    // yield a different letter.
                    chars.Add(letter, points);
                }
                return chars;
            }
            else
                return null; //only anchors are checked
        }

        private string GetPrefix(Pair<int, int> wordExtent, int lineIndex, int colIndex, DirectionHelper.Direction direction, List<int> jokerIndices)
        {
            // Starts at the first tile of the run; GetSubword stops at the empty square being
            // checked.
            int line = direction == DirectionHelper.Direction.VERTICAL ? wordExtent.first : lineIndex;
            int col = direction == DirectionHelper.Direction.HORIZONTAL ? wordExtent.first : colIndex;
            return GetSubword(line, col, direction, 0, jokerIndices);
        }

        private string GetSuffix(int startingOffset, int lineIndex, int colIndex, DirectionHelper.Direction direction, List<int> jokerIndices)
        {
            string suffix = "";
            // Empty when the square is on the last line or column along the direction; otherwise
            // the tiles from the next square on.
            if ((direction == DirectionHelper.Direction.VERTICAL && lineIndex < Constants.BOARD_SIDE_TILES_NUMBER - 1) || (direction == DirectionHelper.Direction.HORIZONTAL && colIndex < Constants.BOARD_SIDE_TILES_NUMBER - 1))
            {
                int lineToStart = direction == DirectionHelper.Direction.VERTICAL ? lineIndex + 1 : lineIndex;
                int colToStart = direction == DirectionHelper.Direction.HORIZONTAL ? colIndex + 1 : colIndex;
                suffix = GetSubword(lineToStart, colToStart, direction, startingOffset, jokerIndices);
            }
            return suffix;
        }

        public IEnumerable<int> GetSortedAnchors(int lineColIndex, DirectionHelper.Direction direction)
        {
            return CrossChecks.GetSortedAnchors(lineColIndex, direction);
        }

        private void AddWordsToHistory(SolutionsList bestWords, HandLetters usingHandLetters)
        {
            WordsHistory.AddMove(bestWords, usingHandLetters);
        }

        /// <summary>
        /// Flags of the earlier move are cleared first, then the move is recorded, and
        /// UpdateNewWord lays whatever LastMove holds after that, with checks and a cross check
        /// refresh. The returned hand is rebuilt from the reduced letter table and sorted, or null
        /// when no hand was given.
        /// </summary>
        public HandLetters? AddWord(HandLetters? handLetters, SolutionsList bestWords, bool makeChecks, int odsNum, ISet<Square>? squaresToUpdate = null)
        {
            ResetLettersFlags(squaresToUpdate);
            AddWordsToHistory(bestWords, handLetters);
            Dictionary<char, int> newHandTable = UpdateNewWord(handLetters, makeChecks, squaresToUpdate, true, odsNum);
            HandLetters? newHand = handLetters != null ? HandLetters.HandSparseArrayToHandLetters(newHandTable, handLetters.MaxLettersNumber) : null;
            newHand?.SortAlphabetically();
            return newHand;
        }

        /// <summary>
        /// Lays the one word a classic round kept, recorded as a list of that word so the round
        /// counter moves on, then rebuilds the cross checks for the given vocabulary level.
        /// Returns the hand left.
        /// </summary>
        public HandLetters? AddClassicWord(NewWord word, HandLetters? handLetters, int odsNum, ISet<Square>? squaresToUpdate, VocLevel vocLevel)
        {
            // AddWord refreshes cross checks at the default ADULT level; the full rebuild on the
            // next line replaces them all with checks for vocLevel.
            HandLetters? newHand = AddWord(handLetters, new SolutionsList { word }, true, odsNum, squaresToUpdate);
            UpdateAllCrossChecks(odsNum, vocLevel);
            return newHand;
        }

        /// <summary>
        /// Jokers count only toward the space key, whatever letter they show. Example: an E tile
        /// and a joker played as E give 1 for 'E' and 1 for ' '.
        /// </summary>
        public int GetLettersNumberOnBoard(char letter)
        {
            int count = 0;
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    var boardLetter = GetBoardLetter(i, j);
                    if (!boardLetter.IsEmpty)
                    {
                        if (boardLetter.IsJoker)
                        {
                            if (letter == ' ')
                                count++;
                        }
                        else if (boardLetter.Letter == letter)
                            count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Takes one matching entry out of lettersPull per tile, jokers as a space; List.Remove
        /// drops only the first match and does nothing once none is left. With
        /// dontRemoveUserLetters, user-added tiles are skipped.
        /// </summary>
        public void RemoveExistingLettersFromList(List<char> lettersPull, bool dontRemoveUserLetters)
        {
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < 15; j++)
                {
                    var boardLetter = GetBoardLetter(i, j);
                    if (!boardLetter.IsEmpty)
                    {
                        if (!dontRemoveUserLetters || !boardLetter.IsUserAdded)
                            lettersPull.Remove(boardLetter.IsJoker ? ' ' : boardLetter.Letter);
                    }
                }
            }
        }

        /// <summary>
        /// When the square before the start holds a tile, moves the start back to the first tile of
        /// the run, keeping the line or column and the direction; otherwise returns a copy of the
        /// start. Example: a horizontal start at column 5 with tiles at 3 and 4 and column 2 empty
        /// gives column 3.
        /// </summary>
        public SquareMove GetWordRealStartSquare(SquareMove startSquare)
        {
            SquareMove squareBefore = startSquare.PreviousSquare;
            if (squareBefore.IsValid && !GetBoardLetter(squareBefore).IsEmpty)
            {
                int newStartLine;
                int newStartCol;
                int newStartSquare = GetWordStart(startSquare);
                newStartLine = startSquare.Direction == DirectionHelper.Direction.HORIZONTAL ? startSquare.LineIndex : newStartSquare;
                newStartCol = startSquare.Direction == DirectionHelper.Direction.VERTICAL ? startSquare.ColIndex : newStartSquare;
                return new SquareMove(newStartLine, newStartCol, startSquare.Direction);
            }
            else
                return new SquareMove(startSquare);
        }

        /// <summary>
        /// Works on a copy and steps forward at least once, stopping on the first empty or
        /// off-board square, then steps back. The result is the last tile of the run after
        /// endSquare, or endSquare itself when the next square is empty. Example: an end at column
        /// 5 with tiles at 6 and 7 and column 8 empty gives column 7.
        /// </summary>
        public SquareMove GetWordRealEndSquare(SquareMove endSquare)
        {
            SquareMove squareAfter = new SquareMove(endSquare);
            do
            {
                squareAfter.GoNext();
            } while (squareAfter.IsValid && !GetBoardLetter(squareAfter).IsEmpty);

            return squareAfter.GoBack();
        }

        /// <summary>
        /// Cleans temporary letters
        /// </summary>
        public void CleanTemporaryLetters()
        {
            // Cross checks are not refreshed here.
            BoardLetters.CleanTemporaryLetters();
        }

    }
}

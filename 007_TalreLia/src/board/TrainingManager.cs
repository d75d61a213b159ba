/*
 * Tracks one player's word entry on the board and the round state machine (IDLE,
 * SEARCHING_FOR_WORD, WORD_VALIDATED, TOURNAMENT_BETWEEN_ROUNDS, GAME_ENDED) driven by
 * GoToNextStep and the setters. Letters arrive in two ways: typed by AddLetter, which writes at
 * CurrentSquare and moves it on from StartSquare, or dropped on arbitrary squares by DropLetter,
 * after which the direction and end squares are derived again from the sorted DroppedSquares.
 * After a change, UpdateWord recomputes anchoring and, for SPEC_SEND_UPDATE, the score in
 * CurrentWord, and in online mode sends it through BasePage.Client. Init must run first, since it
 * creates DroppedSquares, which the entry methods use without null checks. Most entry methods
 * return the squares that need redrawing.
 */
using TalreLia.battle;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.board;

public sealed class TrainingManager
{
    public SquareMove StartSquare { get; private set; }
    /// <summary>
    /// The square after the last typed letter, where the next letter goes; null when no entry point
    /// is set.
    /// </summary>
    public SquareMove CurrentSquare { get; private set; }
    public NewWord CurrentWord { get; private set; }
    /// <summary>
    /// Snapshot of the hand taken in Init; TryPutBackLetterInHand looks up a letter's original
    /// slots in it.
    /// </summary>
    public HandLetters BaseHandLetters { get; set; }

    public State State { get; private set; }

    private static bool IsTournamentMode(BoardPage boardPage) => boardPage.IsDuplicateTournamentMode;

    /// <summary>
    /// Hand indices of typed letters, in typing order; null after ResetContiguousLetters until an
    /// Init with roundStart.
    /// </summary>
    private List<int> InsertedLettersIndices { get; set; }
    /// <summary>
    /// Passed to PointTools.ComputeScore and cleared with the other current-word state.
    /// </summary>
    public CustomList<string> NotExistingWords { get; } = new();

    public bool IsEnteringWord => (IsRoundRunning || IsBetweenTwoRounds) && (CurrentSquare != null || (DroppedSquares != null && DroppedSquares.Any()));

    public enum PreviouslySelectedSquareState
    {
        FIRST_ROUND,

        UPDATE,

        IDLE
    }

    public SquareMove PreviouslySelectedStartSquare { get; private set; }

    public enum UpdateWordType
    {
        SPEC_UPDATE_RECEIVED,

        SPEC_SEND_UPDATE,

        NONE
    }

    /// <summary>
    /// Squares touched by the current entry; Init clears it and keeps only a valid start square.
    /// </summary>
    public ISet<Square> UpdatedSquares { get; } = new HashSet<Square>();

    public List<Square> DroppedSquares { get; set; }

    /// <summary>
    /// Recomputed by UpdateWord; stays true while no word is being scored.
    /// </summary>
    private bool CorrectlyAnchored { get; set; } = true;

    /// <summary>
    /// True once four consecutive entries are ascending consecutive hand indices; e.g. [2, 0, 1, 2,
    /// 3] counts 1, 2, 3, 4 and returns true, while null or fewer than four entries keep the
    /// counter at 1 and give false.
    /// </summary>
    public bool HaveContiguousLettersBeenInserted
    {
        get
        {
            int counter = 1;
            if ((InsertedLettersIndices != null) && (InsertedLettersIndices.Count >= 4))
            {
                for (int i = 1; (i < InsertedLettersIndices.Count) && (counter < 4); i++)
                {
                    if (InsertedLettersIndices[i] != InsertedLettersIndices[i - 1] + 1)
                    {
                        counter = 1;
                    }
                    else
                    {
                        counter++;
                    }
                }
            }
            return counter >= 4;
        }
    }

    public bool IsDroppingLetters => DroppedSquares != null && DroppedSquares.Any();

    public bool IsRoundRunning => State == State.SEARCHING_FOR_WORD;

    public bool IsBetweenTwoRounds => State is State.TOURNAMENT_BETWEEN_ROUNDS or State.WORD_VALIDATED;

    public bool IsGameEnded => State == State.GAME_ENDED;

    /// <summary>
    /// Only dropped squares are checked; typed letters that never reached DroppedSquares are not
    /// looked at.
    /// </summary>
    public bool IsSomeJokerTileNotSet(Board board)
    {
        if (IsDroppingLetters)
        {
            foreach (Square square in DroppedSquares)
            {
                if (board.GetBoardLetter(square).IsNotSetJoker)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// forceValid bypasses the anchoring check computed in UpdateWord.
    /// </summary>
    public bool IsCorrectlyAnchored(bool forceValid)
        => forceValid || CorrectlyAnchored;

    public void SetCurrentWord(NewWord currentWord)
        => CurrentWord = currentWord;

    /// <summary>
    /// Replays a word through the typing path, skipping leading squares already occupied on the
    /// board, and returns one character per square that was empty when reached, a joker as ' '.
    /// </summary>
    public IEnumerable<char> InitFromWord(BoardPage boardPage, Board board, int handLetterIndex, NewWord newWord, HandLetters handLetters, GameSettings gameSettings, int odsNum, UpdateWordType updateWordType, bool optimizeFirstRoundScore)
    {
        List<char> unusedLetters = [];

        int i = 0;
        SquareMove square = new(newWord.StartingSquare);
        // i counts the skipped occupied squares, so the replay starts at the matching letter of
        // the word; the walk also stops if it leaves the board.
        while (square.IsValid && !board.IsFree(square))
        {
            i++;

            _ = square.GoNext();
        }

        // Init uses NONE so nothing is sent here; the final UpdateWord sends according to
        // updateWordType.
        Init(false, handLetters, square, gameSettings.MaxPlayedLettersNumber, UpdateWordType.NONE, PreviouslySelectedSquareState.UPDATE);

        string word = newWord.Word;
        while (i < word.Length)
        {
            char letter = word[i];
            bool isJoker = newWord.IsJokerAt(i);

            // Checked before AddLetter writes, so it shows whether the letter comes from the hand.
            if (board.GetBoardLetter(CurrentSquare).IsEmpty)
            {
                unusedLetters.Add(isJoker ? ' ' : letter);
            }

            // UpdateWordType.NONE defers scoring to the one UpdateWord call after the loop.
            int stepNumber = AddLetter(boardPage, board, handLetterIndex, (handLetters.LettersNumber - unusedLetters.Count) > 0, letter, isJoker, gameSettings, odsNum, true, UpdateWordType.NONE, optimizeFirstRoundScore);
            // AddLetter returns how many squares CurrentSquare moved; in simplified entry it skips
            // board letters, so i skips the matching letters of the word.
            i += stepNumber;
        }

        UpdateWord(board, gameSettings, odsNum, updateWordType, optimizeFirstRoundScore);
        return unusedLetters;
    }

    public void ResetCurrentSquare()
        => CurrentSquare = null;

    public void Init(bool roundStart, HandLetters handLetters, SquareMove startSquare, int maxPlayedLettersNumber, UpdateWordType updateWordType, PreviouslySelectedSquareState state = PreviouslySelectedSquareState.IDLE)
    {
        // Separate instances, so moving CurrentSquare with GoNext or GoBack leaves StartSquare
        // where it was.
        StartSquare = startSquare == null ? null : new SquareMove(startSquare);
        CurrentSquare = startSquare == null ? null : new SquareMove(startSquare);
        DroppedSquares = [];

        UpdateBaseHandLetters(handLetters);

        if (state != PreviouslySelectedSquareState.IDLE)
        {
            int colIndex = Math.Max(0, 7 - Math.Max(0, maxPlayedLettersNumber - 8));
            PreviouslySelectedStartSquare = state == PreviouslySelectedSquareState.FIRST_ROUND ? new(7, colIndex, DirectionHelper.Direction.HORIZONTAL) : (startSquare == null ? null : new SquareMove(startSquare));
        }

        UpdatedSquares.Clear();
        if ((startSquare != null) && startSquare.IsValid)
        {
            _ = UpdatedSquares.Add(new Square(startSquare));
        }

        // Only a round start creates a new list, which also replaces the null left by
        // ResetContiguousLetters; otherwise a null list stays null.
        if (roundStart)
        {
            InsertedLettersIndices = [];
        }
        else
        {
            InsertedLettersIndices?.Clear();
        }
        ResetCurrentWordVars();
        DroppedSquares.Clear();

        if (updateWordType == UpdateWordType.SPEC_SEND_UPDATE)
        {
            TrySendSpecCurrentWord();
        }
    }

    /// <summary>
    /// Resets entry for a new round, but in duplicate tournament mode, between rounds, with a
    /// scored word and dropped letters, it keeps those dropped squares across the reset and
    /// rebuilds the word from them.
    /// </summary>
    public ISet<Square> InitAtRoundStart(BoardPage boardPage, Board board, HandLetters handLetters, int maxPlayedLettersNumber, GameSettings gameSettings, int odsNum, bool optimizeFirstRoundScore, PreviouslySelectedSquareState previouslySelectedSquareState)
    {
        ISet<Square> squaresToUpdate = new HashSet<Square>();
        // Copied before Init, because Init replaces DroppedSquares with an empty list.
        List<Square> optionalDroppedSquares = boardPage.IsDuplicateTournamentMode && IsBetweenTwoRounds && (CurrentWord != null) && (DroppedSquares != null) && DroppedSquares.Any() ? DroppedSquares.Select(square => new Square(square)).ToList() : null;

        // The old entry square is redrawn so its marker disappears.
        if ((CurrentSquare != null) && CurrentSquare.IsValid)
        {
            _ = squaresToUpdate.Add(new Square(CurrentSquare));
        }

        Init(true, handLetters, null, maxPlayedLettersNumber, UpdateWordType.NONE, previouslySelectedSquareState);

        if (optionalDroppedSquares != null)
        {
            DroppedSquares = optionalDroppedSquares;
            UpdateFromCurrentDroppedLetters(boardPage, board, gameSettings, odsNum, optimizeFirstRoundScore);

            foreach (Square square in optionalDroppedSquares)
            {
                _ = UpdatedSquares.Add(new Square(square));
                _ = squaresToUpdate.Add(new Square(square));
            }

            if ((CurrentSquare != null) && CurrentSquare.IsValid)
            {
                _ = squaresToUpdate.Add(new Square(CurrentSquare));
            }
        }

        return squaresToUpdate;
    }

    /// <summary>
    /// Undoes the last entry step: drops the last recorded hand index, moves CurrentSquare back
    /// and, if the square it reaches is free or holds a user letter, returns that letter to the
    /// hand and clears the tile.
    /// </summary>
    public IEnumerable<Square> TakeBackLastLetter(BoardPage boardPage, Board board, HandLetters baseHandLetters, HandLetters currentHandLetters, GameSettings gameSettings, int odsNum, bool optimizeFirstRoundScore)
    {
        if ((InsertedLettersIndices != null) && (InsertedLettersIndices.Count > 0))
        {
            InsertedLettersIndices.RemoveAt(InsertedLettersIndices.Count - 1);
        }

        ISet<Square> squaresToUpdate = new HashSet<Square>();

        if (CurrentSquare != null)
        {
            Square previouslyCurrentSquare = new(CurrentSquare);
            bool stilLettersInHand = AreStillLettersInHand(baseHandLetters, currentHandLetters);

            if (CurrentSquare.IsValid)
            {
                // With simplified entry and an empty hand, the old square is not redrawn, matching
                // DoesCurrentSquareNeedToBeUpdated.
                if (stilLettersInHand || !boardPage.IsSimplifiedEntryEnabled)
                {
                    _ = squaresToUpdate.Add(previouslyCurrentSquare);
                }
            }

            _ = UpdatedSquares.Remove(previouslyCurrentSquare);

            bool isSimplified = boardPage.IsSimplifiedEntryEnabled;
            // In simplified entry, steps back over letters that were already on the board until it
            // reaches a user-added one or leaves the board.
            do
            {
                _ = CurrentSquare.GoBack();
            } while (isSimplified && CurrentSquare.IsValid && !board.GetBoardLetter(CurrentSquare).IsUserAdded);

            _ = DroppedSquares.Remove(new Square(CurrentSquare));

            if (CurrentSquare.IsValid)
            {
                // A letter that was already on the board stays put; this case arises in normal
                // entry, where the back-step can land on one.
                if (board.IsFree(CurrentSquare) || board.GetBoardLetter(CurrentSquare).IsUserAdded)
                {
                    PutBackLetterInHand(board, currentHandLetters, CurrentSquare);
                    board.RemoveTile(CurrentSquare);
                }
                _ = squaresToUpdate.Add(new Square(CurrentSquare));
            }
            UpdateWord(board, gameSettings, odsNum, UpdateWordType.SPEC_SEND_UPDATE, optimizeFirstRoundScore);
        }
        return squaresToUpdate;
    }

    /// <summary>
    /// True if the current hand holds letters, or between rounds when the base hand is below its
    /// maximum; e.g. a base hand of 5 out of 7 counts as having letters.
    /// </summary>
    public bool AreStillLettersInHand(HandLetters baseHandLetters, HandLetters handLetters)
        => (handLetters.LettersNumber > 0) || (IsBetweenTwoRounds && ((baseHandLetters.MaxLettersNumber - baseHandLetters.LettersNumber) > 0));

    /// <summary>
    /// Returns false for an empty square or a letter missing from BaseHandLetters; a joker goes
    /// back as ' '.
    /// </summary>
    public bool TryPutBackLetterInHand(Board board, HandLetters currentHandLetters, Square square)
    {
        BoardLetter letter = board.GetBoardLetter(square);
        if (letter.IsEmpty)
        {
            return false;
        }
        char charToPutBack = letter.IsJoker ? ' ' : letter.Letter;
        List<int> letterIndices = BaseHandLetters.IndicesOf(charToPutBack);

        if (letterIndices.Count == 0)
        {
            return false;
        }

        // Prefers one of the letter's original slots and falls back to AddLetter when
        // AddLetterAtFirstPossiblePlace returns false.
        if (!currentHandLetters.AddLetterAtFirstPossiblePlace(letterIndices, charToPutBack))
        {
            currentHandLetters.AddLetter(charToPutBack);
        }
        return true;
    }

    public void PutBackLetterInHand(Board board, HandLetters currentHandLetters, Square square)
    {
        // For callers where the letter must come from the hand; a false result fails the
        // assertion.
        AssertTool.AssertIsTrue(TryPutBackLetterInHand(board, currentHandLetters, square));
    }

    /// <summary>
    /// Places a dragged letter on any square; the word's direction and ends are then recomputed
    /// from all dropped squares.
    /// </summary>
    public IEnumerable<Square> DropLetter(BoardPage boardPage, Board board, Square square, char letter, bool isJoker, GameSettings gameSettings, int odsNum, bool optimizeFirstRoundScore)
    {
        ISet<Square> squaresToUpdate = HandleDropOrPickLetterStart(square);

        _ = UpdatedSquares.Add(new Square(square));

        // A square is listed once even if a letter is dropped on it again.
        if (!DroppedSquares.Contains(square))
        {
            DroppedSquares.Add(new Square(square));
        }
        // Kept ordered by line then column, so First and Last are the two ends of a straight word
        // and GetDroppedWordDirection can walk between neighbours.
        DroppedSquares.Sort(new DroppedSquaresSortComparer());

        board.AddUserLetter(letter, isJoker, new Square(square));

        HandleDropOrPickLetterEnd(boardPage, board, gameSettings, odsNum, squaresToUpdate, optimizeFirstRoundScore);
        return squaresToUpdate;
    }

    /// <summary>
    /// A null currentHandLetters removes the tile without returning its letter to the hand.
    /// </summary>
    public IEnumerable<Square> RemoveDroppedLetter(BoardPage boardPage, Board board, HandLetters currentHandLetters, Square square, GameSettings gameSettings, int odsNum, bool optimizeFirstRoundScore)
    {
        ISet<Square> squaresToUpdate = HandleDropOrPickLetterStart(square);

        _ = DroppedSquares.Remove(new Square(square));
        _ = UpdatedSquares.Remove(new Square(square));

        if (CurrentSquare != null)
        {
            _ = UpdatedSquares.Add(new Square(CurrentSquare));
        }

        if (currentHandLetters != null)
        {
            PutBackLetterInHand(board, currentHandLetters, square);
        }

        board.RemoveTile(square);

        HandleDropOrPickLetterEnd(boardPage, board, gameSettings, odsNum, squaresToUpdate, optimizeFirstRoundScore);

        return squaresToUpdate;
    }

    /// <summary>
    /// The square and the entry square from before the change are recorded first; the End step adds
    /// the new entry square, so both get redrawn.
    /// </summary>
    private ISet<Square> HandleDropOrPickLetterStart(Square square)
    {
        ISet<Square> squaresToUpdate = new HashSet<Square>();
        _ = squaresToUpdate.Add(new Square(square));
        AddCurrentSquareIfValid(squaresToUpdate);
        return squaresToUpdate;
    }

    private void HandleDropOrPickLetterEnd(BoardPage boardPage, Board board, GameSettings gameSettings, int odsNum, ISet<Square> squaresToUpdate, bool optimizeFirstRoundScore)
    {
        UpdateFromCurrentDroppedLetters(boardPage, board, gameSettings, odsNum, optimizeFirstRoundScore);
        AddCurrentSquareIfValid(squaresToUpdate);
    }

    private void AddCurrentSquareIfValid(ISet<Square> squaresToUpdate)
    {
        if (IsEnteringWord && (CurrentSquare != null) && CurrentSquare.IsValid)
        {
            _ = squaresToUpdate.Add(new Square(CurrentSquare));
        }
    }

    public void UpdateFromCurrentDroppedLetters(BoardPage boardPage, Board board, GameSettings gameSettings, int odsNum, bool optimizeFirstRoundScore)
    {
        // A single dropped letter is treated as horizontal; with zero squares
        // GetDroppedWordDirection gives null.
        DirectionHelper.Direction? direction = DroppedSquares.Count == 1 ? DirectionHelper.Direction.HORIZONTAL : GetDroppedWordDirection(board);

        if (direction != null)
        {
            // StartSquare is the first sorted square, and the entry point moves from the last one
            // to the next entry tile.
            StartSquare = new SquareMove(DroppedSquares.First(), direction.Value);
            CurrentSquare = new SquareMove(DroppedSquares.Last(), direction.Value);
            _ = GoToNextEntryTile(boardPage, board);
            PreviouslySelectedStartSquare = StartSquare;

            _ = UpdatedSquares.Add(new Square(CurrentSquare));

            UpdateWord(board, gameSettings, odsNum, UpdateWordType.SPEC_SEND_UPDATE, optimizeFirstRoundScore);
        }
        else
        {
            // No straight, gap-free line: word, entry point and suggested start are cleared, and
            // the empty state is still sent.
            ResetCurrentWordVars();
            ResetCurrentSquare();
            StartSquare = null;
            PreviouslySelectedStartSquare = null;

            TrySendSpecCurrentWord();
        }
    }

    private void TrySendSpecCurrentWord()
    {
        if (BasePage.IsInOnlineMode)
        {
            BasePage.Client.TrySendSpecCurrentWord(OnlineWord.BuildFromWord(CurrentWord), CurrentSquare);
        }
    }

    /// <summary>
    /// Returns the shared direction of the dropped squares if they lie on one line with no free
    /// square between consecutive ones; e.g. (7,3) and (7,5) give HORIZONTAL when (7,4) is occupied
    /// and null when it is free. Zero or one square gives null.
    /// </summary>
    private DirectionHelper.Direction? GetDroppedWordDirection(Board board)
    {
        int lineIndex = -1;
        int colIndex = -1;
        bool? isHorizontalDirection = null;
        for (int i = 0; i < DroppedSquares.Count; i++)
        {
            Square square = DroppedSquares[i];

            if (lineIndex == -1 && colIndex == -1)
            {
                lineIndex = square.LineIndex;
                colIndex = square.ColIndex;
            }
            else
            {
                // The second square fixes the direction by sharing the first square's line or
                // column; each later square must share the same one.
                if (isHorizontalDirection == null)
                {
                    if (square.LineIndex == lineIndex)
                    {
                        isHorizontalDirection = true;
                    }
                    else if (square.ColIndex == colIndex)
                    {
                        isHorizontalDirection = false;
                    }
                    else
                    {
                        return null;
                    }
                }

                if (isHorizontalDirection.Value && (square.LineIndex != lineIndex))
                {
                    return null;
                }
                if (!isHorizontalDirection.Value && (square.ColIndex != colIndex))
                {
                    return null;
                }

                DirectionHelper.Direction direction = isHorizontalDirection.Value ? DirectionHelper.Direction.HORIZONTAL : DirectionHelper.Direction.VERTICAL;
                SquareMove move = new(DroppedSquares[i - 1], direction);
                SquareMove squareMove = new(square, direction);
                // Walks from the previous dropped square up to this one; the relies on the sorted
                // order, so the walk moves forward.
                do
                {
                    move.GoNext();
                    AssertTool.AssertIsTrue(move.IsValid);
                    if (board.IsFree(move))
                    {
                        return null;
                    }
                } while (!squareMove.Equals(move));
            }
        }

        if (isHorizontalDirection != null)
        {
            return isHorizontalDirection.Value ? DirectionHelper.Direction.HORIZONTAL : DirectionHelper.Direction.VERTICAL;
        }
        return null;
    }

    /// <summary>
    /// Types one letter at CurrentSquare (when addLetterFromHand) and moves on, returning the
    /// number of squares moved so callers can keep a word index aligned.
    /// </summary>
    public int AddLetter(BoardPage boardPage, Board board, int handLetterIndex, bool stillLettersInHand, char letter, bool isJoker,
        GameSettings gameSettings, int odsNum, bool addLetterFromHand, UpdateWordType updateWordType, bool optimizeFirstRoundScore)
    {
        if (addLetterFromHand)
        {
            // -1 means the letter has no hand slot to record.
            if (InsertedLettersIndices != null && handLetterIndex != -1)
            {
                InsertedLettersIndices.Add(handLetterIndex);
            }

            // Only a square that was empty becomes a dropped square, so typing over a board letter
            // does not mark it as placed.
            if (board.GetBoardLetter(CurrentSquare).IsEmpty && !DroppedSquares.Contains(CurrentSquare))
            {
                DroppedSquares.Add(new Square(CurrentSquare));
            }
            board.AddUserLetter(letter, isJoker, new Square(CurrentSquare));
        }

        // Advancing happens even when no letter was added, which lets a caller step over an
        // existing board letter.
        int stepNumber = GoToNextEntryTile(boardPage, board);
        if (DoesCurrentSquareNeedToBeUpdated(boardPage, board, stillLettersInHand))
        {
            _ = UpdatedSquares.Add(new Square(CurrentSquare));
        }

        if (updateWordType != UpdateWordType.NONE)
        {
            UpdateWord(board, gameSettings, odsNum, updateWordType, optimizeFirstRoundScore);
        }
        return stepNumber;
    }

    /// <summary>
    /// The new entry square is redrawn only while letters remain, or in normal entry when it sits
    /// on a board letter.
    /// </summary>
    public bool DoesCurrentSquareNeedToBeUpdated(BoardPage boardPage, Board board, bool stillLettersInHand)
        => CurrentSquare.IsValid && (stillLettersInHand || (!boardPage.IsSimplifiedEntryEnabled && !board.IsFree(CurrentSquare)));

    /// <summary>
    /// Always clears the word state and recomputes anchoring; only SPEC_SEND_UPDATE scores and
    /// sends, so other types leave CurrentWord null.
    /// </summary>
    private void UpdateWord(Board board, GameSettings gameSettings, int odsNum, UpdateWordType updateWordType, bool optimizeFirstRoundScore)
    {
        ResetCurrentWordVars();
        CorrectlyAnchored = PointTools.IsWordCorrectlyAnchored(board, StartSquare);
        if (updateWordType == UpdateWordType.SPEC_SEND_UPDATE)
        {
            // Equal squares mean nothing has been entered past the start, and then nothing is
            // scored.
            if (!CurrentSquare.Equals(StartSquare))
            {
                SquareMove squareMove = StartSquare;
                // A lone letter touching a neighbour across the line is scored in the orthogonal
                // direction, where it forms a longer word.
                if (PointTools.IsOneLetterLengthWord(board, StartSquare) && IsThereAdjacentLetter(board, StartSquare))
                {
                    squareMove = StartSquare.OrthogonalSquare;
                }
                SetCurrentWord(PointTools.ComputeScore(board, squareMove, NotExistingWords, gameSettings, odsNum));

                // Points are replaced by the best first-round placement, whatever square the word
                // was entered on.
                if (optimizeFirstRoundScore)
                {
                    int maxPoints = GetOptimizeFirstRoundScore(CurrentWord, gameSettings);
                    CurrentWord.Points = maxPoints;
                }
            }

            TrySendSpecCurrentWord();
        }
    }

    /// <summary>
    /// Checks the square one step before and one after in the orthogonal direction; squares off the
    /// board count as empty.
    /// </summary>
    private static bool IsThereAdjacentLetter(Board board, SquareMove square)
    {
        SquareMove sm1 = square.OrthogonalSquare.GoBack();
        SquareMove sm2 = square.OrthogonalSquare.GoNext();

        if (sm1.IsValid && !board.IsFree(sm1))
        {
            return true;
        }
        if (sm2.IsValid && !board.IsFree(sm2))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Best score of the word on line 7 over every start column that still reaches column 7 and
    /// keeps the word on the board; e.g. a
    /// 5-letter word tries columns 3 to 7. This gives -1 for an empty word.
    /// </summary>
    private static int GetOptimizeFirstRoundScore(NewWord enteredUserWord, GameSettings gameSettings)
    {
        int points = -1;
        for (int index = Math.Max(0, 8 - enteredUserWord.Word.Length); index <= 7; index++)
        {
            SquareMove s = new(7, index, DirectionHelper.Direction.HORIZONTAL);
            SquareMove end = new(s);
            for (int i = 1; i < enteredUserWord.Word.Length; i++)
            {
                _ = end.GoNext();
            }
            // Later columns only push the end further right, so once the end leaves the board the
            // loop can stop.
            if (!end.IsValid)
            {
                break;
            }
            int newMaxPoints = PointTools.ComputeFirstWordRoundPoints(enteredUserWord.Word, enteredUserWord.JokerIndices, s, gameSettings);
            points = Math.Max(points, newMaxPoints);
        }
        return points;
    }

    /// <summary>
    /// Anchoring is reset to true so that an empty word never counts as badly anchored.
    /// </summary>
    private void ResetCurrentWordVars()
    {
        CorrectlyAnchored = true;
        SetCurrentWord(null);
        NotExistingWords.Clear();
    }

    /// <summary>
    /// Always moves at least one square; in simplified entry it keeps going over non-empty squares,
    /// e.g. from column 3 past a letter at 4 to empty 5 returns 2.
    /// </summary>
    private int GoToNextEntryTile(BoardPage boardPage, Board board)
    {
        int stepNumber = 0;

        do
        {
            _ = CurrentSquare.GoNext();
            stepNumber++;
        } while (CurrentSquare.IsValid && (!board.GetBoardLetter(CurrentSquare).IsEmpty && boardPage.IsSimplifiedEntryEnabled));

        return stepNumber;
    }

    public void GoToNextStep(BoardPage boardPage, bool isRoundInProgress)
    {
        switch (State)
        {
            case State.IDLE:
                // In tournament mode, leaving IDLE without a round in progress waits between
                // rounds instead of starting the search.
                State = IsTournamentMode(boardPage) && !isRoundInProgress ? State.TOURNAMENT_BETWEEN_ROUNDS : State.SEARCHING_FOR_WORD;
                break;
            case State.WORD_VALIDATED:
                // After a validated word, tournament mode waits between rounds; otherwise the next
                // search starts at once.
                State = IsTournamentMode(boardPage) ? State.TOURNAMENT_BETWEEN_ROUNDS : State.SEARCHING_FOR_WORD;
                break;
            case State.TOURNAMENT_BETWEEN_ROUNDS:
                State = State.SEARCHING_FOR_WORD;
                break;
            case State.SEARCHING_FOR_WORD:
                State = State.WORD_VALIDATED;
                break;
            // GAME_ENDED has no next step and hits the assertion.
            default:
                AssertTool.ShouldNotBeCalled();
                break;
        }
    }

    /// <summary>
    /// With no moves played the round goes back to IDLE; otherwise to WORD_VALIDATED.
    /// </summary>
    public void CancelCurrentRound(int movesNumber)
    {
        if (movesNumber == 0)
        {
            State = State.IDLE;
        }
        else
        {
            State = State.WORD_VALIDATED;
        }
    }

    public void SetWordValidatedState()
        => State = State.WORD_VALIDATED;

    public void SetGameEndedState()
        => State = State.GAME_ENDED;

    public void SetRoundRunningState()
        => State = State.SEARCHING_FOR_WORD;

    /// <summary>
    /// A null word is never invalid.
    /// </summary>
    public static bool IsLettersNumberInvalid(int maxPlayedLettersNumber, NewWord newWord)
        => (newWord != null) && (newWord.UsedFromHandLettersNumber > maxPlayedLettersNumber);

    /// <summary>
    /// Until the next round-start Init, AddLetter records no indices and
    /// HaveContiguousLettersBeenInserted stays false.
    /// </summary>
    public void ResetContiguousLetters() => InsertedLettersIndices = null;

    public void UpdateCurrentSquare(SquareMove currentSquare)
    {
        CurrentSquare = currentSquare == null ? null : new SquareMove(currentSquare);
        // A null square adds a null entry to UpdatedSquares.
        _ = UpdatedSquares.Add(currentSquare == null ? null : new Square(currentSquare));
    }

    public void UpdateBaseHandLetters(HandLetters handLetters)
        => BaseHandLetters = new(handLetters);

    /// <summary>
    /// Orders by line, then column; e.g. (7,9) sorts before (8,0).
    /// </summary>
    private class DroppedSquaresSortComparer : IComparer<Square>
    {
        public int Compare(Square s1, Square s2)
        {
            if (s1.LineIndex != s2.LineIndex)
            {
                return s1.LineIndex.CompareTo(s2.LineIndex);
            }
            return s1.ColIndex.CompareTo(s2.ColIndex);
        }
    }
}

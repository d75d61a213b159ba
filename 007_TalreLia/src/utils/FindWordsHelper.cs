/*
 * Generates the possible plays for a board and a rack of letters by walking a DAWG word graph from
 * anchor squares, and scores each play while it is built. FindBestMoves visits every anchor of
 * every row and column. For each anchor, FindWordsAt either extends a prefix of tiles already on
 * the board, or lets SearchForLeftPart place hand letters before the anchor. SearchForRightPart
 * then carries the word across the anchor and any board tiles, adding accepted words to a
 * SolutionsList that the FindWords wrappers sort. The hand-letter table is one mutable dictionary
 * shared by the whole search: the End* helpers take a tile out before recursing and put it back
 * afterwards. Cancellation is polled through the task at every step.
 */
using TalreLia.board;
using TalreLia.dawg;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using System;
using System.Collections.Generic;
using static TalreLia.board.DirectionHelper;

namespace TalreLia.utils
{
    /// <summary>
    /// Holds no state of its own. All search state travels in parameters, except the hand table,
    /// which is changed during a search and restored afterwards.
    /// </summary>
    public static class FindWordsHelper
    {
        /// <summary>
        /// Runs the search for the page's current board and rack on the calling thread, which is a
        /// Task.Run thread when called from FindWordsTask. Unless the task was cancelled, it then
        /// sorts the solutions with the page's settings and lets the sort result act on the page. A
        /// cancelled search returns its partial, unsorted list.
        /// </summary>
        public static SolutionsList FindWords(TrainingPage trainingPage, FindWordsTask findWordsTask)
        {
            // The search works on a Board constructed from the page's board, not on the page's own
            // instance.
            Board board = new Board(trainingPage.Board, true);
            HandLetters handLetters = trainingPage.BaseHandLetters;
            // The letters pull is computed before the search, and only the sort uses it.
            List<char> lettersPull = BaseLettersPull.GetLettersPull(board, handLetters);
            // This table is the shared count of hand tiles. Letters are keys, and the key ' '
            // counts blanks.
            Dictionary<char, int> baseHandLettersTable = handLetters.NewHandTable;
            // Diagnostics are skipped in tournament sessions and on test devices. The board is
            // logged as Base64 of the UTF-8 bytes of its text, and the hand in its question-mark
            // form.
            if (!BasePage.IsTournamentSession && !TestTool.IsTestDevice())
            {
                Logger.Log($"FindWords with params :\n" +
                           $"                                Board : {Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(board.ToString()))}\n" +
                           $"                                HandLetters : {handLetters.HandLettersStringQuestionMark}");
            }

            // The search always runs without an early stop and at the ADULT vocabulary level. The
            // page's stored and round vocabulary levels are applied only by SortSolutions below.
            SolutionsList solutionsList = FindBestMoves(
                BasePage.PlatformDependant,
                findWordsTask,
                board,
                baseHandLettersTable,
                trainingPage.StoredGameSettings,
                false,
                trainingPage.StoredOdsNum,
                VocLevel.ADULT);
            if (!findWordsTask.IsCancelled)
            {
                // FindWordsStep becomes false only when the list has iso-tops and no driven-game
                // word is selected. In that case TryUpdateDialog switches the progress dialog to
                // its optimize-top message before the sort runs.
                findWordsTask.FindWordsStep = ComputeFindWordsStep(trainingPage, solutionsList);
                findWordsTask.TryUpdateDialog();
                long time = TimeUtils.CurrentTickTimeMillis();
                SolutionsList.SortSolutionsResult sortSolutionsResult = solutionsList.SortSolutions(
                    trainingPage.CanOptimizeFirstRoundPlaces,
                    trainingPage.LettersPullMode,
                    trainingPage.StoredIsJokerGame,
                    board,
                    handLetters,
                    lettersPull,
                    GetCurrentDrivenGameSelectedWord(trainingPage),
                    trainingPage.StoredOdsNum,
                    trainingPage.StoredVocLevel,
                    trainingPage.RoundVocLevel);
                if (!BasePage.IsTournamentSession && !TestTool.IsTestDevice())
                {
                    Logger.Log($"Words found :\n" +
                               $"                                Board : {Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(board.ToString()))}\n" +
                               $"                                HandLetters : {handLetters.HandLettersStringQuestionMark}\n" +
                               $"                                Best word : {(solutionsList.Empty ? "none" : solutionsList.Get(0).ToDebugString())}");
                }

                // SortSolutions may return null, and then the page gets no follow-up action.
                sortSolutionsResult?.DoAction(trainingPage);
            }

            return solutionsList;
        }

        /// <summary>
        /// Variant with no page and no task, so the search cannot be cancelled. The sort uses
        /// DUPLICATE pull mode, no driven-game word and ADULT for both vocabulary levels. The sort
        /// result is discarded, and only the reordered list is returned.
        /// </summary>
        public static SolutionsList FindWords(Board board, HandLetters handLetters, GameSettings gameSettings, bool isJokerGame, int odsNum)
        {
            List<char> lettersPull = BaseLettersPull.GetLettersPull(board, handLetters);
            Dictionary<char, int> baseHandLettersTable = handLetters.NewHandTable;
            SolutionsList solutionsList = FindBestMoves(BasePage.PlatformDependant, null, board, baseHandLettersTable, gameSettings, false, odsNum, VocLevel.ADULT);
            solutionsList.SortSolutions(true,
                                             LettersPullMode.DUPLICATE,
                                             isJokerGame,
                                             board,
                                             handLetters,
                                             lettersPull,
                                             null,
                                             odsNum,
                                             VocLevel.ADULT,
                                             VocLevel.ADULT);
            return solutionsList;
        }

        private static DrivenGameWord GetCurrentDrivenGameSelectedWord(TrainingPage trainingPage)
        {
            return trainingPage.GetCurrentDrivenGameSelectedWord();
        }

        /// <summary>
        /// True means the plain find-words step: either there are no iso-tops to optimize, or a
        /// driven-game word is already selected.
        /// </summary>
        private static bool ComputeFindWordsStep(TrainingPage trainingPage, SolutionsList solutionsList)
        {
            return !solutionsList.HasIsoTops || GetCurrentDrivenGameSelectedWord(trainingPage) != null;
        }

        /// <summary>
        /// Collects plays for the rack into a new SolutionsList. With breakWhenWordFound the search
        /// stops at the first accepted word. A mustBeBetterThanPoints of -1 accepts any score; any
        /// other value keeps only strictly higher scores. task may be null. handLettersTable is
        /// changed during the search and holds its starting counts again when the method returns
        /// normally.
        /// </summary>
        public static SolutionsList FindBestMoves(PlatformDependant platformDependant, FindWordsTask task, Board board, Dictionary<char, int> handLettersTable, GameSettings gameSettings, bool breakWhenWordFound, int odsNum, VocLevel vocLevel, int mustBeBetterThanPoints = -1)
        {
            SolutionsList solutionsList = new SolutionsList();

            // On an empty board the only anchor is the centre square (7,7), played horizontally.
            // The cross-check dictionary is empty, so every letter is allowed and no orthogonal
            // score is added. The left part may use the full maximum number of letters.
            if (board.IsBoardEmpty(true))
            {
                FindWordsAt(platformDependant,
                            task,
                            solutionsList,
                            new SquareMove(7, 7, Direction.HORIZONTAL),
                            gameSettings.MaxPlayedLettersNumber,
                            board,
                            new Dictionary<int, Dictionary<char, int>>(),
                            handLettersTable,
                            breakWhenWordFound,
                            gameSettings,
                            odsNum,
                            vocLevel,
                            mustBeBetterThanPoints);
            }
            else
            {
                // Turns true as soon as the list holds a solution. It ends both loops only when
                // breakWhenWordFound is set.
                bool empty = false;
                Direction direction = Direction.HORIZONTAL;

                // The first pass scans the 15 rows horizontally; the second scans the 15 columns
                // vertically.
                for (int d = 0; d < 2 && (!breakWhenWordFound || !empty); d++)
                {
                    for (int index = 0; index < 15 && (!breakWhenWordFound || !empty); index++)
                    {
                        int previous = -1;
                        // Anchors come sorted along the line so that previous can bound the left
                        // part of the next anchor.
                        List<int> anchors = board.GetSortedAnchors(index, direction).ToList();
                        // Cross-checks are keyed by position along the line. A missing key means
                        // no constraint, an empty inner dictionary means no letter fits, and each
                        // allowed letter maps to a value that is later passed to
                        // Points.ComputeOrthogScore.
                        Dictionary<int, Dictionary<char, int>> crossChecks = board.GetCrossChecks(index, direction);
                        foreach (int anchor in anchors)
                        {
                            // index is the fixed row for a horizontal line or the fixed column for
                            // a vertical one, and anchor is the position along that line.
                            int lineIndex = direction == Direction.HORIZONTAL ? index : anchor;
                            int colIndex = direction == Direction.VERTICAL ? index : anchor;
                            // The left part may only use squares strictly after the previous
                            // anchor, so the left parts of successive anchors do not overlap.
                            // Example with 7 maximum letters and anchors at 3 and 8: the limits
                            // are min(7, 3-(-1)-1) = 3 and min(7, 8-3-1) = 4.
                            int limit = Math.Min(gameSettings.MaxPlayedLettersNumber, anchor - previous - 1);
                            FindWordsAt(platformDependant,
                                        task,
                                        solutionsList,
                                        new SquareMove(lineIndex, colIndex, direction),
                                        limit,
                                        board,
                                        crossChecks,
                                        handLettersTable,
                                        breakWhenWordFound,
                                        gameSettings,
                                        odsNum,
                                        vocLevel,
                                        mustBeBetterThanPoints);
                            // The list is shared across anchors, so this reflects every solution
                            // found so far, not only the ones from this anchor.
                            empty = !solutionsList.Empty;
                            if (breakWhenWordFound && empty)
                                break;
                            previous = anchor;
                        }
                    }

                    direction = Direction.VERTICAL;
                }
            }

            return solutionsList;
        }

        /// <summary>
        /// Starts the search from one anchor. Tiles lying directly before the anchor form a fixed
        /// prefix, which is looked up in the DAWG and extended to the right. With no such tiles,
        /// left parts of up to limit hand letters are generated from the DAWG root.
        /// </summary>
        private static void FindWordsAt(PlatformDependant platformDependant,
                                        FindWordsTask task,
                                        SolutionsList solutionsList,
                                        SquareMove anchorSquare,
                                        int limit,
                                        Board board,
                                        Dictionary<int, Dictionary<char, int>> crossChecks,
                                        Dictionary<char, int> handLetters,
                                        bool breakWhenWordFound,
                                        GameSettings gameSettings,
                                        int odsNum,
                                        VocLevel vocLevel,
                                        int mustBeBetterThanPoints)
        {
            if (IsTaskOk(task) && AnchorSquareWorthAnalyze(anchorSquare, crossChecks, handLetters))
            {
                string word = "";
                // Walks backwards from the square before the anchor while squares hold tiles,
                // prepending each letter to word.
                SquareMove square = anchorSquare.PreviousSquare;
                int multiplier = 1;
                int points = 0;
                List<int> newJokerIndices = new List<int>();
                List<int> partialWordIndices = new List<int>();
                while (square.IsValid && !board.IsFree(square))
                {
                    BoardLetter boardLetter = board.GetBoardLetter(square.LineIndex, square.ColIndex);
                    // Board tiles score their plain letter points with no square bonus, and a
                    // joker tile scores nothing.
                    if (!boardLetter.IsJoker)
                        points += Points.GetLetterPoints(boardLetter.Letter);
                    else
                        newJokerIndices.Add(word.Length);
                    // Indices are recorded before prepending, so they count from the right end of
                    // the prefix.
                    partialWordIndices.Add(word.Length);
                    word = boardLetter.Letter + word;
                    square = square.PreviousSquare;
                }

                // Converts right-based indices to left-based positions, and iterating backwards
                // keeps them ascending. Example: prefix AB is read as B, then A, giving right
                // indices [0,1] and left positions [0,1]; a joker on B (right index 0) becomes
                // 2-0-1 = 1.
                List<int> newInversedJokerIndices = new List<int>();
                for (int i = newJokerIndices.Count - 1; i >= 0; i--)
                    newInversedJokerIndices.Add(word.Length - newJokerIndices[i] - 1);
                List<int> newInversedPartialWordsIndices = new List<int>();
                for (int i = partialWordIndices.Count - 1; i >= 0; i--)
                {
                    newInversedPartialWordsIndices.Add(word.Length - partialWordIndices[i] - 1);
                }


                // No tiles precede the anchor, so the word may begin with hand letters placed
                // before it.
                if (word.Length == 0)
                {

                    SearchForLeftPart(platformDependant,
                                      task,
                                      "",
                                      WordsList.GetDawgRoot(odsNum),
                                      limit,
                                      anchorSquare,
                                      crossChecks,
                                      points,
                                      multiplier,
                                      newInversedJokerIndices,
                                      0,
                                      newInversedPartialWordsIndices,
                                      solutionsList,
                                      board,
                                      handLetters,
                                      breakWhenWordFound,
                                      gameSettings,
                                      odsNum,
                                      vocLevel,
                                      mustBeBetterThanPoints);
                }
                else
                {
                    // A prefix with no path in the DAWG (node -1) cannot begin any word, so this
                    // anchor yields nothing. Otherwise the right part starts at the anchor with
                    // the prefix's points, word multiplier 1 and no hand tiles used.
                    int nodeForWord = WordsList.GetNodeForWord(word, odsNum);
                    if (nodeForWord != -1)
                    {
                        SearchForRightPart(platformDependant,
                                           task,
                                           word,
                                           nodeForWord,
                                           anchorSquare,
                                           crossChecks,
                                           solutionsList,
                                           0,
                                           points,
                                           multiplier,
                                           newInversedJokerIndices,
                                           0,
                                           newInversedPartialWordsIndices,
                                           true,
                                           board,
                                           handLetters,
                                           breakWhenWordFound,
                                           gameSettings,
                                           odsNum,
                                           vocLevel,
                                           mustBeBetterThanPoints);
                    }
                }
            }
        }

        /// <summary>
        /// A null task means the search cannot be cancelled.
        /// </summary>
        private static bool IsTaskOk(FindWordsTask task)
        {
            return task == null || !task.IsCancelled;
        }

        /// <summary>
        /// Cheap filter applied before searching from an anchor. An anchor with no cross-check
        /// entry is always searched. An empty cross-check means no letter can go there. Without a
        /// blank, at least one allowed letter must be in the hand. With a blank the anchor is kept,
        /// since the blank can stand for any letter.
        /// </summary>
        private static bool AnchorSquareWorthAnalyze(SquareMove anchorSquare, Dictionary<int, Dictionary<char, int>> crossChecks, Dictionary<char, int> handLetters)
        {
            Dictionary<char, int> crossCheck = crossChecks.ContainsKey(anchorSquare.IndexInRowOrCol) ? crossChecks[anchorSquare.IndexInRowOrCol] : null;
            if (crossCheck != null)
            {
                if (crossCheck.Count == 0)
                    return false;

                if (GetContainedCharsNumber(handLetters, ' ') == 0)
                {
                    foreach (char letter in crossCheck.Keys)
                    {
                        if (DoesHandContainsChar(handLetters, letter))
                            return true;
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// partialWord holds the hand letters placed before square, which is the anchor, and node
        /// is the DAWG node reached by them. Each call first tries the current left part as the
        /// start of a word by calling SearchForRightPart from the anchor. Then, while limit allows,
        /// it appends one more hand tile for each DAWG child and recurses through
        /// EndSearchForLeftPart.
        /// </summary>
        private static void SearchForLeftPart(
                                              PlatformDependant platformDependant,
                                              FindWordsTask task,
                                              string partialWord,
                                              int node,
                                              int limit,
                                              SquareMove square,
                                              Dictionary<int, Dictionary<char, int>> crossChecks,
                                              int currentLettersPoints,
                                              int wordMultiplier,
                                              List<int> jokerIndices,
                                              int usedLettersFromHand,
                                              List<int> lettersOnBoardYetIndices,
                                              SolutionsList solutionsList,
                                              Board board,
                                              Dictionary<char, int> handLetters,
                                              bool breakWhenWordFound,
                                              GameSettings gameSettings,
                                              int odsNum,
                                              VocLevel vocLevel,
                                              int mustBeBetterThanPoints)
        {
            if (IsTaskOk(task))
            {
                // Scores are recomputed on every call from the untouched currentLettersPoints and
                // wordMultiplier, because appending a letter shifts the whole left part one square
                // to the left and changes each letter's bonus square. Example with the anchor at
                // column 7: CA occupies columns 5 and 6, and appending T moves the part to columns
                // 4, 5 and 6.
                int currentWordMultiplier = wordMultiplier;
                int baseLettersPoints = currentLettersPoints;
                bool work = true;
                if (partialWord.Length > 0)
                {
                    // secondSquare is the first square of the left part. If it falls off the
                    // board, this left part does not fit, and neither would any longer one, so
                    // both the right search and further extension are skipped.
                    SquareMove secondSquare = new SquareMove(square, -partialWord.Length);
                    if (secondSquare.IsValid)
                    {
                        for (int index = 0; index < partialWord.Length; index++)
                        {
                            currentWordMultiplier *= Points.GetBonusWordMultiplierAt(secondSquare);
                            // Letters at joker positions score nothing. The others score with the
                            // letter bonus of their square.
                            if (!jokerIndices.Contains(index))
                                baseLettersPoints += Points.GetLetterPoints(partialWord[index], secondSquare);
                            secondSquare.GoNext();
                        }
                    }
                    else
                        work = false;
                }

                if (work)
                {
                    // Passing isAnchorSquare true prevents a word from ending before it covers the
                    // anchor.
                    SearchForRightPart(platformDependant,
                                       task,
                                       partialWord,
                                       node,
                                       square,
                                       crossChecks,
                                       solutionsList,
                                       0,
                                       baseLettersPoints,
                                       currentWordMultiplier,
                                       jokerIndices,
                                       usedLettersFromHand,
                                       lettersOnBoardYetIndices,
                                       true,
                                       board,
                                       handLetters,
                                       breakWhenWordFound,
                                       gameSettings,
                                       odsNum,
                                       vocLevel,
                                       mustBeBetterThanPoints);

                    if (breakWhenWordFound && !solutionsList.Empty)
                        return;

                    // limit counts how many more hand tiles may go before the anchor. Each
                    // EndSearchForLeftPart call lowers it by one.
                    if (limit > 0)
                    {
                        for (int childIndex = WordsList.GetChildrenNumber(node, odsNum), index = 0;
                            index < childIndex;
                            index++)
                        {
                            int child = WordsList.GetChildAt(node, index, odsNum);
                            char letter = WordsList.GetChar(child);
                            bool sameLetter = DoesHandContainsChar(handLetters, letter);
                            // Each DAWG child letter is tried once with a real tile if the hand
                            // holds it, and again with a blank if one is available. The two tries
                            // give separate solutions that differ in their joker positions.
                            if (sameLetter || DoesHandContainsChar(handLetters, ' '))
                            {
                                // The joker list is copied for each child, so the index added for
                                // the blank does not reach sibling letters.
                                List<int> newJokerIndices = new List<int>(jokerIndices);
                                if (sameLetter)
                                {
                                    EndSearchForLeftPart(platformDependant,
                                                         task,
                                                         letter,
                                                         letter,
                                                         child,
                                                         partialWord,
                                                         limit,
                                                         square,
                                                         crossChecks,
                                                         currentLettersPoints,
                                                         wordMultiplier,
                                                         newJokerIndices,
                                                         usedLettersFromHand,
                                                         lettersOnBoardYetIndices,
                                                         solutionsList,
                                                         board,
                                                         handLetters,
                                                         breakWhenWordFound,
                                                         gameSettings,
                                                         odsNum,
                                                         vocLevel,
                                                         mustBeBetterThanPoints);
                                }


                                if (breakWhenWordFound && !solutionsList.Empty)
                                    return;

                                if (DoesHandContainsChar(handLetters, ' '))
                                {
                                    // Marks the new letter's position in the left part as a joker,
                                    // so it scores nothing when the left part is rescored.
                                    newJokerIndices.Add(partialWord.Length);
                                    EndSearchForLeftPart(platformDependant,
                                                         task,
                                                         ' ',
                                                         letter,
                                                         child,
                                                         partialWord,
                                                         limit,
                                                         square,
                                                         crossChecks,
                                                         currentLettersPoints,
                                                         wordMultiplier,
                                                         newJokerIndices,
                                                         usedLettersFromHand,
                                                         lettersOnBoardYetIndices,
                                                         solutionsList,
                                                         board,
                                                         handLetters,
                                                         breakWhenWordFound,
                                                         gameSettings,
                                                         odsNum,
                                                         vocLevel,
                                                         mustBeBetterThanPoints);
                                }

                                if (breakWhenWordFound && !solutionsList.Empty)
                                    return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes one tile out of the hand (handChar is the letter itself, or ' ' for a blank) and
        /// appends character to the left part. It then recurses with one less letter allowed and
        /// one more hand tile used, and finally puts the tile back. The decrement and increment
        /// must stay paired around the recursion, because handLetters is the single table shared by
        /// the whole search.
        /// </summary>
        private static void EndSearchForLeftPart(
                                                 PlatformDependant platformDependant,
                                                 FindWordsTask task,
                                                 char handChar,
                                                 char character,
                                                 int child,
                                                 string partialWord,
                                                 int limit,
                                                 SquareMove square,
                                                 Dictionary<int, Dictionary<char, int>> crossChecks,
                                                 int currentLettersPoints,
                                                 int wordMultiplier,
                                                 List<int> newJokerIndices,
                                                 int usedLettersFromHand,
                                                 List<int> lettersOnBoardYetIndices,
                                                 SolutionsList solutionsList,
                                                 Board board,
                                                 Dictionary<char, int> handLetters,
                                                 bool breakWhenWordFound,
                                                 GameSettings gameSettings,
                                                 int odsNum,
                                                 VocLevel vocLevel,
                                                 int mustBeBetterThanPoints)
        {
            if (IsTaskOk(task))
            {
                UpdateHandLettersTable(handLetters, handChar, -1);
                SearchForLeftPart(platformDependant,
                                  task,
                                  partialWord + character,
                                  child, limit - 1,
                                  square,
                                  crossChecks,
                                  currentLettersPoints,
                                  wordMultiplier,
                                  newJokerIndices,
                                  usedLettersFromHand + 1,
                                  lettersOnBoardYetIndices,
                                  solutionsList,
                                  board,
                                  handLetters,
                                  breakWhenWordFound,
                                  gameSettings,
                                  odsNum,
                                  vocLevel,
                                  mustBeBetterThanPoints);
                UpdateHandLettersTable(handLetters, handChar, 1);
            }
        }

        /// <summary>
        /// Extends partialWord rightward from square. On an empty square or past the board edge, it
        /// first checks whether the word so far can be recorded, then tries each DAWG child with a
        /// hand tile or blank, subject to that square's cross-check. On an occupied square, the
        /// board letter must be the next DAWG letter, and no hand tile is used. orthogScore
        /// accumulates the scores of perpendicular words; currentLettersPoints and wordMultiplier
        /// accumulate the main word's score.
        /// </summary>
        private static void SearchForRightPart(PlatformDependant platformDependant,
                                               FindWordsTask task,
                                               string partialWord,
                                               int node,
                                               SquareMove square,
                                               Dictionary<int, Dictionary<char, int>> crossChecks,
                                               SolutionsList solutionsList,
                                               int orthogScore,
                                               int currentLettersPoints,
                                               int wordMultiplier,
                                               List<int> jokerIndices,
                                               int usedLettersFromHand,
                                               List<int> lettersOnBoardYetIndices,
                                               bool isAnchorSquare,
                                               Board board,
                                               Dictionary<char, int> handLetters,
                                               bool breakWhenWordFound,
                                               GameSettings gameSettings,
                                               int odsNum,
                                               VocLevel vocLevel,
                                               int mustBeBetterThanPoints)
        {
            // usedLettersFromHand may equal MaxPlayedLettersNumber and the word can still be
            // recorded, but extending it below requires a lower count.
            if (IsTaskOk(task) && usedLettersFromHand <= gameSettings.MaxPlayedLettersNumber)
            {
                // An empty square or the board edge ends the run of contiguous tiles, so the word
                // may end here.
                if (!square.IsValid || board.IsFree(square))
                {
                    // A word is recorded only if its node ends a word, it extends past the anchor
                    // square, and YoungVoc accepts it at vocLevel.
                    if (WordsList.IsTerminal(node) && !isAnchorSquare && YoungVoc.IsIncludedInWordLevel(partialWord, vocLevel))
                    {
                        // Levels up to T4YEARS add two limits. The word may not use two separate
                        // groups of board tiles, and at most two new tiles may touch perpendicular
                        // neighbours.
                        if (vocLevel > VocLevel.T4YEARS || !IsDoubleOrMoreSupport(lettersOnBoardYetIndices))
                        {
                            // square lies just past the word's end, so stepping back by the word's
                            // length gives its first square.
                            SquareMove firstSquare = new SquareMove(square, -partialWord.Length);
                            if (vocLevel > VocLevel.T4YEARS || !FormMoreThanTwoOrthogonallyWords(board, firstSquare, partialWord.Length))
                            {
                                // Score = perpendicular words + main-word letter sum × word
                                // multiplier + the bonus for the number of hand tiles played.
                                // Example: letters 8, one double-word square (multiplier 2),
                                // orthogonal 5 and no bonus for that count give 5 + 8×2 = 21.
                                int points = orthogScore + currentLettersPoints * wordMultiplier + PointTools.GetScrabbleBonus(gameSettings.ScrabbleBonusValues, usedLettersFromHand);

                                if (mustBeBetterThanPoints == -1 || points > mustBeBetterThanPoints)
                                {
                                    // Both index lists are copied, because the search keeps
                                    // reusing them after this word is stored.
                                    NewWord newWord = new NewWord(partialWord, firstSquare, points, new List<int>(jokerIndices), usedLettersFromHand, new List<int>(lettersOnBoardYetIndices));

                                    solutionsList.Add(newWord, 0);

                                    // With breakWhenWordFound the first accepted word ends this
                                    // branch, and every caller stops once the list is non-empty.
                                    if (breakWhenWordFound)
                                        return;
                                }
                            }
                        }
                    }

                    // Another tile may go here only if the hand-tile count is below the maximum
                    // and the square is on the board.
                    if (usedLettersFromHand < gameSettings.MaxPlayedLettersNumber && square.IsValid)
                    {
                        for (int childIndex = WordsList.GetChildrenNumber(node, odsNum), index = 0;
                            index < childIndex;
                            index++)
                        {
                            int child = WordsList.GetChildAt(node, index, odsNum);
                            char letter = WordsList.GetChar(child);
                            bool sameLetter = DoesHandContainsChar(handLetters, letter);
                            if (sameLetter || DoesHandContainsChar(handLetters, ' '))
                            {
                                // baseOrthogScore is -2 when the square has no cross-check, so no
                                // perpendicular word is scored. It is -1 when the letter is not
                                // allowed there, and the branch is skipped. Otherwise it is the
                                // cross-check's value for that letter.
                                Dictionary<char, int> crossCheck = crossChecks.ContainsKey(square.IndexInRowOrCol) ? crossChecks[square.IndexInRowOrCol] : null;
                                int baseOrthogScore = crossCheck == null ? -2 : crossCheck.ContainsKey(letter) ? crossCheck[letter] : -1;
                                if (baseOrthogScore != -1)
                                {
                                    if (sameLetter)
                                    {
                                        // The real-tile branch and the blank branch each get their
                                        // own copy, so they both start from the same joker list.
                                        List<int> newJokerIndices = new List<int>(jokerIndices);
                                        EndSearchForRightPart(platformDependant,
                                                              task,
                                                              letter,
                                                              letter,
                                                              child,
                                                              baseOrthogScore,
                                                              partialWord,
                                                              square,
                                                              crossChecks,
                                                              solutionsList,
                                                              orthogScore,
                                                              currentLettersPoints,
                                                              wordMultiplier,
                                                              newJokerIndices,
                                                              usedLettersFromHand,
                                                              lettersOnBoardYetIndices,
                                                              board,
                                                              handLetters,
                                                              breakWhenWordFound,
                                                              gameSettings,
                                                              odsNum,
                                                              vocLevel,
                                                              mustBeBetterThanPoints);
                                        if (breakWhenWordFound && !solutionsList.Empty)
                                            return;
                                    }


                                    if (DoesHandContainsChar(handLetters, ' '))
                                    {
                                        List<int> newJokerIndices = new List<int>(jokerIndices);
                                        newJokerIndices.Add(partialWord.Length);

                                        EndSearchForRightPart(platformDependant,
                                                              task,
                                                              ' ',
                                                              letter,
                                                              child,
                                                              baseOrthogScore,
                                                              partialWord,
                                                              square,
                                                              crossChecks,
                                                              solutionsList,
                                                              orthogScore,
                                                              currentLettersPoints,
                                                              wordMultiplier,
                                                              newJokerIndices,
                                                              usedLettersFromHand,
                                                              lettersOnBoardYetIndices,
                                                              board,
                                                              handLetters,
                                                              breakWhenWordFound,
                                                              gameSettings,
                                                              odsNum,
                                                              vocLevel,
                                                              mustBeBetterThanPoints);
                                        if (breakWhenWordFound && !solutionsList.Empty)
                                            return;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Occupied square: only the DAWG child equal to the board letter can continue
                    // the word. The tile adds its plain points, or none for a joker, with no
                    // square bonus, and the word multiplier is unchanged.
                    BoardLetter boardLetter = board.GetBoardLetter(square);
                    for (int childIndex = WordsList.GetChildrenNumber(node, odsNum), index = 0;
                        index < childIndex;
                        index++)
                    {
                        int child = WordsList.GetChildAt(node, index, odsNum);
                        char letter = WordsList.GetChar(child);
                        if (boardLetter.Letter == letter)
                        {
                            int newCurrentPoints = currentLettersPoints + (boardLetter.IsJoker ? 0 : Points.GetLetterPoints(letter));
                            if (boardLetter.IsJoker)
                                jokerIndices.Add(partialWord.Length);
                            // The position of this board tile is added to a fresh list, which
                            // IsDoubleOrMoreSupport later reads in ascending order.
                            List<int> newLettersOnBoardYetIndices = new List<int>(lettersOnBoardYetIndices) { partialWord.Length };

                            // isAnchorSquare is passed as false here, so the word may end at the
                            // next empty square.
                            SearchForRightPart(platformDependant,
                                               task,
                                               partialWord + letter,
                                               child,
                                               new SquareMove(square).GoNext(),
                                               crossChecks,
                                               solutionsList,
                                               orthogScore,
                                               newCurrentPoints,
                                               wordMultiplier,
                                               jokerIndices,
                                               usedLettersFromHand,
                                               newLettersOnBoardYetIndices,
                                               false,
                                               board,
                                               handLetters,
                                               breakWhenWordFound,
                                               gameSettings,
                                               odsNum,
                                               vocLevel,
                                               mustBeBetterThanPoints);
                            if (breakWhenWordFound && !solutionsList.Empty)
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the squares along the word that are still empty, where hand tiles would go, and
        /// that have a tile directly before or after them in the perpendicular direction. It
        /// returns true once the count reaches three. Squares already holding tiles are never
        /// counted. Example: new tiles touching perpendicular neighbours at three squares give
        /// true; at two squares they give false.
        /// </summary>
        private static bool FormMoreThanTwoOrthogonallyWords(Board board, SquareMove startSquare, int length)
        {
            int count = 0;
            SquareMove nextSquare = new SquareMove(startSquare);
            for (int i = 0; i < length; i++)
            {
                if (board.IsFree(nextSquare))
                {
                    SquareMove orthogonalSquare = nextSquare.OrthogonalSquare;
                    SquareMove squareBefore = orthogonalSquare.PreviousSquare;
                    SquareMove squareAfter = orthogonalSquare.NextSquare;
                    if ((squareBefore.IsValid && !board.IsFree(squareBefore)) || (squareAfter.IsValid && !board.IsFree(squareAfter)))
                    {
                        count++;
                        if (count > 2)
                            return true;
                    }
                }

                nextSquare.GoNext();
            }

            return false;
        }

        /// <summary>
        /// The positions are ascending word indices of tiles already on the board. Returns true
        /// when two consecutive positions are not adjacent, meaning the word uses at least two
        /// separate groups of board tiles. Example: [0,1,4] gives true because 4 &gt; 1+1, while
        /// [2,3] or a single position gives false.
        /// </summary>
        private static bool IsDoubleOrMoreSupport(IReadOnlyCollection<int> lettersOnBoardYetIndices)
        {
            if (lettersOnBoardYetIndices.Count > 1)
            {
                int previous = -1;
                foreach (int current in lettersOnBoardYetIndices)
                {
                    if (previous != -1 && current > previous + 1)
                    {
                        return true;
                    }

                    previous = current;
                }
            }

            return false;
        }

        /// <summary>
        /// A missing key counts as zero, so a letter absent from the table is simply not in the
        /// hand.
        /// </summary>
        private static int GetContainedCharsNumber(Dictionary<char, int> handLetters, char character)
        {
            if (!handLetters.ContainsKey(character))
                return 0;
            return handLetters[character];
        }

        private static bool DoesHandContainsChar(Dictionary<char, int> handLetters, char character)
        {
            return GetContainedCharsNumber(handLetters, character) > 0;
        }

        /// <summary>
        /// Places one hand tile on square as character. It multiplies in the square's word bonus
        /// and adds the tile's points with the square's letter bonus, looked up by handChar, so a
        /// blank is looked up as ' '. Unless baseOrthogScore is -2, it also adds the perpendicular
        /// word score from Points.ComputeOrthogScore. It then recurses one square further with one
        /// more hand tile used, and returns the tile to the hand afterwards.
        /// </summary>
        private static void EndSearchForRightPart(PlatformDependant platformDependant,
                                                  FindWordsTask task,
                                                  char handChar,
                                                  char character,
                                                  int child,
                                                  int baseOrthogScore,
                                                  string partialWord,
                                                  SquareMove square,
                                                  Dictionary<int, Dictionary<char, int>> crossChecks,
                                                  SolutionsList solutionsList,
                                                  int orthogScore,
                                                  int currentLettersPoints,
                                                  int wordMultiplier,
                                                  List<int> newJokerIndices,
                                                  int usedLettersFromHand,
                                                  List<int> lettersOnBoardYetIndices,
                                                  Board board,
                                                  Dictionary<char, int> handLetters,
                                                  bool breakWhenWordFound,
                                                  GameSettings gameSettings,
                                                  int odsNum,
                                                  VocLevel vocLevel,
                                                  int mustBeBetterThanPoints)
        {
            if (IsTaskOk(task))
            {
                UpdateHandLettersTable(handLetters, handChar, -1);
                int newWordMultiplier = wordMultiplier * Points.GetBonusWordMultiplierAt(square);
                int newCurrentLettersPoints = currentLettersPoints + Points.GetLetterPoints(handChar, square);
                int newOrthogScore = orthogScore + (baseOrthogScore == -2 ? 0 : Points.ComputeOrthogScore(handChar, square, baseOrthogScore));
                SearchForRightPart(platformDependant,
                                   task,
                                   partialWord + character,
                                   child,
                                   new SquareMove(square).GoNext(),
                                   crossChecks,
                                   solutionsList,
                                   newOrthogScore,
                                   newCurrentLettersPoints,
                                   newWordMultiplier,
                                   newJokerIndices,
                                   usedLettersFromHand + 1,
                                   lettersOnBoardYetIndices,
                                   false,
                                   board,
                                   handLetters,
                                   breakWhenWordFound,
                                   gameSettings,
                                   odsNum,
                                   vocLevel,
                                   mustBeBetterThanPoints);
                UpdateHandLettersTable(handLetters, handChar, 1);
            }
        }

        /// <summary>
        /// Adds offset to the count for handLetter, creating the entry with offset as its value
        /// when it is missing. Callers subtract only after finding the count positive, and always
        /// add the same amount back.
        /// </summary>
        private static void UpdateHandLettersTable(IDictionary<char, int> handLettersTable, char handLetter, int offset)
        {
            if (handLettersTable.ContainsKey(handLetter))
            {
                handLettersTable[handLetter] += offset;
            }
            else
            {
                handLettersTable.Add(handLetter, offset);
            }
        }
    }
}

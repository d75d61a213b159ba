/*
 * Scores words placed on the board and checks that they are legally anchored. ComputeScore moves
 * back to the word's real start with GetWordRealStartSquare, then hands off to BuildCustomWord.
 * BuildCustomWord walks the run of letters and sums their points. Letters newly placed from hand
 * also get word multipliers and the score of their crossing word from ComputeOrthogonalPoints. Any
 * word missing from WordsList is added to the caller's list. ComputePotentialWordScore reuses that
 * path on a new Board with temporary letters cleared, while BuildOrthogWords builds crossing words
 * as text only, without scoring.
 */
using TalreLia.board;
using TalreLia.dawg;
using TalreLia.game;
using TalreLia.utils;
using System.Collections.Generic;

namespace TalreLia.tools;

public static class PointTools
{
    /// <summary>
    /// True when the square holds a user-added letter that the cross checks mark as an anchor;
    /// IsWordAnchoredToOther stops its walk on such a square.
    /// </summary>
    private static bool IsUserAddedOnAnchor(Board board, SquareMove square) => board.GetBoardLetter(square).IsUserAdded && board.CrossChecks.IsAnchor(square);

    public static bool IsOneLetterLengthWord(Board board, SquareMove squareMove)
    {
        // The do-while counts the start square before testing anything, then stops at the first
        // empty or off-board square, so a lone letter with empty neighbours gives len 1 and
        // returns true.
        SquareMove squareMoveIter = board.GetWordRealStartSquare(squareMove);
        int len = 0;
        do
        {
            len++;
            squareMoveIter.GoNext();
        }
        while (squareMoveIter.IsValid && !board.GetBoardLetter(squareMoveIter).IsEmpty);

        return len == 1;
    }

    public static NewWord ComputeScore(Board board, SquareMove squareMove,
        List<string> notExistingWords, GameSettings gameSettings, int odsNum)
    {
        SquareMove squareMoveIter = board.GetWordRealStartSquare(squareMove);
        return BuildCustomWord(board, squareMoveIter, notExistingWords, gameSettings, odsNum);
    }

    /// <summary>
    /// Scores a word without reading the board, treating every letter as played from hand. Each
    /// letter adds its points at its square, and word multipliers compound: two squares returning 2
    /// and 3 give wordMultiplier 6.
    /// </summary>
    public static int ComputeFirstWordRoundPoints(string word,
        List<int> jokerIndices, SquareMove startSquare, GameSettings gameSettings)
    {
        SquareMove currentSquare = new(startSquare);
        int wordMultiplier = 1;
        int lettersSum = 0;

        for (int i = 0; i < word.Length; i++)
        {
            char letter = word[i];
            // A joker letter is always worth 0 points
            if (!jokerIndices.Contains(i))
                lettersSum += Points.GetLetterPoints(letter, currentSquare);

            wordMultiplier *= Points.GetBonusWordMultiplierAt(currentSquare);

            currentSquare.GoNext();
        }

        int usedLettersFromHand = word.Length;
        // Here the hand count is the whole word length; above MaxPlayedLettersNumber the score is
        // 0 rather than a partial value.
        int wordRoundPoints = usedLettersFromHand <= gameSettings.MaxPlayedLettersNumber ?
            lettersSum * wordMultiplier + GetScrabbleBonus(gameSettings.ScrabbleBonusValues, usedLettersFromHand) : 0;

        return wordRoundPoints;
    }

    /// <summary>
    /// On an empty board the word must cross the center square; otherwise it must reach a
    /// user-added letter on an anchor.
    /// </summary>
    public static bool IsWordCorrectlyAnchored(Board board, SquareMove startSquare)
        => board.IsBoardEmpty(false) ? IsWordPassingByCenter(board, startSquare) : IsWordAnchoredToOther(board, startSquare);

    private static bool IsWordPassingByCenter(Board board, SquareMove startSquare)
    {
        // Because of the do-while, the start square is tested for the center even if it is empty
        // on the board.
        var squareMove = new SquareMove(startSquare);

        // Check if the word passes through the center
        do
        {
            if (squareMove.IsBoardCenter)
                return true;

            squareMove.GoNext();
        }
        while (squareMove.IsValid && !board.GetBoardLetter(squareMove).IsEmpty);

        return false;
    }

    private static bool IsWordAnchoredToOther(Board board, SquareMove startSquare)
    {
        // Returns true only if the walk stopped on a non-empty square, which can only be a
        // user-added letter on an anchor; running into an empty square or the edge gives false.
        var squareMove = new SquareMove(startSquare);

        // Check if the word is an extension of an existing word
        while (squareMove.IsValid && !board.GetBoardLetter(squareMove).IsEmpty
            && !IsUserAddedOnAnchor(board, squareMove))
            squareMove.GoNext();

        return squareMove.IsValid && !board.GetBoardLetter(squareMove).IsEmpty;
    }

    private static NewWord BuildCustomWord(Board board, SquareMove startSquare,
        List<string> notExistingWords, GameSettings gameSettings, int odsNum)
    {
        var squareMove = new SquareMove(startSquare);

        string word = "";
        List<int> jokerIndices = [];
        int wordMultiplier = 1;
        int lettersSum = 0;
        int orthogSum = 0;
        int usedLettersFromHand = 0;
        List<int> otherUserLettersIndices = [];
        int currCharIdx = 0;

        do
        {
            BoardLetter boardLetter = board.GetBoardLetter(squareMove);
            char letter = boardLetter.Letter;
            // A letter stored as a space is shown as '?' in the word text.
            word += letter == ' ' ? '?' : letter;
            if (boardLetter.IsJoker)
                jokerIndices.Add(currCharIdx);

            // Letters placed by the user outside the selected word count as played from hand. They
            // get square bonuses and word multipliers, and their crossing word is scored. Every
            // other letter uses the square-free points overload and has its index recorded in
            // otherUserLettersIndices.
            if (boardLetter.IsUserAdded && !boardLetter.IsFromSelectedWord)
            {
                usedLettersFromHand++;
                // A joker letter is always worth 0 points
                if (!boardLetter.IsJoker)
                    lettersSum += Points.GetLetterPoints(letter, squareMove);

                wordMultiplier *= Points.GetBonusWordMultiplierAt(squareMove);

                orthogSum += ComputeOrthogonalPoints(board, squareMove, notExistingWords, odsNum);
            }
            else
            {
                otherUserLettersIndices.Add(currCharIdx);

                // A joker letter is always worth 0 points
                if (!boardLetter.IsJoker)
                    lettersSum += Points.GetLetterPoints(boardLetter.Letter);
            }

            currCharIdx++;
            squareMove.GoNext();
        }
        while (squareMove.IsValid && !board.GetBoardLetter(squareMove).IsEmpty);

        // Insert(0, …) puts the main word ahead of the crossing words that ComputeOrthogonalPoints
        // appended during the walk.
        if (!WordsList.DoesWordExist(word, odsNum))
            notExistingWords.Insert(0, word);

        // Crossing points are added after multiplying, so the main word's multiplier never applies
        // to them: letters 10, multiplier 2, crossings 5 and no bonus give 25.
        int wordPoints = usedLettersFromHand <= gameSettings.MaxPlayedLettersNumber ?
            lettersSum * wordMultiplier + orthogSum + GetScrabbleBonus(gameSettings.ScrabbleBonusValues, usedLettersFromHand) : 0;

        return new NewWord(word, new SquareMove(startSquare)
            , wordPoints, jokerIndices, usedLettersFromHand, otherUserLettersIndices);
    }

    /// <summary>
    /// Lazily yields the crossing word at each letter of baseWord that has more than one letter,
    /// using the base word's own letter at the crossing square. It stops at the end of the word or
    /// at the board edge.
    /// </summary>
    public static IEnumerable<string> BuildOrthogWords(Board board, NewWord baseWord)
    {
        SquareMove currentSquare = new(baseWord.StartingSquare);
        int charIndex = 0;

        do
        {
            string? orthogWord = ComputeOrthogonalWord(board, currentSquare, baseWord.Word[charIndex]);

            if (orthogWord is not null)
                yield return orthogWord;

            currentSquare.GoNext();

            charIndex++;
        } while (currentSquare.IsValid && charIndex < baseWord.Word.Length);
    }

    public static int ComputePotentialWordScore(Board board, string word, List<int> jokerIndices,
        SquareMove startSquare, GameSettings gameSettings, int odsNum)
    {
        // The letters are placed on a new Board built from the given one rather than on the given
        // board itself.
        var fakeBoard = new Board(board);
        // Test and just used letters are not considered
        fakeBoard.CleanTemporaryLetters();

        SquareMove squareMove = new(startSquare);
        for (int i = 0; i < word.Length; i++)
        {
            fakeBoard.AddUserLetter(word[i], jokerIndices.Contains(i), squareMove);
            squareMove.GoNext();
        }

        // An empty list is passed, so unknown words found while scoring are dropped and only the
        // points are returned.
        var newWord = BuildCustomWord(fakeBoard, startSquare, [], gameSettings, odsNum);
        return newWord.Points;
    }

    /// <summary>
    /// Scores the crossing line through the square from its real start. Only letters from hand
    /// contribute multipliers, and, unlike the main word, space letters are kept as they are.
    /// </summary>
    private static int ComputeOrthogonalPoints(Board board, SquareMove square, ICollection<string> notExistingWords, int odsNum)
    {
        var squareMove = board.GetWordRealStartSquare(square.OrthogonalSquare);

        string word = "";
        int orthogMult = 1;
        int orthogSum = 0;
        do
        {
            BoardLetter boardLetter = board.GetBoardLetter(squareMove);
            char letter = boardLetter.Letter;
            word += letter;

            if (boardLetter.IsUserAdded && !boardLetter.IsFromSelectedWord)
            {
                // A joker letter is always worth 0 points
                if (!boardLetter.IsJoker)
                    orthogSum += Points.GetLetterPoints(letter, squareMove);

                orthogMult *= Points.GetBonusWordMultiplierAt(squareMove);
            }
            else
            {
                // A joker letter is always worth 0 points
                if (!boardLetter.IsJoker)
                    orthogSum += Points.GetLetterPoints(boardLetter.Letter);
            }

            squareMove.GoNext();
        }
        while (squareMove.IsValid && !board.GetBoardLetter(squareMove).IsEmpty);

        // Don't care about one letter words
        if (word.Length == 1) return 0;

        if (!WordsList.DoesWordExist(word, odsNum))
            notExistingWords.Add(word);

        return orthogSum * orthogMult;
    }

    private static string? ComputeOrthogonalWord(Board board, SquareMove square, char baseLetter)
    {
        // The crossing square may still be empty on the board, so its letter comes from baseLetter
        // instead.
        var orthogSquareMove = square.OrthogonalSquare;
        var squareMove = board.GetWordRealStartSquare(orthogSquareMove);

        string word = "";

        do
        {
            if (squareMove.Equals(orthogSquareMove))
            {
                word += baseLetter;
            }
            else
            {
                BoardLetter boardLetter = board.GetBoardLetter(squareMove);
                char letter = boardLetter.Letter;
                word += letter;
            }

            squareMove.GoNext();
        }
        while (squareMove.IsValid && (squareMove.IndexInRowOrCol <= orthogSquareMove.IndexInRowOrCol || !board.GetBoardLetter(squareMove).IsEmpty));

        // Don't care about one letter words
        if (word.Length == 1) return null;

        return word;
    }

    /// <summary>
    /// The bonus applies only when one is defined and enabled for that count of hand letters;
    /// otherwise it is 0.
    /// </summary>
    public static int GetScrabbleBonus(ScrabbleBonusValues scrabbleBonusValues, int usedLettersFromHand)
        => scrabbleBonusValues.DoesBonusExist(usedLettersFromHand) && scrabbleBonusValues.IsBonusEnabled(usedLettersFromHand) ?
            scrabbleBonusValues.GetBonus(usedLettersFromHand) : 0;
}

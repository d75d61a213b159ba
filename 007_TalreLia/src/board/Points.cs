namespace TalreLia.board;

/// <summary>
/// Letter values and bonus squares of the standard French board. Jokers (' ' or '?') are worth 0.
/// </summary>
public static class Points
{
    public enum BoardCaseBonus { NONE, DOUBLE_LETTER, TRIPLE_LETTER, DOUBLE_WORD, TRIPLE_WORD }

    /// <summary>
    /// One string per line, one char per column: T/D triple/double word, t/d triple/double letter.
    /// </summary>
    private static readonly string[] BonusLines =
    {
        "T..d...T...d..T",
        ".D...t...t...D.",
        "..D...d.d...D..",
        "d..D...d...D..d",
        "....D.....D....",
        ".t...t...t...t.",
        "..d...d.d...d..",
        "T..d...D...d..T",
        "..d...d.d...d..",
        ".t...t...t...t.",
        "....D.....D....",
        "d..D...d...D..d",
        "..D...d.d...D..",
        ".D...t...t...D.",
        "T..d...T...d..T"
    };

    public static int GetLetterPoints(char letter)
    {
        switch (letter)
        {
            case 'A': case 'E': case 'I': case 'L': case 'N': case 'O': case 'R': case 'S': case 'T': case 'U': return 1;
            case 'D': case 'G': case 'M': return 2;
            case 'B': case 'C': case 'P': return 3;
            case 'F': case 'H': case 'V': return 4;
            case 'J': case 'Q': return 8;
            case 'K': case 'W': case 'X': case 'Y': case 'Z': return 10;
            default: return 0;
        }
    }

    /// <summary>
    /// Points of a letter laid on this square, letter bonus included.
    /// </summary>
    public static int GetLetterPoints(char letter, Square square)
    {
        return GetBonusAt(square) switch
        {
            BoardCaseBonus.DOUBLE_LETTER => 2 * GetLetterPoints(letter),
            BoardCaseBonus.TRIPLE_LETTER => 3 * GetLetterPoints(letter),
            _ => GetLetterPoints(letter)
        };
    }

    public static int GetBonusWordMultiplierAt(Square square)
    {
        return GetBonusAt(square) switch
        {
            BoardCaseBonus.DOUBLE_WORD => 2,
            BoardCaseBonus.TRIPLE_WORD => 3,
            _ => 1
        };
    }

    public static BoardCaseBonus GetBonusAt(Square square) => GetBonusAt(square.LineIndex, square.ColIndex);

    public static BoardCaseBonus GetBonusAt(int lineIndex, int colIndex)
    {
        return BonusLines[lineIndex][colIndex] switch
        {
            'T' => BoardCaseBonus.TRIPLE_WORD,
            'D' => BoardCaseBonus.DOUBLE_WORD,
            't' => BoardCaseBonus.TRIPLE_LETTER,
            'd' => BoardCaseBonus.DOUBLE_LETTER,
            _ => BoardCaseBonus.NONE
        };
    }

    /// <summary>
    /// Points of the word's letters but the one at index, jokers left out: what a cross word is
    /// worth before the letter laid at index is added.
    /// </summary>
    public static int GetWordPartialPoints(string word, int index, List<int> jokerIndices)
    {
        int points = 0;
        for (int i = 0; i < word.Length; i++)
        {
            if (i != index && !jokerIndices.Contains(i))
                points += GetLetterPoints(word[i]);
        }
        return points;
    }

    /// <summary>
    /// Score of the cross word made by laying letter on square, from the partial points of its
    /// other letters.
    /// </summary>
    public static int ComputeOrthogScore(char letter, Square square, int baseOrthogScore)
    {
        return (baseOrthogScore + GetLetterPoints(letter, square)) * GetBonusWordMultiplierAt(square);
    }
}

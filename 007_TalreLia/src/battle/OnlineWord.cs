/*
 * Serializable word record, written to JSON under snake_case names, holding a word's letters,
 * start square, points, joker positions and a flag. It is built from a NewWord (a '?' becomes a
 * space) or from server data (lowercase letters mark jokers), and can be turned back into a
 * NewWord. Given the indices of letters already on the board, its queries tell which jokers and
 * letters a move takes from the hand. The end of the word is found from the start square, its
 * direction and the word length.
 */
using TalreLia.board;
using Newtonsoft.Json;

using static TalreLia.board.LettersHelper;

namespace TalreLia.battle;

[Serializable]
public class OnlineWord : IWord
{
    public OnlineWord(string word, SquareMove startSquare, int points, List<int> jokerIndices, bool isScrabble)
    {
        Word = word;
        StartingSquare = startSquare;
        Points = points;
        JokerIndices = jokerIndices;
        IsScrabble = isScrabble;
    }

    /// <summary>
    /// Returns null for null input; the starting square and joker index list are passed into new
    /// instances rather than shared with the NewWord.
    /// </summary>
    public static OnlineWord BuildFromWord(NewWord word)
    {
        if (word != null)
        {
            return new(word.Word.Replace('?', ' '), new(word.StartingSquare), word.Points, new(word.JokerIndices), word.IsScrabble);
        }
        return null;
    }

    [JsonProperty("points")]
    public int Points { get; set; }

    [JsonProperty("word")]
    public string Word { get; set; }

    [JsonProperty("starting_square")]
    public SquareMove StartingSquare { get; set; }

    [JsonProperty("joker_indices")]
    public List<int> JokerIndices { get; set; }

    [JsonProperty("is_scrabble")]
    public bool IsScrabble { get; set; }

    [JsonIgnore]
    public bool ContainsJoker => JokerIndices.Any();

    /// <summary>
    /// True when at least one joker index is missing from the on-board indices; e.g. jokers [2, 5]
    /// with on-board [5] gives true, because index 2 comes from the hand.
    /// </summary>
    public bool DidUseJoker(List<int> lettersOnBoardYetIndices)
        => JokerIndices.Any() && JokerIndices.Any(jokerIndex => !lettersOnBoardYetIndices.Contains(jokerIndex));

    [JsonIgnore]
    public List<int> JokerReplacementLettersIndices => JokerIndices;

    /// <summary>
    /// Yields the letter that each hand-played joker stands for, read from Word at its index;
    /// jokers already on the board are skipped.
    /// </summary>
    public IEnumerable<char> GetUsedJokerReplacementLetters(List<int> lettersOnBoardYetIndices)
        => JokerIndices.Where(jokerIndex => !lettersOnBoardYetIndices.Contains(jokerIndex)).Select(jokerIndex => Word[jokerIndex]);

    [JsonIgnore]
    public string PositionString => StartingSquare.ToString();

    /// <summary>
    /// Keeps letters that are neither jokers nor already on the board, then filters them with
    /// IsExpensiveLetter.
    /// </summary>
    public IEnumerable<char> GetExpensiveLettersFromHand(List<int> lettersOnBoardYetIndices)
        => Word.Where((letter, index) => !JokerIndices.Contains(index) && !lettersOnBoardYetIndices.Contains(index)).Where(IsExpensiveLetter);

    public NewWord BuildNewWord(int usedFromHandsLettersNumber, List<int> lettersOnBoardYetIndices)
        => new(Word, StartingSquare, Points, JokerIndices, usedFromHandsLettersNumber, lettersOnBoardYetIndices);

    /// <summary>
    /// A lowercase letter in the server word marks a joker; e.g. "CHaT" gives jokerIndices [2] and
    /// Word "CHAT".
    /// </summary>
    public static OnlineWord BuildFromServerInfo(string word, string position, int score, bool isScrabble)
    {
        List<int> jokerIndices = [];

        for (int i = 0; i < word.Length; i++)
        {
            if (char.IsLower(word[i]))
            {
                jokerIndices.Add(i);
            }
        }

        SquareMove startSquare = SquareMove.ParseFromStringPosition(position);

        return new(word.ToUpper(), startSquare, score, jokerIndices, isScrabble);
    }

    [JsonIgnore]
    public int StartIndexInRowOrCol => StartingSquare.IndexInRowOrCol;

    /// <summary>
    /// E.g. start index 3 and a 5-letter word give 7.
    /// </summary>
    [JsonIgnore]
    public int LastIndexInRowOrCol => StartIndexInRowOrCol + Word.Length - 1;

    [JsonIgnore]
    public SquareMove LastSquare
    {
        get
        {
            int i = LastIndexInRowOrCol;
            // A horizontal word keeps its line and ends at column i; a vertical word keeps its
            // column and ends at line i.
            int lineIndex = Direction == DirectionHelper.Direction.HORIZONTAL ? StartingSquare.LineIndex : i;
            int colIndex = Direction == DirectionHelper.Direction.HORIZONTAL ? i : StartingSquare.ColIndex;

            return new(lineIndex, colIndex, Direction);
        }
    }

    [JsonIgnore]
    public DirectionHelper.Direction Direction => StartingSquare.Direction;
}

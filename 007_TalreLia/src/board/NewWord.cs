using Newtonsoft.Json;

namespace TalreLia.board;

/// <summary>
/// A word placed on the board with its score: which of its letters are jokers, how many came from
/// the hand and which were already on the board. Indices count from the word's first letter.
/// </summary>
[Serializable]
public class NewWord : IWord, IComparable<NewWord>
{
    public NewWord()
    {
    }

    public NewWord(string word, SquareMove startingSquare, int points, List<int> jokerIndices, int usedFromHandLettersNumber, List<int> lettersOnBoardYetIndices)
    {
        Word = word;
        StartingSquare = startingSquare;
        Points = points;
        JokerIndices = jokerIndices;
        UsedFromHandLettersNumber = usedFromHandLettersNumber;
        LettersOnBoardYetIndices = lettersOnBoardYetIndices;
    }

    /// <summary>
    /// Copy constructor: the square and the index lists are copied too.
    /// </summary>
    public NewWord(NewWord newWord)
        : this(newWord.Word, new SquareMove(newWord.StartingSquare), newWord.Points, new List<int>(newWord.JokerIndices),
            newWord.UsedFromHandLettersNumber, new List<int>(newWord.LettersOnBoardYetIndices))
    {
    }

    /// <summary>
    /// The same word laid from another square.
    /// </summary>
    public NewWord(NewWord newWord, SquareMove startingSquare) : this(newWord)
    {
        StartingSquare = new SquareMove(startingSquare);
    }

    /// <summary>
    /// A copy, marked as just laid or not.
    /// </summary>
    public NewWord(NewWord newWord, bool isTemporary) : this(newWord)
    {
        IsTemporary = isTemporary;
    }

    public NewWord(NewWord newWord, int points) : this(newWord)
    {
        Points = points;
    }

    public NewWord(NewWord newWord, List<int> jokerIndices, int points) : this(newWord, points)
    {
        JokerIndices = new List<int>(jokerIndices);
    }

    [JsonProperty("word")]
    public string Word { get; set; }

    [JsonProperty("starting_square")]
    public SquareMove StartingSquare { get; set; }

    [JsonProperty("points")]
    public int Points { get; set; }

    [JsonProperty("joker_indices")]
    public List<int> JokerIndices { get; set; } = [];

    [JsonProperty("used_from_hand_letters_number")]
    public int UsedFromHandLettersNumber { get; set; }

    [JsonProperty("letters_on_board_yet_indices")]
    public List<int> LettersOnBoardYetIndices { get; set; } = [];

    /// <summary>
    /// A word that does not stay: its tiles show as just laid, and it is not carried into the next
    /// round.
    /// </summary>
    [JsonProperty("is_tmp")]
    public bool IsTemporary { get; set; }

    [JsonIgnore]
    public bool ContainsJoker => JokerIndices.Any();

    public bool IsJokerAt(int index) => JokerIndices.Contains(index);

    /// <summary>
    /// A joker whose letter is not chosen yet is written '?' (or ' ').
    /// </summary>
    public bool ContainsNotSetJoker() => JokerIndices.Any(index => Word[index] == '?' || Word[index] == ' ');

    /// <summary>
    /// The letters the jokers stand for, in word order.
    /// </summary>
    [JsonIgnore]
    public List<char> JokerReplacementLetters => JokerIndices.Select(index => Word[index]).ToList();

    [JsonIgnore]
    public bool IsScrabble => UsedFromHandLettersNumber >= utils.Constants.MIN_SCRABBLE_LETTERS_NUMBER;

    [JsonIgnore]
    public char LastChar => Word[Word.Length - 1];

    [JsonIgnore]
    public int StartIndexInRowOrCol => StartingSquare.IndexInRowOrCol;

    [JsonIgnore]
    public int LastIndexInRowOrCol => StartIndexInRowOrCol + Word.Length - 1;

    /// <summary>
    /// Joker letters in lower case, e.g. "CHaT".
    /// </summary>
    [JsonIgnore]
    public string WordWithLowerCaseJoker => GetWordWithLowerCaseJoker(this);

    public static string GetWordWithLowerCaseJoker(IWord word)
        => new string(word.Word.Select((letter, index) => word.JokerReplacementLettersIndices.Contains(index) ? char.ToLower(letter) : letter).ToArray());

    /// <summary>
    /// Joker letters in parentheses, as game files write them, e.g. "CH(A)T".
    /// </summary>
    [JsonIgnore]
    public string JokerParenthesisWord => string.Concat(Word.Select((letter, index) => IsJokerAt(index) ? "(" + letter + ")" : letter.ToString()));

    /// <summary>
    /// The same word mirrored across the board's diagonal; the board being symmetric, it scores the
    /// same.
    /// </summary>
    [JsonIgnore]
    public NewWord ConvertedToHorizontal => new NewWord(this, new SquareMove(StartingSquare.ColIndex, StartingSquare.LineIndex, DirectionHelper.Direction.HORIZONTAL));

    [JsonIgnore]
    public List<int> JokerReplacementLettersIndices => JokerIndices;

    [JsonIgnore]
    public DirectionHelper.Direction Direction => StartingSquare.Direction;

    [JsonIgnore]
    public SquareMove LastSquare => new SquareMove(StartingSquare, Word.Length - 1);

    [JsonIgnore]
    public string PositionString => StartingSquare.ToString();

    /// <summary>
    /// Takes every field of newWord.
    /// </summary>
    public void Init(NewWord newWord)
    {
        Word = newWord.Word;
        StartingSquare = new SquareMove(newWord.StartingSquare);
        Points = newWord.Points;
        JokerIndices = new List<int>(newWord.JokerIndices);
        UsedFromHandLettersNumber = newWord.UsedFromHandLettersNumber;
        LettersOnBoardYetIndices = new List<int>(newWord.LettersOnBoardYetIndices);
        IsTemporary = newWord.IsTemporary;
    }

    /// <summary>
    /// Joker game: each joker laid from the hand is swapped for the real letter when the bag (the
    /// board and handLetters taken out) still holds it; that letter stops being a joker. Returns
    /// the letters swapped, null when none.
    /// </summary>
    public string TryReplaceJokerLetter(Board board, HandLetters handLetters = null)
    {
        List<char> lettersPull = handLetters == null ? BaseLettersPull.GetLettersPull(board) : BaseLettersPull.GetLettersPull(board, handLetters);
        string replacementLetters = null;
        foreach (int jokerIndex in JokerIndices.Where(index => !LettersOnBoardYetIndices.Contains(index)).ToList())
        {
            if (lettersPull.Remove(Word[jokerIndex]))
            {
                JokerIndices.Remove(jokerIndex);
                replacementLetters += Word[jokerIndex];
            }
        }
        return replacementLetters;
    }

    /// <summary>
    /// Same word and jokers; unless ignoreScoreAndPosition, also the same square and points.
    /// </summary>
    public bool Equals(NewWord other, bool ignoreScoreAndPosition)
    {
        if (other == null || Word != other.Word || !JokerIndices.SequenceEqual(other.JokerIndices))
            return false;
        return ignoreScoreAndPosition || (Points == other.Points && StartingSquare.Equals(other.StartingSquare));
    }

    public override bool Equals(object o) => Equals(o as NewWord, false);

    public override int GetHashCode() => HashCode.Combine(Word, StartingSquare);

    public string ToStringDecorated() => WordWithLowerCaseJoker + " " + PositionString + " " + Points;

    public string ToDebugString() => ToStringDecorated() + " (" + UsedFromHandLettersNumber + ")";

    /// <summary>
    /// Higher points first, then the word and its position in reading order.
    /// </summary>
    public int CompareTo(NewWord other)
    {
        int compare = other.Points.CompareTo(Points);
        if (compare == 0)
            compare = string.CompareOrdinal(Word, other.Word);
        if (compare == 0)
            compare = StartingSquare.CompareTo(other.StartingSquare);
        return compare;
    }
}

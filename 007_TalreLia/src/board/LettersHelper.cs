using TalreLia.utils;

namespace TalreLia.board;

/// <summary>
/// Letter kinds for the draw rules. A joker is a ' '; Y is a consonant, and like the joker it may
/// also count as a vowel when the rules allow it.
/// </summary>
public static class LettersHelper
{
    private const string VOWELS = "AEIOU";

    public static bool IsJoker(char letter) => letter == ' ' || letter == '?';

    public static bool IsVowel(char letter) => VOWELS.Contains(letter);

    public static bool IsConsonant(char letter) => letter is >= 'A' and <= 'Z' && !IsVowel(letter);

    /// <summary>
    /// The letters worth 8 points or more.
    /// </summary>
    public static bool IsExpensiveLetter(char letter) => Points.GetLetterPoints(letter) >= 8;

    public static int GetJokersNumber(IEnumerable<char> letters) => letters.Count(IsJoker);

    public static int GetVowelsNumber(IEnumerable<char> letters, bool includingJokers = false, bool includingY = false)
        => letters.Count(letter => IsVowel(letter) || (includingJokers && IsJoker(letter)) || (includingY && letter == 'Y'));

    public static int GetVowelsNumber(IEnumerable<char?> letters, bool includingJokers = false, bool includingY = false)
        => GetVowelsNumber(letters.Where(letter => letter.HasValue).Select(letter => letter.Value), includingJokers, includingY);

    public static int GetConsonantsNumber(IEnumerable<char> letters, bool includingJokers = false)
        => letters.Count(letter => IsConsonant(letter) || (includingJokers && IsJoker(letter)));

    public static int GetConsonantsNumber(IEnumerable<char?> letters, bool includingJokers = false)
        => GetConsonantsNumber(letters.Where(letter => letter.HasValue).Select(letter => letter.Value), includingJokers);

    public static bool ContainsLessThanXVowels(IEnumerable<char?> letters, int x, bool includingJokers, bool includingY)
        => GetVowelsNumber(letters, includingJokers, includingY) < x;

    public static bool ContainsLessThanXConsonants(IEnumerable<char?> letters, int x, bool includingJokers)
        => GetConsonantsNumber(letters, includingJokers) < x;

    /// <summary>
    /// Takes a random tile out of the pull. Without usingOverall the jokers stay in the pull, unless
    /// nothing else is left.
    /// </summary>
    public static char GetRandomTile(List<char> lettersPull, bool usingOverall)
    {
        List<char> drawable = usingOverall ? lettersPull : lettersPull.Where(letter => !IsJoker(letter)).ToList();
        if (drawable.Count == 0)
            drawable = lettersPull;
        char tile = drawable[ThreadSafeRandom.GetInt(drawable.Count - 1)];
        lettersPull.Remove(tile);
        return tile;
    }

    /// <summary>
    /// After the word, the game is over when what is left (pull and hand) can no longer make a
    /// hand: in DUPLICATE no vowel or no consonant left, jokers and Y counting as both; otherwise
    /// no letter left.
    /// </summary>
    public static bool IsTheEndOfGame(LettersPullMode lettersPullMode, List<char> lettersPull, HandLetters stillHandLetters, NewWord word, bool isJokerGame)
    {
        List<char> stillLetters = new List<char>(lettersPull);
        stillLetters.AddRange(stillHandLetters.LettersTable.Where(letter => letter.HasValue).Select(letter => letter.Value));
        if (lettersPullMode == LettersPullMode.DUPLICATE)
            return GetVowelsNumber(stillLetters, true, true) == 0 || GetConsonantsNumber(stillLetters, true) == 0;
        return stillLetters.Count == 0;
    }

    /// <summary>
    /// Classic game: over once the bag is empty and a player has laid all his letters.
    /// </summary>
    public static bool IsTheEndOfClassicGame(IEnumerable<char> gameLettersPull, List<HandLetters> playersHandLetters)
        => !gameLettersPull.Any() && playersHandLetters.Any(handLetters => handLetters.IsEmpty);
}

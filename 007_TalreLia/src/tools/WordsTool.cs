using TalreLia.dawg;
using TalreLia.utils;

namespace TalreLia.tools;

public static class WordsTool
{
    /// <summary>
    /// The words of the list spelled with all the letters given ('?' or ' ' is a joker), in
    /// alphabetical order, each with the positions its jokers stand at. With excludeBaseWord, the
    /// given word itself is left out.
    /// </summary>
    public static List<Pair<string, List<int>>> GetSortedAnagrams(string word, bool excludeBaseWord, int odsNum)
    {
        var letters = word.ToUpperInvariant().Replace(' ', '?');
        var anagrams = new List<Pair<string, List<int>>>();
        AddAnagrams(anagrams, letters.ToList(), "", new List<int>(), WordsList.GetDawgRoot(odsNum), odsNum);
        if (excludeBaseWord)
            anagrams.RemoveAll(anagram => anagram.first == letters);

        anagrams.Sort((a, b) => string.CompareOrdinal(a.first, b.first));
        return anagrams;
    }

    /// <summary>
    /// Walks the word graph from node, each child spending its letter from stillLetters or, when
    /// the letter is not there, a joker; a word is kept when every letter has been spent.
    /// </summary>
    private static void AddAnagrams(List<Pair<string, List<int>>> anagrams, List<char> stillLetters, string wordStart, List<int> jokerPositions, int node, int odsNum)
    {
        var triedLetters = new HashSet<char>();
        int childrenNumber = WordsList.GetChildrenNumber(node, odsNum);
        for (int i = 0; i < childrenNumber; i++)
        {
            int child = WordsList.GetChildAt(node, i, odsNum);
            char letter = WordsList.GetChar(child);
            if (!triedLetters.Add(letter))
                continue;
            bool isJoker = !stillLetters.Contains(letter);
            if (isJoker && !stillLetters.Contains('?'))
                continue;

            var nextLetters = new List<char>(stillLetters);
            nextLetters.Remove(isJoker ? '?' : letter);
            var nextJokerPositions = isJoker ? new List<int>(jokerPositions) { wordStart.Length } : jokerPositions;
            var word = wordStart + letter;
            if (nextLetters.Count == 0)
            {
                if (WordsList.IsTerminal(child))
                    anagrams.Add(new Pair<string, List<int>>(word, nextJokerPositions));
            }
            else
            {
                AddAnagrams(anagrams, nextLetters, word, nextJokerPositions, child, odsNum);
            }
        }
    }
}

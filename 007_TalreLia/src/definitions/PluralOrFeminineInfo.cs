/*
 * Keeps a list of plural or feminine forms, each an InvOrNotWord, together with a flag saying
 * whether they are plurals. The whole object is read and written as one field such as "w1|w2_1;1".
 * Enumeration walks the stored list, and add, getWords and size all work on that same list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static TalreLia.tools.AssertTool;

namespace TalreLia.definitions;

public class PluralOrFeminineInfo : IEnumerable<InvOrNotWord>
{
    public bool isPlural;
    /// <summary>
    /// The initializer only matters for the parameterless constructor; the other constructor
    /// replaces it with the caller's list, which is stored rather than copied.
    /// </summary>
    private readonly List<InvOrNotWord> words = new();

    public PluralOrFeminineInfo(bool isPlural_, List<InvOrNotWord> words_)
    {
        isPlural = isPlural_;
        words = words_;
    }

    public PluralOrFeminineInfo()
    {
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }


    public IEnumerator<InvOrNotWord> GetEnumerator()
    {
        foreach (InvOrNotWord b in words)
            yield return b;
    }

    public void setIsPlural(bool isPlural_)
    {
        isPlural = isPlural_;
    }

    public void add(string pluralOrFeminine, bool isInvariable)
    {
        words.Add(new InvOrNotWord(pluralOrFeminine, isInvariable));
    }

    public List<InvOrNotWord> getWords()
    {
        return words;
    }

    public bool isEmpty()
    {
        return !words.Any();
    }

    public bool IsPlural()
    {
        return isPlural;
    }

    /// <summary>
    /// Asserts exactly two ';' pieces: the '|'-separated forms, then the flag, where only "1" means
    /// plural, so ";0" gives no forms and not plural.
    /// </summary>
    public static PluralOrFeminineInfo parse(string s)
    {
        string[] split = s.Split(';');
        AssertIsTrue(split.Length == 2);


        List<InvOrNotWord> words_ = parseInvOrNotWords(split[0]);
        return new PluralOrFeminineInfo(split[1].Equals("1"), words_);
    }

    private static List<InvOrNotWord> parseInvOrNotWords(string s)
    {
        List<InvOrNotWord> words_ = new();
        // Checking for empty text first keeps an empty field from becoming one InvOrNotWord with
        // an empty word.
        if (s.Any())
        {
            string[] split = s.Split('|');
            foreach (string s2 in split)
            {
                words_.Add(InvOrNotWord.parse(s2));
            }
        }

        return words_;
    }

    public int size()
    {
        return words.Count;
    }


    /// <summary>
    /// An empty list still writes the flag, giving ";0" or ";1", which parse reads back to the same
    /// state.
    /// </summary>
    public string ToFileString()
    {
        string s = "";

        for (int i = 0; i < words.Count; i++)
            s += (i == 0 ? "" : "|") + words[i].ToFileString();

        s += ";" + (isPlural ? '1' : '0');
        return s;
    }
}

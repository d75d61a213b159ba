/*
 * Holds the parsed parts of one word entry as parallel lists and converts them to and from a
 * single text line. Each static parse helper turns one field of the line into a list, mostly by
 * splitting on ';' through SplitStringAndRemoveEndEmptyEntries. The constructor or Apply then
 * stores the results by reference. ToFileString writes the ten fields back in a fixed order joined
 * by FIRST_LEVEL_SEPARATOR, so a parser of the line, such as SimplifiedWordDefinition.Parse, must
 * read them in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static TalreLia.tools.TextTool;

namespace TalreLia.definitions;

public class BaseWordDefinition
{
    /// <summary>
    /// Joins the top-level fields in ToFileString; nested fields use ';', '|' and '_' instead, so
    /// no field content may contain this character.
    /// </summary>
    public static char FIRST_LEVEL_SEPARATOR = '$';

    /// <summary>
    /// Holds the same character as FIRST_LEVEL_SEPARATOR and is the one
    /// SimplifiedWordDefinition.Parse splits on, so both must stay equal for written lines to parse
    /// back.
    /// </summary>
    public static char FIRST_LEVEL_SEPARATOR_WITH_ANTI_SLASH = '$';

    private List<string> baseWords;

    private List<string?> equalsToList;
    private List<bool> invariables;
    private string? invButSendsTo;
    private PluralOrFeminineInfo pluralsOrFeminines;
    private List<string?> prefixes;
    private List<PureDefinition?> pureDefinitions;
    private List<List<InvOrNotWord>> terminations;
    private List<WordInfo> wordInfo;
    private List<WordType> wordTypes;

    public BaseWordDefinition(List<string> baseWords_, List<bool> invariables_,
        List<WordInfo> wordInfo_,
        List<string?> prefixes_,
        List<List<InvOrNotWord>> terminations_,
        PluralOrFeminineInfo pluralsOrFeminines_, List<WordType> wordTypes_,
        string? invButSendsTo_, List<string?> equalsToList_,
        List<PureDefinition?> pureDefinitions_)
    {
        baseWords = baseWords_;
        invariables = invariables_;
        wordInfo = wordInfo_;

        prefixes = prefixes_;
        terminations = terminations_;
        pluralsOrFeminines = pluralsOrFeminines_;
        wordTypes = wordTypes_;
        invButSendsTo = invButSendsTo_;
        equalsToList = equalsToList_;
        pureDefinitions = pureDefinitions_;
    }

    /// <summary>
    /// Replaces every stored field with the same assignments as the constructor, so a subclass can
    /// refill an existing instance; the lists are stored by reference, so later changes the caller
    /// makes to them show up here.
    /// </summary>
    protected void Apply(List<string> baseWords_, List<bool> invariables_,
        List<WordInfo> wordInfo_,
        List<string?> prefixes_, List<List<InvOrNotWord>> terminations_,
        PluralOrFeminineInfo pluralsOrFeminines_, List<WordType> wordTypes_,
        string? invButSendsTo_, List<string?> equalsToList_, List<PureDefinition?> pureDefinitions_)
    {
        baseWords = baseWords_;
        invariables = invariables_;
        wordInfo = wordInfo_;
        prefixes = prefixes_;
        terminations = terminations_;
        pluralsOrFeminines = pluralsOrFeminines_;
        wordTypes = wordTypes_;
        invButSendsTo = invButSendsTo_;
        equalsToList = equalsToList_;
        pureDefinitions = pureDefinitions_;
    }


    /// <summary>
    /// The getters hand out the stored lists themselves, so a caller that modifies a returned list
    /// changes this definition.
    /// </summary>
    public List<string> GetBaseWords()
    {
        return baseWords;
    }

    public List<bool> GetInvariables()
    {
        return invariables;
    }


    public List<WordType> GetWordTypes()
    {
        return wordTypes;
    }


    public string? GetInvButSendsTo()
    {
        return invButSendsTo;
    }


    public List<WordInfo> GetWordInfo()
    {
        return wordInfo;
    }

    public List<string?> GetEqualsToList()
    {
        return equalsToList;
    }

    public List<string?> GetPrefixes()
    {
        return prefixes;
    }

    public List<List<InvOrNotWord>> GetTerminations()
    {
        return terminations;
    }

    public PluralOrFeminineInfo GetPluralsOrFeminines()
    {
        return pluralsOrFeminines;
    }

    public List<PureDefinition?> GetPureDefinitions()
    {
        return pureDefinitions;
    }

    /// <summary>
    /// Splits a ';' list into raw strings, and empty input returns an empty list. With replaceNulls
    /// every empty entry becomes null, which ToFileString writes back as an empty entry, so null
    /// prefixes survive a round trip.
    /// </summary>
    protected static List<string?> ParseItems(string s, bool replaceNulls)
    {
        List<string?> results = new();
        if (s.Any())
        {
            string[] split = SplitStringAndRemoveEndEmptyEntries(s, ";");

            results.AddRange(split);

            if (replaceNulls)
                for (int i = 0; i < results.Count; i++)
                    if (!results[i]!.Any())
                        results[i] = null;
        }

        return results;
    }

    /// <summary>
    /// Only an entry exactly equal to "1" is true; "0", "true" or any other text is false.
    /// </summary>
    private static List<bool> ParseBools(string s)
    {
        List<bool> results = new();

        if (s.Any())
        {
            string[] split = SplitStringAndRemoveEndEmptyEntries(s, ";");

            foreach (string s2 in split)
            {
                results.Add(s2.Equals("1"));
            }
        }

        return results;
    }

    /// <summary>
    /// Each ';' entry is one group of terminations whose alternatives are separated by '|', and
    /// each alternative goes through InvOrNotWord.parse, so "a|b_1;c" gives [[a, b invariable],
    /// [c]].
    /// </summary>
    protected static List<List<InvOrNotWord>> ParseTerminations(string s)
    {
        List<List<InvOrNotWord>> results = new();

        if (s.Any())
        {
            string[] split = SplitStringAndRemoveEndEmptyEntries(s, ";");

            foreach (string sub in split)
            {
                // Plain Split keeps empty pieces, so an empty group yields one InvOrNotWord with
                // an empty word rather than an empty list.
                string[] subSplit = sub.Split('|');

                List<InvOrNotWord> list = new();

                foreach (string str in subSplit)
                {
                    list.Add(InvOrNotWord.parse(str));
                }

                results.Add(list);
            }
        }

        return results;
    }

    protected static List<WordType> ParseWordTypes(string s)
    {
        List<WordType> results = new();
        if (s.Any())
        {
            string[] split = SplitStringAndRemoveEndEmptyEntries(s, ";");

            foreach (string s2 in split)
            {
                results.Add(WordType.parse(s2));
            }
        }

        return results;
    }

    /// <summary>
    /// Takes the separator as a parameter because word info is read with ';' in the top-level field
    /// and with '_' inside PureDefinition; each piece is decoded by WordInfoHelper.getFromAbbrv.
    /// </summary>
    public static List<WordInfo> ParseWordInfo(string s, char separator)
    {
        List<WordInfo> results = new();
        if (s.Any())
        {
            string[] split =
                SplitStringAndRemoveEndEmptyEntries(s, separator + "");

            results.AddRange(split.Select(WordInfoHelper.getFromAbbrv));
        }

        return results;
    }

    protected static List<PureDefinition?> ParsePureDefinitions(string s)
    {
        List<PureDefinition?> res = new();
        if (s.Any())
        {
            string[] split = SplitStringAndRemoveEndEmptyEntries(s, ";");

            foreach (string s2 in split)
                res.Add(PureDefinition.parse(s2));
        }

        return res;
    }

    
    /// <summary>
    /// Maps an empty field to null; ToFileString appends a null value as nothing, so the empty
    /// field comes back as null.
    /// </summary>
    protected static string? ParseInvButSendsTo(string s)
    {
        if (!s.Any())
            return null;
        return s;
    }

    /// <summary>
    /// Used by SimplifiedWordDefinition.Parse for the invariable flags, with the same rule as
    /// ParseBools: only "1" is true.
    /// </summary>
    protected static List<bool> ParseBooleans(string s)
    {
        List<bool> res = new();
        if (s.Any())
        {
            string[] split = SplitStringAndRemoveEndEmptyEntries(s, ";");
            res.AddRange(split.Select(boolStr => boolStr.Equals("1")));
        }

        return res;
    }

    /// <summary>
    /// Splits without dropping empty pieces, then trims only the trailing run of empty entries. A
    /// split of ["", "a", "", ""] comes back as ["", "a"], keeping the leading empty entry so the
    /// entries after it keep their indexes.
    /// </summary>
    private static string[] SplitStringAndRemoveEndEmptyEntries(string s, string separator)
    {
        string[] res = SplitString(s, separator, false);

        if (res.Length == 0)
        {
            return res;
        }

        // removing empty entries at the end of the string, but keep the eventual empty entries at the beginning
        int numberOfEmptyEntriesAtTheEnd = 0;

        for (int i = res.Length - 1; i >= 0; i--)
        {
            if (!string.IsNullOrEmpty(res[i]))
            {
                break;
            }

            numberOfEmptyEntriesAtTheEnd++;
        }

        // If every entry is empty, newLength is 0 and an empty array is returned.
        int newLength = res.Length - numberOfEmptyEntriesAtTheEnd;

        string[] arrayWithEmptyEntriesAtTheEndRemoved = new string[newLength];

        for (int i = 0; i < newLength; i++)
        {
            arrayWithEmptyEntriesAtTheEndRemoved[i] = res[i];
        }

        return arrayWithEmptyEntriesAtTheEndRemoved;
    }

    /// <summary>
    /// Writes the fields in the order base words, invariables, prefixes, terminations, word info,
    /// plurals or feminines, word types, invButSendsTo, equalsTo and pure definitions, with nine
    /// separators and none after the last field.
    /// </summary>
    public virtual string ToFileString()
    {
        string s = "";

        // base words
        for (int i = 0; i < baseWords.Count; i++)
            s += (i == 0 ? "" : ";") + baseWords[i];
        s += FIRST_LEVEL_SEPARATOR;

        // invariable boolean
        for (int i = 0; i < invariables.Count; i++)
            s += (i == 0 ? "" : ";") + (invariables[i] ? '1' : '0');
        s += FIRST_LEVEL_SEPARATOR;

        // prefixes
        for (int i = 0; i < prefixes.Count; i++)
            s += (i == 0 ? "" : ";") + (prefixes[i] == null ? "" : prefixes[i]);
        s += FIRST_LEVEL_SEPARATOR;

        // terminations
        for (int i = 0; i < terminations.Count; i++)
        {
            // Groups are joined by ';' and the alternatives within a group by '|', the inverse of
            // ParseTerminations.
            if (i != 0)
                s += ";";

            List<InvOrNotWord> list = terminations[i];

            for (int j = 0; j < list.Count; j++)
            {
                s += (j == 0 ? "" : "|") + list[j].ToFileString();
            }
        }

        s += FIRST_LEVEL_SEPARATOR;

        // word info
        List<WordInfo> clone = new(wordInfo);
        for (int i = 0; i < clone.Count; i++)
            s += (i == 0 ? "" : ";") + WordInfoHelper.getAbbrv(clone[i]);
        s += FIRST_LEVEL_SEPARATOR;

        // plurals or feminines
        s += pluralsOrFeminines.ToFileString();
        s += FIRST_LEVEL_SEPARATOR;

        // word types
        for (int i = 0; i < wordTypes.Count; i++)
            s += (i == 0 ? "" : ";") + wordTypes[i].ToFileString();
        s += FIRST_LEVEL_SEPARATOR;

        // invariable but sends to
        s += invButSendsTo;
        s += FIRST_LEVEL_SEPARATOR;
        // equal to

        for (int i = 0; i < equalsToList.Count; i++)
            s += (i == 0 ? "" : ";") + equalsToList[i];
        s += FIRST_LEVEL_SEPARATOR;

        // pure definitions
        for (int i = 0; i < pureDefinitions.Count; i++)
            s += (i == 0 ? "" : ";") + pureDefinitions[i]!.ToFileString();

        return s;
    }
}

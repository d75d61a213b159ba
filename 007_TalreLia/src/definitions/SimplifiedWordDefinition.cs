/*
 * Extends the base word definition with an integer index written as the first field of the line.
 * ToFileString puts the index and a separator in front of the base line. Parse splits such a line
 * into eleven fields and runs each one through the matching base parser in the same order. An
 * instance can also be built from a WordDefinition that has no sends-back-to value, taking its
 * split definition id as the index.
 */
using System.Collections.Generic;
using static TalreLia.tools.AssertTool;
using static TalreLia.tools.TextTool;

namespace TalreLia.definitions;

public class SimplifiedWordDefinition : BaseWordDefinition
{
    private int definitionIndex;

    public SimplifiedWordDefinition(int definitionIndex_,
        List<string> baseWords_,
        List<bool> invariables_, List<WordInfo> wordInfo_,
        List<string?> prefixes_, List<List<InvOrNotWord>> terminations_,
        PluralOrFeminineInfo pluralsOrFeminines_, List<WordType> wordTypes_,
        string? invButSendsTo_, List<string?> equalsToList_, List<PureDefinition?> definitions_) :
        base(baseWords_, invariables_, wordInfo_, prefixes_, terminations_, pluralsOrFeminines_,
            wordTypes_, invButSendsTo_,
            equalsToList_, definitions_)
    {
        definitionIndex = definitionIndex_;
    }

    /// <summary>
    /// Shares the source's lists rather than copying them, and asserts that the source's
    /// GetSendsBackTo is null, since this type stores no such value.
    /// </summary>
    public SimplifiedWordDefinition(WordDefinition definition) : this(
        definition.GetSplitDefinitionId(),
        definition.GetBaseWords(), definition.GetInvariables(),
        definition.GetWordInfo(),
        definition.GetPrefixes(), definition.GetTerminations(),
        definition.GetPluralsOrFeminines(),
        definition.GetWordTypes(), definition.GetInvButSendsTo(),
        definition.GetEqualsToList(),
        definition.GetPureDefinitions())
    {
        AssertNull(definition.GetSendsBackTo());
    }

    public int getDefinitionIndex()
    {
        return definitionIndex;
    }

    public void setDefinitionIndex(int definitionIndex_)
    {
        definitionIndex = definitionIndex_;
    }

    public override string ToFileString()
    {
        return
            definitionIndex.ToString() + FIRST_LEVEL_SEPARATOR + base.ToFileString();
    }

    /// <summary>
    /// Appends '!' before splitting and strips the last character of the final field afterwards, so
    /// the pure definitions are parsed without it. The split must give exactly eleven fields: the
    /// index plus the ten fields the base ToFileString writes.
    /// </summary>
    public static SimplifiedWordDefinition Parse(string line)
    {
        line += "!";
        string[] split = line.Split(FIRST_LEVEL_SEPARATOR_WITH_ANTI_SLASH);
        AssertIsTrue(split.Length == 11);

        // int.Parse throws FormatException if the first field is not an integer.
        int definitionIndex = int.Parse(split[0]);
        List<string> baseWords = ParseItems(split[1], false)!;
        List<bool> invariables = ParseBooleans(split[2]);
        // Prefixes are the only field parsed with replaceNulls, matching ToFileString, which
        // writes null prefixes as empty entries.
        List<string?> prefixes = ParseItems(split[3], true);
        List<List<InvOrNotWord>> terminations = ParseTerminations(split[4]);
        List<WordInfo> wordInfo = ParseWordInfo(split[5], ';');
        // This field is split on ';' internally, so it is passed as a raw string rather than
        // pre-split like the list fields.
        PluralOrFeminineInfo pluralsOrFeminines = PluralOrFeminineInfo.parse(split[6]);
        List<WordType> wordTypes = ParseWordTypes(split[7]);
        string? invButSendsTo = ParseInvButSendsTo(split[8]);
        List<string?> equalsToList = ParseItems(split[9], false);
        List<PureDefinition?> pureDefinitions =
            ParsePureDefinitions(Substring(split[10], 0, split[10].Length - 1));

        return new SimplifiedWordDefinition(definitionIndex, baseWords, invariables, wordInfo,
            prefixes, terminations,
            pluralsOrFeminines, wordTypes, invButSendsTo,
            equalsToList, pureDefinitions);
    }
}

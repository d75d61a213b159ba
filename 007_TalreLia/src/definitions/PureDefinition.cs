/*
 * Holds one definition text with the word info it applies to and converts it to and from
 * "abbr_abbr|text". The word info abbreviations are joined by '_' and parsed through
 * BaseWordDefinition.ParseWordInfo.
 */
using System.Collections.Generic;
using static TalreLia.tools.AssertTool;

namespace TalreLia.definitions;

public class PureDefinition
{
    private readonly string definition;
    private List<WordInfo> wordInfo;

    public PureDefinition(string definition_, List<WordInfo> wordInfo_)
    {
        definition = definition_;
        wordInfo = wordInfo_;
    }

    public static PureDefinition parse(string s)
    {
        // Exactly two '|' pieces are asserted, so the text cannot contain '|'; because
        // BaseWordDefinition splits pure definitions on ';', it cannot contain ';' either.
        string[] split = s.Split('|');
        AssertIsTrue(split.Length == 2);

        List<WordInfo> parsedWordInfo = BaseWordDefinition.ParseWordInfo(split[0], '_');
        return new PureDefinition(split[1], parsedWordInfo);
    }

    public string getDefinition()
    {
        return definition;
    }


    public string ToFileString()
    {
        string s = "";
        List<WordInfo> clone = new(wordInfo);
        for (int i = 0; i < clone.Count; i++)
            s += (i == 0 ? "" : "_") + WordInfoHelper.getAbbrv(clone[i]);
        s += "|" + definition;
        return s;
    }
}

/*
 * Pairs a word with an invariable flag and converts the pair to and from its file form: the word,
 * followed by "_1" when it is invariable.
 */
using System;
using static TalreLia.tools.AssertTool;

namespace TalreLia.definitions;

public class InvOrNotWord
{
    public readonly bool isInvariable;
    private readonly string word;

    public InvOrNotWord(string word_, bool isInvariable_)
    {
        word = word_;
        isInvariable = isInvariable_;
    }

    public string getWord()
    {
        return word;
    }

    public bool IsInvariable()
    {
        return isInvariable;
    }

    /// <summary>
    /// Splits on '_' and asserts one or two pieces. Any second piece marks the word invariable
    /// whatever its text, so "abc_1" and "abc_0" both give invariable "abc", while "a_b_c" fails
    /// the assertion.
    /// </summary>
    public static InvOrNotWord parse(string s)
    {
        string[] split = s.Split('_');
        AssertIsTrue(split.Length >= 1 && split.Length <= 2);

        string word1 = split[0];
        bool isInv = split.Length > 1;

        return new InvOrNotWord(word1, isInv);
    }


    public string ToFileString()
    {
        return word + (isInvariable ? "_1" : "");
    }
}

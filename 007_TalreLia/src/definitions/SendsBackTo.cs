/*
 * Stores a target word and an optional definition id and converts them to and from "id|word". An
 * empty line parses to null, and an empty id parses to a null id.
 */
using System.Linq;
using static TalreLia.tools.AssertTool;

namespace TalreLia.definitions;

public class SendsBackTo
{
    private readonly string? definitionIDLink;
    private readonly string sendsBackToWord;

    public SendsBackTo(string sendsBackToWord_, string? definitionIDLink_)
    {
        sendsBackToWord = sendsBackToWord_;
        definitionIDLink = definitionIDLink_;
    }

    public string getWord()
    {
        return sendsBackToWord;
    }

    public string? getDefinitionID()
    {
        return definitionIDLink;
    }

    public static SendsBackTo? parse(string s)
    {
        if (!s.Any())
            return null;


        string[] split = s.Split('|');
        AssertIsTrue(split.Length == 2);

        string? definitionIDRedirect = split[0].Any() ? split[0] : null;
        return new SendsBackTo(split[1], definitionIDRedirect);
    }


    /// <summary>
    /// A null id is written as nothing, giving "|word", which parse turns back into a null id.
    /// </summary>
    public string ToFileString()
    {
        return definitionIDLink + "|" + sendsBackToWord;
    }
}

/*
 * Holds a definition text with its integer id and converts it to and from "id;text".
 */
namespace TalreLia.definitions;

public class SplitDefinition
{
    private readonly string definition;
    private readonly int definitionID;

    public SplitDefinition(string definition_, int definitionID_)
    {
        definition = definition_;
        definitionID = definitionID_;
    }

    public string getDefinition()
    {
        return definition;
    }

    public int getDefinitionID()
    {
        return definitionID;
    }

    /// <summary>
    /// Takes the first ';' piece as the id and only the second as the text, so "2;a;b" gives text
    /// "a"; without any ';', the index access throws IndexOutOfRangeException.
    /// </summary>
    public static SplitDefinition parse(string s)
    {
        string[] split = s.Split(';');

        return new SplitDefinition(split[1], int.Parse(split[0]));
    }

    public string ToFileString()
    {
        return getDefinitionID().ToString() +
               ";" +
               getDefinition();
    }
}

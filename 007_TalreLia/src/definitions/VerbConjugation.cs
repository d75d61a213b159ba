/*
 * Expands one verb infinitive into its inflected forms by cutting off a shared ending and
 * appending stored suffixes. Each instance holds a model verb, how many of its leading characters
 * form the kept stem, and one suffix list per tense or mood. Conjugate trims the same number of
 * trailing characters from the given infinitive. It then adds the stem plus each suffix to the
 * caller's set through WordDefinition.AddWord, passing the normalize flag through.
 */
using TalreLia.tools;

namespace TalreLia.definitions;

public class VerbConjugation
{
    readonly string baseVerb;
    readonly List<string> conditionnelPresent;
    /// <summary>
    /// Count of leading characters of baseVerb kept as stem; baseVerb.Length minus this value is
    /// how many trailing characters are cut from every infinitive.
    /// </summary>
    readonly int fixedVerbLength;
    readonly List<string> futurSimple;
    readonly List<string> imparfait;
    readonly List<string> imperatif;
    readonly List<string> infinitives;
    readonly List<string> participePasse;
    readonly List<string> participePresent;
    readonly List<string> passeSimple;
    readonly List<string> present;
    readonly List<string> subjonctifImparfait;
    readonly List<string> subjonctifPresent;
    readonly List<string> defective;

    /// <summary>
    /// The lists are stored by reference, so later changes the caller makes to them affect every
    /// Conjugate call.
    /// </summary>
    public VerbConjugation(string baseVerb, int fixedVerbLength, List<string> infinitives, List<string> present,
        List<string> imparfait, List<string> futurSimple, List<string> passeSimple, List<string> subjonctifPresent,
        List<string> subjonctifImparfait, List<string> conditionnelPresent, List<string> imperatif,
        List<string> participePresent,
        List<string> participePasse, List<string> defective)
    {
        this.baseVerb = baseVerb;
        this.fixedVerbLength = fixedVerbLength;
        this.infinitives = infinitives;
        this.present = present;
        this.imparfait = imparfait;
        this.futurSimple = futurSimple;
        this.passeSimple = passeSimple;
        this.subjonctifPresent = subjonctifPresent;
        this.subjonctifImparfait = subjonctifImparfait;
        this.conditionnelPresent = conditionnelPresent;
        this.imperatif = imperatif;
        this.participePresent = participePresent;
        this.participePasse = participePasse;
        this.defective = defective;
    }

    public void Conjugate(int conjugationID, ISet<string> outAllWords,
        string verbInfinitive, bool invPastPart, bool normalize)
    {
        // For conjugation IDs 81, 82, 215 and 225, nothing is added unless the infinitive contains
        // "EO".
        if (conjugationID is 81 or 82 or 215 or 225
            && !verbInfinitive.Contains($"EO"))
            return;

        // Example: baseVerb length 6 and fixedVerbLength 3 remove 3 characters, so a 7-character
        // infinitive keeps its first 4 as the stem.
        var inf = TextTool.Substring(verbInfinitive, 0, verbInfinitive.Length - (baseVerb.Length - fixedVerbLength));

        foreach (var baseInfinitive in infinitives)
            WordDefinition.AddWord(outAllWords, inf + baseInfinitive, normalize);

        foreach (var s in present)
        {
            var fixedPing = inf + s;
            // Present forms of length 0 or 1 are skipped, e.g. an empty stem joined to a
            // one-letter suffix.
            if (fixedPing.Length > 1)
                WordDefinition.AddWord(outAllWords, fixedPing, normalize);
        }

        foreach (var s in imparfait)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in futurSimple)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in passeSimple)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in subjonctifPresent)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in subjonctifImparfait)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in conditionnelPresent)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in imperatif)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        foreach (var s in participePresent)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
        // An invariable past participle adds only the first entry, so the list must hold at least
        // one element.
        if (invPastPart)
        {
            // The check reads the participle list of the conjugation registered under
            // conjugationID, not this instance's own list.
            AssertTool.AssertIsTrue(VerbConjugations.getConjugation(conjugationID).participePasse.Count <= 4);
            WordDefinition.AddWord(outAllWords, inf + participePasse[index: 0], normalize);
        }
        else
        {
            foreach (var s in participePasse)
                WordDefinition.AddWord(outAllWords, inf + s, normalize);
        }

        // Defective suffixes are appended to the stem like every other form.
        foreach (var s in defective)
            WordDefinition.AddWord(outAllWords, inf + s, normalize);
    }

    public string getBaseVerb() => baseVerb;
}

/*
 * Maps special-case input lines to replacement text and increments the matched entry's second
 * field on each lookup, while GetUnhandledLines lists keys whose second field is not exactly one.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLia.utils;

namespace TalreLia.definitions.builder;

public partial class CleanDefsSpecialCases
{
    private static readonly Dictionary<string, Pair<string, int>> SpecialCaseLinesHandling = new();

    /// <summary>
    /// Any value other than 1, lower or higher, is reported.
    /// </summary>
    public static IEnumerable<string> GetUnhandledLines() =>
        SpecialCaseLinesHandling
            .Where(valuePair => valuePair.Value.second != 1)
            .Select(valuePair => valuePair.Key);

    public static string GetCleanedLineSpecialCase(string line)
    {
        if (SpecialCaseLinesHandling.TryGetValue(line, out var value))
        {
            value.second++;
            return value.first;
        }

        // Lines without an entry pass through unchanged.
        return line;
    }
}

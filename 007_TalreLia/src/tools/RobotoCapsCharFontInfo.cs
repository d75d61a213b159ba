/*
 * Estimates the rendered width of uppercase letters, digits and '?' by scaling widths measured at
 * BASE_FONT_SIZE in proportion to the requested font size. Regular and bold each have their own
 * table, and any character not in the chosen table makes the dictionary indexer throw
 * KeyNotFoundException.
 */
using System.Collections.Generic;

namespace TalreLia.tools;

public static class RobotoCapsCharFontInfo
{
    // The current font size used for info
    private const double BASE_FONT_SIZE = 1993;

    // Char sizes at BASE_FONT_SIZE
    // Here, size is actually half the real width (for aesthetic)
    private static readonly Dictionary<char, int> RegularCapsCharSize = new Dictionary<char, int>
    {
        {'A', 1336}, {'B', 1275}, {'C', 1333}, {'D', 1343}, {'E', 1164}, {'F', 1132}, {'G', 1395}, {'H', 1460}, {'I', 557}, {'J', 1130}, {'K', 1284}, {'L', 1102}, {'M', 1788}, {'N', 1460}, {'O', 1408}, {'P', 1293}, {'Q', 1408}, {'R', 1261}, {'S', 1215}, {'T', 1222}, {'U', 1328}, {'V', 1303}, {'W', 1817}, {'X', 1284}, {'Y', 1230}, {'Z', 1226},
        {'0', 1150}, {'1', 1150}, {'2', 1150}, {'3', 1150}, {'4', 1150}, {'5', 1150}, {'6', 1150}, {'7', 1150}, {'8', 1150}, {'9', 1150},
        {'?', 967}
    };

    private static readonly Dictionary<char, int> BoldCapsCharSize = new Dictionary<char, int>
    {
        {'A', 1378}, {'B', 1307}, {'C', 1340}, {'D', 1331}, {'E', 1152}, {'F', 1122}, {'G', 1395}, {'H', 1447}, {'I', 597}, {'J', 1144}, {'K', 1300}, {'L', 1109}, {'M', 1794}, {'N', 1446}, {'O', 1414}, {'P', 1321}, {'Q', 1414}, {'R', 1307}, {'S', 1259}, {'T', 1267}, {'U', 1348}, {'V', 1339}, {'W', 1791}, {'X', 1301}, {'Y', 1266}, {'Z', 1241},
        {'0', 1175}, {'1', 1175}, {'2', 1175}, {'3', 1175}, {'4', 1175}, {'5', 1175}, {'6', 1175}, {'7', 1175}, {'8', 1175}, {'9', 1175},
        {'?', 1019}
    };

    /// <summary>
    /// Linear scaling: regular 'A' at font size 20 gives 1336 × 20 / 1993 ≈ 13.4.
    /// </summary>
    public static double GetCharSize(char letter, double fontSize, bool isBold)
        => (isBold ? BoldCapsCharSize[letter] : RegularCapsCharSize[letter]) * fontSize / BASE_FONT_SIZE;

    /// <summary>
    /// Sums the per-character widths, so an empty string gives 0; any character found in the tables
    /// works, not only digits.
    /// </summary>
    public static double GetNumberSize(string number, double fontSize, bool isBold)
    {
        double result = 0;
        foreach (char letter in number)
            result += GetCharSize(letter, fontSize, isBold);

        return result;
    }
}

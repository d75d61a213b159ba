/*
 * Each extension forwards its arguments unchanged to the TextTool method of the same name and
 * returns that result. The only default added here is MakeBold's null color, which TextTool
 * receives as it is.
 */
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.tools;

/// <summary>
/// TextTool's helpers in the form the callers use them: "a //b//".MakeBold(size),
/// n.HandlePlural(true, "pt"), ...
/// </summary>
public static class TextToolExtensions
{
    public static FormattedString MakeBold(this string text, double fontSize, Color color = null) => TextTool.MakeBold(text, fontSize, color);

    /// <summary>
    /// This overload is chosen when a bool follows the number. Calls such as n.HandlePlural("pt",
    /// "pts") bind to the overload below and leave zero's case to TextTool.
    /// </summary>
    public static string HandlePlural(this int number, bool zeroIsPlural, params string[] words) => TextTool.HandlePlural(number, zeroIsPlural, words);

    public static string HandlePlural(this int number, params string[] words) => TextTool.HandlePlural(number, words);

    public static string FloatToString(this float value, int decimalsNumber) => TextTool.FloatToString(value, decimalsNumber);

    public static double GetTextExtent(this string text, double fontSize, bool directHeight = false, bool italic = false) => TextTool.GetTextExtent(text, fontSize, directHeight, italic);
}

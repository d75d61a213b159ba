using System.Globalization;
using System.Text;
using SkiaSharp;
using TalreLia.board;
using TalreLia.dawg;
using TalreLia.utils;
using Color = Microsoft.Maui.Graphics.Color;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.tools;

/// <summary>
/// Text helpers: string cutting and accents, the "//" (bold) and "&amp;&amp;" (bold, italic, red)
/// markup turned into formatted strings, joker colouring, fonts and text widths. The platform
/// subclass only says how a font file becomes a SkiaSharp typeface.
/// </summary>
public abstract class TextTool
{
    public enum FontType
    {
        ROBOTO
    }

    public enum CustomFontWeight
    {
        LIGHT, REGULAR, BOLD
    }

    public static FontType DefaultPlainTextFontType => FontType.ROBOTO;
    public static FontType DefaultFancyFontType => FontType.ROBOTO;

    private const string BOLD_TAG = "//";
    private const string BOLD_ITALIC_RED_TAG = "&&";

    // Font aliases registered by MauiProgram (ConfigureFonts) and the files behind them.
    private const string REGULAR_FONT = "RobotoRegular";
    private const string BOLD_FONT = "RobotoBold";
    private const string ITALIC_FONT = "RobotoItalic";
    private const string BOLD_ITALIC_FONT = "RobotoBoldItalic";

    private static readonly Dictionary<string, string> FontFiles = new()
    {
        { REGULAR_FONT, "Roboto-Regular.ttf" },
        { BOLD_FONT, "Roboto-Bold.ttf" },
        { ITALIC_FONT, "Roboto-Italic.ttf" },
        { BOLD_ITALIC_FONT, "Roboto-BoldItalic.ttf" }
    };

    private static readonly Dictionary<string, SKTypeface> SkTypefaces = new();

    /// <summary>
    /// The registered platform text tool, which knows where the font files are.
    /// </summary>
    private static TextTool Instance => DependencyService.Get<TextTool>();

    protected abstract SKTypeface CreateSkTypefaceFromAssetFont(string fontFilename);

    /// <summary>
    /// Loads the four Roboto typefaces once; a font that cannot be loaded is logged and text is
    /// then measured and drawn with SkiaSharp's default typeface.
    /// </summary>
    public static void InitSkTypefaces()
    {
        lock (SkTypefaces)
        {
            if (SkTypefaces.Count > 0)
                return;

            var textTool = Instance;
            if (textTool == null)
            {
                Logger.Log("InitSkTypefaces: no text tool registered");
                return;
            }

            foreach (var font in FontFiles)
            {
                try
                {
                    SkTypefaces[font.Key] = textTool.CreateSkTypefaceFromAssetFont(font.Value);
                }
                catch (Exception e)
                {
                    Logger.Log("InitSkTypefaces error for " + font.Value + ": " + e.Message);
                }
            }
        }
    }

    public static SKTypeface GetSkTypefaceFromAssetFont(bool isBold, bool isItalic)
    {
        lock (SkTypefaces)
        {
            return SkTypefaces.GetValueOrDefault(GetFont(isBold, isItalic));
        }
    }

    public virtual SKTypeface GetSkTypefaceFromAssetFont(FontType fontType, CustomFontWeight fontWeight, bool italic)
    {
        return GetSkTypefaceFromAssetFont(fontWeight == CustomFontWeight.BOLD, italic);
    }

    /// <summary>
    /// Returns the font alias; its name holds "Bold" and "Italic" as needed (CustomSkCanvas reads
    /// them back from it).
    /// </summary>
    public static string GetFont(bool directHeight = false, bool italic = false)
    {
        return directHeight ? italic ? BOLD_ITALIC_FONT : BOLD_FONT : italic ? ITALIC_FONT : REGULAR_FONT;
    }

    /// <summary>
    /// Only Roboto regular and bold are shipped: LIGHT is drawn as regular.
    /// </summary>
    public static string GetFont(FontType fontType, CustomFontWeight fontWeight, bool isItalic = false)
    {
        return GetFont(fontWeight == CustomFontWeight.BOLD, isItalic);
    }

    // ---- Widths ----

    public static double GetTextExtent(string text, double fontSize, bool directHeight = false, bool italic = false)
    {
        using var paint = new SKPaint
        {
            TextSize = (float)fontSize,
            Typeface = GetSkTypefaceFromAssetFont(directHeight, italic),
            IsAntialias = true
        };
        return paint.MeasureText(text ?? "");
    }

    public virtual double GetTextExtent(FontType fontType, string text, double fontSize, CustomFontWeight fontWeight, bool isItalic)
    {
        return GetTextExtent(text, fontSize, fontWeight == CustomFontWeight.BOLD, isItalic);
    }

    /// <summary>
    /// The width of the widest line.
    /// </summary>
    public static double GetMultiLinesTextExtent(string text, double fontSize, bool isBold)
    {
        return (text ?? "").Split('\n').Max(line => GetTextExtent(line, fontSize, isBold));
    }

    /// <summary>
    /// Capital letters, digits and '?' only (RobotoCapsCharFontInfo).
    /// </summary>
    public static double GetCharExtent(char letter, double fontSize, bool isBold = false)
    {
        return RobotoCapsCharFontInfo.GetCharSize(letter, fontSize, isBold);
    }

    public static double GetNumberExtent(string number, double fontSize, bool isBold = false)
    {
        return RobotoCapsCharFontInfo.GetNumberSize(number, fontSize, isBold);
    }

    /// <summary>
    /// Where to draw a text so that it is centred in a tile: x from the text width, y is the
    /// baseline, a capital's height (about 0.71 of the font size in Roboto) below the top of the
    /// centred capital.
    /// </summary>
    public static SKPoint GetTextPositionInTile(double tileWidth, double tileHeight, double textExtent, double fontSize)
    {
        return new SKPoint((float)((tileWidth - textExtent) * 0.5), (float)((tileHeight + fontSize * 0.71) * 0.5));
    }

    // ---- Strings ----

    /// <summary>
    /// Cuts from startIndex to endIndex (excluded), as Java's substring does.
    /// </summary>
    public static string Substring(string text, int startIndex, int endIndex)
    {
        return text.Substring(startIndex, endIndex - startIndex);
    }

    /// <summary>
    /// True when the text holds expected from startIndex on: ("le chat", 3, "ch") is true.
    /// </summary>
    public static bool SubstringCorrespondsTo(string text, int startIndex, string expected)
    {
        return startIndex >= 0 && startIndex + expected.Length <= text.Length
                               && string.CompareOrdinal(text, startIndex, expected, 0, expected.Length) == 0;
    }

    public static string Reverse(string text)
    {
        var chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    public static string ReplaceFirstOccurrence(string text, string search, string replace)
    {
        int index = text.IndexOf(search, StringComparison.Ordinal);
        return index < 0 ? text : text.Substring(0, index) + replace + text.Substring(index + search.Length);
    }

    public static string[] SplitString(string text, string separator, bool keepEmptyEntries = false)
    {
        return text.Split(separator, keepEmptyEntries ? StringSplitOptions.None : StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Removes accents and other combining marks: "Égérie" gives "Egerie"; the case is kept.
    /// </summary>
    public static string RemoveDiacritics(string text)
    {
        var builder = new StringBuilder();
        foreach (char c in text.Normalize(NormalizationForm.FormD))
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                builder.Append(c);
        }

        return builder.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Accents removed, ligatures spelled out ("Œ" gives "OE").
    /// </summary>
    public static string RemoveAccentuation(string text)
    {
        return RemoveDiacritics(text).Replace("Œ", "OE").Replace("œ", "oe").Replace("Æ", "AE").Replace("æ", "ae");
    }

    /// <summary>
    /// The word in upper case; with removeAccents, as the word lists hold it: no accents and only
    /// A-Z ("Aujourd'hui" gives "AUJOURDHUI"), otherwise accents kept ("ÉTÉ").
    /// </summary>
    public static string NormalizeWord(string word, bool removeAccents = true)
    {
        if (!removeAccents)
            return word.ToUpperInvariant();
        var normalized = RemoveAccentuation(word).ToUpperInvariant();
        return new string(normalized.Where(c => c is >= 'A' and <= 'Z').ToArray());
    }

    public static char NormalizeChar(char c)
    {
        var normalized = RemoveAccentuation(c.ToString());
        return normalized.Length > 0 ? normalized[0] : c;
    }

    public static string FloatToString(double value, int decimalsNumber)
    {
        return value.ToString("F" + decimalsNumber, CultureInfo.GetCultureInfo("fr-FR"));
    }

    /// <summary>
    /// The number followed by each word, each in the plural ("s" added) when the number is above
    /// one: HandlePlural(3, false, "joueur", "connecté") gives "3 joueurs connectés". French keeps
    /// zero singular; with zeroIsPlural, zero takes the plural ("0 secondes").
    /// </summary>
    public static string HandlePlural(int number, bool zeroIsPlural, params string[] words)
    {
        bool plural = number > 1 || number < -1 || number == 0 && zeroIsPlural;
        return number + " " + string.Join(" ", words.Select(word => plural && !word.EndsWith('s') && !word.EndsWith('x') ? word + "s" : word));
    }

    public static string HandlePlural(int number, params string[] words)
    {
        return HandlePlural(number, false, words);
    }

    // ---- Formatted strings ----

    public static FormattedString MakeFormatted(string text, double fontSize, bool isBold = false, bool isItalic = false, Color color = null)
    {
        var formattedString = new FormattedString();
        formattedString.Spans.Add(MakeSpan(text, fontSize, isBold, isItalic, color));
        return formattedString;
    }

    public static FormattedString MakeFormatted(FontType fontType, string text, double fontSize, bool isBold = false, bool isItalic = false, Color color = null)
    {
        return MakeFormatted(text, fontSize, isBold, isItalic, color);
    }

    private static Span MakeSpan(string text, double fontSize, bool isBold, bool isItalic, Color color)
    {
        var span = new Span
        {
            Text = text,
            FontSize = fontSize,
            FontFamily = GetFont(isBold, isItalic)
        };
        if (color != null)
            span.TextColor = color;
        return span;
    }

    /// <summary>
    /// The parts between two "//" are bold: "a //b// c" gives "a ", bold "b", " c".
    /// </summary>
    public static FormattedString MakeBold(string text, double fontSize, Color color = null)
    {
        var formattedString = new FormattedString();
        AddBoldSpans(formattedString, text, fontSize, false, color);
        return formattedString;
    }

    public static FormattedString MakeBold(FontType fontType, string text, double fontSize, Color color = null)
    {
        return MakeBold(text, fontSize, color);
    }

    private static void AddBoldSpans(FormattedString formattedString, string text, double fontSize, bool isItalic, Color color)
    {
        var parts = (text ?? "").Split(BOLD_TAG);
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].Length > 0)
                formattedString.Spans.Add(MakeSpan(parts[i], fontSize, i % 2 == 1, isItalic, color));
        }
    }

    /// <summary>
    /// The parts between two "&amp;&amp;" are bold, italic and red; elsewhere "//" marks bold.
    /// </summary>
    public static FormattedString MakeBoldAndItalicAndRed(string text, double fontSize)
    {
        var formattedString = new FormattedString();
        var parts = (text ?? "").Split(BOLD_ITALIC_RED_TAG);
        for (int i = 0; i < parts.Length; i++)
        {
            if (i % 2 == 1)
            {
                if (parts[i].Length > 0)
                    formattedString.Spans.Add(MakeSpan(parts[i].Replace(BOLD_TAG, ""), fontSize, true, true, Colors.wordIsNotValidTextColor));
            }
            else
            {
                AddBoldSpans(formattedString, parts[i], fontSize, false, null);
            }
        }

        return formattedString;
    }

    public static FormattedString MakeBoldAndItalicAndRed(FontType fontType, string text, double fontSize)
    {
        return MakeBoldAndItalicAndRed(text, fontSize);
    }

    /// <summary>
    /// Joins strings and formatted strings into one formatted string; a plain string keeps the
    /// label's own font.
    /// </summary>
    public static FormattedString Concat(params object[] parts)
    {
        var formattedString = new FormattedString();
        foreach (var part in parts)
        {
            if (part is FormattedString formattedPart)
            {
                foreach (var span in formattedPart.Spans.ToList())
                    formattedString.Spans.Add(new Span { Text = span.Text, FontSize = span.FontSize, FontFamily = span.FontFamily, TextColor = span.TextColor });
            }
            else if (part != null && part.ToString()!.Length > 0)
            {
                formattedString.Spans.Add(new Span { Text = part.ToString() });
            }
        }

        return formattedString;
    }

    /// <summary>
    /// The word's letters, those played with a joker in the joker colour. With
    /// italicForLastOdsWord, a word that only the last ODS holds is in italics.
    /// </summary>
    public static FormattedString GetJokerColoredWord(IWord word, bool italicForLastOdsWord, double fontSize, bool isBold = false, Color color = null)
    {
        bool isItalic = italicForLastOdsWord && WordsList.IsNewInLastOds(word.Word);
        return GetColoredLetters(word.Word, word.JokerReplacementLettersIndices, Colors.jokerTileTextColor, fontSize, isBold, isItalic, color);
    }

    public static FormattedString GetJokerColoredWord(FontType fontType, IWord word, bool italicForLastOdsWord, double fontSize, bool isBold = false, Color color = null)
    {
        return GetJokerColoredWord(word, italicForLastOdsWord, fontSize, isBold, color);
    }

    /// <summary>
    /// Every '?' (and, with lowerCaseIsJoker, every lower-case letter, a letter set on a joker) in
    /// the joker colour.
    /// </summary>
    public static FormattedString GetJokerColoredQuestionMarkString(string text, bool lowerCaseIsJoker, double fontSize, bool isBold, bool isItalic = false, Color color = null)
    {
        var jokerPositions = Enumerable.Range(0, text.Length).Where(i => text[i] == '?' || lowerCaseIsJoker && char.IsLower(text[i])).ToList();
        return GetColoredLetters(text, jokerPositions, Colors.jokerTileTextColor, fontSize, isBold, isItalic, color);
    }

    public static FormattedString GetJokerColoredHandLetter(HandLetters handLetters, double fontSize, bool isBold)
    {
        return GetJokerColoredQuestionMarkString(handLetters.HandLettersStringQuestionMark, false, fontSize, isBold);
    }

    /// <summary>
    /// An anagram (its letters and the positions of its jokers): the jokers in the joker colour
    /// and the added letter, when there is one, in the added-letter colour.
    /// </summary>
    public static FormattedString GetAdditionalAndJokerLetterColored(Pair<string, List<int>> word, char? additionalLetter, double fontSize)
    {
        var word1 = word.first;
        int additionalLetterPosition = additionalLetter == null ? -1 : Enumerable.Range(0, word1.Length)
            .Where(i => !word.second.Contains(i) && word1[i] == additionalLetter.Value).DefaultIfEmpty(-1).First();
        var formattedString = new FormattedString();
        for (int i = 0; i < word1.Length; i++)
        {
            var letterColor = word.second.Contains(i) ? Colors.jokerTileTextColor : i == additionalLetterPosition ? Colors.justAddedTileTextColor : Colors.defaultTextColor;
            formattedString.Spans.Add(MakeSpan(word1[i].ToString(), fontSize, false, false, letterColor));
        }

        return formattedString;
    }

    /// <summary>
    /// An extension (its letters and the positions of its jokers): the extensionLettersNumber
    /// letters added at the back (a negative number: in front) in the added-letter colour, jokers
    /// in the joker colour.
    /// </summary>
    public static FormattedString GetExtensionColored(Pair<string, List<int>> word, int extensionLettersNumber, double fontSize)
    {
        var word1 = word.first;
        var formattedString = new FormattedString();
        for (int i = 0; i < word1.Length; i++)
        {
            bool isExtension = extensionLettersNumber < 0 ? i < -extensionLettersNumber : i >= word1.Length - extensionLettersNumber;
            var letterColor = word.second.Contains(i) ? Colors.jokerTileTextColor : isExtension ? Colors.justAddedTileTextColor : Colors.defaultTextColor;
            formattedString.Spans.Add(MakeSpan(word1[i].ToString(), fontSize, false, false, letterColor));
        }

        return formattedString;
    }

    private static FormattedString GetColoredLetters(string text, List<int> coloredPositions, Color coloredPositionsColor, double fontSize, bool isBold, bool isItalic, Color color)
    {
        var formattedString = new FormattedString();
        int start = 0;
        // Consecutive letters of the same colour share one span.
        for (int i = 1; i <= text.Length; i++)
        {
            if (i == text.Length || coloredPositions.Contains(i) != coloredPositions.Contains(start))
            {
                formattedString.Spans.Add(MakeSpan(text.Substring(start, i - start), fontSize, isBold, isItalic,
                    coloredPositions.Contains(start) ? coloredPositionsColor : color));
                start = i;
            }
        }

        return formattedString;
    }
}

/*
 * Shows one row of a round-by-round summary: the round number, the hand letters, the best word and
 * the user's word, each with position and points. The row background is tinted by whether the
 * user's word scored as much as the best word. Init must be called after construction to fill and
 * size the labels. The text size depends on whether the device is a phone. The user-word text
 * comes from two virtual methods, so subclasses can change it.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.uiutils;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RoadMapItemLayout : CustomStackLayout
{
    public RoadMapItemLayout()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 16 on phones, 18 otherwise; the three word labels and every formatted span built here use
    /// it.
    /// </summary>
    protected static double FontSize => PlatformTool.IsPhone ? (double)16 : 18;

    public void Init(StoredMoveResult moveResult, int roundIndex)
    {
        // roundIndex is zero-based, so index 0 shows "1".
        RoundNumberLabel.Text = (roundIndex + 1).ToString();
        RoundNumberLabel.FontSize = PlatformTool.IsPhone ? (double)20 : 21;
        BackgroundColor = GetBackgroundRowColor(moveResult);
        var handLettersText = moveResult.GetHandLettersText(true, FontSize);
        var bestWordText = GetBestWordText(moveResult);
        var userWordText = GetUserWordText(moveResult);
        HandLettersLabelVar.FormattedText = handLettersText;
        BestWordLabelVar.FormattedText = bestWordText;
        UserWordLabelVar.FormattedText = userWordText;
        HandLettersLabelVar.FontSize = FontSize;
        BestWordLabelVar.FontSize = FontSize;
        UserWordLabelVar.FontSize = FontSize;
    }

    /// <summary>
    /// null (no word played) gives a red tint, true gives green, and false gives orange.
    /// </summary>
    private static Color GetBackgroundRowColor(bool? hasTopped)
    {
        if (!hasTopped.HasValue)
        {
            return Color.FromArgb("#22ff0000");
        }

        return hasTopped.Value ? Color.FromArgb("#2200ff00") : Color.FromArgb("#33ff8000");
    }

    private static Color GetBackgroundRowColor(StoredMoveResult moveResult)
    {
        bool? hasTopped;
        if (moveResult.UserWord != null)
        {
            // Compares points only, not the word itself; a different word worth the same 30 points
            // as the best still counts as topped.
            hasTopped = moveResult.UserWord.Points == moveResult.BestWord.Points;
        }
        else
        {
            bool? nullable = null;
            hasTopped = nullable;
        }

        return GetBackgroundRowColor(hasTopped);
    }

    private FormattedString GetUserWordText(StoredMoveResult moveResult)
    {
        if (moveResult.UserWord != null)
        {
            return GetFoundUserWordText(moveResult);
        }

        return GetNotFoundUserWordText(moveResult);
    }

    protected virtual FormattedString GetNotFoundUserWordText(StoredMoveResult moveResult)
    {
        var foundWord = moveResult.BestWord;
        // For a best word worth 42 points this shows "--- (-42)", the points the user missed.
        return TextTool.MakeFormatted(
            "--- (-" + foundWord.Points + ")",
            FontSize, false, false, null);
    }

    protected virtual FormattedString GetFoundUserWordText(StoredMoveResult moveResult)
    {
        AssertTool.AssertNotNull(moveResult.UserWord);
        // Scrabble words are drawn in MobileScrabbleColor; other words get a null color.
        Color color = moveResult.UserWord.IsScrabble ? Colors.MobileScrabbleColor : null;
        FormattedString jokerColoredWord = TextTool.GetJokerColoredWord(moveResult.UserWord, true, FontSize, false, color);
        // num is best minus user points. Best 40 and user 35 give "35 pts (-5)". A user word above
        // the best shows "+". Equal scores show "-0".
        int num = moveResult.BestWord.Points - moveResult.UserWord.Points;
        string positionAndPointsText = " (" + moveResult.UserWord.PositionString + ") " +
                                       moveResult.UserWord.Points + " pts" +
                                       " (" + ((num >= 0) ? "-" : "+") + Math.Abs(num) + ")";
        return TextTool.Concat(jokerColoredWord, positionAndPointsText);
    }

    private static FormattedString GetBestWordText(StoredMoveResult moveResult)
    {
        Color color = moveResult.BestWord.IsScrabble ? Colors.MobileScrabbleColor : null;
        FormattedString jokerColoredWord = TextTool.GetJokerColoredWord(moveResult.BestWord, true, FontSize, true, color);
        var positionAndPointsText = " (" + moveResult.BestWord.PositionString + ") " +
                               moveResult.BestWord.Points + " pts";
        FormattedString formatted = TextTool.MakeFormatted(positionAndPointsText, FontSize, true, false, null);
        return TextTool.Concat(jokerColoredWord, formatted);
    }
}

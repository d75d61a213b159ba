/*
 * Builds the formatted road-map line for one topping move. A missed word shows dashes, the point
 * deficit and the time retained. A found word shows the joker-coloured word, its position, points,
 * deficit, time spent and penalty time. Which parts appear depends on whether the user's points
 * match the best word's points, and on the TalreLia mode of the current topping page.
 */
using Microsoft.Maui.Controls;

using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

using Color = Microsoft.Maui.Graphics.Color;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ToppingRoadMapItemLayout : RoadMapItemLayout
{
    public ToppingRoadMapItemLayout()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The cast assumes the current page is a ToppingPage whenever these rows are built.
    /// </summary>
    private static ToppingPage ToppingPage => (ToppingPage) PlatformDependant.CurrentPage;

    protected override FormattedString GetNotFoundUserWordText(StoredMoveResult moveResult)
    {
        ToppingStoredMoveResult toppingMoveResult = (ToppingStoredMoveResult) moveResult;

        return TextTool.Concat(
            "---",
            ToppingRoadMapItemLayout.GetWordDeficitString(moveResult, false),
            ToppingRoadMapItemLayout.GetPenaltyString(toppingMoveResult, false)
        );
    }

    protected override FormattedString GetFoundUserWordText(StoredMoveResult moveResult)
    {
        AssertTool.AssertNotNull(moveResult.UserWord);
        ToppingStoredMoveResult toppingMoveResult = (ToppingStoredMoveResult) moveResult;
        // The top counts as found when the points are equal, even if the user's word differs from
        // the best word.
        bool topFound = (moveResult.BestWord.Points == (moveResult.UserWord.Points));
        Color? wordColor = (moveResult.UserWord.IsScrabble ? Colors.MobileScrabbleColor : null);
        FormattedString wordFormattedText =
            TextTool.GetJokerColoredWord(moveResult.UserWord, true, FontSize, false, wordColor);
        FormattedString wordPositionText =
            TextTool.MakeBold(" (" + moveResult.UserWord.PositionString + ")", FontSize);
        // In TalreLia mode the points always show; otherwise they show only when the top was
        // missed.
        FormattedString pointsText = TextTool.MakeBold(
            ((ToppingPage.IsTalreLiaTopping || !topFound)
                    ? " " + TrainingPage.FormatScore(moveResult.UserWord.Points)
                    : ""
            ), FontSize
        );
        // In TalreLia mode the points are already shown, so a comma joins them to the time. Found
        // case: ", trouvé en //time//".
        FormattedString topFoundText = TextTool.MakeBold(
            (topFound
                ? ((ToppingPage.IsTalreLiaTopping) ? "," : "")
                  + " trouvé en " + "//" + TimeTool.FormatMsToSecondsAndDs(toppingMoveResult.SpentTimeMs) + "//"
                : ""
            ), FontSize
        );
        return TextTool.Concat(
            wordFormattedText,
            wordPositionText,
            pointsText,
            ToppingRoadMapItemLayout.GetWordDeficitString(moveResult, topFound),
            topFoundText,
            ToppingRoadMapItemLayout.GetPenaltyString(toppingMoveResult, topFound)
        );
    }

    private static FormattedString GetWordDeficitString(StoredMoveResult moveResult, bool topFound)
    {
        // With no user word the gap is 0, so the deficit is the full best score. Example: best 80
        // and user 65 gives " (-15)"; user 90 gives " (+10)". This appears only in TalreLia mode
        // when the top was missed.
        int pointsGap = moveResult.UserWord?.Points ?? 0;
        int wordDeficit = moveResult.BestWord.Points - pointsGap;
        return TextTool.MakeBold(
            ((ToppingPage.IsTalreLiaTopping && !topFound)
                ? " (" + (wordDeficit >= 0 ? "-" : "+") + Math.Abs(wordDeficit) + ")"
                : ""
            ), FontSize
        );
    }

    private static FormattedString GetPenaltyString(ToppingStoredMoveResult moveResult, bool topFound)
    {
        // The retained time is the configured seconds plus the penalty seconds, in milliseconds.
        // Example: 60 s + 10 s = 70000. The penalty label depends on PenaltiesTotalNumberSec being
        // above zero, and the whole text appears only when the top was missed.
        int totalTime = (ToppingRoadMapItemLayout.ToppingPage.GetTimeSecondsFromStoredTimeSettings() + moveResult.PenaltiesTotalTimeSec) * 1000;
        return TextTool.MakeBold(
            (!topFound ? " (" + (moveResult.PenaltiesTotalNumberSec > 0 ? "//pénalité// : " : "")
                       + "temps retenu " + "//" + TimeTool.FormatMsToSecondsAndDs(totalTime) + "//)"
                       : ""
            ), FontSize
        );
    }
}

/*
 * Builds a scrollable road-map dialog that lists each move of a moves history and shows a summary
 * text above the list. The constructor stores the history, and Init then calls InitLayout, which
 * sets the summary label, adds one item layout per round with a thin black separator between
 * items, and scrolls to the last item after a delay. Update swaps in a new history and rebuilds
 * the list. Subclasses supply the item layout type and can change how each round's result and the
 * summary are read. The static text helpers read scores and settings from the current
 * TrainingPage.
 */
using TalreLia.pages;
using TalreLia.templates;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System;
using System.Linq;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class MobileRoadMapDialog : BaseRoadMapDialog
{
    protected abstract RoadMapItemLayout CreateRoadMapItemLayout();

    protected MobileRoadMapDialog(IMovesHistory movesHistory, string dialogId) : base("Feuille de route", dialogId)
    {
        InitializeComponent();
        MovesHistory = movesHistory;
    }

    protected static TrainingPage TrainingPage => (TrainingPage)BasePage;
    
    /// <summary>
    /// Limits the scroll view to half the screen in landscape and two thirds otherwise.
    /// </summary>
    protected override double DialogMaximumScrollViewHeightRatio => BasePage.ScreenTool.IsLandscape() ? 0.5f : 2f / 3f;

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitLayout();
    }

    private void InitLayout()
    {
        AdditionalRoadMapLabelVar.FontSize = PlatformTool.IsPhone ? 16 : 18;
        // GetSumUpText runs only when the history is not empty, so the tops percentage never
        // divides by a zero count here.
        AdditionalRoadMapLabelVar.FormattedText = TextTool.MakeBold(MovesHistory.IsEmpty ? "//Aucun coup joué//" : GetSumUpText(MovesHistory), AdditionalRoadMapLabelVar.FontSize);
        for (var i = 0; i < MovesHistory.Count; i++)
        {
            // A separator goes before every item except the first, so n rounds give n−1
            // separators.
            if (i > 0)
            {
                RoundsLayoutVar.Children.Add(new BoxView
                {
                    BackgroundColor = Colors.Black,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1
                });
            }

            var roundsLayout = CreateAndInitItemLayout(GetStoredMoveResultAt(i), i);
            RoundsLayoutVar.Children.Add(roundsLayout);
        }

        // Runs on the UI thread after 200 ms; ScrollToBottom checks for children because an empty
        // history adds none.
        DelayTool.DelayUiThreadAction(200, ScrollToBottom);
    }

    private void ScrollToBottom()
    {
        if (RoundsLayoutVar.Children.Any())
        {
            RoundsScrollViewVar.ScrollToAsync((Element)RoundsLayoutVar.Children.Last(), ScrollToPosition.End, false);
        }
    }

    public override void Update(IMovesHistory movesHistory)
    {
        MovesHistory = movesHistory;
        // InitLayout only appends children, so the old items must be removed first or they would
        // be listed twice.
        RoundsLayoutVar.Children.Clear();
        InitLayout();
    }

    /// <summary>
    /// Assumes the history is a FreeTrainingMovesHistory; other history types need an override or
    /// this cast throws.
    /// </summary>
    protected virtual StoredMoveResult GetStoredMoveResultAt(int roundIndex) => ((FreeTrainingMovesHistory)MovesHistory).Get(roundIndex);

    private RoadMapItemLayout CreateAndInitItemLayout(StoredMoveResult storedMoveResult, int roundIndex)
    {
        // A fresh layout from the subclass is initialised with its round's result and zero-based
        // index.
        var itemLayout = CreateRoadMapItemLayout();
        itemLayout.Init(storedMoveResult, roundIndex);
        return itemLayout;
    }

    protected virtual string GetSumUpText(IMovesHistory storedMovesHistory)
    {
        return GetGameTopText() + "\n" +
               GetScoreDifferenceText(false) + "\n" +
               GetFoundsTopsText(storedMovesHistory) + "\n" +
               GetFoundsScrabbleText(storedMovesHistory);
    }

    protected static string GetGameTopText() => "Top de la partie : //" + TrainingPage.FormatScore(TrainingPage.MaxScore) + "//";

    public static string GetScoreDifferenceText(bool showPercent)
    {
        var scoreDifference = TrainingPage.MaxScore - TrainingPage.UserScore;
        // For example, a top of 500 and a user score of 450 give a difference of 50, shown as "-"
        // plus 50, and with showPercent a 90.0 percentage. A negative difference shows "+". A
        // difference of zero shows "top" and no percentage.
        return "Négatif : //" + (scoreDifference == 0 ? "top" : (scoreDifference >= 0 ? "-" : "+") + TrainingPage.FormatScore(Math.Abs(scoreDifference))) + "//" + (showPercent && scoreDifference > 0 ? " (" + TrainingPage.FormatFloatToPercent(TrainingPage.UserScore * 100f / TrainingPage.MaxScore, 1) + ")" : "");
    }

    public static string GetFoundsTopsText(IMovesHistory storedMovesHistory)
    {
        var foundTopsNumber = storedMovesHistory.FoundTopsNumber;
        return "Tops trouvés : //" + foundTopsNumber + "/" + storedMovesHistory.Count + "// (" + TrainingPage.FormatFloatToPercent((foundTopsNumber * 100f) / storedMovesHistory.Count, 0) + ")";
    }

    public static string GetFoundsScrabbleText(IMovesHistory storedMovesHistory)
    {
        var maxPlayedLettersNumber = TrainingPage.StoredMaxPlayedLettersNumber;
        var canPutMoreThan7LettersWords = TrainingPage.CanPutMoreThan7LettersWords;
        // The seven-letter line shows its letter count only when longer words are allowed. With a
        // stored maximum of 9, lines for 8 and 9 letters follow, each labelled with its count.
        var scrabbleText = GetFoundScrabblesByLetterNumbersString(storedMovesHistory, 7, canPutMoreThan7LettersWords);
        
        for (int lettersNumber = 8; lettersNumber <= maxPlayedLettersNumber; lettersNumber++)
        {
            scrabbleText += "\n" + GetFoundScrabblesByLetterNumbersString(storedMovesHistory, lettersNumber, true);
        }

        return scrabbleText;
    }

    private static string GetFoundScrabblesByLetterNumbersString(IMovesHistory storedMovesHistory, int lettersNumber, bool includeLettersNumberInText)
    {
        var totalFoundScrabblesNumber = storedMovesHistory.GetTotalScrabblesNumber(lettersNumber);
        var foundScrabblesNumber = storedMovesHistory.GetFoundScrabblesNumber(lettersNumber);
        // The percentage is added only when the total is above zero, which avoids dividing by zero
        // for lengths with no scrabbles.
        return "Scrabbles" + (includeLettersNumberInText ? " (" + lettersNumber + " let.)" : "") + " trouvés : //" + foundScrabblesNumber + "/" + totalFoundScrabblesNumber + "//" + (totalFoundScrabblesNumber > 0 ? " (" + TrainingPage.FormatFloatToPercent((foundScrabblesNumber * 100f) / totalFoundScrabblesNumber, 0) + ")" : "");
    }

    protected override Grid MainDialogLayout => RoadMapDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => RoundsScrollViewVar;
    protected override Label DialogTitleLabel => RoadMapDialogTitleLabelVar;
    protected override Grid CrossToQuitLayout => RoadMapDialogTitleLayoutVar;
}

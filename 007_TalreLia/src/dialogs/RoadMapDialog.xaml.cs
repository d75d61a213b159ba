/*
 * Builds a scrollable "road map" dialog listing each played round of a training session, with a
 * bold summary label above the list. The history set in the constructor is read when Init runs
 * InitLayout, which fills the summary text and adds one item per round, separated by one-pixel
 * black lines. Update swaps in a new history and rebuilds the list. Subclasses supply the item
 * layout type and may replace the round lookup and the summary text. The static text helpers read
 * scores and settings through the current BasePage, cast to TrainingPage.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.templates;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Linq;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class RoadMapDialog : BaseRoadMapDialog
    {
        protected RoadMapDialog(IMovesHistory movesHistory, string dialogId) : base("Feuille de route", dialogId)
        {
            // The history is stored only after the XAML is loaded. The layout is built later, by
            // Init, which reads MovesHistory.
            InitializeComponent();

            MovesHistory = movesHistory;
        }

        /// <summary>
        /// This casts the shared BasePage, so it holds only while the active page is a
        /// TrainingPage.
        /// </summary>
        protected static TrainingPage TrainingPage => (TrainingPage)BasePage;

        /// <summary>
        /// The handler removes itself after its first run, so the view jumps to the last round
        /// once, after layout. InitLayout subscribes it again on each rebuild.
        /// </summary>
        private void ScrollToBottom(object sender, EventArgs e)
        {
            RoundsScrollViewVar.ScrollToAsync((Element)RoundsLayoutVar.Children.Last(), ScrollToPosition.End, false);
            RoundsScrollViewVar.LayoutChanged -= ScrollToBottom;
        }

        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init(basePage);
            
            InitLayout();
        }

        private void InitLayout()
        {
            // The scroll is hooked to LayoutChanged because the new children have no position
            // until layout has run.
            RoundsScrollViewVar.LayoutChanged += ScrollToBottom;

            AdditionalRoadMapLabelVar.FontSize = TalreLia.pages.BasePage.ScreenTool.IsTinyScreen() ? 16 : 18;
            // An empty history shows a fixed placeholder instead of the summary.
            AdditionalRoadMapLabelVar.SecureFormattedString = TextTool.MakeBold(TextTool.DefaultPlainTextFontType, MovesHistory.IsEmpty ? "//Aucun coup joué//" : GetSumUpText(MovesHistory), AdditionalRoadMapLabelVar.FontSize);

            for (int i = 0; i < MovesHistory.Count; i++)
            {
                // Separators go only between items. For 3 rounds the layout holds 5 children:
                // item, line, item, line, item.
                if (i > 0)
                    RoundsLayoutVar.Children.Add(new BoxView { BackgroundColor = Microsoft.Maui.Graphics.Colors.Black, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 });

                RoadMapItemLayout itemLayout = CreateAndInitItemLayout(GetStoredMoveResultAt(i), i);
                RoundsLayoutVar.Children.Add(itemLayout);
            }
        }

        public override void Update(IMovesHistory movesHistory)
        {
            MovesHistory = movesHistory;

            // Clearing first stops the rebuilt rounds from being added after the old ones.
            RoundsLayoutVar.Children.Clear();
            InitLayout();
        }

        protected virtual StoredMoveResult GetStoredMoveResultAt(int roundIndex)
        {
            return ((TrainingMovesHistory)MovesHistory).Get(roundIndex);
        }

        private RoadMapItemLayout CreateAndInitItemLayout(StoredMoveResult storedMoveResult, int roundIndex)
        {
            RoadMapItemLayout itemLayout = CreateRoadMapItemLayout();
            itemLayout.Init(storedMoveResult, roundIndex);

            return itemLayout;
        }

        protected virtual string GetSumUpText(IMovesHistory storedMovesHistory)
        {
            // The summary has three lines: the score gap, the tops found and the scrabble counts.
            // The percentage is left out of the score gap here.
            string text = GetScoreDifferenceText(false) + "\n";
            text += GetFoundsTopsText(storedMovesHistory) + "\n";
            text += GetFoundsScrabbleText(storedMovesHistory);

            return text;
        }

        public static string GetScoreDifferenceText(bool showPercent)
        {
            int userScore = TrainingPage.UserScore;
            int maxScore = TrainingPage.MaxScore;

            int diff = userScore - maxScore;

            // A zero gap reads "top". For example, a user score of 450 against a maximum of 500
            // gives a gap of 50, shown with a minus sign. With showPercent, 450*100/500 = 90 is
            // added, formatted with one decimal.
            return "Négatif : //" + (diff == 0 ? "top" : "-" + TrainingPage.FormatScore(Math.Abs(diff))) + "//" + (showPercent && diff < 0 ? " (" + TrainingPage.FormatFloatToPercent((float)userScore * 100 / maxScore, 1) + ")" : "");
        }

        public static string GetFoundsTopsText(IMovesHistory storedMovesHistory)
        {
            int foundTopsNumber = storedMovesHistory.FoundTopsNumber;

            // For example, 4 tops out of 10 rounds gives "4/10" and a rate of 40 with no decimals.
            return "Tops trouvés : //" + foundTopsNumber + "/" + storedMovesHistory.Count + "// (" + TrainingPage.FormatFloatToPercent((float)foundTopsNumber * 100 / storedMovesHistory.Count, 0) + ")";
        }

        public static string GetFoundsScrabbleText(IMovesHistory storedMovesHistory)
        {
            bool canPutMoreThan7LettersWords = TrainingPage.CanPutMoreThan7LettersWords;

            // The 7-letter line names its letter count only when longer words are allowed, because
            // otherwise it is the only scrabble line. If StoredMaxPlayedLettersNumber is 9, the
            // lines cover 7, 8 and 9 letters.
            string text = GetFoundScrabblesByLetterNumbersString(storedMovesHistory, 7, canPutMoreThan7LettersWords); //7 letters scrabble are always possible
            for (int lettersNumber = 8; lettersNumber <= TrainingPage.StoredMaxPlayedLettersNumber; lettersNumber++)
                text += "\n" + GetFoundScrabblesByLetterNumbersString(storedMovesHistory, lettersNumber, true);

            return text;
        }

        private static string GetFoundScrabblesByLetterNumbersString(IMovesHistory storedMovesHistory, int lettersNumber, bool includeLettersNumberInText)
        {
            int totalScrabblesNumber = storedMovesHistory.GetTotalScrabblesNumber(lettersNumber);
            int foundScrabblesNumber = storedMovesHistory.GetFoundScrabblesNumber(lettersNumber);

            // The percentage is added only when that length had at least one scrabble, so it is
            // never computed over a total of zero.
            return "Scrabbles" + (includeLettersNumberInText ? " (" + lettersNumber + " let.)" : "") + " trouvés : //" + foundScrabblesNumber + "/" + totalScrabblesNumber + "//" + (totalScrabblesNumber > 0 ? " (" + TrainingPage.FormatFloatToPercent((float)foundScrabblesNumber * 100 / totalScrabblesNumber, 0) + ")" : "");
        }

        protected override Grid MainDialogLayout => RoadMapDialogMainLayoutVar;

        protected override Label DialogTitleLabel => RoadMapDialogTitleLabelVar;

        protected override Grid CrossToQuitLayout => RoadMapDialogTitleLayoutVar;

        protected abstract RoadMapItemLayout CreateRoadMapItemLayout();
    }
}

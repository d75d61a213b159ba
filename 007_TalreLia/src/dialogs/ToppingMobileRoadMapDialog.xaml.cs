/*
 * Builds the road map dialog for topping training on top of MobileRoadMapDialog, supplying
 * topping-specific stored moves, item layouts and a summary text. NewInstance constructs the
 * dialog from a ToppingMovesHistory, calls Init with the page and then AdjustSize. The summary is
 * assembled from static helpers that read the current ToppingPage and the history. The TalreLia
 * variant appends joker usage and a score difference.
 */
using TalreLia.pages;
using TalreLia.utils;
using TalreLia.tools;
using TalreLia.templates;

namespace TalreLia.dialogs
{
    /// <summary>
    /// Logique d'interaction pour ToppingMobileRoadMapDialog.xaml
    /// </summary>
    public partial class ToppingMobileRoadMapDialog : MobileRoadMapDialog, IRoadMapDialog
    {
        //--------------------------------------------------------
        //  PUBLIC METHODS
        //--------------------------------------------------------
        public ToppingMobileRoadMapDialog(ToppingMovesHistory toppingMovesHistory) : base(toppingMovesHistory, "topping_road_map_dialog")
        {
           InitializeComponent();
        }

        //--------------------------------------------------------
        //  PRIVATE METHODS
        //--------------------------------------------------------

        private static ToppingPage ToppingPage
        {
            get
            {
                // The cast throws InvalidCastException if the shared training page is not a
                // ToppingPage.
                return (ToppingPage)MobileRoadMapDialog.TrainingPage;
            }
        }

        public static MobileRoadMapDialog NewInstance(BasePage? basePage, ToppingMovesHistory storedMovesHistory)
        {
            ToppingMobileRoadMapDialog toppingMobileRoadMapDialog = new ToppingMobileRoadMapDialog(storedMovesHistory);
            // Init receives the page, which may be null, and runs before AdjustSize, so sizing
            // happens on an initialised dialog.
            toppingMobileRoadMapDialog.Init(basePage);
            toppingMobileRoadMapDialog.AdjustSize();
            return toppingMobileRoadMapDialog;
        }

        protected override StoredMoveResult GetStoredMoveResultAt(int roundIndex)
        {
            // The inherited history is cast back to the topping type, so it must be the
            // ToppingMovesHistory given to the constructor.
            return ((ToppingMovesHistory)MovesHistory).Get(roundIndex);
        }

        protected override RoadMapItemLayout CreateRoadMapItemLayout()
        {
            return new ToppingRoadMapItemLayout();
        }

        protected override string GetSumUpText(IMovesHistory storedMovesHistory)
        {
            ToppingMovesHistory toppingMovesHistory = (ToppingMovesHistory)storedMovesHistory;
            // Every summary line except the last ends with a newline.
            string text = ToppingMobileRoadMapDialog.GetGameTopText() + "\n";
            text += ToppingMobileRoadMapDialog.GetAverageTimeByRoundText() + "\n";
            text += ToppingMobileRoadMapDialog.GetTotalTimeText(toppingMovesHistory) + "\n";
            text += ToppingMobileRoadMapDialog.GetFoundsTopsText(toppingMovesHistory) + "\n";
            text += ToppingMobileRoadMapDialog.GetFoundsScrabbleText(toppingMovesHistory);
            // Jokers and score difference only apply in the TalreLia topping variant, so other
            // variants end after the full-rack line without a trailing newline.
            if (ToppingPage.IsTalreLiaTopping)
            {
                text += "\n";
                string? totalJokersUsedNumberText = ToppingMobileRoadMapDialog.GetTotalJokersUsedNumberText(toppingMovesHistory);
                // The helper returns null when the page reports no joker count, and the joker line
                // is then left out.
                if (totalJokersUsedNumberText != null)
                {
                    text += totalJokersUsedNumberText + "\n";
                }
                text += ToppingMobileRoadMapDialog.GetScoreDifferenceText(false);
            }
            return text;
        }

        public static string GetAverageTimeByRoundText()
        {
            // The average is read from the shared BasePage, cast to ToppingPage, and wrapped in
            // the same "//" markers as the other summary values.
            string averageTimeText = TimeTool.FormatMsToSecondsAndDs(((ToppingPage)BasePage).UserAverageTimeMs, false);
            return "Temps moyen par coup : //" + averageTimeText + "//";
        }

        private static string GetTotalTimeText(ToppingMovesHistory storedMovesHistory)
        {
            long totalTimeMs = ToppingPage.GetTotalSpentTimeMs(storedMovesHistory);
            // The long total is narrowed to int before it is formatted.
            return ToppingPage.GetTotalTimeText((int)totalTimeMs);
        }

        private static string? GetTotalJokersUsedNumberText(ToppingMovesHistory storedMovesHistory)
        {
            int totalJokersUsedNumber = ToppingPage.GetUsedTotalJokersUsedNumberText(storedMovesHistory);
            // A value of -1 from the page means there is no count to show.
            if (totalJokersUsedNumber == -1)
            {
                return null;
            }

            // The maximum is rounds times the ClueType values; for example, 10 rounds with 3 clue
            // types gives 30, and 12 jokers give 40 percent. An empty history gives a float
            // division by zero, which yields NaN rather than throwing.
            string jokersUsedPercentText = TrainingPage.FormatFloatToPercent(totalJokersUsedNumber / (float)(storedMovesHistory.Count * Enum.GetValues<ClueType>().Length) * 100f, 0);
            return "Jokers utilisés : //" + totalJokersUsedNumber + "/" + storedMovesHistory.Count * Enum.GetValues<ClueType>().Length + "// (" + jokersUsedPercentText + ")";
        }

    }
}

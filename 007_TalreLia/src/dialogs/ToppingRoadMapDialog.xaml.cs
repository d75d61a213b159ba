/*
 * Adapts the road map dialog to the timed "topping" mode, using a ToppingMovesHistory and
 * ToppingRoadMapItemLayout items. NewInstance builds the dialog, runs Init, which fills the layout
 * from the history, and then AdjustSize, in that order. The summary puts the average and total
 * times first. The joker count and the score gap are added only when IsTalreLiaTopping is set.
 */
using TalreLia.pages;
using TalreLia.templates;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Linq;
using TalreLia.tools;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToppingRoadMapDialog : RoadMapDialog, IRoadMapDialog
    {
        public ToppingRoadMapDialog(ToppingMovesHistory toppingMovesHistory) : base(toppingMovesHistory, "topping_road_map_dialog")
        {
            // This loads this subclass's own XAML after the base constructor has loaded the base
            // one.
            InitializeComponent();
        }

        /// <summary>
        /// It works only while the active page is a ToppingPage.
        /// </summary>
        private static ToppingPage ToppingPage => (ToppingPage)TrainingPage;

        public static RoadMapDialog NewInstance(ToppingMovesHistory storedMovesHistory)
        {
            ToppingRoadMapDialog dialog = new ToppingRoadMapDialog(storedMovesHistory);
            // Init must come before AdjustSize so that sizing sees the filled rounds and summary.
            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        protected override StoredMoveResult GetStoredMoveResultAt(int roundIndex)
        {
            return ((ToppingMovesHistory)MovesHistory).Get(roundIndex);
        }

        protected override RoadMapItemLayout CreateRoadMapItemLayout()
        {
            return new ToppingRoadMapItemLayout();
        }

        protected override string GetSumUpText(IMovesHistory storedMovesHistory)
        {
            ToppingMovesHistory toppingMovesHistory = (ToppingMovesHistory)storedMovesHistory;

            // The timed summary starts with times and has no score gap unless IsTalreLiaTopping is
            // set.
            string text = GetAverageTimeByRoundText() + "\n";
            text += getTotalTimeText(toppingMovesHistory) + "\n";
            text += GetFoundsTopsText(toppingMovesHistory) + "\n";
            text += GetFoundsScrabbleText(toppingMovesHistory);

            if (ToppingPage.IsTalreLiaTopping)
            {
                text += "\n";
                string getTotalJokersUsedNumberText = GetTotalJokersUsedNumberText(toppingMovesHistory);
                // A null result means no joker total is available, so that line is skipped
                // entirely.
                if (getTotalJokersUsedNumberText != null)
                    text += getTotalJokersUsedNumberText + "\n";

                text += GetScoreDifferenceText(false);
            }

            return text;
        }

        public static string GetAverageTimeByRoundText()
        {
            string text = TimeTool.FormatMsToSecondsAndDs(((ToppingPage)BasePage).UserAverageTimeMs, false);
            return "Temps moyen par coup : //" + text + "//";
        }

        private string getTotalTimeText(ToppingMovesHistory storedMovesHistory)
        {
            return ToppingPage.GetTotalTimeText(ToppingPage.GetTotalSpentTimeMs(storedMovesHistory));
        }

        private static string GetTotalJokersUsedNumberText(ToppingMovesHistory storedMovesHistory)
        {
            // The page signals that no joker total is available by returning -1.
            int total = ToppingPage.GetUsedTotalJokersUsedNumberText(storedMovesHistory);
            if (total == -1)
                return null;

            // The maximum is one joker per clue type per round. If ClueType had 3 values, 10
            // rounds would allow 30 jokers, and 6 used would read "6/30" at a rate of 20.
            string percent = TrainingPage.FormatFloatToPercent((float)total / (storedMovesHistory.Count * Enum.GetValues<ClueType>().Length) * 100, 0);

            return "Jokers utilisés : //" + total + "/" + (storedMovesHistory.Count * Enum.GetValues<ClueType>().Length) + "// (" + percent + ")";
        }
    }
}

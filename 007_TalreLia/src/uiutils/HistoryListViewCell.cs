/*
 * Builds one row of the history list: four labels bound to the row item's RoundNumStr,
 * PlayerAndPoints, Word and Info properties, plus PlayerColor for the second label's text color.
 * The labels sit side by side in a single-row, four-column grid whose height comes from
 * LayoutTool. The font size is read once per label while the cell is built.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class HistoryListViewCell : ViewCell
    {
        /// <summary>
        /// Re-evaluated on every read, but each label reads it only once at construction, so
        /// existing cells keep their size: 16 on tiny screens, 18 otherwise.
        /// </summary>
        private static int ItemFontSize => BasePage.ScreenTool.IsTinyScreen() ? 16 : 18;

        public HistoryListViewCell()
        {
            var height = LayoutTool.GetHistoryListViewItemHeight();

            // Its width of 30 matches the first grid column's absolute width of 30.
            var roundNumLabel = new CustomBoldLabel
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.defaultTextColor,
                FontSize = ItemFontSize,
                WidthRequest = 30,
            };
            var playerAndPointsLabel = new CustomSpannableLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = ItemFontSize,
            };
            var wordLabel = new CustomSpannableLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.defaultTextColor,
                FontSize = ItemFontSize,
                Margin = new Thickness(5, 0, 0, 0),
            };
            var infoLabel = new CustomRegularLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.defaultTextColor,
                FontSize = ItemFontSize,
                Margin = new Thickness(2, 0, 0, 0),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
            };

            roundNumLabel.SetBinding(Label.TextProperty, new Binding("RoundNumStr"));
            // These two labels bind CustomSpannableLabel's formatted-string property instead of
            // Text, unlike the round number and info labels.
            playerAndPointsLabel.SetBinding(CustomSpannableLabel.SecureFormattedStringProperty, new Binding("PlayerAndPoints"));
            wordLabel.SetBinding(CustomSpannableLabel.SecureFormattedStringProperty, new Binding("Word"));
            infoLabel.SetBinding(Label.TextProperty, new Binding("Info"));
            // This label gets no fixed TextColor, so its color comes only from the bound
            // PlayerColor.
            playerAndPointsLabel.SetBinding(Label.TextColorProperty, new Binding("PlayerColor"));

            // The three Auto columns size to their labels' content after the fixed 30-unit first
            // column; the info label stays on one line and truncates at its tail.
            var grid = new Grid
            {
                HeightRequest = height,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.onlineModeSpecLayoutBackgroundColor,
                Margin = 2,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            // Grid.Add takes the column before the row, so each label lands in row 0 of its own
            // column.
            grid.Add(roundNumLabel, 0, 0);
            grid.Add(playerAndPointsLabel, 1, 0);
            grid.Add(wordLabel, 2, 0);
            grid.Add(infoLabel, 3, 0);

            View = grid;
        }
    }
}

/*
 * Builds a grid table of tournament game results whose code matches the one stored in settings,
 * one row per game. Row 0 holds six bold header labels, each later row holds the win type, the
 * short date and four player names, and a name is bold when its licensee number equals the current
 * player's. Vertical separators are added last so they can span every row. When no game matches,
 * the grid is hidden and the no-game label shown instead.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Storage;
using TalreLia.managers;
using TalreLia.pages;
using TalreLia._toolkit;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;

namespace TalreLia.dialogs;

public partial class TournamentGameResultsDialog : BaseDialogWithTitle
{
    public TournamentGameResultsDialog() {
        InitializeComponent();
    }

    protected override void Init(BasePage? basePage = null) {
        InitGameResultsListView();
    }

    private void InitGameResultsListView() {
        List<TournamentGameResult> gameResults = new List<TournamentGameResult>();
        
        foreach(var gameResult in UIManager.TournamentGameResulManager.List.Where(gameResult => gameResult.FfttCode == Settings.GetFftCodeToShowTournament())) {
            gameResults.Add(gameResult);
        }

        ResultsLayoutVar.Children.Clear();
        
        // Column 0 takes the remaining width (Star) and the other five size to their content.
        int columns = 6;
        
        for(int j = 0; j < columns ; j++) {
            ResultsLayoutVar.ColumnDefinitions.Add(new ColumnDefinition {
                Width = j >= 1 ? GridLength.Auto : GridLength.Star
            });
        }

        ResultsLayoutVar.RowDefinitions.Add(new RowDefinition {
            Height = GridLength.Auto
        });

        // Header labels are placed in row 0, so result rows start at 1.
        AddTitleColumn(ResultsLayoutVar, StringsManager.GetString("STSend_the_mail_how_to_win"), 0);
        AddTitleColumn(ResultsLayoutVar, StringsManager.GetString("STSend_the_mail_date"), 1);
        AddTitleColumn(ResultsLayoutVar, StringsManager.GetString("STSend_the_mail_player1"), 2);
        AddTitleColumn(ResultsLayoutVar, StringsManager.GetString("STSend_the_mail_player2"), 3);
        AddTitleColumn(ResultsLayoutVar, StringsManager.GetString("STSend_the_mail_player3"), 4);
        AddTitleColumn(ResultsLayoutVar, StringsManager.GetString("STSend_the_mail_player4"), 5);

        for(int row = 0; row < gameResults.Count ; row++) {
            ResultsLayoutVar.RowDefinitions.Add(new RowDefinition {
                Height = GridLength.Auto
            });

            // Each result goes one row below its index, e.g. the first result in row 1.
            AddItemColumn(ResultsLayoutVar, gameResults[row].MadeLost, 0, row + 1, false);
            AddItemColumn(ResultsLayoutVar, Helpers.GetShortDateString(gameResults[row].Date), 1, row + 1, false);
            // Indexes 0 to 3 assume each result holds at least four players; a null name shows as
            // empty text.
            AddItemColumn(ResultsLayoutVar, gameResults[row].Players[0].LastNameFirstName ?? string.Empty, 2, row + 1, gameResults[row].Players[0].LicenseeNumber == UIManager.Player!.LicenseeNumber);
            AddItemColumn(ResultsLayoutVar, gameResults[row].Players[1].LastNameFirstName ?? string.Empty, 3, row + 1, gameResults[row].Players[1].LicenseeNumber == UIManager.Player!.LicenseeNumber);
            AddItemColumn(ResultsLayoutVar, gameResults[row].Players[2].LastNameFirstName ?? string.Empty, 4, row + 1, gameResults[row].Players[2].LicenseeNumber == UIManager.Player!.LicenseeNumber);
            AddItemColumn(ResultsLayoutVar, gameResults[row].Players[3].LastNameFirstName ?? string.Empty, 5, row + 1, gameResults[row].Players[3].LicenseeNumber == UIManager.Player!.LicenseeNumber);
        }

        // Separators run after all rows are defined because each one takes the current row count
        // as its span.
        HandleVerticalSeparators(ResultsLayoutVar);

        // Exactly one of the table and the no-game label is visible.
        ResultsLayoutVar.IsVisible = gameResults.Count > 0;
        NoGamePlayedLabelVar.IsVisible = gameResults.Count == 0;
    }

    /// <summary>
    /// Text size is 11 passed through Settings.GetTextSize, larger than the header's 7.
    /// </summary>
    private static void AddItemColumn(Grid grid, string text, int columnIndex, int rowIndex, bool isBold) {
        var box = new Label {
            Text = text,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3),
            TextColor = ColorsUtils.GetTextColorColor(),
            FontSize = Settings.GetTextSize(11),
            FontAttributes = isBold ? FontAttributes.Bold : FontAttributes.None
        };

        grid.Add(box, columnIndex, rowIndex);
    }

    private static void AddTitleColumn(Grid grid, string text, int columnIndex) {
        var box = new Label {
            Text = text,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3),
            TextColor = ColorsUtils.GetTextColorColor(),
            FontSize = Settings.GetTextSize(7),
            FontAttributes = FontAttributes.Bold
        };

        grid.Add(box, columnIndex, 0);
    }

    private void HandleVerticalSeparators(Grid grid) {
        // Stopping one short of the column count leaves the last column without a right-hand line:
        // with six columns, columns 0 to 4 get one.
        for(int columnIndex = 0; columnIndex < grid.ColumnDefinitions.Count - 1; columnIndex++) {
            // Add a vertical line at the end of the column
            CreateVerticalSeparator(grid, columnIndex);
        }
    }

    private void CreateVerticalSeparator(Grid grid, int columnIndex) {
        // HorizontalOptions End pins the 2-wide line to the right edge of its column.
        var verticalLine = new BoxView {
            BackgroundColor = new Color(WindowManagerUtils.LineColor),
            WidthRequest = 2, // Width of the line
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(0)
        };

        // Add the BoxView to the end of the column (aligned to the right side of the Grid)
        grid.Add(verticalLine, columnIndex, 0);
        Grid.SetRowSpan(verticalLine, grid.RowDefinitions.Count); // Cover all rows
    }
}

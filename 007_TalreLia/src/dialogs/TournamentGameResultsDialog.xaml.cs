/*
 * Builds a dialog that shows a list of tournament game results as a table. NewInstance creates the
 * dialog, fills it in Init and then sizes it. InitGameResultsListView builds a Grid with one title
 * row and one 30-unit row per result. Data columns alternate with 1-unit black separator columns.
 * The table is framed and, when there are too many rows to fit the screen height, wrapped in a
 * ScrollView. When the list is empty, only the "no game played" label is shown.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;
using ILabel = TalreLia.uiutils.ILabel;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TournamentGameResultsDialog : BaseDialogWithTitle
{
    /// <summary>
    /// Star weights for the five data columns: 1+3+3+3+3 = 13 shares. The game number column gets
    /// 1/13 of the width left after the four fixed 1-unit separator columns.
    /// </summary>
    private const int GAME_NUMBER_ROW_WIDTH_SCALE = 1;
    private const int TOTAL_TIME_ROW_WIDTH_SCALE = 3;
    private const int AVERAGE_TIME_ROW_WIDTH_SCALE = 3;
    private const int MISSED_TOPS_NUMBER_ROW_WIDTH_SCALE = 3;
    private const int NEGATIVE_ROW_WIDTH_SCALE = 3;
    /// <summary>
    /// Extra height added to the grid on top of its rows.
    /// </summary>
    private const int RESULTS_GRID_VERTICAL_ADDITIONAL_VALUE = 3;

    /// <summary>
    /// Divides the height left for results by the 30-unit row height. The result is not rounded.
    /// For example, if MaxDialogHeight were 800 and DialogHeightWithoutResults 85, this gives 715 /
    /// 30 ≈ 23.8, so a scroll view is added from 24 results on.
    /// </summary>
    private static double MaxResultsWithoutScrollViewNumber => (MaxDialogHeight - DialogHeightWithoutResults) / 30; // how many results can be displayed without the need to add a scroll view for the whole dialog

    /// <summary>
    /// Default screen height, converted from pixels to dp so it matches the layout units used
    /// below.
    /// </summary>
    private static double MaxDialogHeight => ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height);
    private List<TournamentGameResult> GameResults { get; }
    private static int ItemFontSize => PlatformTool.IsPhone ? 16 : 18;
    /// <summary>
    /// Fixed 45 units for the dialog's non-result content, plus the dialog content padding's top
    /// and bottom.
    /// </summary>
    private static double DialogHeightWithoutResults => 45 + LayoutTool.DialogContentPadding.VerticalThickness;
    /// <summary>
    /// For example, 5 results give 3 + (5 + 1) * 30 = 183.
    /// </summary>
    private double TotalResultsGridHeight => RESULTS_GRID_VERTICAL_ADDITIONAL_VALUE + (GameResults.Count + 1) * 30; // 30 == rows height, + 1 for the title row

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.WIDE;

    /// <summary>
    /// GameResults is set here because Init reads it. Callers go through NewInstance so that Init
    /// and AdjustSize run after it is set.
    /// </summary>
    protected TournamentGameResultsDialog(List<TournamentGameResult> gameResults) : base("Résultat des parties", "tournament_game_results_dialog", true, BaseDialog.LeftOrRight.DEFAULT, true)
    {
        InitializeComponent();
        GameResults = gameResults;
    }

    /// <summary>
    /// The order matters: Init builds the table from GameResults, then AdjustSize runs once the
    /// content exists.
    /// </summary>
    public static TournamentGameResultsDialog NewInstance(BasePage basePage, List<TournamentGameResult> gameResults)
    {
        TournamentGameResultsDialog newTournamentGameResultsDialog = new(gameResults);
        newTournamentGameResultsDialog.Init();
        newTournamentGameResultsDialog.AdjustSize();
        return newTournamentGameResultsDialog;
    }

    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        InitGameResultsListView();
    }


    /// <summary>
    /// An empty list shows the "no game played" label and adds no table.
    /// </summary>
    private void InitGameResultsListView()
    {
        bool areGamesPlayed = GameResults.Count > 0;
        NoGamePlayedLabelVar.IsVisible = !areGamesPlayed;

        if (areGamesPlayed)
        {
            // Even column indices (0, 2, 4, 6, 8) hold data; odd indices are fixed 1-unit columns
            // for the vertical separators.
            Grid gameResultsGrid = new()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition()
                    {
                        Width = new GridLength(GAME_NUMBER_ROW_WIDTH_SCALE, GridUnitType.Star)
                    },
                    new ColumnDefinition()
                    {
                        Width = 1
                    },
                    new ColumnDefinition()
                    {
                        Width = new GridLength(TOTAL_TIME_ROW_WIDTH_SCALE, GridUnitType.Star)
                    },
                    new ColumnDefinition()
                    {
                        Width = 1
                    },
                    new ColumnDefinition()
                    {
                        Width = new GridLength(AVERAGE_TIME_ROW_WIDTH_SCALE, GridUnitType.Star)
                    },
                    new ColumnDefinition()
                    {
                        Width = 1
                    },
                    new ColumnDefinition()
                    {
                        Width = new GridLength(MISSED_TOPS_NUMBER_ROW_WIDTH_SCALE, GridUnitType.Star)
                    },
                    new ColumnDefinition()
                    {
                        Width = 1
                    },
                    new ColumnDefinition()
                    {
                        Width = new GridLength(NEGATIVE_ROW_WIDTH_SCALE, GridUnitType.Star)
                    }
                },
                ColumnSpacing = 0,
                RowSpacing = 0,
                HeightRequest = TotalResultsGridHeight
            };

            // Row 0 is the title row, so result i goes in row i + 1.
            gameResultsGrid.RowDefinitions.Add(new RowDefinition()
            {
                Height = 30
            });

            for (int i = 0; i < GameResults.Count; i++)
            {
                gameResultsGrid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = 30
                });
            }

            // Separators are added before the labels, and each one spans every row.
            HandleVerticalSeparators(gameResultsGrid);

            AddTitleColumn(gameResultsGrid, "Partie", 0);
            AddTitleColumn(gameResultsGrid, "Temps total", 2);
            AddTitleColumn(gameResultsGrid, "Temps moyen", 4);
            AddTitleColumn(gameResultsGrid, "Tops manqués", 6);
            AddTitleColumn(gameResultsGrid, "Négatif", 8);

            for (int i = 0; i < GameResults.Count; i++)
            {
                TournamentGameResult gameResult = GameResults[i];
                // Results that are not ToppingTournamentGameResult leave the total time, average
                // time and missed tops cells empty. Their game number and negative cells are still
                // filled.
                ToppingTournamentGameResult toppingGameResult = gameResult as ToppingTournamentGameResult;

                string totalTime = toppingGameResult is not null ? TimeTool.FormatMsToHourMinSec(toppingGameResult.TotalTimeMs, true, true) : "";
                string averageTime = toppingGameResult is not null ? TimeTool.FormatMsToHourMinSec(toppingGameResult.AverageTimeMs, true, true) : "";
                // For example, 2 missed tops over 10 rounds shows "2 / 10".
                string missedTopsNumber = toppingGameResult is not null ? $"{toppingGameResult.MissedTopsNumber} / {gameResult.RoundsNumber}" : "";

                AddItemColumn(gameResultsGrid, gameResult.GameNumber.ToString(), 0, i + 1, true);
                AddItemColumn(gameResultsGrid, totalTime, 2, i + 1, false);
                AddItemColumn(gameResultsGrid, averageTime, 4, i + 1, false);
                AddItemColumn(gameResultsGrid, missedTopsNumber, 6, i + 1, false);
                // Negative over total game score, for example "3 / 20".
                AddItemColumn(gameResultsGrid, $"{gameResult.Negative} / {gameResult.TotalGameScore}", 8, i + 1, false);
            }

            // The frame gets the same height as the grid so the border fits all rows.
            View content = new Frame()
            {
                Content = gameResultsGrid,
                HeightRequest = TotalResultsGridHeight,
                Padding = 0,
                Margin = 0,
                BorderColor = Microsoft.Maui.Graphics.Colors.Black,
                BackgroundColor = TalreLia.utils.Colors.desktopRoadMapBackgroundColor
            };

            // Compares the result count against the fractional limit. The ScrollView keeps a
            // 20-unit gap on the right of the table.
            if (GameResults.Count > MaxResultsWithoutScrollViewNumber)
            {
                content = new ScrollView()
                {
                    Content = content,
                    Padding = new Thickness(0, 0, 20, 0)
                };
            }

            // Inserted at index 0 so the table comes before any children the layout already has.
            ResultsLayoutVar.Children.Insert(0, content);
        }
    }

    /// <summary>
    /// Data cells are end-aligned with an 8 by 1 margin. Only the game number column is bold.
    /// </summary>
    private static void AddItemColumn(Grid grid, string text, int columnIndex, int rowIndex, bool isBold)
    {
        ILabel item = CreateItem(text, alignment: TextAlignment.End, isBold: isBold, includeMargin: true);
        grid.Add((View)item, columnIndex, rowIndex);
    }

    /// <summary>
    /// Each title is a label stacked above a 1-unit black line, forming the header underline for
    /// that data column. It always goes in row 0.
    /// </summary>
    private static void AddTitleColumn(Grid grid, string text, int columnIndex)
    {
        ILabel item = CreateItem(text, isBold: true);
        CustomStackLayout layout = new()
        {
            Orientation = StackOrientation.Vertical,
            HeightRequest = 30,
            Children =
            {
                (View) item,
                new BoxView()
                {
                    BackgroundColor = Microsoft.Maui.Graphics.Colors.Black,
                    HeightRequest = 1
                }
            }
        };

        grid.Add(layout, columnIndex, 0);
    }

    /// <summary>
    /// Picks the bold or regular label class from isBold. Every label gets a height of 30 to match
    /// the grid rows and is vertically centred.
    /// </summary>
    private static ILabel CreateItem(string text, TextAlignment alignment = TextAlignment.Center, bool isBold = true, bool includeMargin = false)
    {
        ILabel label;

        if (isBold)
        {
            label = new CustomBoldLabel();
        }
        else
        {
            label = new CustomRegularLabel();
        }

        label.Text = text;
        label.FontSize = ItemFontSize;
        ((View)label).HeightRequest = 30;
        label.HorizontalTextAlignment = alignment;
        ((View)label).HorizontalOptions = LayoutOptions.FillAndExpand;
        ((View)label).VerticalOptions = LayoutOptions.Center;
        ((View)label).Margin = includeMargin ? new Thickness(8, 1) : 0;

        return label;
    }

    /// <summary>
    /// Separators go only in the odd columns between data columns. No separator is added after the
    /// last column.
    /// </summary>
    private void HandleVerticalSeparators(Grid grid)
    {
        CreateVerticalSeparator(grid, 1); // Game number separator
        CreateVerticalSeparator(grid, 3); // Total time separator
        CreateVerticalSeparator(grid, 5); // Average time separator
        CreateVerticalSeparator(grid, 7); // Missed tops number separator
    }

    private void CreateVerticalSeparator(Grid grid, int columnIndex)
    {
        BoxView separator = new()
        {
            BackgroundColor = Microsoft.Maui.Graphics.Colors.Black,
            WidthRequest = 1,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.End
        };

        grid.Add(separator, columnIndex, 0);

        // The span of 1 + count covers the title row and every result row, so each line runs the
        // full table height.
        Grid.SetRowSpan(separator, 1 + GameResults.Count);
    }

    /// <summary>
    /// These overrides hand the base dialog the layout, title label and close-cross elements from
    /// the XAML.
    /// </summary>
    protected override Grid MainDialogLayout => TournamentGameResultsDialogMainLayoutVar;

    protected override Label DialogTitleLabel => TournamentGameResultsDialogTitleLabelVar;

    protected override Grid CrossToQuitLayout => TournamentGameResultsDialogTitleLayoutVar;
}

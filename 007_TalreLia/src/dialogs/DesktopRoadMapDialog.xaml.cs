/*
 * Builds a dialog that shows a game's road map as a bordered grid with one row per round, plus a
 * one-line summary label under it. Init and Update both run InitLayout. InitLayout asks the
 * derived class for column definitions, vertical separators, over-title rows and title columns, in
 * that order. HandleRows then fills each round row from MovesHistory, and the finished table is
 * inserted at the top of RoundsLayoutVar. Every row is ROUND_ITEM_HEIGHT tall, and a table taller
 * than the space left on screen is wrapped in a ScrollView. Update removes the previously inserted
 * table before rebuilding, so repeated updates do not stack tables.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using Image = Microsoft.Maui.Controls.Image;
using Label = Microsoft.Maui.Controls.Label;
using Colors = TalreLia.utils.Colors;
using ILabel = TalreLia.uiutils.ILabel;

namespace TalreLia.dialogs;

public abstract partial class DesktopRoadMapDialog: BaseRoadMapDialog
{
    /// <summary>
    /// Relative width weights for the table's columns, left to derived classes that build
    /// GetColumnDefinitions; the half values (1.5, 2.5) are why some are doubles.
    /// </summary>
    protected const int PLAYER_NAME_ROW_WIDTH_SCALE = 3;
    protected const int ROUND_NUMBER_ROW_WIDTH_SCALE = 1;
    protected const int TIRAGE_ROW_WIDTH_SCALE = 4;
    protected const int TIME_ROW_WIDTH_SCALE = 3;
    protected const int CUMUL_TIME_ROW_WIDTH_SCALE = 3;
    protected const int PENALTY_ROW_WIDTH_SCALE = 2;
    protected const int HELP_ROW_WIDTH_SCALE = 1;
    protected const int ABANDON_ROW_WIDTH_SCALE = 1;
    protected const int PLAYER_WORD_ROW_WIDTH_SCALE = 4;
    protected const double PLAYER_WORD_POSITION_ROW_WIDTH_SCALE = 1.5;
    protected const int PLAYER_WORD_SCORE_ROW_WIDTH_SCALE = 2;
    protected const int PLAYER_NEGATIVE_ROW_WIDTH_SCALE = 2;
    protected const int TOP_WORD_ROW_WIDTH_SCALE = 4;
    protected const double TOP_WORD_POSITION_ROW_WIDTH_SCALE = 1.5;
    protected const int TOP_WORD_SCORE_ROW_WIDTH_SCALE = 2;
    protected const double PLAYER_CUMUL_SCORE_ROW_WIDTH_SCALE = 2.5;
    protected const double PLAYER_CUMUL_NEGATIVE_ROW_WIDTH_SCALE = 2.5;
    protected const double TOTAL_SCORE_ROW_WIDTH_SCALE = 2.5;

    private const int RESULTS_GRID_VERTICAL_ADDITIONAL_VALUE = 2;

    /// <summary>
    /// Height in dp of every grid row, header rows included. It drives the cell heights, the grid
    /// and frame heights, and the number of rows that fit before scrolling.
    /// </summary>
    protected const int ROUND_ITEM_HEIGHT = 22;

    // For every roadmap:
    public const double ADDITIONAL_TEXT_VIEW_HEIGHT = 40;
    /// <summary>
    /// Only the top value (8) counts vertically, so a visible summary label adds 8 +
    /// ADDITIONAL_TEXT_VIEW_HEIGHT = 48 to DialogHeightWithoutRounds.
    /// </summary>
    public static readonly Thickness AdditionalTextMargin = new Thickness(10, 8, 0, 0);

    /// <summary>
    /// Read by AddTitleColumn, where only WIN and FORFEIT draw an icon on each side of the player's
    /// name; the other states show the label alone.
    /// </summary>
    public enum GameResultPlayerState
    {
        DEFAULT, // No result yet (the game goes on), or none to show.
        WIN,
        FORFEIT,
        EQUALITY, // A drawn game (Classic's match sheet): no icon.
        LOSS
    }

    /// <summary>
    /// A player's result from the winners' ids (null while the game goes on): the only winner
    /// wins, a player who gave up forfeits, several winners draw, anyone else loses.
    /// </summary>
    public static GameResultPlayerState GetGameResultPlayerState(List<string> winnerPlayerIds, string playerId, bool isForfeit)
        => winnerPlayerIds != null && winnerPlayerIds.Count == 1 && winnerPlayerIds.Contains(playerId) ? GameResultPlayerState.WIN
            : isForfeit ? GameResultPlayerState.FORFEIT
            : winnerPlayerIds == null ? GameResultPlayerState.DEFAULT
            : winnerPlayerIds.Count > 1 ? GameResultPlayerState.EQUALITY : GameResultPlayerState.LOSS;

    /// <summary>
    /// Selects the label class in CreateItem. BOLD and REGULAR show the text's plain string and
    /// wrap by character, while SPANNABLE keeps the formatted spans (such as coloured jokers) on
    /// one truncated line.
    /// </summary>
    protected enum LabelType
    {
        BOLD,
        REGULAR,
        SPANNABLE
    }

    /// <summary>
    /// These four hooks are called by InitRoundsLayout on a fresh grid, before HandleRows fills the
    /// round rows.
    /// </summary>
    protected abstract void AddTitleColumns(Grid grid);

    protected abstract void AddOverTitleRows(Grid grid);

    protected abstract ColumnDefinitionCollection GetColumnDefinitions();

    protected abstract void HandleVerticalSeparators(Grid grid);

    /// <summary>
    /// Header rows at the top of the grid: row 0 holds over-titles and row 1 holds titles. Round i
    /// is placed at row TitleRowsNumber + i.
    /// </summary>
    protected virtual int TitleRowsNumber => 2;

    protected DesktopRoadMapDialog(IMovesHistory movesHistory, string dialogId,
        string title = "Feuille de route"): base(title, dialogId)
    {
        // Creates the XAML-named elements (the ...Var members) used later by InitLayout and the
        // layout overrides; the table itself is built only when Init runs.
        InitializeComponent();
        MovesHistory = movesHistory;
    }

    /// <summary>
    /// Rows of 22 dp that fit in the screen height once the fixed parts are taken out. For example,
    /// with an 800 dp screen and 113 dp of fixed height, (800 - 113) / 22 ≈ 31.2, so a 32nd round
    /// row triggers scrolling.
    /// </summary>
    private double MaxRowsWithoutScrollViewNumber => (MaxDialogHeight - DialogHeightWithoutRounds) / ROUND_ITEM_HEIGHT;

    /// <summary>
    /// The default screen height in pixels, converted to dp so it can be compared with the dp
    /// heights used in this class.
    /// </summary>
    private static double MaxDialogHeight => ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height);

    // Used for all dialog implementations. Some specific works has to be done by hand, but for sure:
    // In portrait mode, phones have some specific scale
    protected static int ItemFontSize => PlatformTool.IsPhone ? 14 : 16;

    private double DialogHeightWithoutRounds
    {
        get
        {
            var hasAdditionalRoundMapLabel = ShouldAdditionalRoadMapLabelBeVisible;
            // A fixed 45 plus the dialog content padding, plus 48 more when the summary label is
            // shown. For example, 45 + 20 padding + 48 = 113.
            return 45
                   + LayoutTool.DialogContentPadding.VerticalThickness
                   + (hasAdditionalRoundMapLabel ? AdditionalTextMargin.VerticalThickness + ADDITIONAL_TEXT_VIEW_HEIGHT : 0);
        }
    }

    /// <summary>
    /// Header rows and round rows all at 22 dp. For example, 10 rounds give (10 + 2) * 22 = 264,
    /// and the frame adds 2 for 266.
    /// </summary>
    private double TotalRoundsGridHeight => (RowsNumber + TitleRowsNumber) * ROUND_ITEM_HEIGHT;

    /// <summary>
    /// Row count used for the grid height, the scroll decision and the separator spans; derived
    /// tables may count rows other than rounds.
    /// </summary>
    protected virtual int RowsNumber => RoundsNumber;

    private double TotalRoundsFrameHeight => 2 // Frame border
                                                       + TotalRoundsGridHeight;

    protected override void Init(BasePage? basePage = null)
    {
        // The base Init runs first, so anything it prepares is ready before the table and label
        // are built.
        base.Init(basePage);
        InitLayout();
    }

    private void InitLayout()
    {
        // The table is inserted before the label settings below. With zero rounds no table is
        // built, and the label alone shows the placeholder text.
        InitRoundsLayout();

        // The same flag also decides whether DialogHeightWithoutRounds reserves 48 dp for this
        // label.
        AdditionalRoadMapLabelVar.IsVisible = ShouldAdditionalRoadMapLabelBeVisible;
        AdditionalRoadMapLabelVar.FontSize = ItemFontSize;
        AdditionalRoadMapLabelVar.FormattedText = TextTool.MakeBold(RoundsNumber == 0
            ? "//Aucun coup joué//"
            : GetSumUpText(), ItemFontSize);
    }

    /// <summary>
    /// Builds the rounds table and puts it above the summary label; a road map laid out otherwise
    /// (Classic's phone one) builds its own view and hands it to AddRoundsView.
    /// </summary>
    protected virtual void InitRoundsLayout()
    {
        // There is at least two rounds (initial word and one move)
        if (RoundsNumber > 0)
        {
            // Spacing is zero, so the only lines between cells are the BoxViews added by
            // AddItemColumn, AddTitleColumn and the vertical separators. The fixed height matches
            // 22 dp per row.
            var resultsGrid = new Grid
            {
                ColumnDefinitions = GetColumnDefinitions(),
                RowDefinitions = GetRowDefinitions(),
                ColumnSpacing = 0,
                RowSpacing = 0,
                HeightRequest = TotalRoundsGridHeight,
            };

            // Separators are added first, then the header cells, then the round rows.
            HandleVerticalSeparators(resultsGrid);
            AddOverTitleRows(resultsGrid);
            AddTitleColumns(resultsGrid);
            HandleRows(resultsGrid);

            // The frame's black border wraps the grid and is 2 dp taller than it
            // (TotalRoundsFrameHeight).
            View roundMapFrame = new Frame
            {
                HeightRequest = TotalRoundsFrameHeight,
                BorderColor = Microsoft.Maui.Graphics.Colors.Black,
                Margin = 0,
                Padding = 0,
                Content = resultsGrid,
                BackgroundColor = RoadmapBackgroundColor,
            };

            // Compares only RowsNumber; the header rows are left out of this count.
            if (RowsNumber > MaxRowsWithoutScrollViewNumber)
            {
                // Only the frame's container changes; the grid inside keeps its full height and
                // scrolls as a whole.
                roundMapFrame = new ScrollView
                {
                    Content = roundMapFrame,
                    // Margin to show a.. margin near the ScrollBar
                    Padding = new Thickness(0, 0, 20, 0)
                };
            }

            AddRoundsView(roundMapFrame);
        }
    }

    protected void AddRoundsView(View roundsView)
    {
        var rounds = RoundsLayoutVar;
        // Index 0 puts the table ahead of the layout's other children. Update relies on this
        // position when it removes the old table.
        rounds.Insert(0, roundsView);
    }

    protected virtual Color RoadmapBackgroundColor => Colors.desktopRoadMapBackgroundColor;

    /// <summary>
    /// Overriding this also removes the label's 48 dp from the height budget, which leaves more
    /// room before scrolling starts.
    /// </summary>
    protected virtual bool ShouldAdditionalRoadMapLabelBeVisible => true;

    protected virtual int RoundsNumber => MovesHistory.Count;

    /// <summary>
    /// Walks MovesHistory in order, keeping running totals for the player and the best word. The
    /// differences are signed from the player's side: "-" means behind, "+" means ahead, and "top"
    /// means equal. For example, round 1 scores 20 against 30 and shows "-10", cumul "-10". Round 2
    /// scores 40 against 35 and shows "+5", with cumul 60 against 65 showing "-5".
    /// </summary>
    protected virtual void HandleRows(Grid grid)
    {
        var hisPlayerCounter = 0;
        var oppPlayerCounter = 0;
        long playerTotalTimeMs = 0;
        for (var i = 0; i < MovesHistory.Count; i++)
        {
            var lastRow = i == MovesHistory.Count - 1;
            var moveResult = GetStoredMoveResultAt(i);
            var hisWord = moveResult.UserWord;
            var oppWord = moveResult.BestWord;

            // A round without a user word counts 0 points. BestWord is dereferenced
            // unconditionally, so every stored result must carry one.
            var hisPoints = hisWord?.Points ?? 0;
            var oppPoints = oppWord.Points;

            hisPlayerCounter += hisPoints;
            oppPlayerCounter += oppPoints;

            // A top means equal points, whatever word was played.
            var hasTopped = hisPoints == oppPoints;
            var differenceWithOpp = moveResult.BestWord.Points - (moveResult.UserWord?.Points ?? 0);
            var differenceCumulWithOpp = oppPlayerCounter - hisPlayerCounter;
            var differenceWithOppString = hasTopped ? "top" : ((differenceWithOpp >= 0) ? "-" : "+") + Math.Abs(differenceWithOpp);
            var differenceCumulWithOppString = oppPlayerCounter == hisPlayerCounter ? "top" : ((differenceCumulWithOpp >= 0) ? "-" : "+") + Math.Abs(differenceCumulWithOpp);
            
            // Round No.
            AddItemColumn(grid, (i + 1).ToString(), LabelType.BOLD,0, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            
            // Letters
            AddItemColumn(grid, moveResult.GetHandLettersText(false), LabelType.REGULAR, 2, TitleRowsNumber + i, TextAlignment.Start, lastRow, null, null, 1);

            // The override receives the time total from before this round. It returns the
            // milliseconds to add to that total and the column where the word cells start.
            var additionColumns = AddAdditionColumns(grid, moveResult, i, playerTotalTimeMs, hasTopped, lastRow);
            playerTotalTimeMs += additionColumns.first;

            // Words:
            var columnCounter = additionColumns.second;
            
            // Word cells advance two columns at a time. With the default start at 4, they land on
            // columns 4, 6, 8 and 10 for the player, 12, 14 and 16 for the best word, and 18, 20
            // and 22 for the cumulative totals.
            AddItemColumn(grid, hisWord != null ? TextTool.GetJokerColoredWord(hisWord, true, ItemFontSize, hisWord.IsScrabble) : "", LabelType.SPANNABLE,columnCounter, TitleRowsNumber + i, TextAlignment.Start,lastRow, null, null, 1);
            AddItemColumn(grid, hisWord != null ? hisWord.PositionString : "", LabelType.REGULAR, columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            AddItemColumn(grid, hisWord != null ? hisWord.Points.ToString() : "", LabelType.REGULAR,columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            AddItemColumn(grid, differenceWithOppString, hasTopped ? LabelType.BOLD : LabelType.REGULAR,columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);

            AddItemColumn(grid, TextTool.GetJokerColoredWord(moveResult.BestWord, true, ItemFontSize, moveResult.BestWord.IsScrabble), LabelType.SPANNABLE,columnCounter += 2, TitleRowsNumber + i, TextAlignment.Start,lastRow, null, null, 1);
            AddItemColumn(grid, moveResult.BestWord.PositionString, LabelType.REGULAR, columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            AddItemColumn(grid, moveResult.BestWord.Points.ToString(), LabelType.REGULAR,columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            
            AddItemColumn(grid, hisPlayerCounter.ToString(), LabelType.REGULAR, 
                columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            AddItemColumn(grid, differenceCumulWithOppString, LabelType.REGULAR,
                columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
            AddItemColumn(grid, oppPlayerCounter.ToString(), LabelType.REGULAR,
                columnCounter += 2, TitleRowsNumber + i, TextAlignment.End, lastRow, null, null, 1);
        }
    }

    /// <summary>
    /// The default adds no time and starts the word cells at column 4, after the round number (0)
    /// and the letters (2).
    /// </summary>
    protected virtual Pair<long, int> AddAdditionColumns(Grid grid, StoredMoveResult moveResult, int roundIndex,
        long playerTotalTimeMs, bool hasTopped, bool isLastRow)
    {
        // Does nothing
        return new Pair<long, int>(0, 4);
    }

    /// <summary>
    /// The rows of the table; a table with other header rows (Classic's match sheet) builds its
    /// own.
    /// </summary>
    protected virtual RowDefinitionCollection GetRowDefinitions() => GetRowDefinitions(RoundsNumber);

    /// <summary>
    /// Always two header rows, however TitleRowsNumber is overridden, followed by one 22 dp row per
    /// round.
    /// </summary>
    private static RowDefinitionCollection GetRowDefinitions(int roundsNumber)
    {
        var res = new RowDefinitionCollection
        {
            new() {Height = ROUND_ITEM_HEIGHT},
            new() {Height = ROUND_ITEM_HEIGHT},
        };
        for (var i = 0; i < roundsNumber; i++)
        {
            res.Add(new RowDefinition
            {
                // Tirage, score, helps, cumul, mot, score
                Height = ROUND_ITEM_HEIGHT
            });
        }

        return res;
    }

    /// <summary>
    /// A cell is a label stacked over a bottom border BoxView. The label gets the row height minus
    /// the border minus 2. For example, 22 - 1 - 2 = 19, while the last row drops its border and
    /// gets 20.
    /// </summary>
    protected static void AddItemColumn(Grid grid, FormattedString text, LabelType labelType, int columnIndex, int rowIndex, TextAlignment alignment,
        bool isLastRow, Color textColor = null, Color borderColor = null, double borderThickness = 1)
    {
        Color backgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;

        var resultRow = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            HeightRequest = ROUND_ITEM_HEIGHT,
            Children =
            {
                (View)CreateItem(text, labelType, ROUND_ITEM_HEIGHT - (isLastRow ? 0 : borderThickness) - 2, alignment, true, textColor),
                new BoxView
                {
                    BackgroundColor = borderColor ?? Colors.desktopRoadMapSeparatorColor,
                    HeightRequest = isLastRow ? 0 : borderThickness
                }
            },
            BackgroundColor = backgroundColor
        };
        grid.Add(resultRow, columnIndex, rowIndex);
    }

    /// <summary>
    /// The form of the older tables (Classic's): the shared Alignment, start by default, and a
    /// separator under every row.
    /// </summary>
    protected static void AddItemColumn(Grid grid, FormattedString text, LabelType labelType, int columnIndex, int rowIndex, Alignment alignment = Alignment.START)
        => AddItemColumn(grid, text, labelType, columnIndex, rowIndex, AlignmentHelper.GetTextAlignment(alignment), false);

    /// <summary>
    /// Over-titles and merged titles go in row 0 and plain titles in row 1. The label and its
    /// divider total 22 (21 + 1 or 20 + 2), or 44 when merged (42 + 2) across two rows. A positive
    /// columnSpan is applied instead of, not together with, the two-row span.
    /// </summary>
    protected static void AddTitleColumn(Grid grid, FormattedString text, int columnIndex, int columnSpan = 0, bool isOverTitle = false,
        bool mergeWithOverTitle = false, Color textColor = null, GameResultPlayerState gameResultPlayerState = GameResultPlayerState.DEFAULT,
        bool isBold = false)
    {
        var heightRequest = mergeWithOverTitle ? ROUND_ITEM_HEIGHT * 2 - 2 : ROUND_ITEM_HEIGHT - ((isOverTitle ? 1 : 2));
        var label = CreateItem(text, isBold ? LabelType.BOLD : LabelType.REGULAR, heightRequest, TextAlignment.Center, textColor: textColor);
        label.VerticalTextAlignment = TextAlignment.Center;
        View labelWrapper;
        // The same icon is placed on both sides of the label: a trophy for a win, the forfeit icon
        // for a forfeit.
        if (gameResultPlayerState is GameResultPlayerState.WIN or GameResultPlayerState.FORFEIT)
        {
            var firstImageView = new CustomImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 18,
                WidthRequest = 18,
                Margin = new Thickness(3, 0),
                ImageSourceName = gameResultPlayerState == GameResultPlayerState.WIN ? "trophy_icon" : "forfeit_icon"
            };
            var secondImageView = new CustomImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 18,
                WidthRequest = 18,
                Margin = new Thickness(3, 0),
                ImageSourceName = gameResultPlayerState == GameResultPlayerState.WIN ? "trophy_icon" : "forfeit_icon"
            };
            labelWrapper = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    firstImageView,
                    (View)label,
                    secondImageView
                }
            };
        }
        else
        {
            labelWrapper = (View)label;
        }
        // Dividers are 1 dp under over-titles and 2 dp under titles, which keeps each header stack
        // at the row height counted above.
        View divider = new BoxView
        {
            BackgroundColor = Microsoft.Maui.Graphics.Colors.Black,
            HeightRequest = (isOverTitle ? 1 : 2)
        };
        CustomStackLayout child = new()
        {
            Orientation = StackOrientation.Vertical,
            HeightRequest = heightRequest + divider.HeightRequest,
            Children = { labelWrapper, divider }
        };

        // A merged title starts in row 0 and, through the row span below, also covers row 1.
        grid.Add(child, columnIndex, isOverTitle || mergeWithOverTitle ? 0 : 1);
        if (columnSpan > 0)
        {
            Grid.SetColumnSpan(child, columnSpan);
        }
        else if (mergeWithOverTitle)
        {
            Grid.SetRowSpan(child, 2);
        }
    }

    /// <summary>
    /// Every label fills its cell width and is centred vertically. includeMargin adds 2 dp
    /// horizontally and 1 dp vertically, and textColor falls back to the default text colour.
    /// </summary>
    private static ILabel CreateItem(FormattedString? text, LabelType labelType, double height, TextAlignment alignment = TextAlignment.Center,
        bool includeMargin = false, Color? textColor = null)
    {
        switch (labelType)
        {
            case LabelType.BOLD:
                // Bold and regular labels take text.ToString() as plain text, so span formatting
                // is lost.
                return new CustomBoldLabel
                {
                    Text = text.ToString(),
                    FontSize = ItemFontSize,
                    TextColor = textColor ?? Colors.defaultTextColor,
                    HeightRequest = height,
                    HorizontalTextAlignment = alignment,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = includeMargin ? new Thickness(2, 1) : new Thickness(0),
                    LineBreakMode = Microsoft.Maui.LineBreakMode.CharacterWrap
                };
            case LabelType.REGULAR:
                return new CustomRegularLabel
                {
                    Text = text.ToString(),
                    FontSize = ItemFontSize,
                    TextColor = textColor ?? Colors.defaultTextColor,
                    HeightRequest = height,
                    HorizontalTextAlignment = alignment,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = includeMargin ? new Thickness(2, 1) : new Thickness(0),
                    LineBreakMode = Microsoft.Maui.LineBreakMode.CharacterWrap
                };
            case LabelType.SPANNABLE:
                // Spannable labels keep the spans and are limited to one line with tail
                // truncation, so long words do not grow the 22 dp row.
                return new CustomSpannableLabel
                {
                    FormattedText = text,
                    FontSize = ItemFontSize,
                    TextColor = textColor ?? Colors.defaultTextColor,
                    HeightRequest = height,
                    HorizontalTextAlignment = alignment,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = includeMargin ? new Thickness(2, 1) : new Thickness(0),
                    LineBreakMode = Microsoft.Maui.LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
            default:
                // Only reached by a LabelType value outside the three cases; the caller then gets
                // null.
                AssertTool.ShouldNotBeCalled();
                return null;
        }
    }

    /// <summary>
    /// The separator sits at the right edge of its column and spans down to the last row. For
    /// example, with 2 title rows and 5 rows, starting at row 0 it spans 7 rows, and starting at
    /// row 1 it spans 6.
    /// </summary>
    protected void CreateVerticalSeparator(Grid grid, int columnIndex, int separatorWidth = 1, bool fromTop = true)
    {
        View verticalSeparator = new BoxView
        {
            BackgroundColor = Microsoft.Maui.Graphics.Colors.Black,
            WidthRequest = separatorWidth,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.End
        };

        grid.Add(verticalSeparator, columnIndex, fromTop ? 0 : 1);
        Grid.SetRowSpan(verticalSeparator, TitleRowsNumber + RowsNumber - (fromTop ? 0 : 1));
    }
    
    protected virtual StoredMoveResult GetStoredMoveResultAt(int roundIndex)
    {
        // The cast throws InvalidCastException for any other history type, so dialogs with other
        // histories override this method.
        return ((FreeTrainingMovesHistory)MovesHistory).Get(roundIndex);
    }

    public override void Update(IMovesHistory movesHistory)
    {
        // The new history is read by RoundsNumber, HandleRows and GetSumUpText during the rebuild
        // below.
        MovesHistory = movesHistory;

        // There are at least two rounds (initial word and at least a move)
        // HACK CHECK: Only one round on Roundslayout: removing it before recreating the layout
        if (RoundsLayoutVar.Count == 2)
        {
            // Removing index 0 drops the table inserted by AddRoundsView last time, so InitLayout
            // does not stack a second one above it. The removal only happens when the layout holds
            // exactly two children.
            RoundsLayoutVar.RemoveAt(0);
        }

        InitLayout();

        // Runs after the rebuild so the dialog is sized against the new content.
        AdjustSize();
    }

    /// <summary>
    /// Joins the tops text and the scrabble text into one line, turning the scrabble text's line
    /// breaks into " | " separators.
    /// </summary>
    protected virtual string GetSumUpText()
    {
        var foundsTopsText = MobileRoadMapDialog.GetFoundsTopsText(MovesHistory) + " | ";
        var foundsScrabbleText = MobileRoadMapDialog.GetFoundsScrabbleText(MovesHistory).Replace("\n", " | ");
        return foundsTopsText + foundsScrabbleText;
    }

    /// <summary>
    /// These four overrides hand the XAML-named elements to the base dialog, which uses them for
    /// its main layout, scrolling, title and close cross.
    /// </summary>
    protected override Grid? MainDialogLayout => DesktopRoadMapDialogMainLayoutVar;

    protected override ScrollView? DialogMainScrollView => DesktopRoadMapDialogMainScrollViewVar;

    protected override Label? DialogTitleLabel => DesktopRoadMapDialogTitleLabelVar;

    protected override Grid? CrossToQuitLayout => DesktopRoadMapDialogTitleLayoutVar;
}

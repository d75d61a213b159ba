/*
 * Builds the whole topping training page in code and keeps each named view in a field so other
 * members of the partial class can reach it. InitializeComponent makes a root grid and puts a
 * three-column layout in it: the board area on the left, a 1-unit black separator, and the
 * controls column on the right. It then stacks a dimming view and three centred menu hosts in the
 * same cell and assigns Content last. Each Build* helper creates one region, fills its fields,
 * sets its own Grid row or column, and returns the region for its caller to add. Clicked events
 * are attached to the page's handler methods as each control is created.
 */
using TalreLia.pages;
using TalreLia.templates;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using System.Diagnostics.CodeAnalysis;
using AppColors = TalreLia.utils.Colors;
using GraphicsColors = Microsoft.Maui.Graphics.Colors;

namespace TalreLia.pages;

public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
{
    /// <summary>
    /// Root grid with no row or column definitions, so every child shares its single cell and
    /// children added later are drawn over earlier ones.
    /// </summary>
    private Grid MainGridLayoutVar;
    /// <summary>
    /// Wrapper placed in the root grid that holds MainLayoutVar, the three-column main layout.
    /// </summary>
    private MainGridLayout MainGridVar;
    private MainLayout MainLayoutVar;
    private Grid MainLeftLayoutVar;
    private BoxView BoardTopSeparatorViewVar;
    private Grid BoardLayoutContainerVar;
    /// <summary>
    /// Vertical stack arranged as a cross: column numbers on top, then the row numbers, letters
    /// grid and row numbers, then column numbers at the bottom.
    /// </summary>
    private CustomStackLayout BoardLayoutVar;
    private CustomStackLayout BoardColumnsNumbersTopLayoutVar;
    private CustomStackLayout BoardRowsNumbersLeftLayoutVar;
    private Grid BoardMainGridVar;
    private BoardLettersGrid BoardLettersGridVar;
    private CustomStackLayout BoardRowsNumbersRightLayoutVar;
    private CustomStackLayout BoardColumnsNumbersBottomLayoutVar;
    private BoxView BoardRightSeparatorViewVar;
    private Grid ControlsLayoutVar;
    private BoxView ControlsTopSeparatorViewVar;
    private VerticalStackLayout ReplayLeftButtonsLayoutVar;
    private CustomImageGridButton LeaveReplayButtonVar;
    private CustomImageGridButton ReplayLeftButtonVar;
    private Grid ListAndToastRightLayoutVar;
    private CustomImageGridButton HideWordsListLeftButtonVar;
    private Grid ToppingControlButtonsLayoutVar;
    private Grid HandLettersControlButtonsVar;
    private CustomWhiteBackgroundImageGridButton DisplayIndicesListButtonVar;
    private CustomWhiteBackgroundImageGridButton SortLettersButtonVar;
    private CustomWhiteBackgroundImageGridButton ShuffleLettersButtonVar;
    private CustomWhiteBackgroundImageGridButton TakeBackLastLetterButtonVar;
    /// <summary>
    /// Occupies the same cell as HandLettersControlButtonsVar and starts hidden.
    /// </summary>
    private ClueButtonsLayout ClueButtonsLayoutVar;
    private Grid ToppingLastRoundResultLayoutVar;
    private Grid ToppingLastRoundWordLayoutVar;
    private CustomSpannableLabel ToppingWordResultWordLabelVar;
    private CustomBoldLabel ToppingWordResultPositionLabelVar;
    private CustomBoldLabel ToppingWordResultScoreLabelVar;
    private CustomImageGridButton ToppingWordResultInfoButtonVar;
    private HorizontalStackLayout ToppingLastRoundScoreLayoutVar;
    private CustomSpannableLabel ToppingScoreResultLabelVar;
    private CustomImageGridButton ToppingScoreResultInfoButtonVar;
    private Grid BestEnteredWordLayoutVar;
    private Grid BestEnteredWordLayoutContentVar;
    private CustomBoldLabel BestEnteredWordTitleLabelVar;
    private BestWordsListView BestWordsListViewVar;
    private CustomStackLayout LastEnteredWordLayoutVar;
    private CustomBoldLabel LastEnteredWordTitleLabelVar;
    private CustomSpannableLabel LastEnteredWordWordLabelVar;
    private CustomBoldLabel LastEnteredWordPositionLabelVar;
    private CustomBoldLabel LastEnteredWordScoreLabelVar;
    private CustomImageGridButton LastEnteredWordInfoButtonVar;
    private Grid LastEnteredWordValidityInfoContainerVar;
    private CustomBoldLabel LastEnteredWordValidityInfoLabelVar;
    private CustomStackLayout OnlineModeLayoutVar;
    private CustomStackLayout OnlineModeScoresLayoutVar;
    private CustomStackLayout OnlineMenuLayoutVar;
    private CustomStackLayout SpecLayoutVar;
    private CustomStackLayout SpecSwitchButtonsVar;
    private SpectateLayoutTabButton SpecPlayersSwitchButtonVar;
    private SpectateLayoutTabButton SpecHistorySwitchButtonVar;
    private CustomStackLayout SpecPlayersLayoutVar;
    private CustomStackLayout SpecHistoryLayoutVar;
    /// <summary>
    /// Starts hidden and sits in the Star row of the list-and-toast grid.
    /// </summary>
    private Grid NotInvasiveToastGridVar;
    private CustomBoldLabel NotInvasiveToastLabelVar;
    private Grid ScoreTimeLayoutVar;
    private Grid UserScoreViewLayoutVar;
    private SimpleGridButton ScoreButtonGridVar;
    private Grid UserScoreButtonLayoutVar;
    private CustomSpannableLabel UserScoreTextViewVar;
    private Grid TournamentToppingTimeInfoLayoutVar;
    private CustomRegularLabel TournamentToppingAverageTimeTitleLabelVar;
    private CustomRegularLabel TournamentToppingAverageTimeLabelVar;
    /// <summary>
    /// The only one of the three time-info lines kept in a field; the average and total lines stay
    /// locals inside BuildScoreTimeLayout.
    /// </summary>
    private HorizontalStackLayout ToppingPenaltyTimeLayoutVar;
    private CustomRegularLabel TournamentToppingPenaltyTimeTitleLabelVar;
    private CustomRegularLabel TournamentToppingPenaltyTimeLabelVar;
    private CustomRegularLabel TournamentToppingTotalTimeTitleLabelVar;
    private CustomBoldLabel TournamentToppingTotalTimeLabelVar;
    /// <summary>
    /// Empty grid in the last Auto row of the list-and-toast grid, created with no children.
    /// </summary>
    private Grid TchatContainerGridVar;
    private Grid RightButtonsLayoutVar;
    private CustomImageGridButton HideWordsListRightButtonVar;
    private CustomRegularLabel LatencyLabelVar;
    private CustomImageGridButton MoreButtonVar;
    private CustomImageGridButton ChatButtonVar;
    private CustomImageGridButton CheckWordButtonVar;
    private CustomImageGridButton MainButtonVar;
    /// <summary>
    /// Dimming view added to the root cell after the main layout and before the menu hosts, so it
    /// is drawn between them.
    /// </summary>
    private BoxView MenuBackgroundOpacityViewVar;
    /// <summary>
    /// Each menu has an inner grid that hosts its content and an overall grid that centres it and
    /// catches clicks around it, as built by CreateMenuOverallGrid.
    /// </summary>
    private Grid MoreMenuOverallGridVar;
    private Grid MoreMenuGridVar;
    private Grid SettingsMenuOverallGridVar;
    private Grid SettingsMenuGridVar;
    private Grid OptionsMenuOverallGridVar;
    private Grid OptionsMenuGridVar;

    /// <summary>
    /// MainLayoutVar's Star column gets the width left after the Auto separator and controls
    /// columns take their natural widths. The root's children share one cell, so the add order sets
    /// the layering: main layout, then dimming view, then the More, Settings and Options menu
    /// hosts, with Options on top. This method does not set IsVisible on the overlay or the menus.
    /// Content is assigned only after the tree is complete, so the page receives the finished
    /// hierarchy in one step.
    /// </summary>
    private void InitializeComponent()
    {
        MainGridLayoutVar = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        MainGridVar = new MainGridLayout();

        MainLayoutVar = new MainLayout
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)),
            BackgroundColor = AppColors.overallBoardBackgroundColor
        };

        MainLayoutVar.Children.Add(BuildMainLeftLayout());

        BoardRightSeparatorViewVar = new BoxView
        {
            WidthRequest = 1d,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = GraphicsColors.Black
        };
        Grid.SetColumn(BoardRightSeparatorViewVar, 1);
        MainLayoutVar.Children.Add(BoardRightSeparatorViewVar);

        MainLayoutVar.Children.Add(BuildControlsLayout());

        MainGridVar.Children.Add(MainLayoutVar);
        MainGridLayoutVar.Children.Add(MainGridVar);

        MenuBackgroundOpacityViewVar = new BoxView
        {
            BackgroundColor = AppColors.opacityFilterColor
        };
        MainGridLayoutVar.Children.Add(MenuBackgroundOpacityViewVar);

        MoreMenuGridVar = new Grid();
        MoreMenuOverallGridVar = CreateMenuOverallGrid(MoreMenuGridVar);
        MainGridLayoutVar.Children.Add(MoreMenuOverallGridVar);

        SettingsMenuGridVar = new Grid();
        SettingsMenuOverallGridVar = CreateMenuOverallGrid(SettingsMenuGridVar);
        MainGridLayoutVar.Children.Add(SettingsMenuOverallGridVar);

        OptionsMenuGridVar = new Grid();
        OptionsMenuOverallGridVar = CreateMenuOverallGrid(OptionsMenuGridVar);
        MainGridLayoutVar.Children.Add(OptionsMenuOverallGridVar);

        Content = MainGridLayoutVar;
    }

    /// <summary>
    /// Rows 0 to 2 are Auto and get no children here, so they take zero height while they stay
    /// empty. The separator sits in row 3 and the board container in the Star row 4, which takes
    /// all remaining height.
    /// </summary>
    private Grid BuildMainLeftLayout()
    {
        MainLeftLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star))
        };
        // Column 0 is the Star column of MainLayoutVar, so the board area gets whatever width the
        // separator and controls leave.
        Grid.SetColumn(MainLeftLayoutVar, 0);

        BoardTopSeparatorViewVar = new BoxView
        {
            HeightRequest = 1d,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = GraphicsColors.Black
        };
        // Row 3 is the last Auto row, so this 1-unit line sits directly above the board area.
        Grid.SetRow(BoardTopSeparatorViewVar, 3);
        MainLeftLayoutVar.Children.Add(BoardTopSeparatorViewVar);

        // A single Star row lets the container fill row 4, while the board inside it is centred at
        // its natural size.
        BoardLayoutContainerVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star))
        };
        Grid.SetRow(BoardLayoutContainerVar, 4);

        // Centre alignment on both axes keeps the board at its measured size in the middle of the
        // free space instead of stretching it.
        BoardLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        // Created empty and transparent, so it takes no space until children are added to it.
        BoardColumnsNumbersTopLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            BackgroundColor = GraphicsColors.Transparent
        };
        BoardLayoutVar.Children.Add(BoardColumnsNumbersTopLayoutVar);

        // Kept local because only its children are stored; it places the left numbers, the board
        // grid and the right numbers side by side.
        var boardMiddleLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal
        };

        BoardRowsNumbersLeftLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            BackgroundColor = GraphicsColors.Transparent
        };
        boardMiddleLayout.Children.Add(BoardRowsNumbersLeftLayoutVar);

        // A single Auto row makes this grid size itself to the letters grid, and its white
        // background sits directly behind it.
        BoardMainGridVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto)),
            BackgroundColor = GraphicsColors.White,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        // Spacing of 1 leaves 1-unit gaps between letter cells. Where the letters grid has no
        // background of its own, the white of BoardMainGridVar shows through these gaps.
        BoardLettersGridVar = new BoardLettersGrid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 1d,
            ColumnSpacing = 1d
        };
        // The letters grid must be inside the white grid before that grid joins the middle row, so
        // the board sits between the two row-number stacks.
        BoardMainGridVar.Children.Add(BoardLettersGridVar);
        boardMiddleLayout.Children.Add(BoardMainGridVar);

        // Mirrors the left row-number stack on the other side of the board.
        BoardRowsNumbersRightLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            BackgroundColor = GraphicsColors.Transparent
        };
        boardMiddleLayout.Children.Add(BoardRowsNumbersRightLayoutVar);
        BoardLayoutVar.Children.Add(boardMiddleLayout);

        // Mirrors the top column-number stack below the board.
        BoardColumnsNumbersBottomLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            BackgroundColor = GraphicsColors.Transparent
        };
        BoardLayoutVar.Children.Add(BoardColumnsNumbersBottomLayoutVar);

        BoardLayoutContainerVar.Children.Add(BoardLayoutVar);
        // The separator was added first and the container second; they sit in different rows, so
        // the add order does not affect layering.
        MainLeftLayoutVar.Children.Add(BoardLayoutContainerVar);

        return MainLeftLayoutVar;
    }

    /// <summary>
    /// Uses the same five-row pattern as the left area, with the separator in row 3 and the content
    /// in the Star row 4. While rows 0 to 2 are empty, both separators sit at the top of their
    /// columns. The secondary colour fills the whole controls column behind its content.
    /// </summary>
    private Grid BuildControlsLayout()
    {
        ControlsLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)),
            BackgroundColor = AppColors.secondaryColor
        };
        // Column 2 is the last Auto column of MainLayoutVar, right of the 1-unit separator in
        // column 1.
        Grid.SetColumn(ControlsLayoutVar, 2);

        ControlsTopSeparatorViewVar = new BoxView
        {
            HeightRequest = 1d,
            BackgroundColor = GraphicsColors.Black
        };
        Grid.SetRow(ControlsTopSeparatorViewVar, 3);
        ControlsLayoutVar.Children.Add(ControlsTopSeparatorViewVar);

        // Three columns: the replay buttons (Auto), the list and toast area (Star), and the
        // right-hand buttons (Auto). The Auto columns take their content width and the middle gets
        // the rest.
        var controlsContentGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto))
        };
        Grid.SetRow(controlsContentGrid, 4);

        // End alignment keeps the replay buttons at the bottom of the column's height; the
        // leave-replay button is added first, so it sits above the previous-step button.
        ReplayLeftButtonsLayoutVar = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetColumn(ReplayLeftButtonsLayoutVar, 0);

        LeaveReplayButtonVar = new CustomImageGridButton
        {
            ImageSourceName = "quit_topping_replay_button_background"
        };
        // Each replay button is wired before it is added; both reference handlers on this page.
        LeaveReplayButtonVar.Clicked += LeaveReplayButton_OnClicked;
        ReplayLeftButtonsLayoutVar.Children.Add(LeaveReplayButtonVar);

        ReplayLeftButtonVar = new CustomImageGridButton
        {
            ImageSourceName = "previous_step_button_background"
        };
        ReplayLeftButtonVar.Clicked += ReplayLeftButton_OnClicked;
        ReplayLeftButtonsLayoutVar.Children.Add(ReplayLeftButtonVar);

        controlsContentGrid.Children.Add(ReplayLeftButtonsLayoutVar);
        // Both helpers set their own columns (1 and 2) on the grids they return, so they only need
        // to be added here.
        controlsContentGrid.Children.Add(BuildListAndToastRightLayout());
        controlsContentGrid.Children.Add(BuildRightButtonsLayout());

        ControlsLayoutVar.Children.Add(controlsContentGrid);

        return ControlsLayoutVar;
    }

    /// <summary>
    /// Rows are the words area (Auto), the toast (Star), the score and time area (Auto) and the
    /// chat container (Auto). Only row 1 is Star, so any extra height goes to the toast row and
    /// pushes the last two rows to the bottom.
    /// </summary>
    private Grid BuildListAndToastRightLayout()
    {
        ListAndToastRightLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        Grid.SetColumn(ListAndToastRightLayoutVar, 1);

        // The hide button takes an Auto column and the list content takes the Star remainder;
        // Start alignment keeps the block at the top of its Auto row.
        var wordsListGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)),
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(wordsListGrid, 0);

        // Margin comes from the shared LayoutTool value used for right-side control buttons.
        HideWordsListLeftButtonVar = new CustomImageGridButton
        {
            HeightRequest = 50d,
            WidthRequest = 50d,
            Margin = LayoutTool.RightControlButtonsMargin
        };
        Grid.SetColumn(HideWordsListLeftButtonVar, 0);
        // Uses the same handler as HideWordsListRightButtonVar, so both buttons trigger the same
        // action.
        HideWordsListLeftButtonVar.Clicked += HideWordsListButton_OnClicked;
        wordsListGrid.Children.Add(HideWordsListLeftButtonVar);

        // Rows hold the control buttons (Auto), the last-round result (Auto) and the entered-words
        // area (Star); each builder below sets its own row.
        var wordsListContentGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star))
        };
        Grid.SetColumn(wordsListContentGrid, 1);

        wordsListContentGrid.Children.Add(BuildToppingControlButtonsLayout());
        wordsListContentGrid.Children.Add(BuildToppingLastRoundResultLayout());
        wordsListContentGrid.Children.Add(BuildEnteredWordsLayout());

        wordsListGrid.Children.Add(wordsListContentGrid);
        ListAndToastRightLayoutVar.Children.Add(wordsListGrid);

        // Hidden at creation and centred vertically within the Star row, so showing it does not
        // move the rows around it.
        NotInvasiveToastGridVar = new Grid
        {
            VerticalOptions = LayoutOptions.Center,
            IsVisible = false
        };
        Grid.SetRow(NotInvasiveToastGridVar, 1);

        // Fixed at 40 high and one line, with overflowing text cut at the end, so a long message
        // cannot grow the toast.
        NotInvasiveToastLabelVar = new CustomBoldLabel
        {
            HeightRequest = 40d,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(5d),
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        NotInvasiveToastGridVar.Children.Add(NotInvasiveToastLabelVar);
        ListAndToastRightLayoutVar.Children.Add(NotInvasiveToastGridVar);

        // BuildScoreTimeLayout places its grid in row 2 itself.
        ListAndToastRightLayoutVar.Children.Add(BuildScoreTimeLayout());

        // Row 3 is Auto and the grid starts empty, so it takes no height until children are added.
        TchatContainerGridVar = new Grid();
        Grid.SetRow(TchatContainerGridVar, 3);
        ListAndToastRightLayoutVar.Children.Add(TchatContainerGridVar);

        return ListAndToastRightLayoutVar;
    }

    /// <summary>
    /// The grid is 56 high with one Star column. The hand-letter buttons and the clue layout both
    /// go in column 0, row 0, so they overlap. The clue layout is added second and starts hidden;
    /// when shown, it is drawn over the hand buttons.
    /// </summary>
    private Grid BuildToppingControlButtonsLayout()
    {
        ToppingControlButtonsLayoutVar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star)),
            HeightRequest = 56d
        };
        Grid.SetRow(ToppingControlButtonsLayoutVar, 0);

        // Five columns: the display button in column 0, an empty Star column 1 as a spacer, then
        // three Auto buttons in columns 2 to 4. The spacer pushes those three to the right edge.
        HandLettersControlButtonsVar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto))
        };
        Grid.SetColumn(HandLettersControlButtonsVar, 0);

        // Column 0 keeps this button at the left, apart from the three buttons after the spacer.
        DisplayIndicesListButtonVar = CreateHandControlButton(0, "display_indices_button_background");
        DisplayIndicesListButtonVar.Clicked += DisplayCluesButton_OnClicked;
        HandLettersControlButtonsVar.Children.Add(DisplayIndicesListButtonVar);

        // Columns 2, 3 and 4 sit right of the Star spacer, in this order from left to right.
        SortLettersButtonVar = CreateHandControlButton(2, "sort_letters_tile_background");
        SortLettersButtonVar.Clicked += SortLettersButton_OnClicked;
        HandLettersControlButtonsVar.Children.Add(SortLettersButtonVar);

        ShuffleLettersButtonVar = CreateHandControlButton(3, "generate_hand_tile_background");
        ShuffleLettersButtonVar.Clicked += ShuffleLettersButton_OnClicked;
        HandLettersControlButtonsVar.Children.Add(ShuffleLettersButtonVar);

        TakeBackLastLetterButtonVar = CreateHandControlButton(4, "backspace_tile_background");
        TakeBackLastLetterButtonVar.Clicked += TakeBackLastLetterButton_OnClicked;
        HandLettersControlButtonsVar.Children.Add(TakeBackLastLetterButtonVar);

        ToppingControlButtonsLayoutVar.Children.Add(HandLettersControlButtonsVar);

        // FillAndExpand makes the clue layout cover the full 56-high cell it shares with the hand
        // buttons.
        ClueButtonsLayoutVar = new ClueButtonsLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            IsVisible = false
        };
        Grid.SetColumn(ClueButtonsLayoutVar, 0);
        ToppingControlButtonsLayoutVar.Children.Add(ClueButtonsLayoutVar);

        return ToppingControlButtonsLayoutVar;
    }

    /// <summary>
    /// Returns a 50×50 button that fits inside the 56-high row and uses the margin shared with
    /// BoardPage for its hand controls. Only the column, image and size are set; the caller wires
    /// Clicked and adds the button to its parent.
    /// </summary>
    private static CustomWhiteBackgroundImageGridButton CreateHandControlButton(int column, string imageSourceName)
    {
        var button = new CustomWhiteBackgroundImageGridButton
        {
            WidthRequest = 50d,
            HeightRequest = 50d,
            Margin = BoardPage.HandControlButtonsMargin,
            ImageSourceName = imageSourceName
        };
        Grid.SetColumn(button, column);
        return button;
    }

    /// <summary>
    /// A black grid, 90 high, with two Star rows of 45 each; the 3-unit outer margin does not
    /// reduce that height. The top child's margin (1,1,1,0) and the bottom child's margin (1,0,1,1)
    /// leave each at 44 high and expose black only at the outer edges. The result is a 1-unit black
    /// frame around both rows with no line between them.
    /// </summary>
    private Grid BuildToppingLastRoundResultLayout()
    {
        ToppingLastRoundResultLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)),
            VerticalOptions = LayoutOptions.Center,
            HeightRequest = 90d,
            Margin = new Thickness(3d),
            BackgroundColor = GraphicsColors.Black
        };
        Grid.SetRow(ToppingLastRoundResultLayoutVar, 1);

        // The Star word column gets what is left after the Auto position, score and info-button
        // columns have been measured.
        ToppingLastRoundWordLayoutVar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)),
            Margin = new Thickness(1d, 1d, 1d, 0d),
            Padding = new Thickness(3d),
            BackgroundColor = AppColors.secondaryColor
        };
        Grid.SetRow(ToppingLastRoundWordLayoutVar, 0);

        // One line with tail truncation keeps a long word inside the Star column instead of
        // pushing the Auto columns out.
        ToppingWordResultWordLabelVar = new CustomSpannableLabel
        {
            VerticalOptions = LayoutOptions.Center,
            TextColor = GraphicsColors.Black,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        Grid.SetColumn(ToppingWordResultWordLabelVar, 0);
        ToppingLastRoundWordLayoutVar.Children.Add(ToppingWordResultWordLabelVar);

        // Asymmetric margin, 5 on the left and 10 on the right, spaces the position from the word
        // and the score.
        ToppingWordResultPositionLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            TextColor = GraphicsColors.Black,
            MaxLines = 1,
            Margin = new Thickness(5d, 0d, 10d, 0d)
        };
        Grid.SetColumn(ToppingWordResultPositionLabelVar, 1);
        ToppingLastRoundWordLayoutVar.Children.Add(ToppingWordResultPositionLabelVar);

        ToppingWordResultScoreLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            MaxLines = 1,
            TextColor = GraphicsColors.Black
        };
        Grid.SetColumn(ToppingWordResultScoreLabelVar, 2);
        ToppingLastRoundWordLayoutVar.Children.Add(ToppingWordResultScoreLabelVar);

        // A 28×28 button with a 10-unit left gap; its image padding of 2 is set through the
        // ImagePaddingProperty bindable property.
        ToppingWordResultInfoButtonVar = new CustomImageGridButton
        {
            HorizontalOptions = LayoutOptions.Fill,
            WidthRequest = 28d,
            HeightRequest = 28d,
            Margin = new Thickness(10d, 0d, 0d, 0d)
        };
        Grid.SetColumn(ToppingWordResultInfoButtonVar, 3);
        ToppingWordResultInfoButtonVar.Clicked += ToppingWordResultInfoButton_OnClicked;
        ToppingWordResultInfoButtonVar.SetValue(CustomImageGridButton.ImagePaddingProperty, new Thickness(2d));
        ToppingLastRoundWordLayoutVar.Children.Add(ToppingWordResultInfoButtonVar);

        ToppingLastRoundResultLayoutVar.Children.Add(ToppingLastRoundWordLayoutVar);

        // A horizontal stack places the score label first and its info button after it on the same
        // line.
        ToppingLastRoundScoreLayoutVar = new HorizontalStackLayout
        {
            Margin = new Thickness(1d, 0d, 1d, 1d),
            Padding = new Thickness(3d),
            BackgroundColor = AppColors.secondaryColor
        };
        Grid.SetRow(ToppingLastRoundScoreLayoutVar, 1);

        ToppingScoreResultLabelVar = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = GraphicsColors.Black
        };
        ToppingLastRoundScoreLayoutVar.Children.Add(ToppingScoreResultLabelVar);

        ToppingScoreResultInfoButtonVar = new CustomImageGridButton
        {
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 28d,
            HeightRequest = 28d
        };
        // Wired before the padding is set and before the button is added; both score-row info
        // buttons follow this order.
        ToppingScoreResultInfoButtonVar.Clicked += ToppingScoreResultInfoButton_OnClicked;
        ToppingScoreResultInfoButtonVar.SetValue(CustomImageGridButton.ImagePaddingProperty, new Thickness(2d));
        ToppingLastRoundScoreLayoutVar.Children.Add(ToppingScoreResultInfoButtonVar);

        ToppingLastRoundResultLayoutVar.Children.Add(ToppingLastRoundScoreLayoutVar);

        return ToppingLastRoundResultLayoutVar;
    }

    /// <summary>
    /// Rows hold the best word (Star), the last entered word (Auto) and the online-mode area
    /// (Auto). The grid goes in the Star row 2 of the list content grid.
    /// </summary>
    private Grid BuildEnteredWordsLayout()
    {
        var enteredWordsGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        Grid.SetRow(enteredWordsGrid, 2);

        // A black outer grid, 90 high, whose content has a 2-unit margin, leaving a 2-unit black
        // frame and 86 units of height inside. Its outer margin comes from a shared constant.
        BestEnteredWordLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star)),
            HeightRequest = 90d,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Margin = Constants.toppingBestWordExpandedLayoutMargin,
            BackgroundColor = GraphicsColors.Black
        };
        Grid.SetRow(BestEnteredWordLayoutVar, 0);

        // The title takes an Auto row and the best-words list takes the Star remainder of the
        // 86-unit inside.
        BestEnteredWordLayoutContentVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(2d),
            BackgroundColor = AppColors.toppingBestWordLayoutBackground
        };
        Grid.SetRow(BestEnteredWordLayoutContentVar, 0);

        // The title text is fixed here and truncated to one line.
        BestEnteredWordTitleLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = AppColors.brownColor,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            Text = "Meilleur mot",
            Margin = new Thickness(5d)
        };
        Grid.SetRow(BestEnteredWordTitleLabelVar, 0);
        BestEnteredWordLayoutContentVar.Children.Add(BestEnteredWordTitleLabelVar);

        // Allows only one item to be selected at a time; the transparent background lets the
        // content grid's colour show through.
        BestWordsListViewVar = new BestWordsListView
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Start,
            SelectionMode = SelectionMode.Single,
            BackgroundColor = GraphicsColors.Transparent
        };
        Grid.SetRow(BestWordsListViewVar, 1);
        BestEnteredWordLayoutContentVar.Children.Add(BestWordsListViewVar);

        BestEnteredWordLayoutVar.Children.Add(BestEnteredWordLayoutContentVar);
        enteredWordsGrid.Children.Add(BestEnteredWordLayoutVar);

        // A black outer stack, 90 high, whose content has a 1-unit margin, leaving a 1-unit black
        // frame and 88 units of height inside. Its outer margin comes from a different shared
        // constant than the best-word box.
        LastEnteredWordLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            HeightRequest = 90d,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Margin = Constants.toppingUserWordShrinkedLayoutMargin,
            BackgroundColor = GraphicsColors.Black
        };
        Grid.SetRow(LastEnteredWordLayoutVar, 1);

        // Kept local; it stacks the title, the word line and the validity line vertically on the
        // secondary colour.
        var lastEnteredWordContent = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(1d),
            BackgroundColor = AppColors.secondaryColor
        };

        // No bottom margin, so the word line directly below sits close to the title.
        LastEnteredWordTitleLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = AppColors.brownColor,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            Text = "Dernier mot proposé",
            Margin = new Thickness(5d, 5d, 5d, 0d)
        };
        lastEnteredWordContent.Children.Add(LastEnteredWordTitleLabelVar);

        // One horizontal line with the word, its position, its score and the info button, in that
        // order.
        var lastEnteredWordLine = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(5d)
        };

        LastEnteredWordWordLabelVar = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = GraphicsColors.Black,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        lastEnteredWordLine.Children.Add(LastEnteredWordWordLabelVar);

        LastEnteredWordPositionLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            TextColor = GraphicsColors.Black,
            MaxLines = 1,
            Margin = new Thickness(5d, 0d, 10d, 0d)
        };
        lastEnteredWordLine.Children.Add(LastEnteredWordPositionLabelVar);

        LastEnteredWordScoreLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            MaxLines = 1,
            TextColor = GraphicsColors.Black
        };
        lastEnteredWordLine.Children.Add(LastEnteredWordScoreLabelVar);

        // Same size, margin and image padding as the info button in the last-round row.
        LastEnteredWordInfoButtonVar = new CustomImageGridButton
        {
            HorizontalOptions = LayoutOptions.Fill,
            WidthRequest = 28d,
            HeightRequest = 28d,
            Margin = new Thickness(10d, 0d, 0d, 0d)
        };
        LastEnteredWordInfoButtonVar.Clicked += LastEnteredWordInfoButton_OnClicked;
        LastEnteredWordInfoButtonVar.SetValue(CustomImageGridButton.ImagePaddingProperty, new Thickness(2d));
        lastEnteredWordLine.Children.Add(LastEnteredWordInfoButtonVar);

        lastEnteredWordContent.Children.Add(lastEnteredWordLine);

        // The validity label's colour is set once here to wordIsNotValidTextColor, and its text
        // starts empty.
        LastEnteredWordValidityInfoContainerVar = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand
        };

        LastEnteredWordValidityInfoLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = AppColors.wordIsNotValidTextColor,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            Margin = new Thickness(5d, 0d)
        };
        LastEnteredWordValidityInfoContainerVar.Children.Add(LastEnteredWordValidityInfoLabelVar);
        lastEnteredWordContent.Children.Add(LastEnteredWordValidityInfoContainerVar);

        LastEnteredWordLayoutVar.Children.Add(lastEnteredWordContent);
        enteredWordsGrid.Children.Add(LastEnteredWordLayoutVar);

        enteredWordsGrid.Children.Add(BuildOnlineModeLayout());

        return enteredWordsGrid;
    }

    /// <summary>
    /// Placed in row 2 of the entered-words grid. It stacks the scores area, an online menu area
    /// and the spectate area, each after a 15-unit top gap except the first.
    /// </summary>
    private CustomStackLayout BuildOnlineModeLayout()
    {
        OnlineModeLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Margin = LayoutTool.OnlineModeLayoutMargin
        };
        Grid.SetRow(OnlineModeLayoutVar, 2);

        OnlineModeScoresLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            BackgroundColor = AppColors.onlineModeScoresBackgroundColor,
            Padding = LayoutTool.OnlineModeScoresLayoutPadding
        };
        OnlineModeLayoutVar.Children.Add(OnlineModeScoresLayoutVar);

        // Created empty; the 15-unit top margin separates it from the scores block.
        OnlineMenuLayoutVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            Margin = new Thickness(0d, 15d, 0d, 0d)
        };
        OnlineModeLayoutVar.Children.Add(OnlineMenuLayoutVar);

        // The spectate area holds a tab bar, then the players and history layouts one after the
        // other. Both layouts are added and visible as built; nothing here selects one.
        SpecLayoutVar = new CustomStackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            Margin = new Thickness(0d, 15d, 0d, 0d)
        };

        SpecSwitchButtonsVar = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 35d
        };

        // Each tab gets its own handler; the players tab is added first, so it sits on the left.
        SpecPlayersSwitchButtonVar = CreateSpecTabButton("Joueurs");
        SpecPlayersSwitchButtonVar.Clicked += SpecPlayersSwitchButton_OnClicked;
        SpecSwitchButtonsVar.Children.Add(SpecPlayersSwitchButtonVar);

        SpecHistorySwitchButtonVar = CreateSpecTabButton("Historique");
        SpecHistorySwitchButtonVar.Clicked += SpecHistorySwitchButton_OnClicked;
        SpecSwitchButtonsVar.Children.Add(SpecHistorySwitchButtonVar);

        SpecLayoutVar.Children.Add(SpecSwitchButtonsVar);

        SpecPlayersLayoutVar = new CustomStackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            BackgroundColor = AppColors.onlineModeSpecLayoutBackgroundColor
        };
        SpecLayoutVar.Children.Add(SpecPlayersLayoutVar);

        SpecHistoryLayoutVar = new CustomStackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Vertical,
            BackgroundColor = AppColors.onlineModeSpecLayoutBackgroundColor
        };
        SpecLayoutVar.Children.Add(SpecHistoryLayoutVar);

        OnlineModeLayoutVar.Children.Add(SpecLayoutVar);

        return OnlineModeLayoutVar;
    }

    /// <summary>
    /// Builds a tab button with one centred, single-line bold label at font size 23. The caller
    /// wires Clicked and adds the button.
    /// </summary>
    private static SpectateLayoutTabButton CreateSpecTabButton(string title)
    {
        var tabButton = new SpectateLayoutTabButton
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };

        var titleLabel = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = AppColors.defaultTextColor,
            FontSize = 23d,
            Padding = new Thickness(5d),
            MaxLines = 1,
            Text = title
        };
        tabButton.Children.Add(titleLabel);

        return tabButton;
    }

    /// <summary>
    /// Two columns: an Auto column 0 that gets no children here and takes no width, and a Star
    /// column 1 holding the score and time block. End alignment keeps the grid at the bottom of its
    /// row.
    /// </summary>
    private Grid BuildScoreTimeLayout()
    {
        ScoreTimeLayoutVar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)),
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(ScoreTimeLayoutVar, 2);

        // Row 0 holds the score button and row 1 the time lines; both are Auto.
        UserScoreViewLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetColumn(UserScoreViewLayoutVar, 1);

        // The score button hosts the label layout as its child; no Clicked handler is attached
        // here.
        ScoreButtonGridVar = new SimpleGridButton();
        Grid.SetRow(ScoreButtonGridVar, 0);

        // Two Auto rows, but only row 0 is filled here, so row 1 takes no height while empty.
        UserScoreButtonLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        // Starts with the text "Score", centred, at size 20, on one line.
        UserScoreTextViewVar = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = GraphicsColors.Black,
            FontSize = 20d,
            MaxLines = 1,
            Text = "Score",
            LineBreakMode = LineBreakMode.TailTruncation
        };
        Grid.SetRow(UserScoreTextViewVar, 0);
        UserScoreButtonLayoutVar.Children.Add(UserScoreTextViewVar);

        ScoreButtonGridVar.Children.Add(UserScoreButtonLayoutVar);
        UserScoreViewLayoutVar.Children.Add(ScoreButtonGridVar);

        // Three Auto rows, one per time line, aligned to the right and bottom.
        TournamentToppingTimeInfoLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(TournamentToppingTimeInfoLayoutVar, 1);

        // Each line follows the same steps: create the line for its row, add a title label with
        // fixed text, then add an empty value label.
        var averageTimeLayout = CreateTimeInfoLine(0);
        TournamentToppingAverageTimeTitleLabelVar = CreateTimeInfoLabel();
        TournamentToppingAverageTimeTitleLabelVar.Text = "Tps moyen :";
        averageTimeLayout.Children.Add(TournamentToppingAverageTimeTitleLabelVar);
        TournamentToppingAverageTimeLabelVar = CreateTimeInfoLabel();
        averageTimeLayout.Children.Add(TournamentToppingAverageTimeLabelVar);
        TournamentToppingTimeInfoLayoutVar.Children.Add(averageTimeLayout);

        // The penalty line is kept in a field, unlike the average and total lines.
        ToppingPenaltyTimeLayoutVar = CreateTimeInfoLine(1);
        TournamentToppingPenaltyTimeTitleLabelVar = CreateTimeInfoLabel();
        TournamentToppingPenaltyTimeTitleLabelVar.Text = "Pénalité :";
        ToppingPenaltyTimeLayoutVar.Children.Add(TournamentToppingPenaltyTimeTitleLabelVar);
        TournamentToppingPenaltyTimeLabelVar = CreateTimeInfoLabel();
        ToppingPenaltyTimeLayoutVar.Children.Add(TournamentToppingPenaltyTimeLabelVar);
        TournamentToppingTimeInfoLayoutVar.Children.Add(ToppingPenaltyTimeLayoutVar);

        var totalTimeLayout = CreateTimeInfoLine(2);
        TournamentToppingTotalTimeTitleLabelVar = CreateTimeInfoLabel();
        TournamentToppingTotalTimeTitleLabelVar.Text = "Cumul :";
        totalTimeLayout.Children.Add(TournamentToppingTotalTimeTitleLabelVar);
        // The total value is built inline as a bold label rather than through CreateTimeInfoLabel,
        // which returns regular labels.
        TournamentToppingTotalTimeLabelVar = new CustomBoldLabel
        {
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            TextColor = GraphicsColors.Black
        };
        totalTimeLayout.Children.Add(TournamentToppingTotalTimeLabelVar);
        TournamentToppingTimeInfoLayoutVar.Children.Add(totalTimeLayout);

        UserScoreViewLayoutVar.Children.Add(TournamentToppingTimeInfoLayoutVar);
        ScoreTimeLayoutVar.Children.Add(UserScoreViewLayoutVar);

        return ScoreTimeLayoutVar;
    }

    /// <summary>
    /// Returns a right- and bottom-aligned horizontal line already assigned to the given grid row;
    /// the caller adds the labels and the line itself.
    /// </summary>
    private static HorizontalStackLayout CreateTimeInfoLine(int row)
    {
        var line = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(line, row);
        return line;
    }

    /// <summary>
    /// Returns a new right-aligned black regular label on each call; callers set Text afterwards
    /// when needed.
    /// </summary>
    private static CustomRegularLabel CreateTimeInfoLabel()
    {
        return new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            TextColor = GraphicsColors.Black
        };
    }

    /// <summary>
    /// Rows are the hide button (Auto), a Star spacer and the bottom button stack (Auto). The empty
    /// Star row pushes the stack to the bottom of the column.
    /// </summary>
    private Grid BuildRightButtonsLayout()
    {
        RightButtonsLayoutVar = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto))
        };
        Grid.SetColumn(RightButtonsLayoutVar, 2);

        // Shares HideWordsListButton_OnClicked with HideWordsListLeftButtonVar.
        HideWordsListRightButtonVar = new CustomImageGridButton
        {
            HeightRequest = 50d,
            WidthRequest = 50d
        };
        Grid.SetRow(HideWordsListRightButtonVar, 0);
        HideWordsListRightButtonVar.Clicked += HideWordsListButton_OnClicked;
        RightButtonsLayoutVar.Children.Add(HideWordsListRightButtonVar);

        var bottomButtonsLayout = new VerticalStackLayout();
        Grid.SetRow(bottomButtonsLayout, 2);

        // Gray label above the buttons, created without text.
        LatencyLabelVar = new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.Center,
            FontSize = 16d,
            TextColor = GraphicsColors.Gray,
            Margin = new Thickness(3d)
        };
        bottomButtonsLayout.Children.Add(LatencyLabelVar);

        // The four buttons are 65 high and stack top to bottom as more, chat, check word and main.
        MoreButtonVar = new CustomImageGridButton
        {
            HeightRequest = 65d,
            ImageSourceName = "menu_button_background"
        };
        MoreButtonVar.Clicked += MoreButton_OnClicked;
        bottomButtonsLayout.Children.Add(MoreButtonVar);

        ChatButtonVar = new CustomImageGridButton
        {
            HeightRequest = 65d,
            ImageSourceName = "open_chat_button_background"
        };
        ChatButtonVar.Clicked += ChatButton_OnClicked;
        bottomButtonsLayout.Children.Add(ChatButtonVar);

        CheckWordButtonVar = new CustomImageGridButton
        {
            HeightRequest = 65d,
            ImageSourceName = "check_word_button_background"
        };
        // The check-word button has both a Clicked and an AlternativeClicked handler, wired to
        // separate methods.
        CheckWordButtonVar.Clicked += CheckWordButton_OnClicked;
        CheckWordButtonVar.AlternativeClicked += CheckWordButton_OnAlternativeClicked;
        bottomButtonsLayout.Children.Add(CheckWordButtonVar);

        // No ImageSourceName is set for this button here, unlike the other three.
        MainButtonVar = new CustomImageGridButton
        {
            HeightRequest = 65d
        };
        MainButtonVar.Clicked += MainButton_OnClicked;
        bottomButtonsLayout.Children.Add(MainButtonVar);

        RightButtonsLayoutVar.Children.Add(bottomButtonsLayout);

        return RightButtonsLayoutVar;
    }

    /// <summary>
    /// Centres menuGrid with a 3×3 grid whose middle row and column are Auto and whose outer ones
    /// are Star. The menu cell is sized to the menu, and the leftover space is split equally above
    /// and below and to each side. Four transparent buttons then cover all eight surrounding cells.
    /// </summary>
    private Grid CreateMenuOverallGrid(Grid menuGrid)
    {
        var overallGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star))
        };

        // The middle cell is row 1, column 1, the only Auto cell in both directions.
        Grid.SetRow(menuGrid, 1);
        Grid.SetColumn(menuGrid, 1);
        overallGrid.Children.Add(menuGrid);

        // Coverage: row 0 spanning 3 columns covers the whole top band, row 1 columns 0 and 2
        // cover the left and right of the menu, and row 2 spanning 3 columns covers the whole
        // bottom band. The menu cell stays uncovered, so clicks inside the menu reach the menu.
        AddOutsideMenuButton(overallGrid, 0, 0, 3);
        AddOutsideMenuButton(overallGrid, 1, 0, 1);
        AddOutsideMenuButton(overallGrid, 1, 2, 1);
        AddOutsideMenuButton(overallGrid, 2, 0, 3);

        return overallGrid;
    }

    /// <summary>
    /// Adds one transparent GridButton at the given cell and column span; the row span stays at the
    /// default of 1. Every such button, for every menu, routes to the same ClickOutsideMenu
    /// handler.
    /// </summary>
    private void AddOutsideMenuButton(Grid overallGrid, int row, int column, int columnSpan)
    {
        var outsideButton = new GridButton
        {
            BackgroundColor = GraphicsColors.Transparent
        };
        Grid.SetRow(outsideButton, row);
        Grid.SetColumn(outsideButton, column);
        Grid.SetColumnSpan(outsideButton, columnSpan);
        // The handler is attached before the button joins the grid.
        outsideButton.Clicked += ClickOutsideMenu;
        overallGrid.Children.Add(outsideButton);
    }
}

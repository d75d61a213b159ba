/*
 * Abstract base page that lays out the hand of letter tiles and the four value panels (Coup,
 * Cumul, Score, Nég) shown beside the hand or in a row above or below it, and fills the tiles from
 * a HandLetters model. Subclasses supply the reliquate views, the overall width and how many
 * panels sit on each side. CreateHandLettersLayout builds or reuses the tile grid,
 * UpdateHandLettersLayout computes widths and picks where the panels go, and UpdateHandUi copies
 * letters into the tiles. The panel labels are created by InitLeftAndRightTopLayouts, which has to
 * run before the layout or value updates touch them.
 */
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.uiutils;
using ILabel = TalreLia.uiutils.ILabel;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Controls.Xaml;


using Point = Microsoft.Maui.Graphics.Point;
using Thickness = Microsoft.Maui.Thickness;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class HandLettersPage : BasePage
{

    // Lateral area left of board
    // for Setting of hand letters layout

    // For drag'n drop
    public IDragHoverLayout DragHoverLayout { get; protected set; }

    /// <summary>
    /// Every hand and panel property below reads through this container, so it has to be set before
    /// any of them is used.
    /// </summary>
    protected TopLeftAndHandAndTopRightContainerLayout TopLeftAndHandAndTopRightContainerLayout { get; set; }

    // For hand letters
    public Grid HandLettersLayout => TopLeftAndHandAndTopRightContainerLayout.HandLettersLayout;
    private Grid HandLettersContainerLayout => TopLeftAndHandAndTopRightContainerLayout.HandLettersContainerLayout;
    private Grid OverallHandLettersContainerLayout => TopLeftAndHandAndTopRightContainerLayout.OverallHandLettersContainerLayout;

    private CustomStackLayout LeftTirageButtonLayout => TopLeftAndHandAndTopRightContainerLayout.LeftTirageButtonLayout;
    private CustomStackLayout RightTirageButtonLayout => TopLeftAndHandAndTopRightContainerLayout.RightTirageButtonLayout;

    // Lateral areas
    private CustomStackLayout LeftLayout => TopLeftAndHandAndTopRightContainerLayout.LeftLayout;
    private CustomStackLayout LeftInsideLayout => TopLeftAndHandAndTopRightContainerLayout.LeftInsideLayout;
    private CustomStackLayout RightLayout => TopLeftAndHandAndTopRightContainerLayout.RightLayout;
    private CustomStackLayout RightInsideLayout => TopLeftAndHandAndTopRightContainerLayout.RightInsideLayout;
    private CustomStackLayout RoundNumberInsideLayout => TopLeftAndHandAndTopRightContainerLayout.RoundNumberInsideLayout;
    private CustomStackLayout CumulInsideLayout => TopLeftAndHandAndTopRightContainerLayout.CumulInsideLayout;
    private CustomStackLayout ScoreInsideLayout => TopLeftAndHandAndTopRightContainerLayout.ScoreInsideLayout;
    private CustomStackLayout NegInsideLayout => TopLeftAndHandAndTopRightContainerLayout.NegInsideLayout;
    private BoxView TopLeftLayoutSeparator => TopLeftAndHandAndTopRightContainerLayout.TopLeftLayoutSeparator;
    private BoxView TopRightLayoutSeparator => TopLeftAndHandAndTopRightContainerLayout.TopRightLayoutSeparator;
    /// <summary>
    /// These labels stay null until InitLeftAndRightTopLayouts creates them.
    /// </summary>
    private ILabel RoundNumberTitleLabel { get; set; }
    private ILabel RoundNumberValueLabel { get; set; }
    private ILabel CumulTitleLabel { get; set; }
    private ILabel CumulValueLabel { get; set; }
    private ILabel ScoreTitleLabel { get; set; }
    private ILabel ScoreValueLabel { get; set; }
    private ILabel NegTitleLabel { get; set; }
    private ILabel NegValueLabel { get; set; }
    protected GridButton GameEndedLabelContainer => TopLeftAndHandAndTopRightContainerLayout.GameEndedLabelContainer;

    // Setter for hand letters
    public HandLetters HandLetters { get; protected set; }

    // Hand letters are not instantiated here but in the init processes for specific one or multi player
    protected HandLettersPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// With updateUi false, only the model is replaced and the tiles keep showing their previous
    /// letters until UpdateHandUi is called.
    /// </summary>
    public void SetHandLettersAndUpdateUi(HandLetters handLetters, bool updateUi = true)
    {
        HandLetters = handLetters;
        if (updateUi)
        {
            UpdateHandUi();
        }
    }

    // Children classes implementations
    protected abstract GridButton HandReliquateLayout { get; set; }

    protected abstract CustomRegularLabel HandReliquateLabel { get; set; }

    // button layout on second and third row
    protected abstract Grid AboveOrBelowHandLayout { get; set; }

    // hand letters layout based horizontal stack layout compose with several hand letters layout
    // overall hand letters layout is overall layout of hand letters including rqliquate button and left and right tirage buttons

    protected abstract View OverallHandReliquateLayout { get; set; }

    public abstract Thickness AboveHandReliquateLayoutPadding { get; }

    public abstract int HandReliquateLayoutHeight { get; }

    /// <summary>
    /// On desktop, 0 switches UpdateHandLettersLayout to the old style with tirage buttons. 1 shows
    /// only the Coup and Score panels. More than 1 also shows Cumul, Nég and the separators.
    /// </summary>
    protected abstract int GetEachHandSideLayoutsNumber { get; }

    protected abstract double GetOverallHandLettersLayoutWidthRequest();

    /// <summary>
    /// Both coordinates go through GetAbsolutePosition, so they are relative to MainGridLayout and
    /// each read walks the parent chain again.
    /// </summary>
    public double HandXPosition => GetAbsolutePosition(HandLettersLayout).X;
    public double HandYPosition => GetAbsolutePosition(HandLettersLayout).Y;
    private double HandWidthWithMargin => HandWidth + LayoutTool.HandLettersContainerMargin.HorizontalThickness;
    /// <summary>
    /// The width is computed rather than measured, for example a tile width of 40 with 7 letters
    /// gives 280.
    /// </summary>
    public double HandWidth => LayoutTool.GetHandTileWidth() * BoardPage.StoredPulledLettersNumber; // inner field hand.width's value is not giving correct value
    protected double HandHeight => HandLettersLayout.Height;

    public virtual bool ShouldDisplayHandLettersForeground => true;

    public abstract bool IsReliquateAlwaysDisplayed { get; }

    /// <summary>
    /// Uses the same StoredPulledLettersNumber that HandWidth uses, so the model size and the
    /// computed hand width agree.
    /// </summary>
    protected static HandLetters CreateDefaultHandLetters()
    {
        return new HandLetters(BoardPage.StoredPulledLettersNumber);
    }

    protected abstract Grid HandLettersControlButtons { get; }

    /// <summary>
    /// Only the model is replaced. The tiles still show old letters until UpdateHandUi runs.
    /// </summary>
    protected void ClearHandLetters(int handSize)
    {
        HandLetters = new HandLetters(handSize);
    }

    ///////////////////////////////
    // Hand letters layout setup //
    ///////////////////////////////

    protected virtual void CreateHandLettersLayout(int? lettersNumber = null)
    {
        // A null count means reuse mode. The current child count is used, and every existing child
        // must be a HighlightableHandTileLayout or the cast below throws.
        var createHandLayout = lettersNumber.HasValue;
        var numberOfLetters = lettersNumber ?? HandLettersLayout.Children.Count;
        if (createHandLayout) // that's toward composite pattern...
        {
            // Children and columns are both cleared so the grid ends up with exactly one Auto
            // column per tile, with tile i in column i.
            HandLettersLayout.Children.Clear();
            HandLettersLayout.ColumnDefinitions.Clear();
            for (var i = 0; i < numberOfLetters; i++)
            {
                HandLettersLayout.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            }
        }

        // The width also drives HeightRequest, so every tile is square, whether new or reused.
        var tileWidth = BoardPage.GetHandTileWidth();
        for (var i = 0; i < numberOfLetters; i++)
        {
            HighlightableHandTileLayout handTileLayout;
            if (createHandLayout)
            {
                handTileLayout = new HighlightableHandTileLayout();
                HandLettersLayout.Add(handTileLayout, i, 0);
            }
            else
            {
                handTileLayout = (HighlightableHandTileLayout) HandLettersLayout.Children[i];
            }

            handTileLayout.VerticalOptions = LayoutOptions.Start;
            handTileLayout.WidthRequest = tileWidth;
            handTileLayout.HeightRequest = tileWidth;
        }
    }

    /// <summary>
    /// Because tiles are added in column order, the child index equals the hand position. It is -1
    /// for a view that is not a child.
    /// </summary>
    public int GetIndexOfHandTile(HighlightableHandTileLayout handTileLayout)
    {
        return HandLettersLayout.Children.IndexOf(handTileLayout);
    }

    /// <summary>
    /// Only desktop changes the flags. On other platforms the hand takes the whole overall width,
    /// the margins stay 0 and the panels get width 0, which hides them.
    /// </summary>
    protected virtual void UpdateHandLettersLayout()
    {
        var overallHandLettersLayoutWidthRequest = GetOverallHandLettersLayoutWidthRequest();

        var topLeftOrTopRightLayoutWidth = 0.0;
        double topLeftOrTopRightLayoutHeight = 0;
        var canTopLayoutsBeEmbedded = false;
        var useOldStyle = false;

        var eachHandSideLayoutNumber = GetEachHandSideLayoutsNumber;
        if (PlatformTool.IsDesktop)
        {
            if (eachHandSideLayoutNumber > 0)
            {
                // In the embedded case the panels sit in the hand's own container. Each side gets
                // TopLeftOrTopRightLayoutWidth × panel count × 0.5, so 2 panels per side give one
                // full unit per side.
                if (CanLeftAndRightTopLayoutsBeEmbedded(BasePage.IsInOnlineMode, overallHandLettersLayoutWidthRequest))
                {
                    UpdateLeftAndRightTopLayoutsParent(TopLeftAndHandAndTopRightContainerLayout);
                    topLeftOrTopRightLayoutWidth = LayoutTool.TopLeftOrTopRightLayoutWidth() * eachHandSideLayoutNumber * 0.5;
                    topLeftOrTopRightLayoutHeight = LayoutTool.TopLeftOrTopRightLayoutHeight();
                    canTopLayoutsBeEmbedded = true;
                    AboveOrBelowHandLayout.Padding = 0;
                    HandReliquateLayout.Margin = 0;
                    HandReliquateLayout.HeightRequest = HandReliquateLayoutHeight;
                    // -1 clears the explicit size, so the reliquate button and label size
                    // themselves while the label truncates at the tail.
                    HandReliquateLayout.WidthRequest = -1;
                    HandReliquateLabel.LineBreakMode = LineBreakMode.TailTruncation;
                    HandReliquateLabel.HeightRequest = -1;
                }
                else if (!TrainingPage.AreLettersAboveBoard)
                {
                    UpdateLeftAndRightTopLayoutsParent(AboveOrBelowHandLayout);
                    topLeftOrTopRightLayoutHeight = 50;
                    topLeftOrTopRightLayoutWidth = topLeftOrTopRightLayoutHeight * 2.6 * (BasePage.IsInOnlineMode ? 0.5 : 1);
                    AboveOrBelowHandLayout.Padding = LayoutTool.TopLeftAndRightLayoutsNotEmbeddedMargin;
                    var handReliquateMargin = new Thickness(3);
                    // With a margin of 3 on each side, the reliquate height is 50 − 6 = 44. The
                    // label then loses the padding's vertical thickness on top of that and wraps
                    // by character.
                    var handReliquateLayoutHeight = topLeftOrTopRightLayoutHeight - handReliquateMargin.VerticalThickness;
                    HandReliquateLayout.Margin = handReliquateMargin;
                    HandReliquateLayout.HeightRequest = handReliquateLayoutHeight;
                    // The reliquate takes what is left of the overall width after both panels, the
                    // row padding, its own margin and both panel margins.
                    HandReliquateLayout.WidthRequest = overallHandLettersLayoutWidthRequest - 2 * topLeftOrTopRightLayoutWidth
                        - LayoutTool.TopLeftAndRightLayoutsNotEmbeddedMargin.HorizontalThickness
                        - handReliquateMargin.HorizontalThickness
                        - LayoutTool.TopLeftLayoutMargin.HorizontalThickness - LayoutTool.TopRightLayoutMargin.HorizontalThickness;
                    HandReliquateLabel.LineBreakMode = LineBreakMode.CharacterWrap;
                    HandReliquateLabel.HeightRequest = handReliquateLayoutHeight - AboveHandReliquateLayoutPadding.VerticalThickness;
                }
                else
                {
                    // Letters above the board: a width of 0 makes UpdateTopLeftAndRightLayouts
                    // hide both panels.
                    topLeftOrTopRightLayoutWidth = 0;
                }
            }
            else
            {
                // Desktop with no side panels uses the old style computed below.
                useOldStyle = true;
            }
        }

        double handWidth = 0;
        double handMargin = 0;
        if (useOldStyle)
        {
            // Old style: the hand is 100 wider than its tiles and the rest is split equally. For
            // example, overall 600 and HandWidth 280 give a hand of 380 and a margin of 110 per
            // side for the tirage buttons.
            handWidth = HandWidth + 100;
            handMargin = (overallHandLettersLayoutWidthRequest - handWidth) * 0.5;
        }
        else
        {
            // Space for both panels is subtracted only when they are embedded and visible.
            // Otherwise the hand spans the full overall width.
            handWidth = overallHandLettersLayoutWidthRequest - (canTopLayoutsBeEmbedded && (topLeftOrTopRightLayoutWidth > 0.0) ? GetMaxTopLeftAndRightLayoutsWidth(BasePage.IsInOnlineMode) : 0);
        }

        // The inner container is narrower than the hand by HandLettersContainerMargin, while the
        // outer container and game-ended label take the full hand width.
        var overallHandLettersContainerWidth = handWidth - LayoutTool.HandLettersContainerMargin.HorizontalThickness;
        OverallHandLettersContainerLayout.WidthRequest = overallHandLettersContainerWidth;
        HandLettersContainerLayout.WidthRequest = handWidth;
        GameEndedLabelContainer.WidthRequest = handWidth;
        // The tirage buttons show only when there is a positive margin, which happens only in old
        // style when the hand is narrower than the overall width.
        LeftTirageButtonLayout.IsVisible = handMargin > 0;
        RightTirageButtonLayout.IsVisible = handMargin > 0;
        LeftTirageButtonLayout.WidthRequest = handMargin;
        RightTirageButtonLayout.WidthRequest = handMargin;
        UpdateTopLeftAndRightLayouts(topLeftOrTopRightLayoutWidth, topLeftOrTopRightLayoutHeight);
        // need to do that else size of hand tile letters will be updated however their may position not
        foreach (View handTile in HandLettersLayout.Children)
        {
            ((HighlightableHandTileLayout) handTile).UpdateTileLayout();
        }
    }

    public static Thickness HandLettersAndReliquateLayoutPadding => new(0);
    public static Thickness HandLettersAndReliquateLayoutInsidePadding => new(0);

    /// <summary>
    /// Only the left panel's parent is checked. The right panel is assumed to follow it. Left goes
    /// into column 0 and right into the parent's last column.
    /// </summary>
    private void UpdateLeftAndRightTopLayoutsParent(Grid parentLayout)
    {
        if (LeftLayout.Parent != parentLayout)
        {
            (LeftLayout.Parent as Grid)?.Remove(LeftLayout);
            (RightLayout.Parent as Grid)?.Remove(RightLayout);
            parentLayout.Add(LeftLayout, 0, 0);
            parentLayout.Add(RightLayout, parentLayout.ColumnDefinitions.Count - 1, 0);
        }
    }

    /// <summary>
    /// Each call creates new labels and replaces the children of the four panels. It has to run
    /// before UpdateTopLeftAndRightLayouts and UpdateTopLeftAndRightValues, which dereference these
    /// labels.
    /// </summary>
    protected void InitLeftAndRightTopLayouts()
    {
        InitRoundNumberLayout();
        InitCumulLayout();
        InitScoreLayout();
        InitNegLayout();
    }

    private void InitRoundNumberLayout()
    {
        RoundNumberTitleLabel = CreateLabel(GetTopFarLeftLabelTitle, false);
        // This initial value text is overwritten by UpdateTopLeftAndRightValues.
        RoundNumberValueLabel = CreateLabel("3", true);
        RoundNumberInsideLayout.Children.Clear();
        RoundNumberInsideLayout.Children.Add((View) RoundNumberTitleLabel);
        RoundNumberInsideLayout.Children.Add((View) RoundNumberValueLabel);
    }

    private void InitCumulLayout()
    {
        CumulTitleLabel = CreateLabel(GetTopLeftLabelTitle, false);
        CumulValueLabel = CreateLabel("1241", true);
        CumulInsideLayout.Children.Clear();
        CumulInsideLayout.Children.Add((View) CumulTitleLabel);
        CumulInsideLayout.Children.Add((View) CumulValueLabel);
    }

    private void InitScoreLayout()
    {
        ScoreTitleLabel = CreateLabel(GetTopRightLabelTitle, false);
        ScoreValueLabel = CreateLabel("1000", true);
        ScoreInsideLayout.Children.Clear();
        ScoreInsideLayout.Children.Add((View) ScoreTitleLabel);
        ScoreInsideLayout.Children.Add((View) ScoreValueLabel);
    }

    private void InitNegLayout()
    {
        NegTitleLabel = CreateLabel(GetTopFarRightLabelTitle, false);
        NegValueLabel = CreateLabel("-241", true);
        NegInsideLayout.Children.Clear();
        NegInsideLayout.Children.Add((View) NegTitleLabel);
        NegInsideLayout.Children.Add((View) NegValueLabel);
    }

    /// <summary>
    /// Titles use the regular label and values use the bold one. Both are cast to View, so each
    /// concrete label type must derive from View. The font size of 18 set here is later replaced by
    /// UpdateTopLeftAndRightLayouts.
    /// </summary>
    private static ILabel CreateLabel(string text, bool isBold)
    {
        ILabel view;
        if (!isBold)
        {
            view = new CustomRegularLabel();
        }
        else
        {
            view = new CustomBoldLabel();
        }

        ((View) view).HorizontalOptions = LayoutOptions.Center;
        ((View) view).VerticalOptions = LayoutOptions.FillAndExpand;
        view.Text = text;
        view.FontSize = 18;
        view.VerticalTextAlignment = TextAlignment.Center;
        view.HorizontalTextAlignment = TextAlignment.Center;
        return view;
    }

    /// <summary>
    /// The panel height is split between title and value. With a height of 50 and a margin of 1,
    /// each label is 25 − 2 = 23 high. A width of 0 hides both panels, sets zero margins and
    /// shrinks every font to 1.
    /// </summary>
    private void UpdateTopLeftAndRightLayouts(double layoutWidth, double layoutHeight)
    {
        var hasLayoutWidth = layoutWidth > 0.0;
        LeftLayout.IsVisible = hasLayoutWidth;
        RightLayout.IsVisible = hasLayoutWidth;
        LeftLayout.HeightRequest = layoutHeight;
        LeftLayout.WidthRequest = layoutWidth;
        RightLayout.HeightRequest = layoutHeight;
        RightLayout.WidthRequest = layoutWidth;
        LeftLayout.Margin = layoutWidth > 0.0 ? LayoutTool.TopLeftLayoutMargin : 0;
        RightLayout.Margin = layoutWidth > 0.0 ? LayoutTool.TopRightLayoutMargin : 0;
        if (layoutWidth > 0.0)
        {
            var layoutNumberByHand = GetEachHandSideLayoutsNumber;
            var topLayoutMargin = new Thickness(1);
            var labelHeight = layoutHeight * 0.5 - topLayoutMargin.VerticalThickness;
            // With one panel per side a label takes the full side width. Otherwise two panels
            // share it, so each gets half minus 2. Negative results are clamped to 0.
            var labelWidth = Math.Max(0, layoutWidth * (layoutNumberByHand == 1 ? 1 : 0.5) - topLayoutMargin.HorizontalThickness);
            RoundNumberInsideLayout.IsVisible = layoutNumberByHand > 0;
            ScoreInsideLayout.IsVisible = layoutNumberByHand > 0;
            CumulInsideLayout.IsVisible = layoutNumberByHand > 1;
            NegInsideLayout.IsVisible = layoutNumberByHand > 1;
            TopLeftLayoutSeparator.IsVisible = layoutNumberByHand > 1;
            TopRightLayoutSeparator.IsVisible = layoutNumberByHand > 1;
        
            ((View) RoundNumberTitleLabel).HeightRequest = labelHeight;
            ((View) RoundNumberValueLabel).HeightRequest = labelHeight;
            ((View) RoundNumberTitleLabel).WidthRequest = labelWidth;
            ((View) RoundNumberValueLabel).WidthRequest = labelWidth;
            ((View) CumulTitleLabel).HeightRequest = labelHeight;
            ((View) CumulValueLabel).HeightRequest = labelHeight;
            ((View) CumulTitleLabel).WidthRequest = labelWidth;
            ((View) CumulValueLabel).WidthRequest = labelWidth;
            ((View) ScoreTitleLabel).HeightRequest = labelHeight;
            ((View) ScoreValueLabel).HeightRequest = labelHeight;
            ((View) ScoreTitleLabel).WidthRequest = labelWidth;
            ((View) ScoreValueLabel).WidthRequest = labelWidth;
            ((View) NegTitleLabel).HeightRequest = labelHeight;
            ((View) NegValueLabel).HeightRequest = labelHeight;
            ((View) NegTitleLabel).WidthRequest = labelWidth;
            ((View) NegValueLabel).WidthRequest = labelWidth;
            TopLeftLayoutSeparator.HeightRequest = layoutHeight - topLayoutMargin.VerticalThickness;
            TopRightLayoutSeparator.HeightRequest = layoutHeight - topLayoutMargin.VerticalThickness;
            // The font scales so that a label height of 21 gives size 17. A height of 23 gives
            // about 18.6, and titles on macOS get 90% of that, about 16.8.
            var fontSize = Math.Max(0, 17.0 * labelHeight / 21.0);
            var titleFontSize = fontSize * (PlatformTool.IsMacOs ? 0.9 : 1.0);
            RoundNumberTitleLabel.FontSize = titleFontSize;
            RoundNumberValueLabel.FontSize = fontSize;
            CumulTitleLabel.FontSize = titleFontSize;
            CumulValueLabel.FontSize = fontSize;
            ScoreTitleLabel.FontSize = titleFontSize;
            ScoreValueLabel.FontSize = fontSize;
            NegTitleLabel.FontSize = titleFontSize;
            NegValueLabel.FontSize = fontSize;
        }
        else
        {
            RoundNumberTitleLabel.FontSize = 1;
            RoundNumberValueLabel.FontSize = 1;
            CumulTitleLabel.FontSize = 1;
            CumulValueLabel.FontSize = 1;
            ScoreTitleLabel.FontSize = 1;
            ScoreValueLabel.FontSize = 1;
            NegTitleLabel.FontSize = 1;
            NegValueLabel.FontSize = 1;
        }
    }
        
    /// <summary>
    /// The panels are embedded only if the width holds the hand, its margin and both panels. A null
    /// width falls back to the subclass's overall width. halfWidth, passed as the online-mode flag,
    /// halves each panel.
    /// </summary>
    public bool CanLeftAndRightTopLayoutsBeEmbedded(bool halfWidth, double? overallAvailableWidth = null)
    {
        overallAvailableWidth ??= GetOverallHandLettersLayoutWidthRequest();
        return (overallAvailableWidth.Value >= (HandWidthWithMargin + GetMaxTopLeftAndRightLayoutsWidth(halfWidth)));
    }
        
    /// <summary>
    /// Two panels, each halved when halfWidth is set, plus the left and right panel margins.
    /// </summary>
    private double GetMaxTopLeftAndRightLayoutsWidth(bool halfWidth)
    {
        return  2 * (LayoutTool.TopLeftOrTopRightLayoutWidth() * (halfWidth ? 0.5 : 1))
                + LayoutTool.TopLeftLayoutMargin.HorizontalThickness + LayoutTool.TopRightLayoutMargin.HorizontalThickness;
    }

    public virtual void UpdateHandUi()
    {
        UpdateAllHandUi();
    }

    private void UpdateAllHandUi()
    {
        // Refreshes indices 0 to MaxLettersNumber − 1, so the tile grid needs at least that many
        // children or the index lookup throws.
        for (var i = 0; i < HandLetters.MaxLettersNumber; ++i)
        {
            UpdateHandTile(i);
        }
    }

    /// <summary>
    /// A partial refresh. Each index must address an existing tile child.
    /// </summary>
    public void UpdateHandUi(IEnumerable<int> tilesToUpdateIndices)
    {
        foreach (var index in tilesToUpdateIndices)
        {
            UpdateHandTile(index);
        }
    }

    /// <summary>
    /// A letter from the model fills the tile. A null letter marks it empty, so removed letters
    /// clear their tile.
    /// </summary>
    private void UpdateHandTile(int tileIndex)
    {
        var tileLayout = ((HighlightableHandTileLayout) HandLettersLayout.Children[tileIndex]).HandTileLayout;
        var letter = HandLetters.GetLetterAt(tileIndex);
        if (letter != null)
        {
            tileLayout.SetIsFilled(letter.Value);
        }
        else
        {
            SetEmptyHandTile(tileLayout);
        }
    }

    private static void SetEmptyHandTile(IHandTileLayout tileLayout)
    {
        tileLayout.SetIsEmpty();
    }

    protected void DisplayWordInfo(string tirage, string word)
    {
        // The word-check dialog opens on the right in landscape and on the left in portrait.
        var side = ScreenTool.IsLandscape()
            ? BaseDialog.LeftOrRight.RIGHT
            : BaseDialog.LeftOrRight.LEFT;
        var checkWordDialog = CheckWordDialog.NewInstance(this, tirage, word, side);
        ShowDialog(checkWordDialog);
    }

    protected override void OnConfigurationChanged()
    {
        base.OnConfigurationChanged();
        // Rebuilds sizes after a configuration change by reusing the existing tiles rather than
        // recreating them.
        UpdateLayout();
    }

    public override void PageIsLoaded()
    {
        base.PageIsLoaded();
        // After loading only widths are recomputed. Tiles keep their count and size until
        // UpdateLayout or CreateHandLettersLayout runs.
        UpdateHandLettersLayout();
    }

    public override bool IsRightPanelDisplayed => true;

    public virtual void UpdateLayout()
    {
        // The call without a count reuses the current tiles and resizes them to the current tile
        // width. Widths are recomputed afterwards so they use the new tile size.
        CreateHandLettersLayout();
        UpdateHandLettersLayout();
    }

    /// <summary>
    /// The titles are reset on every call, so subclasses that override a title getter see it
    /// applied here even though the labels were created earlier.
    /// </summary>
    protected void UpdateTopLeftAndRightValues(int roundNumber, int cumul, int score, int negative)
    {
        GetLabelToDisplayRoundNum.Text = roundNumber.ToString();
        GetLabelToDisplayScore.Text = score.ToString();
        GetLabelToDisplayCumul.Text = cumul.ToString();
        GetLabelToDisplayNeg.Text = negative.ToString();
        GetLabelToDisplayRoundNumTitle.Text = GetTopFarLeftLabelTitle;
        GetLabelToDisplayScoreTitle.Text = GetTopRightLabelTitle;
        GetLabelToDisplayCumulTitle.Text = GetTopLeftLabelTitle;
        GetLabelToDisplayNegTitle.Text = GetTopFarRightLabelTitle;
    }

    protected ILabel GetLabelToDisplayRoundNumTitle => RoundNumberTitleLabel;
    protected ILabel GetLabelToDisplayCumulTitle => CumulTitleLabel;
    protected ILabel GetLabelToDisplayScoreTitle => ScoreTitleLabel;
    protected ILabel GetLabelToDisplayNegTitle => NegTitleLabel;
    protected ILabel GetLabelToDisplayRoundNum => RoundNumberValueLabel;

    /// <summary>
    /// Virtual, so a subclass can send the cumul value to another label. The other value getters
    /// are fixed to their panel labels.
    /// </summary>
    protected virtual ILabel GetLabelToDisplayCumul => CumulValueLabel;
    protected ILabel GetLabelToDisplayScore => ScoreValueLabel;
    protected ILabel GetLabelToDisplayNeg => NegValueLabel;
        
    protected string GetTopFarLeftLabelTitle => "Coup";
    protected string GetTopLeftLabelTitle => "Cumul";
    protected virtual string GetTopRightLabelTitle => "Score";
        
    private string GetTopFarRightLabelTitle => "Nég";

    /// <summary>
    /// The X and Y values of the view and each ancestor are summed, stopping before MainGridLayout,
    /// so the result is relative to MainGridLayout's origin. If MainGridLayout is not an ancestor,
    /// the sum continues up to the root.
    /// </summary>
    protected Point GetAbsolutePosition(View view)
    {
        // Get grid hand layout absolute position
        var parent = (View) view.Parent;
        var absX = view.X;
        var absY = view.Y;
        while ((parent != null) && (parent != MainGridLayout))
        {
            absX += parent.X;
            absY += parent.Y;
            parent = parent.Parent as View;
        }

        return new Point(absX, absY);
    }
}

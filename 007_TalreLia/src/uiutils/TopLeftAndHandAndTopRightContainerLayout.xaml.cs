/*
 * Code-behind for a layout that holds a top-left panel, the hand of letters and a top-right panel.
 * The constructor builds the markup and then sets whether the bag reliquate button shows.
 * Read-only properties expose the named elements so other code can reach them. Taps and clicks are
 * forwarded to whichever board page is current.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using AbsoluteLayout = Microsoft.Maui.Controls.AbsoluteLayout;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class TopLeftAndHandAndTopRightContainerLayout
{
    /// <summary>
    /// Resolved on every access, so handlers reach the page that is current at click time, not the
    /// one passed to the constructor. The cast throws if the current page is not a BoardPage.
    /// </summary>
    private static BoardPage BoardPage => (BoardPage) PlatformDependant.CurrentPage;

    public TopLeftAndHandAndTopRightContainerLayout(BoardPage page)
    {
        // Must run before Init, which reads BagReliquateButton and RightPlaceholderView through
        // the markup-backed fields.
        InitializeComponent();
        Init(page);
    }

    private void Init(BoardPage page)
    {
        // Inverted flag: when the page always shows reliquate (true), this button and its
        // placeholder are hidden.
        SetBagReliquateButtonVisible(!page.IsReliquateAlwaysDisplayed);
    }

    public void SetBagReliquateButtonVisible(bool visible)
    {
        BagReliquateButton.IsVisible = visible;
        // The placeholder is toggled together with the button, so both are always shown or hidden
        // together.
        RightPlaceholderView.IsVisible = visible;
    }

    /// <summary>
    /// Each property only forwards to the matching named element from the markup.
    /// </summary>
    public Grid HandLettersLayout => HandLettersLayoutVar;
    public Grid HandLettersContainerLayout => HandLettersContainerLayoutVar;
    public Grid OverallHandLettersContainerLayout => OverallHandLettersContainerLayoutVar;

    public CustomStackLayout LeftLayout => LeftLayoutVar;
    public CustomStackLayout LeftInsideLayout => LeftInsideLayoutVar;
    public CustomStackLayout RoundNumberInsideLayout => RoundNumberInsideLayoutVar;
    public CustomStackLayout CumulInsideLayout => CumulInsideLayoutVar;
    public BoxView TopLeftLayoutSeparator => TopLeftLayoutSeparatorVar;

    public CustomStackLayout RightLayout => RightLayoutVar;
    public CustomStackLayout RightInsideLayout => RightInsideLayoutVar;
    public CustomStackLayout ScoreInsideLayout => ScoreInsideLayoutVar;
    public CustomStackLayout NegInsideLayout => NegInsideLayoutVar;
    public BoxView TopRightLayoutSeparator => TopRightLayoutSeparatorVar;

    public Label GameEndedLabel => GameEndedLabelVar;
    public GridButton GameEndedLabelContainer => GameEndedLabelContainerVar;
    public CustomStackLayout LeftTirageButtonLayout => LeftTirageButtonLayoutVar;
    public CustomStackLayout RightTirageButtonLayout => RightTirageButtonLayoutVar;

    public CustomImageGridButton BagReliquateButton => BagReliquateButtonVar;
    public BoxView RightPlaceholderView => RightPlaceholderViewVar;
    public CustomImageGridButton SortLettersButton => SortLettersButtonVar;
    public CustomImageGridButton ShuffleLettersButton => ShuffleLettersButtonVar;


    /// <summary>
    /// Like the click handlers below, it ignores sender and arguments and delegates to the page.
    /// </summary>
    void GameEndedLabel_OnTapped(object sender, System.EventArgs e)
    {
        BoardPage.ClickOnGameEndedLabel();
    }

    private void BagReliquateButton_OnClicked(object sender, System.EventArgs e)
    {
        BoardPage.ClickOnReliquateBagButton();

    }

    private void SortLettersButton_OnClicked(object sender, System.EventArgs e)
    {
        BoardPage.ClickOnSortLettersButton();
    }

    private void ShuffleLettersButton_OnClicked(object sender, System.EventArgs e)
    {
        BoardPage.ClickOnShuffleLettersButton();
    }
}

/*
 * Grid built around a BoardPage: the constructor loads the compiled XAML and then passes the page
 * to a private setup step. It exposes a visibility switch for a bag button and click or tap
 * handlers for a game-ended label and for sorting and shuffling letters.
 */
using TalreLia.pages;
using TalreLia.templates;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class TopLeftAndHandAndTopRightContainerLayout : Grid
{
    public TopLeftAndHandAndTopRightContainerLayout(BoardPage page)
    {
        InitializeComponent();
        // Init runs after InitializeComponent so the XAML-created children already exist when the
        // page is wired in.
        Init(page);
    }

    private void Init(BoardPage page)
    {
    }

    public void SetBagReliquateButtonVisible(bool visible)
    {
    }

    private void GameEndedLabel_OnTapped(object sender, EventArgs e)
    {
    }

    private void BagReliquateButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void SortLettersButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void ShuffleLettersButton_OnClicked(object sender, EventArgs e)
    {
    }
}

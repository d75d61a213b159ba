using TalreLia.connection;
using TalreLia.global;
using TalreLia.global.translate;
using TalreLia.pages;
using TalreLia.player;
using TalreLia.uiutils.tilelayout;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.uiutils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class TopLeftAndHandAndTopRightContainerLayout : Grid
{
    public TopLeftAndHandAndTopRightContainerLayout(BoardPage page)
    {
        InitializeComponent();

        Init(page);
    }

    partial void Init(BoardPage page);

    public void SetBagReliquateButtonVisible(bool visible)
    {
        DoInMainThreadNoWait(() => BagReliquateButtonVar.IsVisible = visible);
    }

    private void GameEndedLabel_OnTapped(object sender, EventArgs e)
    {
#if WINDOWS
        PlayBoardDescriptor.ContentPage.Page.Focus();
#endif
        PlayBoardDescriptor.PlayBoardLayout.ForceShowNextGameActivity =
            !PlayBoardDescriptor.PlayBoardLayout.ForceShowNextGameActivity;
    }

    private void BagReliquateButton_OnClicked(object sender, EventArgs e)
    {
        ClientServer.PlayGameFinishTurn(PlayBoardDescriptor, null, null, null, null, true);
    }

    private void SortLettersButton_OnClicked(object? sender, EventArgs e)
    {
        ClientServer.PlayGameCheck(PlayBoardDescriptor, true);
        PlayBoardDescriptor.PlayBoardLayout.HandLetters.SortHandLetters();
    }

    private void ShuffleLettersButton_OnClicked(object? sender, EventArgs e)
    {
        ClientServer.PlayGameCheck(PlayBoardDescriptor, true);
        PlayBoardDescriptor.PlayBoardLayout.HandLetters.ShuffleHandLetters();
    }
}

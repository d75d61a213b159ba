/*
 * Builds the end-of-game dialog for the training page. Its title names the game mode and chrono
 * setting, and its body is the caller's message. Two buttons reopen the road map or start a new
 * game. The dialog sits on the right in landscape and on the left otherwise.
 */
using TalreLia.game;
using TalreLia.pages;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;
[XamlCompilation(XamlCompilationOptions.Compile)]
public class GameEndDialog : SimpleAskDialog
{
    public GameEndDialog(string title, string message) :
        base(title, message, "game_end_dialog", true, true, true, null, TalreLia.pages.BasePage.ScreenTool.IsLandscape() ? LeftOrRight.RIGHT : LeftOrRight.LEFT)
    {
    }

    /// <summary>
    /// GetTitle reads its settings through this cast of the shared BasePage, so a BasePage of
    /// another page type throws InvalidCastException.
    /// </summary>
    private static TrainingPage TrainingPage => (TrainingPage)BasePage;

    public static GameEndDialog NewInstance(TrainingPage trainingPage, string message)
    {
        var title = GetTitle();
        var dialog = new GameEndDialog(title, message);

        dialog.SetButton(ButtonType.NEGATIVE, "Feuille de route", () => trainingPage.TryShowRoadMapDialog(null), false);
        dialog.SetButton(ButtonType.POSITIVE, "Nouvelle partie", trainingPage.ClickOnRestartGameButton, false);

        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    private static string GetTitle()
    {
        var gameSettings = TrainingPage.StoredGameSettings;
        var isJokerGame = TrainingPage.StoredIsJokerGame;
        var timeSettings = TrainingPage.StoredTimeSettings;

        var gameModedisplayName = TrainingPage.GetCompleteGameModeDisplayName(false, false, gameSettings, isJokerGame);
        // With the chrono off, the title ends in "(sans chrono)" rather than the time setting's
        // display name.
        var chronoDisplayName = timeSettings.IsChronoEnabled ? timeSettings.DisplayName : "sans chrono";
        var title = $"Partie terminée - {gameModedisplayName} ({chronoDisplayName})";
        return title;
    }
}

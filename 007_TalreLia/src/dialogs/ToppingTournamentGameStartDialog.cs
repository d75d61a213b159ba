/*
 * Builds the confirmation dialog shown before a tournament game, reading every detail from the
 * tournament data handler on the static BasePage. NewInstance chooses the title (online game or
 * numbered session game), composes the message from the game-mode text and the division line, then
 * calls Init, AdjustSize and the two SetButton calls in that order. Validating dismisses the
 * dialog and starts the handler's current driven game. Going back to the menu or pressing Escape
 * closes the training page.
 */
#region

using System;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;

#endregion

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public class ToppingTournamentGameStartDialog : SimpleAskDialog {
    private ToppingTournamentGameStartDialog(string title, string message) : base(title,
        message, "topping_tournament_game_start_dialog", false, true, false) {}

    /// <summary>
    /// The cast throws InvalidCastException when BasePage is not a TrainingPage. All three handlers
    /// rely on it.
    /// </summary>
    private static TrainingPage TrainingPage => (TrainingPage)BasePage!;

    private static string TournamentSessionText {
        get {
            string gameModeText = "//Mode de jeu :// " + GetGameSettingsText(BasePage.TournamentDataHandler!.CurrentGameSettings,
                BasePage.TournamentDataHandler.CurrentGameIsJoker, BasePage.TournamentDataHandler.CurrentVocLevel,
                BasePage.TournamentDataHandler.CurrentTournamentGameMode,
                BasePage.TournamentDataHandler.CurrentGameTruncatedGameRoundsNumber,
                BasePage.TournamentDataHandler.CurrentGameIsSynchronized);
            string divisionNumberText =
                BasePage.TournamentDataHandler!.PlayerDivisionConfig.ToString();
            // The two newlines leave a blank line between the mode line and the division line.
            return gameModeText + "\n" + "\n" + divisionNumberText;
        }
    }

    public static string GetGameSettingsText(GameSettings gameSettings, bool isJokerGame, VocLevel vocLevel,
        TournamentGameMode tournamentGameMode, int truncatedGameRoundsNumber, bool isSynchronizedGame) {
        string gameModeText = GetSimplifiedGameSettingsText(gameSettings, isJokerGame, vocLevel,
            tournamentGameMode,
            truncatedGameRoundsNumber, isSynchronizedGame);
        // The bonus list is added only when more than seven letters can be played.
        if (gameSettings.MaxPlayedLettersNumber > 7) {
            gameModeText += " (primes : " + gameSettings.BonusText + ")";
        }

        return gameModeText;
    }

    public static string GetSimplifiedGameSettingsText(GameSettings gameSettings, bool isJokerGame,
        VocLevel vocLevel, TournamentGameMode tournamentGameMode, int truncatedGameRoundsNumber, bool isSynchronizedGame) {
        // Callers must pass a single vocabulary level; T4YEARS (no level) is rejected here.
        AssertTool.AssertIsTrue(vocLevel != VocLevel.T4YEARS);
        // Because & binds tighter than ?:, the name is dropped only for a normal joker game. For
        // example, a normal joker game at ADULT level, with 0 rounds and TOPPING, gives "Joker
        // Mode Topping". A non-joker game keeps its display name, and the joker suffix is empty.
        return (gameSettings.IsNormalGame & isJokerGame ? "" :
                gameSettings.GetDisplayName(false, false) +
                (isJokerGame ? " " : "")) +
               (isJokerGame ? "Joker" : "") +
               (vocLevel != VocLevel.ADULT ? " " + VocLevelHelper.GetDisplayName(vocLevel, false) : "") +
               (truncatedGameRoundsNumber > 0
                   ? " " + TextTool.HandlePlural(truncatedGameRoundsNumber, false, "coup")
                   : "") + " " + GetTournamentGameModeStr(tournamentGameMode, isSynchronizedGame);
    }

    private static string GetTournamentGameModeStr(TournamentGameMode tournamentGameMode, bool isSynchronizedGame) {
        // Only DUPLICATE looks at the synchronized flag. Any value other than TOPPING or DUPLICATE
        // throws.
        return tournamentGameMode switch {
            TournamentGameMode.TOPPING => "Mode Topping",
            TournamentGameMode.DUPLICATE => isSynchronizedGame ? "Partie synchronisée" : "Mode Tournoi",
            _ => throw new ArgumentOutOfRangeException(nameof(tournamentGameMode), tournamentGameMode, null)
        };
    }

    public static ToppingTournamentGameStartDialog NewInstance(BasePage? basePage) {
        // The message comes from the static BasePage handler and is computed before Init receives
        // basePage.
        ToppingTournamentGameStartDialog dialog =
            new(BasePage.TournamentDataHandler!.IsOnlineGame
                    ? "Partie en ligne"
                    : "e‑tournoi - Partie " +
                      BasePage.TournamentDataHandler!.CurrentPlayedSessionGameNum, TournamentSessionText);
        dialog.Init(basePage);

        dialog.AdjustSize();

        dialog.SetButton(ButtonType.NEGATIVE, "Retourner au menu", dialog.ClickOnBackToMenuButton);
        dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.ClickOnStartButton);

        return dialog;
    }

    private void ClickOnBackToMenuButton() {
        Dismiss(null);

        TrainingPage.ClosePage();
    }

    private void ClickOnStartButton() {
        // The dialog is dismissed before the game begins on the page.
        Dismiss(null);
        TrainingPage.BeginGame(BasePage.TournamentDataHandler!.CurrentDrivenGame);
    }

    public override void EscapeKeyPressed() {
        // Closes the page like the back button does, but without calling Dismiss.
        TrainingPage.ClosePage();
    }
}

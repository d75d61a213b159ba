/*
 * Menu page for one tournament session: it shows the tournament info, builds the play and results
 * buttons and an optional export button, and starts loading the tournament game. Most decisions
 * read shared state from TournamentDataHandler, whose in-progress and ended flags set the button
 * text, the visibility of controls and what each click does. Init stores the tournament id for
 * offline games, rebuilds the buttons, then sets the player. Setting the player picks division 1,
 * which adds the info label and the change-info layout. Closing the page runs DoBeforeFinish,
 * which closes the database and clears the handler.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.dialogs;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Grid = Microsoft.Maui.Controls.Grid;
using LayoutOptions = Microsoft.Maui.Controls.LayoutOptions;
using NavigatedToEventArgs = Microsoft.Maui.Controls.NavigatedToEventArgs;

namespace TalreLia.pages;

public partial class ToppingTournamentMenuPage : BaseMenuPage
{
    public ToppingTournamentMenuPage()
    {
        InitializeComponent();
    }
    
    private static string PlayGameButtonText
    {
        get => TournamentDataHandler.GetPlayGameButtonText(IsSomeGameInProgress, IsStoredGameEnded);
    }

    /// <summary>
    /// True when a round timer is running (any remaining time other than -1) or a game is stored
    /// for the current mode. Any mode other than TOPPING is checked through the free-training
    /// storer.
    /// </summary>
    private static bool IsSomeGameInProgress
    {
        get =>
            (TournamentDataHandler.CurrentRemainingRoundTime != -1)
            || ((TournamentDataHandler.GameMode != ToppingTournament.TournamentGameMode.TOPPING) ?
                new FreeTrainingTournamentGameStorer().HasStoredGame()
                : new ToppingTournamentGameStorer().HasStoredGame());
    }

    private static bool IsStoredGameEnded
    {
        get => TournamentDataHandler.IsStoredGameEnded;
    }

    /// <summary>
    /// Appends " - " and the tournament name to the base title.
    /// </summary>
    protected override string GetWindowTitle => base.GetWindowTitle + " - " + TournamentDataHandler.TournamentName;

    public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        base.GameLoaded(gameStorage, mode);
        // After the base handling, opens the training page for the game that was just loaded.
        LoadTrainingGamePage(gameStorage, mode);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // When online games are to be shown on appearing, the buttons are not rebuilt here,
        // because OnNavigatedTo closes the page instead.
        if (!DisplayOnlineGamesWhenAppearing)
        {
            InitButtons();
        }
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        if (DisplayOnlineGamesWhenAppearing)
        {
            ClosePage();
        }
    }

    protected override void PageLoadedAction(BasePage page, BasePage loadedPage)
    {
        base.PageLoadedAction(page, loadedPage);

        // Hides the load-game dialog once the loaded page is ready.
        HideLoadGameDialog(page);
    }

    public sealed override void Init(bool isFirstInit)
    {
        base.Init(isFirstInit);

        // Only offline sessions write their internal id to preferences.
        if (!TournamentDataHandler.IsOnlineGame)
        {
            StoreCurrentTournamentInternalId(TournamentDataHandler.TournamentInternalId);
        }

        // Order matters: InitButtons runs before the change-info layout exists, so its visibility
        // update is skipped. InitPlayer then creates that layout through DivisionChosen and sets
        // its visibility there.
        InitButtons();
        InitPlayer();
    }

    private static void StoreCurrentTournamentInternalId(string tournamentInternalId)
    {
        PreferencesHelper.StoreStringInPrefs("current_tournament_session_internal_id_key",
            tournamentInternalId);
    }

    private CustomSpannableLabel InfoLabel { get; set; }

    private CustomStackLayout ChangeInfoLayout { get; set; }

    private void InitPlayer()
    {
        AssertTool.AssertNotNull(TournamentDataHandler.CurrentPlayer);
        // The assert checks for a null player first, and the ! only silences the nullable warning.
        AuthenticationSuccessed(TournamentDataHandler.CurrentPlayer!);
    }

    private void UpdateConfigFileText()
    {
        var formattedString = TextTool.MakeBold(TournamentDataHandler.ToString(), 16);

        // The label is created and added to the menu once. Later calls only replace its text, so
        // choosing a division again does not stack labels.
        if (InfoLabel == null)
        {
            InfoLabel = new CustomSpannableLabel
            {
                FontSize = 16,
                Margin = new Thickness(5, 25, 5, 0),
                FormattedText = formattedString,
                TextColor = TalreLia.utils.Colors.defaultTextColor
            };

            MenuLayoutVar.Children.Add(InfoLabel);
        }
        else
        {
            InfoLabel.FormattedText = formattedString;
        }
    }

    private void InitChangeInfoLayout()
    {
        // Created at most once. Its visibility is computed before it is added to the menu.
        if (ChangeInfoLayout == null)
        {
            ChangeInfoLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 0)
            };

            UpdateChangeInfoLayoutVisibility();

            MenuLayoutVar.Children.Add(ChangeInfoLayout);
        }
    }

    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    private void InitButtons()
    {
        // Clearing first lets this run on every Init and every OnAppearing without duplicating
        // buttons. Handlers are attached only to the fresh buttons.
        ButtonsLayoutVar.Children.Clear();

        var playGameMenuButton = CreateMenuButton(PlayGameButtonText, "free_training_icon", 15, 100);
        var resultsMenuButton = CreateMenuButton("Voir les résultats", "game_results_icon", 2);

        playGameMenuButton.Clicked += PlayButton_OnClicked;
        resultsMenuButton.Clicked += ResultsButton_OnClicked;

        ButtonsLayoutVar.Children.Add(playGameMenuButton);
        ButtonsLayoutVar.Children.Add(resultsMenuButton);

        // The export button appears only for an unsynchronized game that is either past the first
        // game of the session or already ended. For example, game 2 unsynchronized shows it, while
        // game 1 not yet ended hides it.
        if (!TournamentDataHandler.CurrentGameIsSynchronized
            && ((TournamentDataHandler.CurrentPlayedSessionGameNum > 1) || IsStoredGameEnded))
        {
            MainMenuButton exportGameResultsButton =
                CreateMenuButton(TournamentDataHandler.GetSendOrExportResultsAgainText,
                    "export_game_results_icon", 15);

            exportGameResultsButton.Clicked += ExportGameResultsButton_OnClicked;

            ButtonsLayoutVar.Children.Add(exportGameResultsButton);
        }

        // Word checking is offered only when no game is in progress or the stored game has ended.
        CheckWordButtonVar.IsVisible = !IsSomeGameInProgress || IsStoredGameEnded;

        UpdateChangeInfoLayoutVisibility();
    }

    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    private void UpdateChangeInfoLayoutVisibility()
    {
        if (ChangeInfoLayout != null)
        {
            // Shown only before any game starts and while on the first game of the session.
            ChangeInfoLayout.IsVisible =
                !IsSomeGameInProgress
                && TournamentDataHandler.CurrentPlayedSessionGameNum == 1;
        }
    }

    private static void ExportGameResultsButton_OnClicked(object sender, EventArgs e)
    {
        new ExportTournamentGameResultsTask().DoInBackgroundAsync();
    }

    private void PlayButton_OnClicked(object sender, EventArgs e)
    {
        // Chooses the loading task from the game mode: TOPPING loads a topping game and DUPLICATE
        // uses the free-training loader. Any other mode hits the assert.
        void PositiveRunnable()
        {
            switch (TournamentDataHandler.GameMode)
            {
                case TournamentGameMode.TOPPING:
                    LoadToppingTournamentGameTask loadToppingTournamentGameTask =
                        new LoadToppingTournamentGameTask(this);
                    loadToppingTournamentGameTask.DoInBackgroundAsync();
                    break;
                case TournamentGameMode.DUPLICATE:
                    LoadFreeTrainingTournamentGameTask loadMotsCoupesTournamentGameTask =
                        new LoadFreeTrainingTournamentGameTask(this);
                    loadMotsCoupesTournamentGameTask.DoInBackgroundAsync();
                    break;
                default:
                    AssertTool.ShouldNotBeCalled();
                    break;
            }
        }

        // An online, synchronized game that is in progress and not ended cannot be resumed, so
        // only an OK dialog is shown.
        if (TournamentDataHandler.IsOnlineGame
            && TournamentDataHandler.CurrentGameIsSynchronized
            && IsSomeGameInProgress
            && !IsStoredGameEnded)
        {
            ShowDialog(BaseOkDialog.NewInstance(this,
                "Vous ne pouvez pas reprendre une partie synchronisée déjà en cours.",
                "synchronized_game_cannot_resume_dialog"));
        }
        else
        {
            // A running round timer means play resumes at once, so the user confirms first.
            // "Annuler" has no action and simply closes the dialog.
            if (TournamentDataHandler.CurrentRemainingRoundTime != -1)
            {
                var dialog = SimpleAskDialog.NewInstance(this,
                    "La partie va continuer directement. Êtes-vous prêt\u00A0?",
                    "ask_continue_tournament_game_dialog");

                dialog.SetButton(BaseAskDialog.ButtonType.NEUTRAL, "Annuler", null);
                dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Jouer", PositiveRunnable);

                ShowDialog(dialog);
            }
            else if (!IsClicking)
            {
                IsClicking = true;

                PositiveRunnable();
            }
        }
    }

    private void ResultsButton_OnClicked(object sender, EventArgs e)
    {
        // For online games, results open on the web only once a game has started and ended;
        // otherwise a dialog explains why they are not shown. Offline games show the local results
        // dialog.
        if (TournamentDataHandler.IsOnlineGame)
        {
            if (IsSomeGameInProgress && IsStoredGameEnded)
            {
                PlatformDependant
                    .OpenWebPage(TournamentDataHandler.OnlineGameResultsUrl);
            }
            else
            {
                ShowPlayBeforeSeeResultsDialog(this, IsSomeGameInProgress, IsStoredGameEnded);
            }
        }
        else
        {
            ShowTournamentGameResultsDialog();
        }
    }

    public static void ShowPlayBeforeSeeResultsDialog(BasePage page, bool gameStarted, bool gameEnded)
    {
        string text;

        // The message follows the first unmet condition: not started, then not ended. If both are
        // met, the results were not sent.
        if (!gameStarted)
        {
            text = "Vous devez jouer la partie avant de pouvoir accéder aux résultats.";
        }
        else if (!gameEnded)
        {
            text = "Vous devez terminer la partie avant de pouvoir accéder aux résultats.";
        }
        else
        {
            text = "Les résultats de la partie n'ont pas été envoyés au serveur. Ouvrez la partie "
                   + "puis cliquez sur \"Renvoyer les résultats\".";
        }

        page.ShowDialog(BaseOkDialog.NewInstance(page, text,
            "play_simultane_game_before_see_results_dialog"));
    }

    protected override Color MainLayoutBackgroundColor
    {
        get => TalreLia.utils.Colors.toppingTournamentMenuBackgroundColor;
    }

    protected override void TryToQuit(bool forceCloseApp = false)
    {
        // A forced close names the app. Otherwise the text names the online game or the
        // e-tournament, depending on the handler.
        string text = "Voulez-vous vraiment quitter " +
                      (forceCloseApp ? "TalreLia" :
                          (TournamentDataHandler.IsOnlineGame ? "la partie en ligne"
                              : "le e\u2011tournoi")) +
                      " ?";

        ShowSureToQuitDialog(text, () =>
        {
            if (forceCloseApp)
            {
                CloseApp();
            }
            else
            {
                ClosePage(); 
            }
        });

        // On a forced close the window is brought to the front so the confirmation dialog is
        // visible.
        if (forceCloseApp)
        {
            PlatformDependant.BringWindowToFront();
        }
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        base.DoBeforeFinish(closeApp);

        // The database is closed while the handler still exists. After it is set to null, nothing
        // on this page may read the handler.
        TournamentDataHandler.TryCloseDatabase();

        TournamentDataHandler = null;
    }

    private void AuthenticationSuccessed(TournamentPlayer player)
    {
        TournamentDataHandler.CurrentPlayer = player;
        
        // Authentication here always selects division 1.
        DivisionChosen(1);
    }

    public void DivisionChosen(int divisionNumber)
    {
        TournamentDataHandler.CurrentDivision = divisionNumber;

        UpdateConfigFileText();

        InitChangeInfoLayout();
    }

    private void QuitTournamentMenuButton_OnClicked(object sender, EventArgs e)
    {
        TryToQuit();
    }

    private void CheckWordButton_OnClicked(object sender, EventArgs e)
    {
        ShowCheckWordDialog();
    }

    protected override TalreLia.uiutils.MainLayout MainLayout => MainLayoutVar;

    protected override Grid MainGrid => MainGridVar;
    
    protected override Grid MainGridLayout => MainGridLayoutVar;

    /// <summary>
    /// This page has no background opacity view.
    /// </summary>
    protected override BoxView MenuBackgroundOpacityView => null;
}

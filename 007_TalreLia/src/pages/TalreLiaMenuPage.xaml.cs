using CommunityToolkit.Maui.Core;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.connection.clientserver;
using TalreLia.security;
using TalreLia.uiutils;
using TalreLia.utils;
using Exception = System.Exception;
using TapGestureRecognizer = Microsoft.Maui.Controls.TapGestureRecognizer;

namespace TalreLia.pages;

public partial class TalreLiaMenuPage : MenuPage
{
	private const int BATTLE_INFO_DIALOG_CODE = 10;
	private const int PLAY_INFO_DIALOG_CODE = 11;
	private const int TOPPING_RULES_DIALOG_CODE = 13;
	private const int TOPPING_TOURNAMENT_RULES_DIALOG_CODE = 14;
	private const int ONLINE_GAMES_RULES_DIALOG_CODE = 15;

	public static bool IsServerLogEnabled { get; private set; } = false;
	public static bool IsWhitelistEnabled { get; private set; } = false;

	public TalreLiaMenuPage()
	{
		InitializeComponent();
		// Init() called by BasePage when the page first appears
	}

	public override void Init(bool isFirstInit)
	{
		IsServerLogEnabled = false;
        IsWhitelistEnabled = false;

        // MenuPage.Init ends with BaseInit()
        base.Init(isFirstInit);

#if ANDROID
		TryUninstallOldDjVersion();
#endif
	}

	protected override void OnAppearing()
	{
        base.OnAppearing();
        // A game page asked to show the online games again
        if (DisplayOnlineGamesWhenAppearing)
        {
            DisplayOnlineGamesWhenAppearing = false;
            IdentifyPlayer(IdentificationType.ONLINE_GAME);
        }
    }

	protected override void BaseInit()
	{
		base.BaseInit();
		ServerButton = HandleBattleServerButtonLayout;
		ConnectionButton = HandleBattleButtonLayout;
		InitBattleButtons();
		InitTrainingButton();
		InitToppingButton();
		InitOnlineGameButton();
		InitToppingTournamentButton();
	}

	private static void Debug_FindTestMoves()
	{
	}

    private static void GamesStats()
    {
	}

#if ANDROID
	private void TryUninstallOldDjVersion()
	{
		if(DjConstants.SETTINGS_CONST.UNINSTALL_AFTER_OLD_DJ_VERSION.STARTS_WITH.Any(prefix => Environment.ProcessPath?.StartsWith(prefix) == true))
		{
			AndroidTools.UninstallPackage(DjConstants.SETTINGS_CONST.UNINSTALL_AFTER_OLD_DJ_VERSION.OLD_DJ_PACKAGE);

			if(AndroidTools.IsPackageInstalled(DjConstants.SETTINGS_CONST.UNINSTALL_AFTER_OLD_DJ_VERSION.GOOGLE_PLAY_PACKAGE))
				AndroidTools.RunAction("remove_dj_old_version_package");
		}
	}
#endif

    protected override void PageLoadedAction(BasePage page, BasePage loadedPage)
    {
        base.PageLoadedAction(page, loadedPage);
        // Hides the loading dialog once the game page has loaded.
        HideLoadGameDialog(page);
    }

    private void QuitAppButton_OnClicked(object? sender, EventArgs e)
    {
        ClickOnQuitAppButton();
    }

    protected override void InitLayout()
	{
		// Overridden to keep consistent across pages
		base.InitLayout();
	}

	private void InitBattleButtons()
	{
		// L10N NO NEED
		BattleInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { HandleBattleInfoButton_OnClicked(null!, EventArgs.Empty); }) });
		HandleBattleButton.Clicked += HandleBattleButton_OnClicked;
		HandleBattleServerButton.Clicked += HandleBattleServerButton_OnClicked;
	}

    private static void LogCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsServerLogEnabled = ((CheckBox)sender).IsChecked;
    }

    private static void WhitelistCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsWhitelistEnabled = ((CheckBox)sender).IsChecked;
    }

    private void HandleBattleInfoButton_OnClicked(object sender, EventArgs e)
	{
		ShowInfoDialog("Battle", "Affrontez d'autres joueurs en ligne : à chaque tour, trouvez le meilleur mot avant les autres. Rejoignez ou créez une arène sur le serveur Battle.", BATTLE_INFO_DIALOG_CODE);
	}

	private void InitTrainingButton()
	{
		// L10N NO NEED
		PlayInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { PlayInfoButton_OnClicked(null!, EventArgs.Empty); }) });
        FreePlayButton.Clicked += PlayButton_OnClicked;
	}

	private void InitToppingButton()
	{
		ToppingInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { ToppingInfoButton_OnClicked(null!, EventArgs.Empty); }) });
		ToppingButton.Clicked += ToppingButton_OnClicked;
	}

	private void PlayInfoButton_OnClicked(object? sender, EventArgs e)
	{
		ShowInfoDialog("Entraînement", "Jouez une partie de duplicate contre la montre : à chaque tour, placez le meilleur mot possible avec le tirage, puis comparez-le au top.", PLAY_INFO_DIALOG_CODE);
	}

	private void ToppingInfoButton_OnClicked(object? sender, EventArgs e)
	{
		ShowInfoDialog("Topping", "Trouvez le top le plus vite possible : le temps mis à trouver le meilleur mot de chaque tour fait votre score.", TOPPING_RULES_DIALOG_CODE);
	}

	private void InitOnlineGameButton()
	{

		// L10N NO NEED
		OnlineGamesInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { OnlineGamesInfoButton_OnClicked(null!, EventArgs.Empty); }) });
		OnlineGameButton.Clicked += OnlineGameButton_OnClicked;
	}

	private void InitToppingTournamentButton()
	{

		ToppingTournamentInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { ToppingTournamentInfoButton_OnClicked(null!, EventArgs.Empty); }) });
        ToppingTournamentButton.Clicked += ToppingTournamentButton_OnClicked;
        ToppingTournamentButton.AlternativeClicked += ToppingTournamentButton_OnAlternativeClicked;

        TournamentResultsButton.Clicked += TournamentResults_OnClicked;
        GenerateGameButton.IsVisible = SecurityTool.CanCreateTournamentFile();
    }

	private void OnlineGameButton_OnClicked(object? sender, EventArgs e)
    {
		// The games of the day are for licensed players: the player is identified first
		IdentifyPlayer(IdentificationType.ONLINE_GAME);
	}

    private static void ToppingTournamentButton_OnClicked(object? sender, EventArgs e)
	{
		// A session already started is offered first, see PreviousTournamentSessionRetrieved
		new RetrievePreviousTournamentSessionTask().DoInBackgroundAsync();
    }

    private void ToppingTournamentButton_OnAlternativeClicked(object? sender, EventArgs args)
    {
        IdentifyPlayer(IdentificationType.TOURNAMENT);
    }

    private void PlayButton_OnClicked(object? sender, EventArgs e)
    {
		if (TryOfferKeyOrTrial()) return;
		LoadFreeGames();
	}

	private void ToppingButton_OnClicked(object? sender, EventArgs e)
	{
		if (TryOfferKeyOrTrial()) return;
        new LoadNormalToppingGameTask(this).DoInBackgroundAsync();
    }

	/// <summary>
	/// Without a valid key, a player who has not chosen the trial games gets the key dialog, which
	/// offers them. Returns whether the dialog was shown.
	/// </summary>
	private bool TryOfferKeyOrTrial()
	{
		if (!Connector.ShouldCheckProtection || SecurityTool.IsUnsubscribedPlayer) return false;
		string activationKey = null;
		string licenseNumber = null;
		string visitorLicenseNumber = null;
		int expirationDate = -1;
		if (BasePage.SecurityTool.CheckProtection(ref licenseNumber, ref visitorLicenseNumber, ref activationKey, ref expirationDate) == null) return false;
		TryHandleProtectionStuff();
		return true;
	}

	private void TournamentResults_OnClicked(object? sender, EventArgs e)
	{
		PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "tournois.php");
	}

	private void ShowInfoDialog(string title, string message, int dialogCode)
	{
		ShowDialog(BaseOkDialog.NewInstance(this, title, message, "menu_info_dialog_" + dialogCode));
	}

	private void ToppingTournamentInfoButton_OnClicked(object? sender, EventArgs e)
	{
		ShowInfoDialog("E-tournoi", "Jouez les tournois en ligne de la RenneTo depuis chez vous, avec votre licence : les résultats sont envoyés au serveur à la fin de chaque partie.", TOPPING_TOURNAMENT_RULES_DIALOG_CODE);
	}

	private void OnlineGamesInfoButton_OnClicked(object? sender, EventArgs e)
	{
		ShowInfoDialog("Partie en ligne", "Chaque jour, jouez les parties du jour proposées en ligne et comparez votre score à celui des autres licenciés.", ONLINE_GAMES_RULES_DIALOG_CODE);
	}

	private void GenerateGameButton_OnClicked(object? sender, EventArgs e)
    {
		LoadPage(new TournamentGamesGenerationPage());
    }

	/// <summary>
	/// The player chose the trial games: the free training plays them (free_P1...).
	/// </summary>
	public override void PlayFreely()
	{
		SecurityTool.IsUnsubscribedPlayer = true;
		UpdateButtons();
		LoadFreeGames();
	}

	private void LoadFreeGames()
	{
		new LoadNormalFreeTrainingGameTask(this).DoInBackgroundAsync();
    }

    private void AboutButton_OnClicked(object? sender, EventArgs e)
    {
		ClickOnAboutButton();
    }

    private void HotlineButton_OnClicked(object? sender, EventArgs e)
    {
        ClickOnHotlineButton();
    }

    private void DisconnectKeyButton_OnClicked(object? sender, EventArgs e)
    {
        ClickOnDisconnectKeyMenuButton();
    }

	// GAME FUNCTIONS

    public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        base.GameLoaded(gameStorage, mode);

		try
		{
            LoadTrainingGamePage(gameStorage, mode);
		}
		catch { } // May happen when going to fast between pages, ignore it
	}

    public void OnlineTournamentOrGameFileRetrieved(string tournamentOrGameInternalId, bool isOnlineGame)
    {
		ContinueSession(tournamentOrGameInternalId, isOnlineGame);
	}

	public override void PasswordRetrieved(PlayerPasswordDialog dialog, TournamentPlayer player, string password, IdentificationType identificationType, TournamentsListDialog? tournamentsListDialog = null, DownloadedTournamentInfo? tournamentToOpenInfo = null)
	{
		// What the player identified for says what comes next
		switch (identificationType)
		{
			case IdentificationType.BATTLE:
				TryLoginIn(dialog, player, password);
				break;
			case IdentificationType.ONLINE_GAME:
				RetrieveGamesOfTheDay(this, dialog, player, password);
				break;
			default:
				if (tournamentToOpenInfo != null)
					RetrieveOnlineTournament(tournamentToOpenInfo.PublicId, player, password);
				else
					RetrieveTournamentsList(dialog, player, password, tournamentsListDialog, null);
				break;
		}
    }

    /// <summary>
    /// Opens the stored session of a tournament or an online game in the tournament menu.
    /// </summary>
    public void ContinueSession(string tournamentOrGameInternalId, bool isOnlineGame = false)
    {
		string errorMessage = TournamentDataHandler.InitDatabaseConnection(tournamentOrGameInternalId, true, isOnlineGame);
		TournamentDataHandler? tournamentDataHandler = errorMessage == null
			? TournamentDataHandler.LoadFromDatabase(TournamentDataHandler.TournamentSessionDatabase!.Table<SessionInfoDb>().FirstOrDefault(), isOnlineGame)
			: null;
		if (tournamentDataHandler == null)
		{
			DisplayOkDialog("La session n'a pas pu être ouverte.\n" + errorMessage, "continue_session_error_dialog");
			return;
		}
		TournamentDataHandler = tournamentDataHandler;
		LoadPage(new ToppingTournamentMenuPage());
    }

    public void PreviousTournamentSessionRetrieved(string previousSessionInternalId, string startTime)
    {
		// No session stored: a new one starts with the player's identification
		if (startTime == null)
		{
			IdentifyPlayer(IdentificationType.TOURNAMENT);
			return;
		}
		ShowTournamentSessionStartedYetDialog(previousSessionInternalId, startTime);
    }

	private void ShowTournamentSessionStartedYetDialog(string previousSessionInternalId, string startTime)
	{
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Un tournoi commencé le " + startTime + " n'est pas terminé. Voulez-vous le continuer ?", "tournament_session_started_yet_dialog");
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Nouveau tournoi", () => IdentifyPlayer(IdentificationType.TOURNAMENT));
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Continuer", () => ContinueSession(previousSessionInternalId));
        ShowDialog(dialog);
    }

    public static void RetrieveOnlineTournament(int tournamentId, TournamentPlayer player, string password)
    {
        new RetrieveTournamentTask(tournamentId, player, password).DoInBackgroundAsync();
    }

    public static void RetrieveGamesOfTheDay(MenuPage? page, PlayerPasswordDialog? playerPasswordDialog, TournamentPlayer? player, string? password, DateTime? dateTime = null, List<DownloadedGameInfo>? gamesInfo = null)
    {
		if(player is not null)
			new RetrieveGameListTask(page!, playerPasswordDialog, player, password!, dateTime, gamesInfo)
				.DoInBackgroundAsync(page!);
    }

    public static void RetrieveOnlineGame(int gameId, TournamentPlayer player, string password, SynchronizedGameRole synchronizedGameRole)
    {
        new RetrieveGameTask(gameId, player, password, synchronizedGameRole).DoInBackgroundAsync();
    }

    public void TournamentsListRetrieved(List<DownloadedTournamentInfo> tournamentsList, TournamentPlayer? player, string? password, TournamentsListDialog? tournamentsListDialog, DownloadedTournamentInfo? tournamentToOpenInfo)
    {
		if(player is null) return;

        // Show needed dialog
        if(tournamentToOpenInfo is not null)
        {
            // The refreshed list goes back to its dialog, which checks it before the download
            tournamentsListDialog!.UpdateListAndTryOpen(tournamentsList, tournamentToOpenInfo);
        }
        else
        {
            tournamentsListDialog?.Dismiss();
            ShowDialog(TournamentsListDialog.NewInstance(this, tournamentsList, player, password!));
        }
    }

    /// <summary>
    /// A new session starts from the tournaments of the player.
    /// </summary>
    public void CreateNewTournamentSession(BaseDialog parentDialog, TournamentPlayer player)
    {
        parentDialog.Dismiss();
        IdentifyPlayer(IdentificationType.TOURNAMENT);
    }

    private static void ExtractAndCompileResults()
    {
    }

    private void HandleBattleServerButton_OnClicked(object? sender, EventArgs e)
    {
        ClickOnServerButton();
    }

    private void HandleBattleButton_OnClicked(object? sender, EventArgs e)
    {
        ClickOnClientButton();
    }

    private void TryCreateFakeClients(string ipAddress, int port)
    {
    }

    public override void ConnectionToServerOkUiUpdate()
    {
        base.ConnectionToServerOkUiUpdate();
        LoadPage(new BattleMenuPage(new BattleConnectedMenu()));
    }

    protected override void ClientErrorWhileListeningMessagesOkAction()
    {
        UpdateServerButton();
        // Back to the menu
        Navigation.PopToRootAsync();
    }

    protected override MainLayout MainLayout => MainLayoutVar;
    protected override Grid MainGrid => MainGridVar;
    protected override Grid MainGridLayout => MainGridLayoutVar;
    protected override VerticalStackLayout ButtonsLayout => ButtonsLayoutVar;
    protected override HorizontalStackLayout TopRightButtonsBar => TopRightButtonsBarVar;
    protected override CustomImageGridButton DisableActivationKeyButton => DisableActivationKeyButtonVar;
    protected override CustomImageGridButton AboutButton => AboutButtonVar;
    protected override CustomImageGridButton QuitAppButton => QuitAppButtonVar;
    protected override CustomImageGridButton HotlineButton => HotlineButtonVar;
    protected override CustomLabel KeyExpirationExtensionMessageLabel => KeyExpirationExtensionMessageLabelVar;
    protected override View CheckWordButton => CheckWordButtonVar;
    protected override IdentificationType OnlineIdentificationType => IdentificationType.BATTLE;
    protected override bool ShouldCheckForNewAppVersion => true;
}

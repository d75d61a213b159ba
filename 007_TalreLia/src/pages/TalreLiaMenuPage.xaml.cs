using CommunityToolkit.Maui.Core;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.json.tasks.online;
using TalreLia.save;
using TalreLia.network;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.tools.networks;
using TalreLia.tools.request;
using TalreLia.utils;
using TalreLia.words;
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
		// Init() called by base()
	}

	public override void Init(bool isFirstInit)
	{
		IsServerLogEnabled = false;
        IsWhitelistEnabled = false;

        BaseInit();

		TryUninstallOldDjVersion();
	}

	protected override void OnAppearing()
	{
        TournamentsManagement.RetrieveOnlineTournaments();
    }

	protected override void BaseInit()
	{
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

	private void TryUninstallOldDjVersion()
	{
		if(DjConstants.SETTINGS_CONST.UNINSTALL_AFTER_OLD_DJ_VERSION.STARTS_WITH.Any(prefix => Environment.ProcessPath?.StartsWith(prefix) == true))
		{
			AndroidTools.UninstallPackage(DjConstants.SETTINGS_CONST.UNINSTALL_AFTER_OLD_DJ_VERSION.OLD_DJ_PACKAGE);

			if(AndroidTools.IsPackageInstalled(DjConstants.SETTINGS_CONST.UNINSTALL_AFTER_OLD_DJ_VERSION.GOOGLE_PLAY_PACKAGE))
				AndroidTools.RunAction("remove_dj_old_version_package");
		}
	}

    protected override void PageLoadedAction(BasePage page, BasePage loadedPage)
    {
        // Nothing in MenuPage
    }

    private void QuitAppButton_OnClicked(object? sender, EventArgs e)
    {
        QuitOrToGrandMenu();
    }

    protected override void InitLayout()
	{
		// Overridden to keep consistent across pages
	}

	private void InitBattleButtons()
	{
		HandleBattleButton.IsVisible = false;
		HandleBattleServerButton.IsVisible = false;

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
		MainPage!.ShowInfoDialog(Loc.Get("BATTLE_INFO"), Loc.Get("BATTLE_RULES"), BATTLE_INFO_DIALOG_CODE);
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
		MainPage!.ShowInfoDialog(Loc.Get("PLAY_INFO"), Loc.Get("PLAY_RULES"), PLAY_INFO_DIALOG_CODE);
	}

	private void ToppingInfoButton_OnClicked(object? sender, EventArgs e)
	{
		MainPage!.ShowInfoDialog(Loc.Get("TOPPING_INFO"), Loc.Get("TOPPING_RULES"), TOPPING_RULES_DIALOG_CODE);
	}

	private void InitOnlineGameButton()
	{
		OnlineGameButton.IsEnabled = false;
		OnlineGameButton.Text = Loc.Get("NO_GAME_TODAY");

		// L10N NO NEED
		OnlineGamesInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { OnlineGamesInfoButton_OnClicked(null!, EventArgs.Empty); }) });
		OnlineGameButton.Clicked += OnlineGameButton_OnClicked;
	}

	private void InitToppingTournamentButton()
	{
		ToppingTournamentButton.IsEnabled = false;
		ToppingTournamentButton.Text = Loc.Get("NO_TOURNAMENT");

		ToppingTournamentInfoLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { ToppingTournamentInfoButton_OnClicked(null!, EventArgs.Empty); }) });
        ToppingTournamentButton.Clicked += ToppingTournamentButton_OnClicked;
        ToppingTournamentButton.ButtonAlternativeAction = ToppingTournamentButton_OnAlternativeClicked;

        TournamentResultsButton.Clicked += TournamentResults_OnClicked;
    }

	private void OnlineGameButton_OnClicked(object? sender, EventArgs e)
    {
		if(CurrentPlayer is null)
		{
			MainPage!.ShowInfoDialog(Loc.Get("ERROR"), Loc.Get("TO_USE_ONLINE_PLAY_REGISTER_ONLINE_GAME"));
			return;
		}

		MainPage!.ShowTopLoadingBar(Loc.Get("RETRIEVING_INFO"));

		new CallApiTask().Make<OnlineGameResultJson>(new GetOnlineGameIdRequest(DateTime.UtcNow, CurrentPlayer.Id!.Value), null!, result =>
		{
			MainPage!.HideTopLoadingBar();
			if(result is not null && result.errorCode == 0)
				RetrieveOnlineGame(result.GameId, CurrentPlayer!, CurrentPlayer!.Pwd!);
			else MainPage!.PutGlobalMessage(Loc.Get("CANT_CONNECT_TO_GET_GAMES_OF_DAY"));
		}
		, result =>
        {
            new MuDialog("NETWORK_ERROR", result.message, "NetworkErrorDialog", mode: MuDialog.DisplayMode.NotifyError)
                .WithButton("OK")
                .ShowModal(this);
        }
        );
	}

    private static void ToppingTournamentButton_OnClicked(object? sender, EventArgs e)
	{
		if(CurrentPlayer is null) return;

		RetrieveOnlineTournament(CurrentPlayer.TodayTournamentsList.IdOfTournamentToPlay, CurrentPlayer, CurrentPlayer.Pwd!);
    }

    private void ToppingTournamentButton_OnAlternativeClicked(object? sender, EventArgs args)
    {
        if(CurrentPlayer is null) return;

        LoadTournamentSession(CurrentPlayer);
    }

    private void PlayButton_OnClicked(object? sender, EventArgs e)
    {
		PlayFreely();
	}

	private void ToppingButton_OnClicked(object? sender, EventArgs e)
	{
        if(CurrentPlayer is null)
		{
			MainPage!.ShowInfoDialog(Loc.Get("ERROR"), Loc.Get("TO_USE_TOPPING_REGISTER_TOPPING"));
			return;
		}
        LoadTournamentSession(CurrentPlayer);
    }

	private void ToppingTournamentInfoButton_OnClicked(object? sender, EventArgs e)
	{
		MainPage!.ShowInfoDialog(Loc.Get("TOPPING_TOURNAMENT_INFO"), Loc.Get("TOPPING_TOURNAMENT_RULES"), TOPPING_TOURNAMENT_RULES_DIALOG_CODE);
	}

	private void OnlineGamesInfoButton_OnClicked(object? sender, EventArgs e)
	{
		MainPage!.ShowInfoDialog(Loc.Get("ONLINE_GAME_TITLE"), Loc.Get("ONLINE_GAMES_RULES"), ONLINE_GAMES_RULES_DIALOG_CODE);
	}

	private void GenerateGameButton_OnClicked(object? sender, EventArgs e)
    {
		// No button currently
    }

	public override void PlayFreely()
	{
		LoadFreeGames();
		DwdFilesManagement.PlayOnlineFreele();
	}

	private static void LoadFreeGames()
	{
		StorageAccess.CreateDirIfNotExist(DjDirectory.FREE_DWD_DIR);
		DownloadedFilesManagement.MoveFiles(StorageAccess.GetFilesList(DjDirectory.FREE_DOWNLOADED_DWD_DIR, new[] { DjConstants.FILES.DWD_EXTENSION }), DjDirectory.FREE_DOWNLOADED_DWD_DIR, DjDirectory.FREE_DWD_DIR);
    }

    private void AboutButton_OnClicked(object? sender, EventArgs e)
    {
		CurrentPage = new AboutPage(this);
		Navigation.PushModalAsync(CurrentPage);
    }

    private void HotlineButton_OnClicked(object? sender, EventArgs e)
    {
        // Check connection
        if(!MainPage!.GetConnection(Loc.Get("HOTLINE_REQUIRES_ONLINE_MESSAGE"))) return;

        // Ask information
        CurrentPage = new HotlinePage(MainPage);
        Navigation.PushModalAsync(CurrentPage);
    }

    private void DisconnectKeyButton_OnClicked(object? sender, EventArgs e)
    {
        MainPage!.ShowConfirmationDialog(Loc.Get("DISCONNECT_KEY_BUTTON"), Loc.Get("DISCONNECT_KEY_MESSAGE"), (_, _) =>
        {
            DisconnectedPlayer!.DisconnectKey();

            CurrentPage!.MainPage!.PutGlobalMessage(Loc.Get("DISCONNECTED_KEY_MESSAGE"), TimeSpan.FromSeconds(10));

            Navigation.PopModalAsync();
        });
    }

	// GAME FUNCTIONS

    public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        CurrentPlayer!.Mode = mode; // To display correct mode in game page

		try
		{
            DisplayFreePlayGamePage(gameStorage, this, gameStorage.GameStatus, gameStorage.WhoStart, mode);
		}
		catch { } // May happen when going to fast between pages, ignore it
	}

    public void OnlineTournamentOrGameFileRetrieved(string tournamentOrGameInternalId, bool isOnlineGame)
    {
		(CurrentPage as TalreLiaPage)!.ContinueButton.IsolatedText = Loc.Get("CONTINUE_OR_SELECT_ANOTHER_GAME"); // Can be game or tournament

		if(!isOnlineGame) // No system for now
		{
            CurrentPage!.MainPage!.ShowConfirmationDialog(Loc.Get("CONTINUE_SESSION_BUTTON"), Loc.Get("CONTINUE_SESSION_DIALOG_MESSAGE"), (_, _) => { ContinueSession(tournamentOrGameInternalId, isOnlineGame); });
        }
	}

	public override void PasswordRetrieved(PlayerPasswordDialog dialog, TournamentPlayer player, string password, IdentificationType identificationType, TournamentsListDialog? tournamentsListDialog = null, DownloadedTournamentInfo? tournamentToOpenInfo = null)
	{
		// Don't use the login/pwd provided for the game, but use the credentials of the currently connected player:
		// For Toppers: must connect manually,
		// For Simple players and admins they are already connected
        base.PasswordRetrieved(dialog, player, password, identificationType, tournamentsListDialog, tournamentToOpenInfo);
        new GameLoadManager(this, tournamentToOpenInfo!) // tournamentInfo not null for tournaments but null for freeplay
            .LoadPlayOnline(dialog, CurrentPlayer!, CurrentPlayer!.Pwd!, identificationType, tournamentToOpenInfo != null); // Force continue session if we load a tournament (loads from the preloaded tournament level)
    }

    public void ContinueSession(string tournamentOrGameInternalId, bool isOnlineGame)
    {
		if(CurrentPage is not null)
		{
            ((TalreLiaPage)CurrentPage!).MainPage!.ShowMainLoadingBar(Loc.Get("XML_VALIDATION_PENDING"));

            ((TalreLiaPage)CurrentPage!).LoadPreviousDwdFile(tournamentOrGameInternalId, isOnlineGame);
        }
    }

    public void PreviousTournamentSessionRetrieved(string previousSessionInternalId, string startTime)
    {
		bool sessionAlreadyPlayed = Directory.Exists(DjDirectory.TOURNAMENT_STORAGE_PATH(previousSessionInternalId));
        if(sessionAlreadyPlayed || !this.CurrentPage!.CheckConnectionBeforeNextActionDependingOnInternalId(previousSessionInternalId, null,
			Loc.Get("CONNEXION_TO_RETRIEVE_TOURNAMENT_STATUS")))
		{
			ShowTournamentSessionStartedYetDialog(previousSessionInternalId, startTime);
        }
    }

	private void ShowTournamentSessionStartedYetDialog(string previousSessionInternalId, string startTime)
	{
        TryCreateNewSession(true);
    }

	private void TryCreateNewSession(bool askConfirmation)
	{
        MainPage!.PlayChimeIfNeeded(IChimeablePage.ChimeType.SessionStart, this);

        new CreateSessionManager(this)
			.StartChecking(CurrentPlayer!, askConfirmation);
    }

    public static void RetrieveOnlineTournament(int tournamentId, TournamentPlayer player, string password)
    {
        // Tournament info

        // Check connection
        if(!player.SilentLoginFromCredentialsIfPossibleSync(out var connectionError))
        {
            player.ShowConnectionErrorDialog(connectionError);
            return;
        }

        new CallApiTask().Make<OnlineTournament>
            (
                new GetTournamentInfoRequest(tournamentId),
                connectionError =>
                {
                    player.ShowConnectionErrorDialog(connectionError);
                },
                result =>
                {

                    if(result is null)
                    {
                        new MuDialog("NETWORK_ERROR", "CANT_CONNECT_TO_TOURNAMENT_SESSION", "NetworkErrorDialog", mode: MuDialog.DisplayMode.NotifyError)
                            .WithButton("OK")
                            .ShowModal(player);
                        return;
                    }

                    List<DownloadedGameInfo> list = [];
                    list.Add(DownloadedTournamentInfo.FromOnlineTournament(result));

                    RetrieveGamesOfTheDay(player, null, player, password, null, list);
                }
            );
    }

    public static void RetrieveGamesOfTheDay(MenuPage? page, PlayerPasswordDialog? playerPasswordDialog, TournamentPlayer? player, string? password, DateTime? dateTime = null, List<DownloadedGameInfo>? gamesInfo = null)
    {
		if(player?.Id is not null)
			new UpdateTournamentInfoManager(page!)
				.StartChecking(player.Id.Value, player, password!, null, false, null, null, true, null, playerPasswordDialog);
    }

    public static void RetrieveOnlineGame(int gameId, TournamentPlayer player, string password)
    {
        // Game info

        // Check connection
        if(!player.SilentLoginFromCredentialsIfPossibleSync(out var connectionError))
        {
            player.ShowConnectionErrorDialog(connectionError);
            return;
        }

		if(gameId != (player.TodayGamesList.NoGamePlayedYet ? 1 : player.Level))
		{
			MainPage!.ShowInfoDialog(Loc.Get("ERROR"), Loc.Get("TOPPING_GAMES_NOT_CONSECUTIVE_WARNING"));
            return;
		}

        new CallApiTask().Make<List<OnlineGame>>
        (
            new GetOnlineGamesListRequest(player.LastLevelUpdateDateTime, null, gameId, gameId),
            connectionError =>
            {
                    player.ShowConnectionErrorDialog(connectionError);
            },
            result =>
            {
                if(result is null)
                {
                    new MuDialog("NETWORK_ERROR", "CANT_CONNECT_TO_ONLINE_GAME", "NetworkErrorDialog", mode: MuDialog.DisplayMode.NotifyError)
						.WithButton("OK")
						.ShowModal(player);
				}
                else
                {
                    foreach(var game in result)
					{
                        player.TodayGamesList.AddNewGame(game);
					}

					player.PlayOnlineGame();
				}
            }
        );
    }

    public void TournamentsListRetrieved(List<DownloadedTournamentInfo> tournamentsList, TournamentPlayer? player, string? password, TournamentsListDialog? tournamentsListDialog, DownloadedTournamentInfo? tournamentToOpenInfo)
    {
		if(player is null) return;

		if(player.TodayTournamentsList.GotTournament) // Tournament to play in init dialog only, else, the middle of a list isn't the same thing "Item2"
        {
            tournamentToOpenInfo = tournamentsList.Where(x => x.Id == player.TodayTournamentsList.IdOfTournamentToPlay).First();
		}

        // Show needed dialog
        if(tournamentToOpenInfo is not null)
        {
            int playerId = player?.Id ?? 0;
			string playerPwd = player?.Pwd ?? string.Empty;
            var type = (tournamentToOpenInfo!.LoginSecurityType == LoginSecurityType.NONE || playerId == TournamentPlayer.DEMO_ID ? IdentificationType.LICENCE : IdentificationType.ONLINE);
            string login = type == IdentificationType.ONLINE ? playerId.ToString() : player!.Login;

            new PlayerPasswordDialog(this, tournamentToOpenInfo?.Title ?? Loc.Get("REGISTER_TOURNAMENT_PWD_TITLE"), login, playerPwd, type, player, password, tournamentsListDialog, tournamentToOpenInfo)
				.ShowModal(player ?? this);
        }
        else // No tournament to play
        {
            new MuDialog("INFORMATION", "NO_TOURNAMENT_TODAY_MESSAGE", "NoTournamentTodayDialog")
				.WithButton("OK")
				.ShowModal(player ?? this);
        }
    }

    public void CreateNewTournamentSession(BaseDialog parentDialog, TournamentPlayer player)
    {
        if(player.SilentLoginFromCredentialsIfPossibleSync(out var connectionError))
        {
            LoadTournamentSession(player);
        }
        else
        {
			player.ShowConnectionErrorDialog(connectionError);
            return;
        }
    }

    private void LoadTournamentSession(TournamentPlayer player)
    {
        if(DjApp.PLATFORM.DOES_SUPPORT_UPDATE_KEY(DjApp.Current!.PackageName))
        {
            if(player.WebsiteRole != WebsiteRole.ADMIN && player.CompactVersion < OnlineTournament.MIN_VERSION)
            {
                string message = Loc.Get("MIN_DJ_VERSION_TO_PLAY");
                (string updateAction, string updateButtonText) = DjApp.IsDroid ? ("OPEN_GOOGLE_PLAY", QuickLoc.Instance.OPEN_GOOGLE_PLAY_BUTTON) : ("DOWNLOAD_NEW_VERSION", QuickLoc.Instance.DOWNLOAD_BUTTON);
                ShowUpdateTalreLiaDialog(message, updateAction);
                return;
            }
        }

        // New Tournament
        if(player.TodayTournamentsList.NoTournamentPlayedYet)
        {
            var tournament = player.TodayTournamentsList.TournamentOrGameToPlay!;
            if(tournament.TournamentConfig !=  null && player.HasToDownloadTournamentConfig(tournament.TournamentConfig!))
            {
                new TournamentConfigDownloadManager(this).Start(player, tournament.InternalId!, tournament.TournamentConfig!);
                return;
            }

            this.PrepareAndPlayNewTournament(player.TodayTournamentsList.TournamentOrGameToPlay!.NameOfDirInStorage(), player.TodayTournamentsList.TournamentConfig!, player);
        }
        else
        {
            var previousSessionInfo = player.TodayTournamentsList.TournamentsInfo![player.TodayTournamentsList.CurrentTournamentSessionPosition];
            AskContinueSession(previousSessionInfo.InternalId!);
        }
    }

    private void ShowUpdateTalreLiaDialog(string message, string dialogId)
    {
        new MuDialog("APPLICATION_UPDATE", message, "NewDjVersionDialog", (button) =>
            {
                if(button == "OK")
                {
                    // Go to market
#if ANDROID
                    ((DjAndroidImplementation)Platform.CurrentActivity!).GoToDjFinalApk(true);
#endif
                }
                // Leave as it is, will not ask for updating
            })
            .WithButton("CANCEL", 1)
            .WithButton("OK")
            .ShowModal(this);
    }

    private void AskContinueSession(string tournamentInternalId)
    {
        new MuDialog("CONTINUE_SESSION_BUTTON", "CONTINUE_SESSION_DIALOG_MESSAGE", "ContinueSessionDialog", (button) =>
            {
                if(button == "OK")
                {
                    ContinueSession(tournamentInternalId, false); // Always False
                }
            })
            .WithButton("CANCEL", 1)
            .WithButton("OK")
            .ShowModal(this);
    }

    private void PrepareAndPlayNewTournament(string tournamentInternalId, BaseTournamentConfig tournamentConfig, TournamentPlayer player)
    {
        MainPage!.PlayChimeIfNeeded(IChimeablePage.ChimeType.SessionStart, this);

        new TournamentConfigPrepareManager(this).Start(tournamentInternalId, tournamentConfig, player); // Continue with prepare file then with loadPlayOnline file which can start timer.
    }

    private static void ExtractAndCompileResults()
    {
    }

    private void HandleBattleServerButton_OnClicked(object? sender, EventArgs e)
    {
        HandleBattle(true);
    }

    private void HandleBattleButton_OnClicked(object? sender, EventArgs e)
    {
        HandleBattle(false);
    }

    private void TryCreateFakeClients(string ipAddress, int port)
    {
    }

    public override void ConnectionToServerOkUiUpdate()
    {
        MainPage!.PutGlobalMessage(Loc.Get("CONNECTION_TO_BATTLE_SERVER_SUCCEEDED", HandleBattlePage.DEFAULT_BATTLE_SERVER_PORT));
        if (CurrentPage is HandleBattlePage battlePage)
			battlePage.CreatePublicGameButton.IsEnabled = true;
    }

    protected override void ClientErrorWhileListeningMessagesOkAction()
    {
        ClientOnlineBattles = null; // If null, will go back to login page
        _ = StopClientConnection();
		CurrentPage = this; // Back to main page, else will go back to loginPage
        PopAllModalPages(showAds: true);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalreLia.Code.uiutils;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.connection.serverbackup;
using TalreLia.dialogs;
using TalreLia.notlicencie;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.download;

namespace TalreLia.pages;

/// <summary>
/// Base of every page: reaches the platform services, the connector of the app and the current
/// tournament, shows dialogs and toasts over its main grid, and receives the client's messages
/// (a page that does not care about a message leaves it unhandled).
/// </summary>
public abstract class BasePage : ContentPage
{
    // SERVICES ////

    public static PlatformDependant PlatformDependant => DependencyService.Get<PlatformDependant>();
    public static ScreenTool ScreenTool => DependencyService.Get<ScreenTool>();
    public static FileTool FileTool => DependencyService.Get<FileTool>();
    public static SecurityTool SecurityTool => DependencyService.Get<SecurityTool>();

    /// <summary>
    /// Its members are static: reached as BasePage.PreferencesHelper.X.
    /// </summary>
    public class PreferencesHelper : tools.PreferencesHelper
    {
    }

    public static Connector Connector => ((IApp) Application.Current!).Connector;
    /// <summary>
    /// The client of the game and its dialogs: Classic's local one during a training game against a
    /// bot (see CurrentClient), the online one otherwise.
    /// </summary>
    public static IClient? Client => CurrentClient;
    public static IServer? Server => Connector.Server;
    public static IClient? OnlineClient => Connector.OnlineClient;
    public static IClient? LocalClient => Connector.LocalClient;
    public static IServer? OnlineServer => Connector.OnlineServer;
    public static IServer? LocalServer => Connector.LocalServer;
    /// <summary>
    /// The client of the game being played: the local one during a game against a bot on this
    /// device, the online one otherwise.
    /// </summary>
    public static IClient? CurrentClient => Connector.IsLocal ? LocalClient : OnlineClient;
    public static bool IsOnlineClientConnected => Connector.IsOnlineClientConnected;
    public static bool IsOnlineServerConnected => Connector.IsOnlineServerConnected;
    public static bool IsLocalClientConnected => LocalClient?.IsConnectedAsPlayer ?? false;
    public static bool IsInOnlineMode => Client != null;
    public static bool IsClientConnected => Connector.IsClientConnected;
    public static bool IsServerConnected => Connector.IsServerConnected;
    public static void ResetClient() => Connector.ResetClient();
    public static void DestroyServer() => Connector.DestroyServer();
    public static void DisconnectFromServer() => Connector.DisconnectFromServer();

    /// <summary>
    /// Set while a tournament is open, null otherwise.
    /// </summary>
    public static TournamentDataHandler? TournamentDataHandler { get; set; }
    public static bool IsTournamentSession => TournamentDataHandler != null;
    /// <summary>
    /// A tournament shows its own time info instead of the normal chrono.
    /// </summary>
    public static bool ShowNormalChrono => !IsTournamentSession;

    /// <summary>
    /// An explanation dialog shows until the player ticks "don't show again".
    /// </summary>
    public static bool CanExplanationDialogBeShowed(ExplanationDialogType dialogType)
    {
        return !PreferencesHelper.GetBooleanFromPrefs(ExplanationDialogHelper.GetKey(dialogType), false);
    }

    public static IToast? CurrentToast { get; set; }
    public static OverlayMessage? OverlayMessage { get; set; }

    /// <summary>
    /// Set by a game page that closes to show the online games again from the menu.
    /// </summary>
    protected static bool DisplayOnlineGamesWhenAppearing { get; set; }

    private static CustomAudioPlayer? newMessageAudioPlayer;
    public static CustomAudioPlayer NewMessageAudioPlayer => newMessageAudioPlayer ??= CustomAudioPlayer.Create("invitation_notification.mp3");

    public const string ASK_CHOOSE_TEAM_DIALOG_ID = "ask_choose_team_dialog";

    // LAYOUT ////

    protected abstract MainLayout MainLayout { get; }
    /// <summary>
    /// Dialogs and toasts are shown over this grid.
    /// </summary>
    protected abstract Grid MainGrid { get; }
    protected virtual Grid MainGridLayout => MainGrid;
    protected virtual Color? MainLayoutBackgroundColor => null;
    /// <summary>
    /// Darkens the page behind an open menu; null on pages without menus.
    /// </summary>
    protected virtual BoxView? MenuBackgroundOpacityView => null;
    public virtual bool IsSomeMenuDisplayed => false;
    public virtual bool IsRightPanelDisplayed => false;

    protected virtual string GetWindowTitle => PlatformDependant.AppName;

    public void UpdateWindowTitle()
    {
        PlatformDependant.UpdateWindowTitle(GetWindowTitle);
    }

    private bool IsInitDone { get; set; }

    public virtual void Init(bool isFirstInit)
    {
        IsInitDone = true;
        InitAudioPlayers();
        InitMainLayout();
        InitMenusLayout();
        UpdateWindowTitle();
    }

    protected virtual void InitAudioPlayers()
    {
    }

    protected virtual void InitMainLayout()
    {
        if (MainLayoutBackgroundColor != null)
        {
            MainLayout.BackgroundColor = MainLayoutBackgroundColor;
        }
    }

    protected virtual void InitMenusLayout()
    {
        if (MenuBackgroundOpacityView != null)
        {
            MenuBackgroundOpacityView.IsVisible = false;
        }
    }

    public virtual void PageIsLoaded()
    {
    }

    public virtual void OnPageSpentToForeground()
    {
    }

    public virtual void OnPageSpentToBackground()
    {
    }

    /// <summary>
    /// A pushed page is initialised by the page that loads it; the first page of the app
    /// initialises itself when it first appears.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        PlatformDependant.UpdateCurrentPage(this);
        if (Window != null) ScreenTool.InitScreenTool(Window, this);
        // A page pushed on a shell has the shell section as its parent and no stack of its own.
        if (!IsInitDone && Navigation.NavigationStack.Count <= 1 && Parent is not ShellSection)
        {
            Init(true);
            PageIsLoaded();
        }
        UpdateWindowTitle();
    }

    /// <summary>
    /// Pages with an absolute layout over their content show overlay messages there.
    /// </summary>
    protected virtual AbsoluteLayout? MainAbsoluteLayout => null;
    protected virtual bool CanDisplayOverlayMessage => true;

    protected void SetMenuBackgroundOpacityViewVisible(bool visible)
    {
        if (MenuBackgroundOpacityView != null)
        {
            MenuBackgroundOpacityView.IsVisible = visible;
        }
    }

    /// <summary>
    /// The entry or view that has the keyboard focus loses it.
    /// </summary>
    public void RemoveFocus()
    {
        foreach (var element in this.GetVisualTreeDescendants().OfType<VisualElement>().Where(element => element.IsFocused))
        {
            element.Unfocus();
        }
    }

    // SIZE ////

    public void AddSizeChangeListener()
    {
        SizeChanged += OnPageSizeChanged;
    }

    public void RemoveSizeChangeListener()
    {
        SizeChanged -= OnPageSizeChanged;
    }

    /// <summary>
    /// Pages that lay out again on a size change wait a little, so a window being dragged is not
    /// laid out at every step.
    /// </summary>
    protected virtual bool NeedToDelaySizeChange => true;

    private CancellationTokenSource? SizeChangeCancellationToken { get; set; }

    private void OnPageSizeChanged(object? sender, EventArgs e)
    {
        if (Window != null) ScreenTool.UpdateScreenTool(Window, this);
        SizeChangeCancellationToken?.Cancel();
        if (NeedToDelaySizeChange)
        {
            SizeChangeCancellationToken = new CancellationTokenSource();
            DelayTool.DelayUiThreadAction(300, OnConfigurationChanged, SizeChangeCancellationToken);
        }
        else
        {
            OnConfigurationChanged();
        }
    }

    protected virtual void OnConfigurationChanged()
    {
        foreach (var dialog in DisplayedDialogs)
        {
            dialog.OnConfigurationChanged();
        }
    }

    // RIGHT PANEL ////

    public virtual void ResizeRightPanel(double xPosition)
    {
    }

    public virtual void StopResizeRightPanel(double xPosition)
    {
    }

    public virtual void CloseRightMenuPanel()
    {
    }

    /// <summary>
    /// Closes the open menu of the page, then runs dismissAction if any; a page without menus only
    /// runs it.
    /// </summary>
    public virtual void CloseMenuLayout(Action dismissAction = null)
    {
        dismissAction?.Invoke();
    }

    /// <summary>
    /// The right panel over the page and the grid it is shown in; null on pages without one.
    /// </summary>
    protected virtual Grid? RightMenuPanelOverallGrid => null;
    protected virtual Grid? RightMenuPanelGrid => null;

    // MOUSE ////

    public virtual void OnLeftClickDown(double x, double y)
    {
    }

    public virtual void OnLeftClickUp(double x, double y)
    {
    }

    public virtual void OnRightClickDown(double x, double y)
    {
    }

    public virtual void OnMouseMove(double x, double y)
    {
    }

    public virtual void OnMouseLeave(double x, double y)
    {
    }

    public virtual bool IsOutsideTchatEntry(double x, double y) => true;

    // KEYS ////

    /// <summary>
    /// Enter and Escape, and Space and Backspace over a dialog, go first to the dialog on top;
    /// returns whether the key was handled.
    /// </summary>
    public virtual bool KeyPressed(KeyPressedType key, bool isShiftKeyPressed, bool isCtrlKeyPressed)
    {
        switch (key)
        {
            case KeyPressedType.ENTER:
                return EnterKeyPressed(isCtrlKeyPressed);
            case KeyPressedType.ESCAPE:
                EscapeKeyPressed();
                return true;
            case KeyPressedType.SPACE when IsDialogDisplayed:
                DisplayedDialogs.Peek().SpaceKeyPressed();
                return true;
            case KeyPressedType.BACKSPACE when IsDialogDisplayed:
                DisplayedDialogs.Peek().BackspaceKeyPressed();
                return true;
            default:
                return false;
        }
    }

    public virtual void KeyPressed(char letter, bool isShiftKeyPressed)
    {
    }

    protected virtual bool EnterKeyPressed(bool isCtrlKeyPressed)
    {
        if (!IsDialogDisplayed) return false;
        DisplayedDialogs.Peek().EnterKeyPressed();
        return true;
    }

    protected virtual void EscapeKeyPressed()
    {
        if (IsDialogDisplayed)
        {
            DisplayedDialogs.Peek().EscapeKeyPressed();
        }
        else
        {
            TryToQuit();
        }
    }

    // DIALOGS ////

    public Stack<BaseDialog> DisplayedDialogs { get; set; } = new();

    public bool IsDialogDisplayed => DisplayedDialogs.Any();

    public void ShowDialog(BaseDialog dialog)
    {
        DisplayedDialogs.Push(dialog);
        dialog.Show(MainGrid);
    }

    public BaseDialog? FindDialogById(string dialogId)
    {
        return DisplayedDialogs.FirstOrDefault(dialog => dialog.DialogId == dialogId);
    }

    public void DisplayOkDialog(string message, string dialogId)
    {
        ShowDialog(BaseOkDialog.NewInstance(this, message, dialogId));
    }

    protected void ShowSureToQuitDialog(string message, Action quitAction)
    {
        var dialog = SimpleAskDialog.NewInstance(this, message, "sure_to_quit_dialog");
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Non", () => { });
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Oui", quitAction);
        ShowDialog(dialog);
    }

    // TOASTS ////

    /// <summary>
    /// A new toast replaces the one shown. failure marks an important message, lifting keeps it
    /// longer.
    /// </summary>
    public void ShowToast(string message, bool notInvasive = false, bool failure = false, bool lifting = false)
    {
        CurrentToast?.Dismiss();
        CurrentToast = CreateToast(message, notInvasive, failure, lifting);
        CurrentToast.Show();
    }

    public static void HideToast()
    {
        CurrentToast?.Dismiss();
    }

    /// <summary>
    /// Tells the players of a room where only spectators are left.
    /// </summary>
    protected void TryShowOnlySpectatorsMessage(bool show)
    {
        OverlayMessage?.Dismiss();
        if (show && CanDisplayOverlayMessage && MainAbsoluteLayout != null && IsInOnlineMode && Client!.AreOnlySpectators)
        {
            OverlayMessage = new OverlayMessage(MainAbsoluteLayout, "Il n'y a plus que des spectateurs dans la salle.");
            OverlayMessage.Show();
        }
    }

    protected virtual IToast CreateToast(string message, bool notInvasive, bool isImportant, bool isVeryLong)
    {
        return new Toast(MainGrid, message);
    }

    // NAVIGATION ////

    protected virtual void TryToQuit(bool forceCloseApp = false)
    {
        ShowSureToQuitDialog("Voulez-vous vraiment quitter " + PlatformDependant.AppName + " ?", CloseApp);
    }

    /// <summary>
    /// Runs before the page closes, or before the app closes when closeApp is set.
    /// </summary>
    protected virtual void DoBeforeFinish(bool closeApp = false)
    {
    }

    /// <summary>
    /// Set as the page closes: work that ends later (a save) leaves a closing page alone.
    /// </summary>
    public bool IsFinishing { get; private set; }

    public virtual void ClosePage()
    {
        IsFinishing = true;
        DoBeforeFinish();
        PopPageAsync();
    }

    public async void PopPageAsync()
    {
        await Navigation.PopAsync();
        PlatformDependant.UpdateCurrentPage();
    }

    public virtual void CloseApp()
    {
        DoBeforeFinish(true);
        PlatformDependant.CloseApp();
    }

    public void ShowAboutDialog(bool isDebug = false)
    {
        ShowDialog(AboutDialog.NewInstance(this, isDebug));
    }

    public void ShowTournamentGameResultsDialog()
    {
        ShowDialog(TournamentGameResultsDialog.NewInstance(this, TournamentDataHandler!.TournamentGameResults));
    }

    /// <summary>
    /// In team play, the player picks the blue (1) or the red (2) team.
    /// </summary>
    public void AskChooseTeam()
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Choisissez votre équipe.", ASK_CHOOSE_TEAM_DIALOG_ID);
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Équipe bleue", () => Client!.TryJoinTeam("1"));
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Équipe rouge", () => Client!.TryJoinTeam("2"));
        ShowDialog(dialog);
    }

    public void ShowCheckWordDialog()
    {
        ShowDialog(CheckWordDialog.NewInstance(this, "", ""));
    }

    // APP ////

    public void CheckForNewAppVersion(bool canDisplayNoNewVersionDialog)
    {
        new RetrieveAppOnlineVersionTask(canDisplayNoNewVersionDialog).DoInBackgroundAsync();
    }

    /// <summary>
    /// The version found online is stored (the menu's new-version button reads it); a newer one is
    /// offered, and a manual check also tells when there is none.
    /// </summary>
    public virtual void AppOnlineVersionRetrieved(OnlineVersionInfo versionInfo, bool canDisplayNoNewVersionDialog)
    {
        PreferencesHelper.StoreStringInPrefs(Connector.AppStoredVersionKey, versionInfo.Version);
        if (versionInfo.IsNewVersion(PlatformDependant.AppVersionString))
        {
            PlatformDependant.OpenNewVersionPage(this);
        }
        else if (canDisplayNoNewVersionDialog)
        {
            DisplayOkDialog("Vous utilisez déjà la dernière version de " + PlatformDependant.AppName + ".", "no_new_version_dialog");
        }
    }

    public virtual void ProblemWhileUpdateCheck(string errorMessage)
    {
        DisplayOkDialog(errorMessage, "problem_while_update_check_dialog");
    }

    public void CheckForNewLicenciesFileVersion(bool isManualCheck, bool isDebug, Action? successCallback = null)
    {
        new RetrieveLicencieFilesOnlineVersionTask(isDebug, successCallback).DoInBackgroundAsync();
    }

    public virtual void LicenciesDatabaseQuietlyUpdated(string errorMessage)
    {
    }

    public virtual void NoLicenciesFileUpdateAvailable()
    {
        DisplayOkDialog("La liste des licencié(e)s est déjà à jour.", "no_licencies_file_update_dialog");
    }

    public virtual void LicenciesFileNewVersionAvailable(OnlineVersionInfo versionInfo, bool isDebug, Action successCallback)
    {
        new DownloadFileWithProgressTask(versionInfo, DownloadFileWithProgressTask.DownloadFileType.LICENCIES_FILE, isDebug, successCallback).DoInBackgroundAsync();
    }

    /// <summary>
    /// Tells why a tournament file could not be opened, then goes on.
    /// </summary>
    public void UnzipFileResult(tools.FileTool.UnzipResult unzipResult, Action endAction)
    {
        switch (unzipResult.Type)
        {
            case tools.FileTool.UnzipResult.UnzipResultType.WRONG_PASSWORD:
                DisplayOkDialog("Le mot de passe n'est pas correct.", "unzip_wrong_password_dialog");
                break;
            case tools.FileTool.UnzipResult.UnzipResultType.ERROR:
                DisplayOkDialog("Le fichier n'a pas pu être ouvert.\n" + unzipResult.ErrorMessage, "unzip_error_dialog");
                break;
        }
        endAction?.Invoke();
    }

    /// <summary>
    /// Definitions and anagrams may be looked up, unless a page forbids it during a game.
    /// </summary>
    public virtual bool CanConsultAdditionalDictionaryInfo => true;

    /// <summary>
    /// Installs the licensed players list shipped with the app where the app edits it.
    /// </summary>
    public static async Task InitLicenciesDatabaseFile()
    {
        await using Stream inputStream = await FileSystem.OpenAppPackageFileAsync(tools.FileTool.LicensedPlayersFileName);
        await using FileStream outputStream = File.Create(FileTool.LicensedPlayersEditableFilePath);
        await inputStream.CopyToAsync(outputStream);
    }

    /// <summary>
    /// Sends the results of rounds of the current tournament game to the server, through the API of
    /// the other tournament notices; null once sent, otherwise the message to show.
    /// </summary>
    public static string? SendRoundResult(Dictionary<int, TournamentGameRoundResultJson> roundResults)
    {
        string? jwt = FileTool.GetStoredJwt();
        if (jwt == null)
        {
            return "Le jeton est invalide";
        }

        var urlParams = new Dictionary<string, string>
        {
            { "action", "resultats_coups" },
            { "id", TournamentDataHandler!.TournamentPublicId.ToString() },
            { "num_partie", TournamentDataHandler.CurrentPlayedSessionGameNum.ToString() },
            { "licence", TournamentDataHandler.CurrentPlayer.LicenseNumber },
            { "resultats", JsonConvert.SerializeObject(roundResults) }
        }.Concat(ConnectionTool.GetGlobalApiParamsDict).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        JObject? reply = ConnectionTool.SendPostRequest(DownloadGameTool.UrlApiDownloadGames, urlParams, jwt).GetAwaiter().GetResult();
        if (reply == null)
        {
            return ConnectionTool.IsConnectedToTheInternet() ? "Le serveur a retourné une réponse vide." : ConnectionTool.NotConnectedMessage;
        }
        if (!reply.TryGetValue("ok", out JToken? ok) || !bool.TryParse((string?)ok, out bool okBool))
        {
            return "Le serveur a retourné une réponse invalide.";
        }
        string? error = (string?)reply["erreur"];
        return okBool ? null : !string.IsNullOrEmpty(error) ? error : "Le serveur a retourné une réponse invalide.";
    }

    /// <summary>
    /// Exports the results of the current tournament as a zip in the app folder; returns the
    /// message to show.
    /// </summary>
    public string ExportTournamentGameResult()
    {
        string dbFilePath = Path.Combine(tools.FileTool.BaseAppDataSystemFolder, TournamentDataHandler!.ExportResultsDbFilename);
        string zipFilePath = Path.Combine(BasePaths.AppDirectoryPath, TournamentDataHandler.ExportResultsZipFilename);
        string? errorMessage = TournamentDataHandler.ExportGameResults(dbFilePath, zipFilePath);
        return errorMessage == null
            ? "Les résultats ont été exportés dans le fichier :\n" + zipFilePath
            : "Un problème est survenu lors de l'export des résultats.\n" + errorMessage;
    }

    /// <summary>
    /// Creates the app's folders that do not exist yet.
    /// </summary>
    public void InitAppDirectories(bool isFirstInit)
    {
        foreach (var directoryPath in new[] { BasePaths.AppDirectoryPath, BasePaths.TalreLiaGamesDirectoryPath, BasePaths.OnlineModeDirectoryPath })
        {
            if (!FileTool.DoesFolderExist(directoryPath))
            {
                FileTool.CreateDirectory(directoryPath);
            }
        }
    }

    // MESSAGES FROM THE CLIENT ////

    public virtual void CreateRoom(params OnlinePlayer[] playersToInvite) { }
    public virtual void CreateRoom(IClient client, int botLevel = 0, bool isDelayedGame = false, bool isMatchmakingGame = false, params IOnlinePlayer[] playersToInvite) { }
    public virtual void RoomCreationFailedMessageReceived(string errorMessage) { }
    public virtual void OnlineSettingsRetrieved(bool nowPlayInTeam) { }
    public virtual void TimeSettingsRetrieved() { }
    public virtual void GameSettingsRetrieved() { }
    public virtual void InvitationReceived(OnlinePlayer inviterPlayer) { }
    public virtual void InvitationSentConfirmation(string invitedPlayerName) { }
    public virtual void InvitationFailedMessageReceived(string invitedPlayerName, string errorMessage) =>
        ShowDialog(BaseOkDialog.NewInstance(this, "Votre invitation à " + invitedPlayerName + " a échoué.\n" + errorMessage, "invitation_failed_dialog"));
    public virtual void InvitationCantBeAcceptedMessageReceived(string inviterPlayerName, string errorMessage) =>
        ShowDialog(BaseOkDialog.NewInstance(this, errorMessage, "invitation_cant_be_accepted_dialog"));
    public virtual void InvitationDeclinedMessageReceived(string invitedPlayerName) =>
        ShowDialog(BaseOkDialog.NewInstance(this, invitedPlayerName + " a décliné votre invitation.", "invitation_declined_dialog"));
    public virtual void RoomsListMessageReceived(List<GameRoomTransfer> roomsList) { }
    public virtual void RoomPlayersInfosMessageReceived(IEnumerable<IRoomPlayerInfo> roomPlayerInfos) =>
        (FindDialogById(ConnectedPlayersDialog.DIALOG_ID) as ConnectedPlayersDialog)?.Update(roomPlayerInfos);
    public virtual void RoomCantBeJoinedMessageReceived(string errorMessage) { }
    public virtual void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false) { }
    public virtual void GameEndedReceived() { }
    public virtual void StartGameReceived() { }
    public virtual void OnlineSettingsCantBeUpdated() { }
    public virtual void TimeSettingsCantBeUpdated() { }
    public virtual void GameSettingsCantBeUpdated() { }
    public virtual void TeamCantBeJoined() { }
    public virtual void PlayersStateUpdated(SpectateUpdateType spectateUpdateType, bool switchedToNotReady, bool somePlayerStoppedPlay, bool somePlayerEndedGame, bool somePlayerSwitchedFromOrToSpec) { }
    public virtual void TeamsUpdated() { }
    public virtual void NotWhitelistedPlayerUiUpdate(string errorMessage) { }
    public virtual void AlreadyConnectedPlayerUiUpdate(string playerId) { }
    public virtual void PlayerConnectionKoUiUpdate(string playerId) { }
    public virtual void WrongBattleVersionUiUpdate(string clientVersion, string serverVersion) { }
    public virtual void ConnectionToServerOkUiUpdate() { }
    public virtual void ConnectionToServerOkUiUpdate(bool isLocal, string? liveMatchInProgressRoomId, bool isRennetoServerInMaintenance, string? infoMessage) => ConnectionToServerOkUiUpdate();
    public virtual void NewRoomPlayerAddedUiUpdate(OnlinePlayer player) { }
    public virtual void PlayerLeftRoomUiUpdate(OnlinePlayer player, bool amINewRoomMaster) { }
    public virtual void PlayerEnteredInGameRoom(string gameRoomName) { }
    public virtual void PlayerEnteredInGameRoom(string gameRoomName, bool movedToCloneRoom) => PlayerEnteredInGameRoom(gameRoomName);
    public virtual void PlayerLeftGameRoom() { }
    public virtual void AcceptSpectateUiUpdate() { }
    public virtual void SpecCurrentWordMessageReceived(string playerId) { }
    public virtual void SpecBestWordMessageReceived(string playerId) { }
    public virtual void SpecPenaltyTriggeredMessageReceived(string playerId) { }
    public virtual void TchatMessageReceived(TchatMessage message) { }
    public virtual void PersistentGamePlayersInfosMessageReceived(string? forfeitedPlayerId) { }
    public virtual void JoinBackupGameFailedMessageReceived(string errorMessage) { }
    public virtual void JoinBackupGameSuccessedMessageReceived() { }
    public virtual void BackupGameProblemMessageReceived(string errorMessage) { }
    public virtual void LatencyUpdated(int latencyMs) { }
    public virtual void NewGameStartingReceived() { }
    public virtual void MatchmakingGameTypesFoundMessageReceived(IEnumerable<GlobalGameSettings> gamesSettings) { }
    public virtual void MatchmakingGameFindingErrorMessageReceived(string errorMessage) { }
    public virtual void NoMatchmakingGameTypeFoundMessageReceived(MatchmakingGameType gameType) { }
    public virtual void MatchmakingGameFoundMessageReceived(int matchId) { }
    public virtual void InvitationDgMessageReceived(int matchId, OnlinePlayer inviterPlayer, GlobalGameSettings settings) { }
    public virtual void CanBeDgOpponentMessageReceived(IOnlinePlayer player) { }
    public virtual void MaintenanceStateChangeMessageReceived(bool isRennetoServerInMaintenance) { }
    /// <summary>
    /// The delayed games changed; a page that lists them shows them again.
    /// </summary>
    protected virtual void UpdateDelayedGamesLayout() { }
    public virtual void MatchIdMessageReceived() { }
    public virtual void RoomErrorMessageReceived(string errorMessage) { }
    public virtual void ModifyPlayerTimeReceived(int msOffset) { }
    public virtual void StartNextRoundReceived(int fromTimeMs, bool isServerWaitingForUsToBeReady, bool canPlaySound) => StartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady);
    public virtual void DrawnLettersReceived(string playerId) { }
    public virtual void GameEndedReceived(bool endedJustNow) => GameEndedReceived();
    public virtual void RoundEndedMessageReceived(bool wasMyTurnToPlay, int endedRoundNum) => RoundEndedMessageReceived(endedRoundNum);
    public virtual void InvitationDgDeclinedMessageReceived(bool isInMatch, string opponentName, bool toInviter) { }
    public virtual void InvitationDgAcceptedMessageReceived(bool isInMatch, int matchId, bool didIAccept, string opponentName) { }
    public virtual void EloUpdatedMessageReceived() { }
    public virtual void CancelPreviousRoundMessageReceived(BaseRoundResult cancelledRoundResult) { }
    public virtual void ContestResultMessageReceived(int previousRoundNum) { }
    public virtual void AdditionalMinuteInfoMessageReceived(string playerId) { }
    public virtual void AskNewGameMessageReceived(string playerId) { }
    public virtual void DeclineNewGameMessageReceived(string playerId) { }
    public virtual void AskCancelGameMessageReceived(string opponentName) { }
    public virtual void DeclineCancelGameMessageReceived(string playerId) { }
    public virtual void AskCancelDgMessageReceived(bool isInMatch, int matchId, string opponentName) { }
    public virtual void DeclineCancelDgMessageReceived(bool isInMatch, string playerId) { }
    public virtual void DgCanceledMessageReceived() { }
    public virtual void AskAdjournGameMessageReceived(string playerId) { }
    public virtual void DeclineAdjournGameMessageReceived(string playerId) { }
    public virtual void AdjournGameMessageReceived() { }
    public virtual void NewGameStartsSoonMessageReceived() { }
    public virtual void PlayersListResponseMessageReceived(IEnumerable<SimpleEloPlayer> players) { }
    // The delayed games changed: the page's list of them shows them again.
    public virtual void UpdateDgMessageReceived() => UpdateDelayedGamesLayout();
    public virtual void UpdateOutOfRoomNextRoundMessageReceived(int matchId, bool isWaitingForMyAcceptation, string opponentName, GameResultType? gameResult, bool forfeit) { }
    public virtual void RemindToPlayDgMessageReceived(int matchId, string opponentName, bool isMyTurn) { }
    public virtual void CanMakeOpponentAbandonDgMessageReceived(int matchId, string opponentName, bool isMyTurn) { }
    public virtual void AcceptDgErrorMessageReceived(string errorMessage) { }
    public virtual void BackupDgErrorMessageReceived(string errorMessage) { }
    /// <summary>
    /// The ranking asked by RetrieveRanking replaces its waiting dialog; errorMessage, when set,
    /// tells why another ranking than the asked one came.
    /// </summary>
    public virtual void PlayersRankingMessageReceived(List<PlayerRank> playerRanks, bool isTopRanking, string askerPlayerId, string errorMessage)
    {
        FindDialogById(RetrieveRankingProgressDialog.DIALOG_ID)?.Dismiss();
        ShowDialog(PlayersRankingDialog.NewInstance(playerRanks, isTopRanking, askerPlayerId));
        if (errorMessage != null)
            ShowDialog(BaseOkDialog.NewInstance(this, errorMessage, "players_ranking_message_dialog"));
    }
    public virtual void PlayersRankingErrorMessageReceived(string errorMessage)
    {
        FindDialogById(RetrieveRankingProgressDialog.DIALOG_ID)?.Dismiss();
        ShowDialog(BaseOkDialog.NewInstance(this, errorMessage, "players_ranking_error_dialog"));
    }
    public virtual void ChooseDgOpponentErrorMessageReceived(string errorMessage) { }
    /// <summary>
    /// The connection to the server is lost: the player is told, then the page acts.
    /// </summary>
    public virtual void ClientErrorWhileListeningMessages()
    {
        DisconnectFromServer();
        var dialog = BaseOkDialog.NewInstance(this, DisconnectedFromServerMessage, "client_error_while_listening_messages_dialog", false);
        dialog.SetOkRunnable(() =>
        {
            dialog.Dismiss();
            ClientErrorWhileListeningMessagesOkAction();
        }, "OK");
        ShowDialog(dialog);
    }

    protected virtual string DisconnectedFromServerMessage => "La connexion avec le serveur a été perdue.";

    protected virtual void ClientErrorWhileListeningMessagesOkAction()
    {
        ClosePage();
    }

    /// <summary>
    /// The client now waits for the next game.
    /// </summary>
    protected virtual void SwitchedToWaitingForNewGame() { }
    public virtual void RoundEndedMessageReceived(int endedRoundNum) { }
    public virtual void PlayerCountdownUpdated(string playerId) { }
    /// <summary>
    /// The game is here: the dialogs that waited for it close.
    /// </summary>
    public virtual void GameRetrieved(params string[] progressDialogsToDismissId)
    {
        foreach (var dialogId in progressDialogsToDismissId)
            FindDialogById(dialogId)?.Dismiss();
    }
    public virtual void BattleGameIsOutdatedRetrieved() { }
    public virtual void ServerErrorWhileListeningIncomingConnections() { }
    /// <summary>
    /// A subscription was bought for the account: its state is read again from the account's
    /// stored token, as the protection check reads it.
    /// </summary>
    public virtual void SubscriptionPurchasedUiUpdate(string identifier)
    {
        if (Connector.AccountInfo?.Identifier == identifier)
            Connector.AccountInfo.SubscriptionState = SecurityTool.CheckLicencieOrNotLicencieProtection(identifier, true).second;
    }
    public virtual void AccountServerTaskFailed(string errorMessage, string identifier, AccountServerTask.AccountTaskType taskType, bool forceDisconnection) { }
    /// <summary>
    /// Keeps the account of a logged in player for the connector.
    /// </summary>
    public virtual void AccountServerTaskSucceeded(AccountServerTask.AccountTaskType taskType, string email, string identifier, string password, string firstName, string lastName, bool storeInfo, int freeGamesPlayedNumber)
    {
        switch (taskType)
        {
            case AccountServerTask.AccountTaskType.LOG_IN_AS_NOT_LICENCIE:
            case AccountServerTask.AccountTaskType.LOG_IN_AS_LICENCIE:
                Connector.AccountInfo = new AccountInfo(identifier, password, firstName, lastName);
                // A not-licencié account is subscribed while its stored token holds.
                if (taskType == AccountServerTask.AccountTaskType.LOG_IN_AS_NOT_LICENCIE)
                    Connector.AccountInfo.SubscriptionState = SecurityTool.CheckLicencieOrNotLicencieProtection(identifier, true).second;
                break;
            case AccountServerTask.AccountTaskType.LOG_OUT:
                Connector.AccountInfo = null;
                break;
        }
    }

    /// <summary>
    /// Asks the online client for the top ranking or the player's own; the page waits until
    /// PlayersRankingMessageReceived (or its error) comes.
    /// </summary>
    public virtual void RetrieveRanking(bool topRanking = false)
    {
        ShowDialog(RetrieveRankingProgressDialog.NewInstance());
        OnlineClient!.RetrieveRanking(topRanking);
    }

    /// <summary>
    /// Reopens a saved match (adjourned, delayed) from the server's backup: the page waits while
    /// the client asks to join it.
    /// </summary>
    public static void RetrieveMatch(BasePage page, IClient client, int matchId, bool isDg = false)
    {
        page.ShowDialog(JoinBackupGameProgressDialog.NewInstance());
        client.JoinBackupGame(matchId, isDg);
    }

    /// <summary>
    /// What the player is about to do while TryDisplayMaintenanceMessage checks the server.
    /// </summary>
    public enum GlobalMatchAction { NextMatch, LEAVE_GAME, STOP_RECEIVING, SwitchLetters }

    /// <summary>
    /// True when nothing blocks the action. While the match server is in maintenance a ranked or
    /// delayed match, which it records, is blocked, and the player is told (if displayDialog).
    /// </summary>
    public static bool TryDisplayMaintenanceMessage(bool isRanked, GlobalMatchAction action, bool isDelayedGame, bool displayDialog = true)
    {
        if (!(OnlineClient?.IsRennetoServerInMaintenance ?? false) || !(isRanked || isDelayedGame))
            return true;
        if (displayDialog)
        {
            var actionText = action switch
            {
                GlobalMatchAction.LEAVE_GAME => "de quitter un match classé ou en différé",
                GlobalMatchAction.STOP_RECEIVING => "de vous reconnecter à un match classé ou en différé",
                GlobalMatchAction.SwitchLetters => "d'échanger des lettres dans un match classé ou en différé",
                _ => "de lancer un match classé ou en différé",
            };
            PlatformDependant.CurrentPage.ShowDialog(BaseOkDialog.NewInstance(PlatformDependant.CurrentPage, $"Le serveur est en maintenance : il n'est pour l'instant pas possible {actionText}.\n\nVeuillez réessayer un peu plus tard.", "maintenance_blocked_action_dialog"));
        }
        return false;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.connection.serverbackup;
using TalreLia.dialogs;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;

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
    public static IClient? Client => Connector.Client;
    public static IServer? Server => Connector.Server;
    public static bool IsInOnlineMode => Connector.IsInOnlineMode;
    public static bool IsClientConnected => Connector.IsClientConnected;
    public static void ResetClient() => Connector.ResetClient();
    public static void DestroyServer() => Connector.DestroyServer();

    /// <summary>
    /// Set while a tournament is open, null otherwise.
    /// </summary>
    public static TournamentDataHandler? TournamentDataHandler { get; set; }
    public static bool IsTournamentSession => TournamentDataHandler != null;
    /// <summary>
    /// A tournament shows its own time info instead of the normal chrono.
    /// </summary>
    public static bool ShowNormalChrono => !IsTournamentSession;

    public static IToast? CurrentToast { get; set; }
    public static OverlayMessage? OverlayMessage { get; set; }

    // LAYOUT ////

    protected abstract MainLayout MainLayout { get; }
    /// <summary>
    /// Dialogs and toasts are shown over this grid.
    /// </summary>
    protected abstract Grid MainGrid { get; }
    protected virtual Grid MainGridLayout => MainGrid;

    protected virtual string GetWindowTitle => PlatformDependant.AppName;

    public void UpdateWindowTitle()
    {
        PlatformDependant.UpdateWindowTitle(GetWindowTitle);
    }

    public virtual void Init(bool isFirstInit)
    {
        UpdateWindowTitle();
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

    protected override void OnAppearing()
    {
        base.OnAppearing();
        PlatformDependant.UpdateCurrentPage(this);
        UpdateWindowTitle();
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

    private void OnPageSizeChanged(object? sender, EventArgs e)
    {
        PageSizeChanged();
    }

    protected virtual void PageSizeChanged()
    {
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

    protected virtual IToast CreateToast(string message, bool notInvasive, bool isImportant, bool isVeryLong)
    {
        return new Toast(MainGrid, message);
    }

    // NAVIGATION ////

    public virtual void ClosePage()
    {
        PopPageAsync();
    }

    public async void PopPageAsync()
    {
        await Navigation.PopAsync();
        PlatformDependant.UpdateCurrentPage();
    }

    public virtual void CloseApp()
    {
        PlatformDependant.CloseApp();
    }

    // APP ////

    public void CheckForNewAppVersion(bool canDisplayNoNewVersionDialog)
    {
        new RetrieveAppOnlineVersionTask(canDisplayNoNewVersionDialog).DoInBackgroundAsync();
    }

    public virtual void AppOnlineVersionRetrieved(OnlineVersionInfo versionInfo, bool canDisplayNoNewVersionDialog)
    {
    }

    public virtual void ProblemWhileUpdateCheck(string errorMessage)
    {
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
    public virtual void RoomCreationFailedMessageReceived(string errorMessage) { }
    public virtual void OnlineSettingsRetrieved(bool nowPlayInTeam) { }
    public virtual void TimeSettingsRetrieved() { }
    public virtual void GameSettingsRetrieved() { }
    public virtual void InvitationReceived(OnlinePlayer inviterPlayer) { }
    public virtual void InvitationSentConfirmation(string invitedPlayerName) { }
    public virtual void InvitationFailedMessageReceived(string invitedPlayerName, string errorMessage) { }
    public virtual void InvitationCantBeAcceptedMessageReceived(string inviterPlayerName, string errorMessage) { }
    public virtual void InvitationDeclinedMessageReceived(string invitedPlayerName) { }
    public virtual void RoomsListMessageReceived(List<GameRoomTransfer> roomsList) { }
    public virtual void RoomPlayersInfosMessageReceived(IEnumerable<IRoomPlayerInfo> roomPlayerInfos) { }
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
    public virtual void NewRoomPlayerAddedUiUpdate(OnlinePlayer player) { }
    public virtual void PlayerLeftRoomUiUpdate(OnlinePlayer player, bool amINewRoomMaster) { }
    public virtual void PlayerEnteredInGameRoom(string gameRoomName) { }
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
    public virtual void ClientErrorWhileListeningMessages() { }
    public virtual void RoundEndedMessageReceived(int endedRoundNum) { }
    public virtual void PlayerCountdownUpdated(string playerId) { }
    public virtual void GameRetrieved(params string[] progressDialogsToDismissId) { }
    public virtual void BattleGameIsOutdatedRetrieved() { }
    public virtual void ServerErrorWhileListeningIncomingConnections() { }
    public virtual void AccountServerTaskFailed(string errorMessage, string identifier, AccountTaskType taskType, bool forceDisconnection) { }
    public virtual void AccountServerTaskSucceeded(AccountTaskType taskType, string email, string identifier, string password, string firstName, string lastName, bool storeInfo, int freeGamesPlayedNumber) { }
}

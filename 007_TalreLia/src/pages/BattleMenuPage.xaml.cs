/*
 * Runs the Battle-mode menu page for a client connected to a server. Layout, audio, invitations
 * and room errors are handed on to the injected ConnectedMenu, and the page closes itself whenever
 * no client is connected. When the server reports that the player entered a game room, a
 * background task loads the game. A TOPPING game then opens in a ToppingPage. Game, time and
 * chrono settings for a new game are read live from the connected client, while custom settings
 * are saved to and read from preferences under battle-specific keys.
 */
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using System;
using Colors = TalreLia.utils.Colors;
using Grid = Microsoft.Maui.Controls.Grid;
using TimeSettings = TalreLia.game.TimeSettings;
using VisualElement = Microsoft.Maui.Controls.VisualElement;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BattleMenuPage : BaseMenuPage, ILoadingGamePage, IConnectedMenuPage, IGameStartDialogPage
{

    /// <summary>
    /// The ConnectedMenu must be set here, because Init and InitAudioPlayers use it.
    /// </summary>
    public BattleMenuPage(ConnectedMenu connectedMenu)
    {
        InitializeComponent();

        ConnectedMenu = connectedMenu;
    }

    protected override string GetWindowTitle => base.GetWindowTitle + " - Menu Battle";

    private ConnectedMenu ConnectedMenu { get; }

    /// <summary>
    /// Only TOPPING mode opens a page here, bound to the loaded storage; other modes get just the
    /// base handling.
    /// </summary>
    public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        base.GameLoaded(gameStorage, mode);
        if (mode == TrainingMode.TOPPING)
            LoadPage(new ToppingPage { BindingContext = gameStorage });
    }

    /// <summary>
    /// The ConnectedMenu is given its buttons layout before the base initialisation runs.
    /// </summary>
    public sealed override void Init(bool isFirstInit)
    {
        InitLayout();

        base.Init(isFirstInit);
    }

    private void InitLayout()
    {
        ConnectedMenu.Init(ButtonsLayoutVar);
    }

    protected override void InitAudioPlayers()
    {
        base.InitAudioPlayers();

        ConnectedMenu.InitAudioPlayers();
    }

    /// <summary>
    /// Coming back to this page after the connection was lost closes it at once.
    /// </summary>
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        if (!IsClientConnected)
            ClosePage();
    }

    /// <summary>
    /// Hides the load-game dialog once a page has finished loading.
    /// </summary>
    protected override void PageLoadedAction(BasePage page, BasePage? loadedPage)
    {
        base.PageLoadedAction(page, loadedPage);

        HideLoadGameDialog(page);
    }

    protected override Microsoft.Maui.Graphics.Color MainLayoutBackgroundColor => Colors.secondaryColor!;

    #region CloseApp/ClosePage

    /// <summary>
    /// The message and the confirmed action depend on forceCloseApp. If it is false, the client is
    /// flagged as manually destructed and the page closes, which leads to the disconnect in
    /// DoBeforeFinish. If it is true, the whole app closes.
    /// </summary>
    protected override void TryToQuit(bool forceCloseApp = false)
    {
        var dialogMessage =
            "Voulez-vous vraiment quitter " +
            (forceCloseApp ? "TalreLia ?" : "le mode Battle ?\nVous serez ainsi déconnecté(e) du serveur.");
        ShowSureToQuitDialog(dialogMessage,
            () =>
            {
                if (forceCloseApp)
                    CloseApp();
                else
                {
                    if (Client is not null) Client.IsBeingManuallyDestructed = true;
                    ClosePage();
                }
            });
        // When quitting the whole app, the window is brought to the front after the confirmation
        // dialog is shown.
        if (forceCloseApp)
            PlatformDependant.BringWindowToFront();
    }

    /// <summary>
    /// Disconnects only when this page alone is closing, not when the whole app closes.
    /// </summary>
    protected override void DoBeforeFinish(bool closeApp = false)
    {
        base.DoBeforeFinish(closeApp);

        if (!closeApp) DisconnectFromServer();
    }

    #endregion

    #region Views events

    private void QuitBattleMenuButton_OnClicked(object? sender, EventArgs e)
    {
        TryToQuit();
    }

    private void HelpButton_OnClicked(object? sender, EventArgs e)
    {
        // "Annuler" only dismisses the dialog; "Continuer" opens the help page in the browser.
        var dialog = SimpleAskDialog.NewInstance(this,
            "Vous allez être redirigé vers un document explicatif sur le mode Battle et le salon audio dans votre navigateur.",
            "battle_help_dialog", true);
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null, false);
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Continuer",
            () => PlatformDependant.OpenWebPage(
                "https://help.example/battle-mode-guide"),
            false);

        ShowDialog(dialog);
    }

    #endregion

    #region Game functions

    /// <summary>
    /// The load task is started and not awaited, so the game loads in the background.
    /// </summary>
    private void LoadGame()
    {
        var loadGameTask = new LoadBattleToppingGameTask(this);
        loadGameTask.DoInBackgroundAsync();
    }

    #endregion

    #region Discord

    private void DiscordButton_OnClicked(object? sender, EventArgs e)
    {
        ConnectedMenu.ClickOnDiscordButton();
    }

    #endregion

    #region Store prefs

    /// <summary>
    /// Casts the shared Client, so it throws if Client is not a BattleClient. The null-forgiving
    /// operator assumes a connection exists.
    /// </summary>
    private static BattleClient BattleClient => (BattleClient)Client!;

    /// <summary>
    /// These Stored* values come from the connected client rather than from preferences, so they
    /// need a non-null Client.
    /// </summary>
    public bool StoredIsJokerGame => Client!.IsJokerGame;
    public int StoredOdsNum => Client!.OdsNum;
    public VocLevel StoredVocLevel => Client!.VocLevel;

    /// <summary>
    /// Builds a new GameSettings from the client's values, so changes to it do not touch the
    /// client's own object.
    /// </summary>
    public GameSettings StoredGameSettings => new(Client!.GameSettings.PulledLettersNumber,
        Client.GameSettings.MaxPlayedLettersNumber, Client.GameSettings.ScrabbleBonusValues);

    /// <summary>
    /// The round time comes from the battle client's time settings, but the chrono flag comes from
    /// the client's base time settings.
    /// </summary>
    public TimeSettings StoredTimeSettings =>
        new DuplicateTimeSettings(BattleClient.TimeSettings.RoundTime, Client.BaseTimeSettings.IsChronoEnabled);

    public ChronoOptions StoredChronoOptions => new(BattleClient.ChronoOptions.FirstAlarmTime,
        BattleClient.ChronoOptions.IsFirstAlarmEnabled, BattleClient.ChronoOptions.IsSecondAlarmEnabled);

    #region Stored Chrono Options prefs

    private static string AlarmTimeKey => "battle_alarm_time_key";
    private static string IsFirstAlarmEnabledKey => "battle_is_first_alarm_enabled_key";
    private static string IsSecondAlarmEnabledKey => "battle_is_second_alarm_enabled_key";

    /// <summary>
    /// Writes the three chrono values under the non-custom battle keys.
    /// </summary>
    public void StoreChronoOptionsInPrefs(ChronoOptions chronoOptions)
    {
        PreferencesHelper.StoreIntInPrefs(AlarmTimeKey, chronoOptions.FirstAlarmTime);
        PreferencesHelper.StoreBooleanInPrefs(IsFirstAlarmEnabledKey, chronoOptions.IsFirstAlarmEnabled);
        PreferencesHelper.StoreBooleanInPrefs(IsSecondAlarmEnabledKey, chronoOptions.IsSecondAlarmEnabled);
    }

    #endregion

    #region Custom game prefs

    #region Stored Custom game settings prefs

    private static string CustomGamePulledLettersNumberKey => "battle_custom_game_pulled_letters_numbers_key";
    private static string CustomGameMaxPlayedLettersNumberKey => "battle_custom_game_max_played_letters_numbers_key";
    private static string CustomGameScrabbleBonusValuesKey => "battle_custom_game_scrabble_bonus_values_key";

    /// <summary>
    /// Falls back to 9 pulled letters when nothing is stored.
    /// </summary>
    private static int StoredCustomGamePulledLettersNumber =>
        PreferencesHelper.GetIntFromPrefs(CustomGamePulledLettersNumberKey, 9);

    /// <summary>
    /// Falls back to 7 playable letters when nothing is stored.
    /// </summary>
    private static int StoredCustomGameMaxPlayedLettersNumber =>
        PreferencesHelper.GetIntFromPrefs(CustomGameMaxPlayedLettersNumberKey, 7);

    /// <summary>
    /// The bonus values are stored as text and parsed on each read; the default is the all-bonus
    /// text.
    /// </summary>
    private static ScrabbleBonusValues StoredCustomGameScrabbleBonusDictionary => ScrabbleBonusValues.Parse(
        PreferencesHelper.GetStringFromPrefs(CustomGameScrabbleBonusValuesKey,
            ScrabbleBonusValues.DefaultAllBonusTextValue));

    public GameSettings StoredCustomGameSettings => new(StoredCustomGamePulledLettersNumber,
        StoredCustomGameMaxPlayedLettersNumber, StoredCustomGameScrabbleBonusDictionary);

    /// <summary>
    /// These writes pair with the getters above: ToString here and Parse on read give the round
    /// trip for the bonus values.
    /// </summary>
    public void StoreCustomGameSettingsInPrefs(GameSettings customGameSettings)
    {
        PreferencesHelper.StoreIntInPrefs(CustomGamePulledLettersNumberKey, customGameSettings.PulledLettersNumber);
        PreferencesHelper.StoreIntInPrefs(CustomGameMaxPlayedLettersNumberKey,
            customGameSettings.MaxPlayedLettersNumber);
        PreferencesHelper.StoreStringInPrefs(CustomGameScrabbleBonusValuesKey,
            customGameSettings.ScrabbleBonusValues.ToString());
    }

    #endregion

    #region Stored Custom time settings prefs

    private static string CustomGameRoundTimeKey => "battle_custom_game_round_time_key";
    private static string CustomTimeSettingsIsChronoEnabledKey => "battle_custom_game_is_chrono_enabled_key";

    private static int StoredCustomRoundTime =>
        PreferencesHelper.GetIntFromPrefs(CustomGameRoundTimeKey, Constants.DefaultCustomTimeSettingsRoundTime);

    /// <summary>
    /// The chrono is on by default when no value is stored.
    /// </summary>
    private static bool StoredCustomIsChronoEnabled =>
        PreferencesHelper.GetBooleanFromPrefs(CustomTimeSettingsIsChronoEnabledKey, true);

    public TimeSettings StoredCustomTimeSettings =>
        new DuplicateTimeSettings(StoredCustomRoundTime, StoredCustomIsChronoEnabled);

    /// <summary>
    /// Only DuplicateTimeSettings is supported here; any other TimeSettings subtype fails the cast
    /// with an InvalidCastException.
    /// </summary>
    public void StoreCustomTimeSettingsInPrefs(TimeSettings customTimeSettings)
    {
        PreferencesHelper.StoreIntInPrefs(CustomGameRoundTimeKey, ((DuplicateTimeSettings)customTimeSettings).RoundTime);
        PreferencesHelper.StoreBooleanInPrefs(CustomTimeSettingsIsChronoEnabledKey, customTimeSettings.IsChronoEnabled);
    }

    #endregion

    #region Stored custom chrono options prefs

    private static string CustomAlarmTimeKey => "battle_custom_alarm_time_key";
    private static string CustomIsFirstAlarmEnabledKey => "battle_custom_is_first_alarm_enabled_key";
    private static string CustomIsSecondAlarmEnabledKey => "battle_custom_is_second_alarm_enabled_key";

    private static int StoredCustomAlarmTime =>
        PreferencesHelper.GetIntFromPrefs(CustomAlarmTimeKey, Constants.DefaultCustomChronoOptionsAlarmTime);

    /// <summary>
    /// Both alarms default to enabled when no value is stored.
    /// </summary>
    private static bool StoredCustomIsFirstAlarmEnabled =>
        PreferencesHelper.GetBooleanFromPrefs(CustomIsFirstAlarmEnabledKey, true);

    private static bool StoredCustomIsSecondAlarmEnabled =>
        PreferencesHelper.GetBooleanFromPrefs(CustomIsSecondAlarmEnabledKey, true);

    public ChronoOptions StoredCustomChronoOptions => new(StoredCustomAlarmTime, StoredCustomIsFirstAlarmEnabled,
        StoredCustomIsSecondAlarmEnabled);

    /// <summary>
    /// Uses the custom keys, kept apart from the battle chrono keys written by
    /// StoreChronoOptionsInPrefs.
    /// </summary>
    public void StoreCustomChronoOptionsInPrefs(ChronoOptions customChronoOptions)
    {
        PreferencesHelper.StoreIntInPrefs(CustomAlarmTimeKey, customChronoOptions.FirstAlarmTime);
        PreferencesHelper.StoreBooleanInPrefs(CustomIsFirstAlarmEnabledKey, customChronoOptions.IsFirstAlarmEnabled);
        PreferencesHelper.StoreBooleanInPrefs(CustomIsSecondAlarmEnabledKey, customChronoOptions.IsSecondAlarmEnabled);
    }

    #endregion

    #endregion

    #endregion

    #region IGameStartDialogPage members

    /// <summary>
    /// The members of IGameStartDialogPage in this region do nothing, because this menu has no
    /// timer, letter selection or score bar.
    /// </summary>
    public void UpdateTimerBaseTime(TimeSettings timeSettings)
    {
        /* unnecessary in this page */
    }

    public void SetSelectLetters(bool selectLetters)
    {
        /* unnecessary in this page */
    }

    public void UpdateScoreBarVisibility(bool isVisible)
    {
        /* unnecessary in this page */
    }

    #endregion

    #region Networking

    /// <summary>
    /// The base handler runs first, then the ConnectedMenu updates its own state.
    /// </summary>
    public override void RoomCantBeJoinedMessageReceived(string errorMessage)
    {
        base.RoomCantBeJoinedMessageReceived(errorMessage);

        ConnectedMenu.RoomCantBeJoinedMessageReceived();
    }

    /// <summary>
    /// As with room errors, the base handler runs before the ConnectedMenu shows the invitation.
    /// </summary>
    public override void InvitationReceived(OnlinePlayer inviterPlayer)
    {
        base.InvitationReceived(inviterPlayer);

        ConnectedMenu.InvitationReceived(inviterPlayer);
    }

    /// <summary>
    /// Entering a game room is what starts loading the game.
    /// </summary>
    public override void PlayerEnteredInGameRoom(string gameRoomName)
    {
        base.PlayerEnteredInGameRoom(gameRoomName);

        LoadGame();
    }

    /// <summary>
    /// Replaces the base behaviour completely: it only opens the game start dialog, passing on the
    /// players to invite.
    /// </summary>
    public override void CreateRoom(params OnlinePlayer[] playersToInvite)
    {
        ConnectedMenu.ShowGameStartDialog(playersToInvite);
    }

    #endregion

    #region Base properties

    /// <summary>
    /// Gives the base page the layout elements named in this page's XAML.
    /// </summary>
    protected override MainLayout MainLayout => MainLayoutVar;

    protected override Grid MainGrid => MainGridVar;

    protected override Grid MainGridLayout => MainGridLayoutVar;

    /// <summary>
    /// This page has no background opacity view.
    /// </summary>
    protected override BoxView? MenuBackgroundOpacityView => null;    

    #endregion

}

/*
 * Drives the pre-game settings dialog. It fills its views from the current DrivenGame and handles
 * taps on the time, game, joker, overall-number and spectate pickers, then either starts a game or
 * creates an online room. A picker tap writes into DrivenGame. When the user is connected as
 * admin, the change is also broadcast through ConnectionUtils, as one stored forced-settings JSON
 * or as separate messages depending on the room. Custom settings come back through the Validate
 * and Cancel methods, which re-sync the pickers via UpdateSelectedSettings and close the
 * sub-dialog after a sound. Starting passes through TryDoStartGameAction and the last-overall hint
 * before settings are stored and navigation happens.
 */
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.utils;
using System.Collections.Concurrent;
using CommunityToolkit.Maui.Views;

namespace TalreLia.dialogs;

public abstract partial class GameStartDialog : BaseAskDialog
{
    private void NegativeButtonAction() => Dismiss();

    /// <summary>
    /// Declared non-null with null!, so it must be assigned before Init or any handler reads it.
    /// </summary>
    protected DrivenGame DrivenGame { get; set; } = null!;
    /// <summary>
    /// Set once a picked replay file has been persisted, and cleared when loading it fails. While
    /// it is set, TryDoStartGameAction refuses to start unless the game is replay-only.
    /// </summary>
    private bool UserManuallyReplayedGame { get; set; }
    public GameSettings? TemporaryCustomGameSettings { get; set; }
    protected TimeSettings? TemporaryCustomTimeSettings { get; set; }
    protected ChronoOptions? TemporaryCustomChronoOptions { get; set; }
    /// <summary>
    /// Each non-null member overrides the matching argument in UpdateSelectedGameSettings. The
    /// private setter limits assignment to this class.
    /// </summary>
    protected OverallGameSettings ForcedGameSettings { get; private set; } = null!;

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        // InitializeComponent must run before the Init* calls below, because they all touch the
        // generated views.
        InitializeComponent();

        // The cast throws if the page does not implement IGameStartDialogPage.
        var gameStartDialogPage = (IGameStartDialogPage)Utils.RequireNotNull(GetPage())!;
        InitMessageView(gameStartDialogPage);
        InitTimeSettingsLayout();
        InitGameSettingsLayout();
        InitOdsAndJokerLayout();
        InitControlsLayout(gameStartDialogPage);
        InitAdditionalLayout(gameStartDialogPage);
    }

    public override void OnSizeUpdated(double width, double height)
    {
        base.OnSizeUpdated(width, height);

        // The message label's width limits depend on the page size, so it is laid out again on
        // every size change.
        UpdateMessageUi();
    }

    protected virtual void ApplyFontSize(double titleFontSize, double subtitleFontSize)
    {
        LabelExtension.UpdateFontSizeIfDifferent(TimeSettingsCustomButton, titleFontSize);
        LabelExtension.UpdateFontSizeIfDifferent(GameSettingsCustomButton, titleFontSize);

        LabelExtension.UpdateFontSizeIfDifferent(TimeSettingsButtonsLabel, subtitleFontSize);
        LabelExtension.UpdateFontSizeIfDifferent(GameSettingsButtonsLabel, subtitleFontSize);

        // Margins are computed from the buttons' measured sizes, so they are recomputed after a
        // font change.
        UpdatePickerButtonsSize();
    }

    private void UpdatePickerButtonsSize()
    {
        UpdateMargin(TimeSettingsCustomButton);
        UpdateMargin(GameSettingsCustomButton);
    }

    private void InitMessageView(IGameStartDialogPage page)
    {
        // A WidthRequest of -2 falls back to InitialWidth. The maximum width is 70% of the main
        // page width, e.g. 700 for a 1000-wide page.
        var labelWidth = MainLayout.WidthRequest == -2 ? InitialWidth : MainLayout.WidthRequest;
        var labelMaxWidth = Application.Current!.MainPage!.Width * 0.7;
        MessageLabel.UpdateMessage(DialogUtils.GetGameNamesText(DrivenGame.GameInfos.GameNames), labelWidth, labelMaxWidth);
    }

    private void InitTimeSettingsLayout() => InitTimeSettingsPickerLayout((IGameStartDialogPage)Utils.RequireNotNull(GetPage())!);

    private void InitGameSettingsLayout() => InitGameSettingsPicker(this);

    private void InitOdsAndJokerLayout() => InitLastOdsLayout(this);

    private void InitControlsLayout(IGameStartDialogPage page)
    {
        UpdateControlsLayoutHeight();
        var tooltip = page.GetString("ControlsHelp");
        ControlsViewLabel.Text = tooltip;
        ToolTipProperties.SetText(ControlsViewLabel, tooltip);
    }

    private void InitTimeSettingsPickerLayout(IGameStartDialogPage page)
    {
        UpdateSelectedTimeSettings(DrivenGame.TimeSettings, DrivenGame.GameState.ChronoOptions);
    }

    public void UpdateSpectatePickerLayout() => UpdatePicker(SpectateGamePicker, "Play");

    /// <summary>
    /// In MAUI, -1 clears the height request so the label re-measures for its text. This runs again
    /// on configuration change and after a replay reset.
    /// </summary>
    private void UpdateControlsLayoutHeight() => ControlsViewLabel.HeightRequest = -1;

    public override void EscapeKeyPressed()
    {
        NegativeButtonAction();
    }

    public override void OnConfigurationChanged()
    {
        UpdateHelpImageButton();
        UpdateControlsLayoutHeight();
    }

    protected virtual void InitAdditionalLayout(IGameStartDialogPage page) => InitPrivateRoomAndTeamLayout();

    private void InitPrivateRoomAndTeamLayout()
    {
        RoomNameEntry.Text = UserUtils.RoomName;
        
        PrivateRoomLabel.TryTriggerSleep();
        
        // Called with a null sender, both handlers copy the stored UserUtils flags into the labels
        // and underline any checked label, so here they only sync the UI.
        ClickOnPlayInTeamButton(null, EventArgs.Empty);
        ClickOnPrivateRoomButton(null, EventArgs.Empty);

        // Room options are shown only to a player, and only for a game not limited to local play.
        RoomTypesLayout.IsVisible = DrivenGame.IsPlayer && !DrivenGame.GameInfos.LocalOnly;
    }

    protected virtual void ClickOnPrivateRoomButton(object? sender, EventArgs e)
    {
        // The checked state comes from UserUtils.IsPrivateRoom, not from the label's previous
        // state, and the underline mirrors it.
        PrivateRoomLabel.IsChecked = UserUtils.IsPrivateRoom;
        PrivateRoomLabel.TryTriggerSleep();
        PrivateRoomLabel.TextDecorations = PrivateRoomLabel.IsChecked ? TextDecorations.Underline : TextDecorations.None;
    }

    protected virtual void ClickOnPlayInTeamButton(object? sender, EventArgs e)
    {
        PlayInTeamLabel.IsChecked = UserUtils.PlayInTeam;
        PlayInTeamLabel.TryTriggerSleep();
        PlayInTeamLabel.TextDecorations = PlayInTeamLabel.IsChecked ? TextDecorations.Underline : TextDecorations.None;
    }

    protected static void UpdateMargin(View view)
    {
        // Aims for a 15 by 24 tap area. Each side gets 3 plus half the shortfall, never below 0. A
        // 10×20 button gets margins 5.5 and 5; a 30-wide button gets 3 + (15−30)/2 = −4.5, clamped
        // to 0.
        const double height = 24;
        const double width = 15;
        const double defaultMargin = 3;
        const double minimumMargin = 0;

        var horizontalMargin = Math.Max(minimumMargin, defaultMargin + (width - view.Width) / 2);
        var verticalMargin = Math.Max(minimumMargin, defaultMargin + (height - view.Height) / 2);

        view.Margin = new Thickness(horizontalMargin, verticalMargin);
    }

    protected virtual void ClickOnTimeSettingsPicker(object sender, EventArgs e)
    {
        PlaySoundTap();

        var index = GetValidSelectedIndex<TimeSettings>(sender);
        
        // The custom index opens the custom dialog; any other index applies a predefined entry.
        // Margins are refreshed afterwards because the button contents may change.
        if (index == TimeSettings.customTimeSettingsIndex)
            ClickOnCustomTimeSettingsButton();
        else
            ClickOnPredefinedTimeSettingsButton((View)sender);
        UpdatePickerButtonsSize();
    }

    private void ClickOnCustomTimeSettingsButton()
    {
        ShowDialog<TimeSettingsDialog>();

        // Broadcasts the values current at this point. ValidateCustomTimeSettings broadcasts again
        // once custom values are confirmed.
        TryBroadcastTimeSettingsAndChrono();
    }

    private void ClickOnPredefinedTimeSettingsButton(View button)
    {
        // The message is shown when custom time settings are pending, and the predefined selection
        // is still applied below.
        if (TemporaryCustomTimeSettings != null)
        {
            ShowFloatingMessage(GetString("ForbidTimeSettings"));
        }

        UpdateSelectedTimeSettings(
            timeSettings: GetSelectedTimeSettingsFromSender(button),
            chronoOptions: GetSelectedChronoOptions());

        TryBroadcastTimeSettingsAndChrono();
    }

    protected virtual void ClickOnGameSettingsPicker(object sender, EventArgs e)
    {
        PlaySoundTap();

        var index = GetValidSelectedIndex<GameSettings>(sender);

        if (index == GameSettings.customGameSettingsIndex)
            ClickOnCustomGameSettingsButton();
        else
            ClickOnPredefinedGameSettingsButton((View)sender);
        UpdatePickerButtonsSize();
    }

    private void TryBroadcastTimeSettingsAndChrono()
    {
        // Only an admin connection broadcasts; otherwise the change stays local to DrivenGame.
        if (IsConnectedAsAdmin())
            BroadcastTimeSettingsAndChrono();
    }

    private void BroadcastTimeSettingsAndChrono()
    {
        // Rooms that keep their last forced settings get one JSON from AddAndStoreForcedSettings
        // (false here, true in TryBroadcastGameSettings). Other rooms get the chrono options and
        // the time settings as two separate messages.
        if (DrivenGame.Room!.MustStoreLastForcedSettingsValues)
        {
            var jsonString = AddAndStoreForcedSettings(false);
            ConnectionUtils.BroadcastSettings(jsonString);
        } else {
            var argChronoOptions = DrivenGame.GameState.ChronoOptions;
            var argTimeSettings = DrivenGame.TimeSettings;
            ConnectionUtils.BroadcastManagerStopInsteadOfTimeUpChronoOptions(argChronoOptions);
            ConnectionUtils.BroadcastTimeSettings(argTimeSettings);
        }
    }

    protected void TryBroadcastGameSettings()
    {
        if (IsConnectedAsAdmin())
        {
            if (DrivenGame.Room!.MustStoreLastForcedSettingsValues)
            {
                var jsonString = AddAndStoreForcedSettings(true);
                ConnectionUtils.BroadcastSettings(jsonString);
            } else
            {
                // GameSettings is dereferenced with the null-forgiving operator, so it must be set
                // by now.
                var argGameSettings = DrivenGame.GameSettings!;
                ConnectionUtils.BroadcastGameSettings(argGameSettings);
            }
        }
    }

    protected void TryStoreAndBroadcastSettings()
    {
        if (IsConnectedAsAdmin())
            ForcedSettingsStorageUtils.StoreAndBroadcastSettings(DrivenGame, DrivenGame.Room!.MustStoreLastForcedSettingsValues);
    }

    public virtual void UpdateSelectedSettings()
    {
        // Re-reads every picker selection and writes it back into DrivenGame, so the pickers and
        // the game agree after a custom dialog is confirmed or cancelled.
        UpdateSelectedTimeSettings(
            GetSelectedTimeSettings(),
            GetSelectedChronoOptions());
        
        UpdateSelectedGameSettings(
            GetSelectedGameSettings(),
            GetSelectedJoker(),
            GetSelectedOverallNum(),
            GetSelectedVocLevel());
    }

    public virtual void UpdateSelectedGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
    {
        SelectGameSettingsPickerItem(gameSettings);
        // Forced values win. With ForcedGameSettings.OverallNumber 3 and odsNum 5, 3 is stored; a
        // null forced value keeps the argument.
        DrivenGame.UpdateGameSettings(gameSettings, ForcedGameSettings.JokerGame ?? isJokerGame, ForcedGameSettings.OverallNumber ?? odsNum, ForcedGameSettings.VocLevel ?? vocLevel);
    }

    public virtual void UpdateSelectedTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
    {
        // Only the time settings are written to DrivenGame here; chronoOptions only drives the
        // picker display.
        TempSelectTimeSettingsPickerItem(timeSettings, chronoOptions);
        DrivenGame.TimeSettings = timeSettings;
    }

    protected virtual void ClickOnJokerGamePicker(object sender, EventArgs e)
    {
        var imageButton = (ImageButton)sender;
        var soundPlayer = CreateTapSoundPlayer();
        soundPlayer.TryPlaySound(() =>
        {
            // The stored preference and the live game settings flip together inside the sound
            // callback. The picker is only redrawn for a player.
            var joker = !UserUtils.JokerGame;
            UserUtils.JokerGame = joker;
            DrivenGame.GameSettings!.JokerGame = joker;
            if (DrivenGame.IsPlayer)
                UpdatePicker(imageButton);
        });
    }

    protected virtual void ClickOnLastOdsPicker(object sender, EventArgs e)
    {
        var button = (Button)sender;
        var soundPlayer = CreateTapSoundPlayer();
        soundPlayer.TryPlaySound(() => UpdateOdsPickerButtonText(button, UserUtils.GetNextOverallNumber()));
    }

    private static void ClickOnSpectateGamePicker(object sender, EventArgs e)
    {
        var imageButton = (ImageButton)sender;
        var soundPlayer = CreateTapSoundPlayer();
        soundPlayer.TryPlaySound(() =>
        {
            // Flips the stored spectate preference. The method is static and touches no dialog
            // state beyond the tapped button.
            UserUtils.SetOnlineModeSpectateGame(!UserUtils.OnlineModeSpectateGame);
            UpdatePicker(imageButton);
        });
    }

    public virtual void ValidateCustomGameSettings(
        int pulledLettersNumber,
        int maxPlayedLettersNumber,
        ScrabbleBonusValues scrabbleBonusValues)
    {
        DrivenGame.GameState.UpdateScrabbleBonusValues(scrabbleBonusValues);
        
        var gameSettings = DrivenGame.GameSettings!;
        
        // The settings become a Custom game type with specific bonuses enabled, after the bonus
        // values have been put in the game state.
        gameSettings.GameType = GameType.Custom;
        gameSettings.PulledLettersNumber = pulledLettersNumber;
        gameSettings.MaxPlayedLettersNumber = maxPlayedLettersNumber;
        gameSettings.SpecificBonusesOption = true;
        DrivenGame.GameSettings = gameSettings;
        
        // The broadcast runs before UpdateSelectedSettings, which re-reads the pickers and may
        // apply forced joker, overall or vocabulary values.
        TryBroadcastGameSettings();
        UpdateSelectedSettings();

        CreateSoundPlayer().TryPlaySound(DismissDialog);
    }

    public virtual void ValidateCustomTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
    {
        DrivenGame.TimeSettings = timeSettings;
        // Time settings and chrono are written and broadcast before the picker display is
        // refreshed.
        DrivenGame.GameState.UpdateChronoOption(chronoOptions);
        TryBroadcastTimeSettingsAndChrono();
        UpdateSelectedTimeSettings(timeSettings, chronoOptions);

        CreateSoundPlayer().TryPlaySound(DismissDialog);
    }

    public void CancelCustomGameSettings()
    {
        // Cancelling stores nothing. It re-syncs DrivenGame from the picker selections and closes
        // the sub-dialog after the sound.
        UpdateSelectedSettings();
        CreateSoundPlayer().TryPlaySound(DismissDialog);
    }

    public void CancelCustomTimeSettings()
    {
        UpdateSelectedSettings();
        CreateSoundPlayer().TryPlaySound(DismissDialog);
    }

    protected void ClickOnRightImageButton() => ClickOnJokerGamePicker(RightImageButton, EventArgs.Empty);

    private void OpenGameFilePicker(GameStartDialog gameStartDialog)
    {
        // Only PDF files can be picked, and the chosen path is handed to GameFilePicked.
        var gameFileTypes = new[] {
                    FilePickerFileType.Pdf
                };

        CreateFileStorage().PickFile(gameFileTypes, gameStartDialog.GameFilePicked);
    }


    protected void ClickOnHelpButton()
    {
        // Music is stopped before the file picker opens.
        StopMusic();

        var soundPlayer = CreateTapSoundPlayer();
        soundPlayer.TryPlaySound(() => OpenGameFilePicker(this));
    }

    private void Reset(string gameToReplayFilePath, bool isPathRelative)
    {
        // A relative path is resolved against the app path; an absolute path is used unchanged.
        var fileFullPath = isPathRelative ? SpecificFileUtils.GetAppPath(gameToReplayFilePath) : gameToReplayFilePath;
        var exception = AdaptableDocument.GetDocumentException(fileFullPath);

        // Loading fails if the file is missing or AdaptableDocument reports an exception. The
        // replay flag is then cleared, so starting is not blocked.
        if (!File.Exists(fileFullPath) || exception != null)
        {
            ShowError(GetString("GameFileNotWorking"));
            UserManuallyReplayedGame = false;
        }
        else
        {
            var gameStartDialogPage = (IGameStartDialogPage)Utils.RequireNotNull(GetPage())!;
            // The game screen is replaced with one loaded from the file and put in replay mode.
            // The message, controls height and start button are then refreshed for the new game.
            var newGameScreen = gameStartDialogPage.SetGameScreen(fileFullPath);
            newGameScreen.Game.ReSharperAssertedNotNull().GameState.ReplayMode = true;
            UpdateMessageUi();
            UpdateControlsLayoutHeight();
            UpdateStartButton();
        }
    }

    /// <summary>
    /// Empty hooks that subclasses can override.
    /// </summary>
    protected virtual void UpdateResetUi()
    {
    }

    protected virtual void UpdateLayoutDrivenGame()
    {
    }
    
    protected virtual void UpdateLayoutDrivenGame(OverallGameSettings currentForcedGameSettings)
    {
    }

    private void PositiveButtonAction()
    {
        // Order: store texts, store pending custom time and game settings, store room flags, reset
        // every connected player's score to 0, then navigate.
        var positiveButtonAction = new Action(() =>
        {
            DrivenGame.TextManager.TryStoreTexts(DrivenGame);
            TryStoreCustomTimeSettingsAndChronoOptions();
            TryStoreCustomGameSettings();
            StoreOnlineModeSettings();

            foreach (var connectedPlayer in ConnectionUtils.RequireClientServer().ConnectedPlayers)
            {
                connectedPlayer.Score = 0;
            }

            BeginGame<GameContainer<TimeSettings>, TimeSettings>();
        });

        // The action runs only if TryDoStartGameAction allows it. When the hint is enabled, it
        // runs after the user presses Continue.
        TryDoStartGameAction(() => TryShowPlayWithLastOdsDialogHint(positiveButtonAction.Invoke));
    }

    private void TryDoStartGameAction(Action action)
    {
        // A manually picked replay of a game that is not replay-only only shows the
        // PlayingAgainHint toast, and the action is skipped.
        if (UserManuallyReplayedGame && !DrivenGame.IsReplayOnly)
            ShowToast(GetString(nameof(XamlResources.PlayingAgainHint)), ToastDurationType.Long);
        else
            action();
    }

    protected virtual void StoreOnlineModeSettings()
    {
        // Only players store the room flags; otherwise UserUtils is left unchanged.
        if (DrivenGame.IsPlayer)
        {
            UserUtils.IsPrivateRoom = PrivateRoomLabel.IsChecked;
            UserUtils.PlayInTeam = PlayInTeamLabel.IsChecked;
        }
    }

    private void CreateRoomAction()
    {
        var positiveButtonAction = new Action(() =>
        {
            StoreOnlineModeSettings();
            AskCreateRoom();
        });

        TryDoStartGameAction(() => TryShowPlayWithLastOdsDialogHint(positiveButtonAction.Invoke));
    }

    private void AskCreateRoom()
    {
        var normalizedRoomName = RoomNameEntry.GetNormalizedText();
        // An empty normalized name shows an error and creates no room. Otherwise the name and both
        // flags are stored before the room is created.
        if (normalizedRoomName.Length > 0)
        {
            UserUtils.RoomName = normalizedRoomName;
            UserUtils.IsPrivateRoom = PrivateRoomLabel.IsChecked;
            UserUtils.PlayInTeam = PlayInTeamLabel.IsChecked;            
            CreateRoom(DrivenGame, OnlineModeLabel.NoEntryGames, KeyScreenView);
        }
        else
        {
            ShowError(GetString("NameRequired"));
        }
    }
    
    private static void TryShowPlayWithLastOdsDialogHint(Action okAction)
    {
        // When the hint is enabled, the dialog's Continue button runs okAction; otherwise okAction
        // runs at once.
        if (UserUtils.ShowingPlayWithLastOdsDialogHint)
            ShowDialog(typeof(InformationDialog), new InformationDialogArgs
            {
                Message = GetString(nameof(XamlResources.PlayWithLastOdsHint)),
                PositiveButtonName = XamlResources.ContinueText,
                PositiveButtonAction = (_) => okAction()
            });
        else
            okAction();
    }

    public virtual void StartGame<Gc, Ts>()
        where Gc : GameContainer<Ts>
        where Ts : TimeSettings
    {
        // Asks navigation to replace this page with the screen keyed by this dialog's runtime
        // type. BeginGame navigates to the page registered under that same key.
        NavigationUtils.AskToReplaceThisPage(CreateScreenUid(GetType()));
    }

    private void BeginGame<Gc, Ts>()
        where Gc : GameContainer<Ts>
        where Ts : TimeSettings
    {
        NavigationUtils.NavigateTo(NavigationUtils.GetPageByScreenUid(CreateScreenUid(GetType())));
    }

    private void TryStoreCustomTimeSettingsAndChronoOptions()
    {
        // Custom time is stored only when both the settings and the chrono options are pending.
        // The game state's chrono option is refreshed afterwards.
        if (TemporaryCustomTimeSettings != null && TemporaryCustomChronoOptions != null)
        {
            var settingsStorageService = UserSettingsStorageUtils.RequireSettingsStorageService(DrivenGame);
            settingsStorageService.StoreTimeSettings(TemporaryCustomTimeSettings, TemporaryCustomChronoOptions);
            DrivenGame.GameState.UpdateChronoOption();
        }
    }

    private void TryStoreCustomGameSettings()
    {
        if (TemporaryCustomGameSettings != null)
        {
            var settingsStorageService = UserSettingsStorageUtils.RequireSettingsStorageService(DrivenGame);
            settingsStorageService.StoreGameSettings(TemporaryCustomGameSettings);
            DrivenGame.UpdateGameSettings();
        }
    }

    public void GameFilePicked(string gameFilePath)
    {
        // Inside the callback, the persisted path, not the picked one, is stored and loaded.
        // relative is false because that path is used as given.
        CreateFileStorage().TryPersistTemporaryFileAsAppFile(gameFilePath, persistedFilePath =>
        {
            UserManuallyReplayedGame = true;
            UserUtils.GameToReplayFilePath = persistedFilePath;
            var relative = false;

            PlaySoundTap();

            if (File.Exists(persistedFilePath))
                Reset(persistedFilePath, relative);
            else
                ShowError(GetString("GameFileNotSent"), delay: ErrorDurationMilliseconds * 2);
        });
    }

    public void UpdateBattleGameOutdated()
    {
        // The property pattern matches only when BattleState, its Bg and OutSettingsReference are
        // all non-null. For an already played battle, the game settings are then overwritten from
        // that reference.
        if (DrivenGame.BattleScore.AlreadyPlayed &&
            DrivenGame.BattleScore.BattleState is {Bg:
                {
                    OutSettingsReference: { } outSettingsReference
                }})
            DrivenGame.GameSettings!.SetAs(outSettingsReference);
    }

    public void UpdateStartButton()
    {
        OnlineModeLabel.SetConnectedAsText(DrivenGame.GameInfos.GameNames.GameMin.Acronym(), showAnyway: true);
        OnlineModeLabel.ApplyFontSize(ForcedOnlineModeLabelFontSize);

        // Players see the start-and-create-room text; everyone else sees the plain start text.
        var clientOrServer = DrivenGame.IsPlayer ? XamlResources.StartAndCreateRoomButtonText : XamlResources.StartButtonText;
        StartButton.Text = clientOrServer;

        // The start button animation only runs in portrait mode.
        if (IsInPortraitMode())
            StartButton.StartTransparentOutsideAnimationOnce();
    }
}

/*
 * Runs the battle menu page. A one-time layout pass builds the main grid: a game-mode zone, a
 * button that connects to a server, help and quit buttons, and settings parts. It shrinks the
 * content until it fits the window, then adds the popups. Navigation events start the sounds, set
 * up the animated buttons and resize the popups. When a saved game loads, its settings go to
 * preferences and an animated transition pushes a GamePage. Connecting creates a ConnectedMenu,
 * and the room callbacks read settings back from preferences and pass them to it.
 */
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.save;
using TalreLia.updates;
using TalreLia.utils;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using SkiaSharp;

namespace TalreLia.pages;

public partial class BattleMenuPage : BaseMenuPage, ILoadingGamePage, IConnectedMenuPage, IGameStartDialogPage
{
    public BattleMenuPage(ConnectedMenu connectedMenu)
    {
        InitializeComponent();
        // The menu given here can be null; the connect button handler replaces it with a new
        // ConnectedMenu.
        ConnectedMenu = connectedMenu;
    }

    public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
        // The loaded game's settings are written to preferences first, so later reads from Prefs,
        // such as in InvitationReceived, return these values.
        StoreCustomTimeSettingsInPrefs(gameStorage.TimeSettings);
        StoreCustomChronoOptionsInPrefs(gameStorage.ChronoOptions);
        StoreCustomGameSettingsInPrefs(gameStorage.GameSettings);
        using var navigation = BeginNavigation();
        var navPage = new GamePage(gameStorage, new ContinueGameMode(mode));
        // Two animations run together: scale from 1 to 0.96 at the default length, and opacity
        // from 1 to 0.5 over AnimationDuration. Only the opacity animation's finished callback
        // resets the layout and pushes the game page.
        MainLayoutVar.Animate("FirstPopupMenuButtonClickedAnimationCloseBattlePage1",
            new Animation(f => MainLayoutVar.Scale = f, 1, 0.96));
        MainLayoutVar.Animate("FirstPopupMenuButtonClickedAnimationCloseBattlePage2",
            new Animation(f => MainLayoutVar.Opacity = f, 1, 0.5),
            length: AnimationDuration, finished: (f, b) =>
            {
                // Scale and opacity are restored before the push, so the menu looks normal when
                // the user comes back to it.
                MainLayoutVar.Scale = 1;
                MainLayoutVar.Opacity = 1;
                Navigation.PushAsync(navPage);
            });
    }

    public sealed override void Init(bool isFirstInit)
    {
        // The layout is built only on the first Init; later calls leave the existing layout as it
        // is.
        if (isFirstInit)
            InitLayout();
    }

    private void InitLayout()
    {
        // The page starts as a square three icon sizes wide. AddMainLayout takes it by ref, and
        // every later measurement uses whatever value it leaves.
        _pageSize = new Size(Constants.IconSize * 3, Constants.IconSize * 3);
        _buttonSize = new Size(320, 120);
        // A square whose side is the button height, so 120 by 120.
        var smallButtonSize = new Size(_buttonSize.Height, _buttonSize.Height);
        const int leftMargin = 40;
        // The time-settings and timed-game titles are indented 200 on phones and 400 on other
        // devices.
        var largeLeftMargin = DeviceInfo.Idiom == DeviceIdiom.Phone ? 200 : 400;
        var sizes = new PageSizes
        {
            LeftMarginRelative = 0.1,
            TopMarginRelative = 0.14,
            TitleRelativeFontSize = 0.011,
            TextFontSize = Constants.TextSize * 1.3,
            TextWidthRelative = 0.4,
            ImageRatioY = 0.91,
            LbCustomGame = { FontSize = Constants.TitleSize, Margin = new Thickness(leftMargin, 10, 0, 0) },
            LbFastGame = { FontSize = Constants.TitleSize, Margin = new Thickness(largeLeftMargin, 0, 0, 0) },
            LbDefaultGame = { FontSize = Constants.TitleSize, Margin = new Thickness(largeLeftMargin, 0, 0, 0) }
        };

        var skScene = AddMainLayout(ref _pageSize, Constants.DefaultBackgroundColor);
        AddHidingLayoutBehaviourClick(skScene);

        var game = new GameSettings();
        // The duplicate-mode settings feed both settings parts below, while `game` feeds the game
        // zone and the popup layout.
        var gameDup = new GameSettings(GameMode.Duplicate);
        AddGameZone(MainGridVar, "darkturquoise", leftMargin, _buttonSize, game);

        AddLabel("Jouez sur le serveur :", LayoutOptions.Start, LayoutOptions.Start, 0, 50);
        DiscordButtonVar = new ImageIconButton(this, Constants.DiscordBlueUrl,
            new Size(_buttonSize.Height * 1.7, _buttonSize.Height * 1.7));
        DiscordButtonVar.AddClickEvent(DiscordButton_OnClicked);
        // This empty label is a spacer in column 0, 1.3 times the small button width. It narrows
        // to 1.1 times if the content still overflows.
        var shift = new Label { Text = "", WidthRequest = smallButtonSize.Width * 1.3 };
        var hLayout3 = AddGrid(RowData.OneAutoRow);
        hLayout3.VerticalOptions = LayoutOptions.Center;
        hLayout3.HorizontalOptions = LayoutOptions.Center;
        hLayout3.Margin = new Thickness(0, 0, 0, 4);
        hLayout3.Add(DiscordButtonVar, 1, 0);
        MainGridVar.Add(shift, 0);
        MainGridVar.Add(hLayout3, 1);
        MainGridVar.Add(ButtonsLayoutVar, 1, 4);

        AddQuitButtonToMainLayout(smallButtonSize);
        // In phone mode the help button grows by half, for example from 120 to 180.
        if (Prefs.ModePhone)
            smallButtonSize *= 1.5;
        var helpButtonVar = new ImageIconButton(this,
            Path.Combine(ResourcesFolder, "icons", BoardConstants.RulesImageFileName),
            smallButtonSize);
        helpButtonVar.AddClickEvent(HelpButton_OnClicked);
        const int margin = 10;
        // Vertical room kept free below the grid: two small-button rows, two separation margins,
        // and the quit button's top margin and height.
        var additionalHeight =
                smallButtonSize.Height * 2 + MainLayoutSeparationMargin * 2 + QuitButton.Margin.Top +
                QuitButton.Height
            ;
        var makeRoom = additionalHeight;
        // Every row is set back to auto height (-1), so the next measurement reflects the actual
        // content.
        for (var i = 0; i < MainGridLayoutVar.Children.Count; i++)
        {
            MainGridLayoutVar.SetRowHeight(i, -1); // auto
        }

        var mainHeight = MainGridVar.MeasureHeightFixedWidth(_pageSize.Width);
        // While the content plus the reserved room is taller than the page minus the title bar,
        // the largest auto-height grid is split. Each split adds its row height plus 5 to
        // makeRoom. makeRoom starts at additionalHeight, so after one split with a non-negative
        // row height the check at the end of the loop stops it.
        while (mainHeight + makeRoom > _pageSize.Height - Shell.Current.Window!.TitleBarHeight)
        {
            var gridToSplit = MainGridLayoutVar.FindLargestAutoHeightGridAndSplitIt();
            if (gridToSplit == null) break;
            var rowMeasure = MainGridLayoutVar.MeasureRow(gridToSplit.Value.index);
            makeRoom += rowMeasure + margin / 2.0;
            mainHeight = MainGridVar.MeasureHeightFixedWidth(_pageSize.Width);
            if (makeRoom >= additionalHeight) break;
        }

        var labelOffsetAbsolute = 0.0;
        // If the content is still taller than the full page height, the overflow plus 10 becomes
        // the label offset. For example, mainHeight 900, makeRoom 300 and page 1000 give an offset
        // of 210. Every row is then fixed at 100 and the grid is measured again.
        if (mainHeight + makeRoom > _pageSize.Height)
        {
            labelOffsetAbsolute = mainHeight + makeRoom - _pageSize.Height + 10;
            for (var i = 0; i < MainGridLayoutVar.Children.Count; i++)
            {
                MainGridLayoutVar.SetRowHeight(i, 100);
            }

            mainHeight = MainGridVar.MeasureHeightFixedWidth(_pageSize.Width);
            DiscordButtonVar.ParentResize();
            shift.WidthRequest = smallButtonSize.Width * 1.1;
        }

        sizes.LbCustomGame.Text = Translate("Game parameters");
        sizes.LbFastGame.Text = Translate("Time settings");
        sizes.LbDefaultGame.Text = Translate("Start a timed game");
        sizes.Labels = new List<Label> { sizes.LbCustomGame, sizes.LbFastGame, sizes.LbDefaultGame };

        var aboveButtonMarginAbsolute = 30.0;
        sizes.TopMarginAbsolute = 0;
        // The ratio is about 0.4167, so the text adds roughly 1.4167 times its height.
        var ratio = 0.3 / 0.72;
        var textHeight = sizes.TextHeight;
        var labelHeight = sizes.LbDefaultGame.Height;
        // This equals 10 plus the buttonHeight computed next.
        sizes.LabelAboveMarginAbsolute =
            (10 + labelHeight + aboveButtonMarginAbsolute + textHeight * (ratio + 1));

        var buttonHeight = labelHeight + aboveButtonMarginAbsolute + textHeight * (ratio + 1);
        var pageHeightWithoutMargins = _pageSize.Height - 2 * sizes.TopMarginAbsolute;
        // Images start below the button area, plus ImageTopMarginRatio of the remaining height.
        // The top margin is 0, so the whole page height counts. For example, page 600,
        // buttonHeight 100 and ratio 0.5 give 350.
        sizes.ImagesTopMarginAbsolute = (pageHeightWithoutMargins - buttonHeight) * sizes.ImageTopMarginRatio +
                                        buttonHeight;
        var leftMarginAbsolute = _pageSize.Width * sizes.LeftMarginRelative;
        AddCustomGameSettingsPart(gameDup, leftMarginAbsolute, _pageSize, sizes);
        AddDefaultGameSettingsPart(gameDup, leftMarginAbsolute, _pageSize, sizes);
        MainGridVar.SetRowHeight(2, mainHeight + 50);
        // The buttons layout row gets the measured height minus the label offset, which is zero
        // unless the content overflowed.
        MainGridLayoutVar.SetRowHeight(
            MainGridLayoutVar.Children.IndexOf(MainGridLayoutVar.FindIndex(ButtonsLayoutVar)),
            mainHeight - labelOffsetAbsolute);
        // This reads the presenter entry of _components, so that entry must exist by this point.
        AddBasePopupLayout(game, _components![presenter]);
    }

    protected override void InitAudioPlayers()
    {
        // Sound players are created once per presenter key; later calls keep the existing list.
        if (!_audioPlayers.ContainsKey(presenter))
        {
            _audioPlayers[presenter] = new List<SoundPlayer>
            {
                new(this, Constants.SoundSpaceTransition),
                new(this, Constants.SoundPiouEffect)
            };
        }
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        // The transition sound is set to loop and played at pitch 2 each time the page is shown.
        AudioPlayersSetLoop(true, Constants.SoundSpaceTransition);
        PlaySoundWithPitch(Constants.SoundSpaceTransition, 2);
        StartPageFocusAction(() => { });
        InitAnimatedButtons();
    }

    protected override void PageLoadedAction(BasePage page, BasePage loadedPage)
    {
        base.PageLoadedAction(page, loadedPage);
        // Animated buttons and popups are resized to the loaded page's window size.
        ResizeAnimatedButtons();
        ResizePopups(page, loadedPage.Window!.Width, loadedPage.Window.Height);
    }


    protected override void TryToQuit(bool forceCloseApp = false)
    {
        // Quitting always closes the battle page, whatever forceCloseApp is.
        CloseBattlePage();
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        // When connected, the page leaves the room and refreshes the current-save buttons only
        // after the loading popup hides. Otherwise it refreshes them at once. The game is saved in
        // both cases.
        if (ConnectedMenu != null)
        {
            UpdateOnlinePopup();
            LeaveRoom();
            // A new handler is attached on every call.
            LoadingPopup.Hiding += (_, _) =>
            {
                SaveMenuPage.PageObservers[SaveTypes.Current].UpdatePageButtons(this);
            };
        }
        else
            SaveMenuPage.PageObservers[SaveTypes.Current]
                .UpdatePageButtons(this);
        BaseMenuPage.SaveGame();
    }

    private void QuitBattleMenuButton_OnClicked(object? sender, EventArgs e) => TryToQuit();

    private void HelpButton_OnClicked(object? sender, EventArgs e)
    {
        var helpPage = new HelpPage(ResourcesFolder);
        _ = Navigation.PushAsync(helpPage);
    }

    private void LoadGame()
    {
        // The route is absolute, so it replaces the shell's navigation stack instead of pushing
        // onto it.
        _ = Shell.Current.GoToAsync($"//{nameof(GamePage)}");
    }

    private void DiscordButton_OnClicked(object? sender, EventArgs e)
    {
        // Connecting switches the page to online use. The buttons layout and all three mode
        // buttons are disabled, help stays enabled, and the connect button is hidden.
        // ConnectedMenu is set here, which the later callbacks that use ConnectedMenu! depend on.
        ActivateButtonsLayout(false);
        RestartButton.Margin = new Thickness(0, -65, -60, 0);

        AnimatedButtons!["trainingMode"].IsEnabled = false;
        AnimatedButtons!["duplicateMode"].IsEnabled = false;
        AnimatedButtons![BattleMode.ToString()].IsEnabled = false;
        HelpButton.IsEnabled = true;
        DiscordButtonVar.IsVisible = false;
        ButtonsLayoutVar.Margin = new Thickness(0, 0, 0, 0);
        ConnectedMenu = new ConnectedMenu(this);
        ConnectedMenu.Connect(ServersConstants.DiscordServer);
    }


    /// <summary>
    /// Each store method only passes its settings on to the matching Prefs method.
    /// </summary>
    public void StoreChronoOptionsInPrefs(ChronoOptions chronoOptions)
    {
        Prefs.StoreChronoOptionsInPrefs(chronoOptions);
    }

    public void StoreCustomGameSettingsInPrefs(GameSettings customGameSettings)
    {
        Prefs.StoreCustomGameSettingsInPrefs(customGameSettings);
    }

    public void StoreCustomTimeSettingsInPrefs(TimeSettings customTimeSettings)
    {
        Prefs.StoreCustomTimeSettingsInPrefs(customTimeSettings);
    }

    public void StoreCustomChronoOptionsInPrefs(ChronoOptions customChronoOptions)
    {
        Prefs.StoreCustomChronoOptionsInPrefs(customChronoOptions);
    }

    public void UpdateTimerBaseTime(TimeSettings timeSettings)
    {
        // TimerPopup must already exist when this is called.
        TimerPopup!.UpdateTimerBaseTime(timeSettings);
    }

    public void SetSelectLetters(bool selectLetters)
    {
        // The flag becomes the value of the "noTimer" training button.
        TrainingButtons!["noTimer"].SetValue(selectLetters);
    }

    public void UpdateScoreBarVisibility(bool isVisible)
    {
        ConnectedMenu!.ShowScoreBar = isVisible;
    }

    public override void CreateRoom(params OnlinePlayer[] playersToInvite)
    {
        // This opens the room configuration page with this page as owner; playersToInvite is not
        // passed on.
        _ = Navigation.PushAsync(new RoomConfigParametersPage(this));
    }

    public override void RoomCantBeJoinedMessageReceived(string errorMessage)
    {
        // The error popup is posted to the main thread, so it is shown there whatever thread calls
        // this method.
        MainThread.BeginInvokeOnMainThread(() => { ShowModalInfoPopupText(errorMessage); });
    }

    public override void InvitationReceived(OnlinePlayer inviterPlayer)
    {
        // Room settings come from preferences: the mode preference defaults to PlayTheGame. The
        // duration is the chrono custom duration if CustomDuration is set, otherwise the base time
        // of the mode's time settings.
        string answer = Prefs.GetStringUnexported(Constants.DuplicationModePref, Constants.PlayTheGame)!;
        var parameters = Prefs.GetCustomGameSettings(new GameSettings(answer));
        var spTime = Prefs.GetSpecificTimeSettings(parameters);
        var chronoParameters = Prefs.GetChronoOptions(new ChronoOptions(parameters.TimeMode));
        var customTime = chronoParameters.CustomDuration ? chronoParameters.Duration : spTime.BaseTime;
        ConnectedMenu!.HostCreateRoom(inviterPlayer, parameters, customTime);
    }

    public override void PlayerEnteredInGameRoom(string gameRoomName)
    {
        // This uses the same preference-based settings as InvitationReceived, but sends them to
        // the current room instead of creating one.
        var answer = Prefs.GetStringUnexported(Constants.DuplicationModePref, Constants.PlayTheGame)!;
        var parameters = Prefs.GetCustomGameSettings(new GameSettings(answer));
        var spTime = Prefs.GetSpecificTimeSettings(parameters);
        var chronoParameters = Prefs.GetChronoOptions(new ChronoOptions(parameters.TimeMode));
        var customTime = chronoParameters.CustomDuration ? chronoParameters.Duration : spTime.BaseTime;
        ConnectedMenu!.SendGameAndChronoSettings(parameters, customTime);
    }
}

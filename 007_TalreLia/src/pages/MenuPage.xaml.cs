/*
 * Drives the main menu: it builds the menu buttons, loads the word data and checks the player's
 * key and licence. Init runs once per setup. It rebuilds the buttons, starts an unawaited
 * background chain that loads the word graphs, word lists, definitions and password word list in a
 * fixed order, and then runs BaseInit. The first OnAppearing runs the startup dialogs and the
 * protection check a single time, guarded by StartupDialogsHandled. The rest of the class answers
 * background tasks: key extension and deactivation, the games list, version checks, and server or
 * client connection results. It turns each answer into a dialog, a toast, a label message or a
 * button refresh.
 */
using System.Runtime.CompilerServices ;
using Microsoft.Maui.Controls ;
using Microsoft.Maui.Graphics ;
using Microsoft.Maui.Storage ;
using TalreLia.ToppingTournament ;
using TalreLia.ToppingTournament.GameGeneration ;
using TalreLia.dawg ;
using TalreLia.definitions ;
using TalreLia.definitions.builder ;
using TalreLia.dialogs ;
using TalreLia.save ;
using TalreLia.security ;
using TalreLia.connection.serverbackup ;
using TalreLia.tools ;
using TalreLia.uiutils ;
using TalreLia.utils ;
using TalreLia.utils.bubble ;
using System.Text ;

namespace TalreLia.pages ;

public abstract partial class MenuPage : BaseMenuPage, ILoadingGamePage, IChoosePlayerHandler
{
    /// <summary>
    /// Delay passed to DelayUiThreadAction before the desktop label is cleared after a success
    /// message. The error constant below is larger (20000 against 15000), so error texts stay on
    /// screen longer.
    /// </summary>
    private const int BOTTOM_RIGHT_TMP_MESSAGE_TIME_SEC = 15000 ;
    private const int BOTTOM_RIGHT_TMP_ERROR_MESSAGE_TIME_SEC = 20000 ;
    
    /// <summary>
    /// Concrete menu pages implement what happens once a player's password is known. The list
    /// dialog and the tournament to open default to null when the caller has none.
    /// </summary>
    public abstract void PasswordRetrieved( PlayerPasswordDialog dialog, TournamentPlayer player, string password, IdentificationType identificationType, TournamentsListDialog tournamentsListDialog = null, DownloadedTournamentInfo tournamentToOpenInfo = null ) ;
    
    /// <summary>
    /// Compared against in PlayerChosen and passed to every ServerLoginTask built here, so it marks
    /// which identification path logs in online.
    /// </summary>
    protected abstract IdentificationType OnlineIdentificationType { get; }
    protected abstract bool ShouldCheckForNewAppVersion { get; }
    /// <summary>
    /// InitLayout appends the unlock and new-version buttons here. UpdateButtons clears every child
    /// before rebuilding, so anything else placed in it is removed on each rebuild too.
    /// </summary>
    protected abstract VerticalStackLayout ButtonsLayout { get; }
    protected abstract HorizontalStackLayout TopRightButtonsBar { get; }
    /// <summary>
    /// Assigned anew on each InitLayout call. It is null before the first one, which is why
    /// UpdateNewVersionButton checks it before use.
    /// </summary>
    private CustomStackLayout NewVersionAvailableButton { get ; set ; }
    protected abstract CustomImageGridButton DisableActivationKeyButton { get; }
    protected abstract CustomImageGridButton AboutButton { get; }
    protected abstract CustomImageGridButton QuitAppButton { get; }
    protected abstract CustomImageGridButton HotlineButton { get; }
    protected abstract CustomLabel KeyExpirationExtensionMessageLabel { get; }
    protected abstract View CheckWordButton { get; }
    protected override bool NeedToDelaySizeChange => false ;

    /// <summary>
    /// Only the XAML is loaded here; every other piece of setup waits for Init.
    /// </summary>
    protected MenuPage ()
    {
        InitializeComponent() ;
    }

    /// <summary>
    /// With online identification and a debug connector, the password dialog is skipped and the
    /// login starts with a null dialog and password. Otherwise the password dialog is shown, and
    /// cancelling it reopens the players list through AuthenticationCanceled.
    /// </summary>
    public void PlayerChosen( TournamentPlayer player, IdentificationType identificationType, bool trySkipPasswordStep = false )
    {
        if ( identificationType == OnlineIdentificationType && Connector.IsDebug )
        {
            TryLoginIn( null, player, null ) ;
            return ;
        }
        
        PlayerPasswordDialog dialog = PlayerPasswordDialog.NewInstance( this, this, player, identificationType, () => AuthenticationCanceled( identificationType ), true ) ;
        ShowDialog( dialog ) ;
        
        // If there is a password for the player, we can directly display the TournamentsListDialog
        if ( ( identificationType == IdentificationType.DUPLI_IMP && dialog.IsThereCorrespondingStoredPassword ) && trySkipPasswordStep )
        {
            dialog.TryValidate() ;
        }
    }

    /// <summary>
    /// The task is started and not awaited, so this returns at once and the login outcome is
    /// handled by the task itself.
    /// </summary>
    protected void TryLoginIn( PlayerPasswordDialog dialog, TournamentPlayer player, string password )
    {
        new ServerLoginTask( dialog, player, password, OnlineIdentificationType ).DoInBackgroundAsync() ;
    }
    
    /// <summary>
    /// Static and not awaited, like TryLoginIn, so callers without a page instance can start the
    /// retrieval.
    /// </summary>
    public static void RetrieveTournamentsList( PlayerPasswordDialog dialog, TournamentPlayer player, string password, TournamentsListDialog tournamentsListDialog, DownloadedTournamentInfo tournamentToOpenInfo )
    {
        new RetrieveTournamentsListTask( dialog, player, password, tournamentsListDialog, tournamentToOpenInfo ).DoInBackgroundAsync() ;
    }

    /// <summary>
    /// TimeUtils is set up before anything else, so later steps such as HandleAppLaunched's
    /// TimeUtils.NowMs call run after it. The layout is built before the top-right buttons and the
    /// label, and BaseInit runs last.
    /// </summary>
    public override void Init ( bool isFirstInit )
    {
        TimeUtils.Init() ;
        base.Init( isFirstInit );

        if ( isFirstInit )
        {
            InitAppDirectories( true );
            if ( PlatformTool.IsAndroid )
            {
                // The flag is written after RemoveAllKeys, so it survives the wipe. All
                // preferences are therefore cleared once per install on Android, and later first
                // inits skip this block.
                if ( !PreferencesHelper.GetBooleanFromPrefs( "prefs_have_been_reset_yet_new_version", false ) )
                {
                    PreferencesHelper.RemoveAllKeys() ;
                    PreferencesHelper.StoreBooleanInPrefs( "prefs_have_been_reset_yet_new_version", true ) ;
                }
                // The older flag is written false on every Android first init, whether or not the
                // wipe above happened.
                PreferencesHelper.StoreBooleanInPrefs( "prefs_have_been_reset_yet", false ) ;
            }
        }

        InitLayout() ;

        InitTopRightLayout();

        InitKeyExpirationExtensionMessage();

        // The handler removes itself after one run, so the buttons are rebuilt only on the first
        // appearance after this Init. Each Init call adds one more subscription.
        Appearing += UpdateButtonsEventHandler ;

        // Runs on a thread-pool thread and is not awaited, so the page can appear and be used
        // before the word lists and definitions are loaded.
        Task.Run( LoadAsyncStuff ) ;
        HandleAppLaunched() ;
        BaseInit();
    }

    /// <summary>
    /// Each load is awaited before the next starts, so the order is fixed: optional conversion,
    /// word graphs, young vocabulary, accentuated words, definitions, then the password word list.
    /// Definitions are built only after all of them. An exception from one await ends the chain,
    /// and the later loads do not run.
    /// </summary>
    private async void LoadAsyncStuff ()
    {
        if ( Options.CONVERT_WORDS_LIST_TO_DAWG_FILE )
        {
            // Both conversions cover versions 8 and 9, the same two versions whose files LoadDawg
            // opens.
            WordsList.ConvertWordsListToDawgFile( 8 ) ;
            WordsList.ConvertWordsListToDawgFile( 9 ) ;
        }
        await LoadDawg();
        await LoadYoungVoc();
        await LoadAccentuatedWords();
        await LoadDefs() ;
        await LoadOdsPwd();
        
        // Trying to re-build definitions after loading def files
        DefinitionsBuilder.TryBuildDefinitions() ;
    }

    private void InitKeyExpirationExtensionMessage ()
    {
        bool isTinyScreen = ScreenTool.IsTinyScreen() ;
        // Font size is 15 on tiny screens and 17 otherwise.
        KeyExpirationExtensionMessageLabel.FontSize = isTinyScreen ? 15 : 17;
    }

    private void InitTopRightLayout ()
    {
        InitQuitAppButton();
        InitHotlineButton();
        InitAboutButton();
        UpdateDisconnectButtonVisibility();
    }

    private void InitQuitAppButton ()
    {
        QuitAppButton.IsVisible = ShouldDisplayQuitAppButton ;
    }

    private void UpdateDisconnectButtonVisibility ()
    {
        // Hidden when this app acts as server or when the player is unsubscribed. It is set only
        // from InitTopRightLayout during Init, and UpdateButtons does not revisit it.
        DisableActivationKeyButton.IsVisible = ShouldDisplayDisableActivationKeyButton && !SecurityTool.IsUnsubscribedPlayer;
    }

    private void InitHotlineButton ()
    {
        // Shown only on Windows, and only when not acting as server.
        HotlineButton.IsVisible = PlatformTool.IsWindows && ShouldDisplayHotlineButton ;
    }

    private void InitAboutButton ()
    {
        AboutButton.IsVisible = ShouldDisplayAboutButton ;
        
        // The secondary click, which opens the About dialog in debug mode, is wired only on
        // Windows test devices. Each Init call adds another subscription.
        if ( PlatformTool.IsWindows && TestTool.IsTestDevice() )
        {
            AboutButton.AlternativeClicked += AboutButton_OnAlternativeClicked ;
        }
    }

    /// <summary>
    /// Fixed visibility rules: the quit button is never shown, About is always shown, and the
    /// disable-key, hotline and check-word buttons are hidden when acting as server.
    /// </summary>
    private static bool ShouldDisplayQuitAppButton => false ;
    private static bool ShouldDisplayAboutButton => true ;
    private static bool ShouldDisplayDisableActivationKeyButton => !Connector.IsServer ;
    private static bool ShouldDisplayHotlineButton => !Connector.IsServer ;

    /// <summary>
    /// Called from Init and from UpdateButtons after the container is cleared. Each call appends a
    /// new new-version button, plus an unlock button when the player is unsubscribed. Overrides
    /// must call the base version to keep these buttons.
    /// </summary>
    protected virtual void InitLayout ()
    {
        InitTopRightButtonsBar();
        InitCheckWordButton();
        InitNewVersionAvailableButton();
        if ( SecurityTool.IsUnsubscribedPlayer ) InitUnlockAppButton();
    }

    private void InitCheckWordButton ()
    {
        CheckWordButton.IsVisible = ShouldDisplayCheckWordButton ;
    }

    protected virtual void InitTopRightButtonsBar ()
    {
        TopRightButtonsBar.Margin = 0;
    }
    
    private static bool ShouldDisplayCheckWordButton => !Connector.IsServer ;

    private void InitUnlockAppButton ()
    {
        // The unlock button comes with a help icon whose dialog explains what the activation key
        // is for.
        CustomStackLayout lockUnlockButton = CreateMenuButtonWithHelp( "Débloquer " + PlatformDependant.AppName, "unlock_icon", UnlockTalreLiaButton_OnClicked, UnlockTalreLiaInfoButton_OnClicked );
        // Only the top margin changes, to 20, and the other three sides keep the values
        // CreateMenuButtonWithHelp gave. The same adjustment is used for the new-version button.
        lockUnlockButton.Margin = new Thickness( lockUnlockButton.Margin.Left, 20, lockUnlockButton.Margin.Right, lockUnlockButton.Margin.Bottom );
        ButtonsLayout.Children.Add(lockUnlockButton);
    }

    private void InitNewVersionAvailableButton ()
    {
        // No help action is passed, so CreateMenuButtonWithHelp gives this button a right margin
        // equal to the button height instead of a help icon. Its background uses the new-version
        // colour.
        NewVersionAvailableButton = CreateMenuButtonWithHelp( "Nouvelle version", "download_icon", NewVersionButton_OnClicked , null, null, null, TalreLia.utils.Colors.newVersionButtonBackgroundColor );
        NewVersionAvailableButton.Margin = new Thickness( NewVersionAvailableButton.Margin.Left, 20, NewVersionAvailableButton.Margin.Right, NewVersionAvailableButton.Margin.Bottom );
        ButtonsLayout.Children.Add( NewVersionAvailableButton ) ;
        // Visibility is settled right away from the stored version, so a freshly built button does
        // not show before it is checked.
        UpdateNewVersionButton();
    }

    private void UnlockTalreLiaButton_OnClicked ( object sender, EventArgs e )
    {
        // Opens the key dialog as dismissible (true), unlike the startup protection failure in
        // HandleProtectionStuff, which passes false.
        HandleProtectionProblem( @"Aucune clé n'est activée. Veuillez saisir votre clé d'activation.", true );
    }
    
    private void UnlockTalreLiaInfoButton_OnClicked ( object sender, EventArgs e )
    {
        ShowDialog(BaseOkDialog.NewInstance(this, "Lorsque vous devenez licencié(e) de la RenneTo, une clé d'activation vous est donnée pour jouer librement avec TalreLia.\n\n" +
                                                  "Utilisez ce bouton pour rentrer cette clé d'activation.", "unlock_talrelia_button_explanation_dialog" ) ) ;
    }

    public void UpdateButtons ()
    {
        ButtonsLayout.Children.Clear();
        InitLayout();
    }

    /// <summary>
    /// Builds one horizontal menu row. The main button comes first, followed by an optional help
    /// icon and, only when help is present, an optional edit icon. A non-null backgroundColor
    /// selects the coloured button variant. The alternative-click handler is attached only when
    /// given.
    /// </summary>
    public static CustomStackLayout CreateMenuButtonWithHelp ( string text, string iconName, EventHandler buttonAction, EventHandler helpAction, EventHandler createTournamentFileAction = null, EventHandler alternativeAction = null, Color backgroundColor = null )
    {
        CustomStackLayout layout = new CustomStackLayout { Orientation = StackOrientation.Horizontal } ;
        MainMenuButton button = backgroundColor != null ? CreateColoredMenuButton( text, iconName, backgroundColor ) : CreateMenuButton( text, iconName ) ;
        
        if ( helpAction == null )
        {
            // Without a help icon the button gets a right margin equal to
            // LayoutTool.MainMenuButtonHeight in place of the icon.
            button.Margin = new Thickness( button.Margin.Left, button.Margin.Top, LayoutTool.MainMenuButtonHeight, button.Margin.Bottom );
        }
        else
        {
            var helpButton = new CustomImageGridButton { ImageSourceName = "information_button_background", WidthRequest = 44, HeightRequest = LayoutTool.MainMenuButtonHeight, VerticalOptions = LayoutOptions.Center, ImagePadding = 10 } ;
            helpButton.Clicked += helpAction ;
            layout.Children.Add( helpButton ) ;

            // This check sits inside the help branch. So createTournamentFileAction alone adds
            // nothing: it needs both a help action and SecurityTool.CanCreateTournamentFile
            // returning true.
            if ( createTournamentFileAction != null && SecurityTool.CanCreateTournamentFile() )
            {
                var editButton = new CustomImageGridButton { ImageSourceName = "edit_icon", WidthRequest = 44, HeightRequest = LayoutTool.MainMenuButtonHeight, VerticalOptions = LayoutOptions.Center, ImagePadding = 10 } ;
                editButton.Clicked += createTournamentFileAction ;
                layout.Children.Add( editButton ) ;
            }
        }

        button.Clicked += buttonAction ;
        if ( alternativeAction != null )
        {
            button.AlternativeClicked += alternativeAction ;
        }
        
        // The icons were added first, so inserting at index 0 puts the main button before them.
        // UpdateServerButton relies on this when it casts Children[0] to MainMenuButton.
        layout.Children.Insert( 0, button ) ;

        return layout ;
    }

    /// <summary>
    /// A null message means the file loaded. Any other value is shown in a dialog a second later on
    /// the UI thread. LoadAccentuatedWords below follows the same pattern.
    /// </summary>
    private async Task LoadYoungVoc ()
    {
        string errorMessage = await TalreLia.tools.YoungVoc.TryLoadYoungVocFile() ;
        if ( errorMessage != null )
        {
            // Needs slightly delay to be sure that screen size is correctly initialised
            DelayTool.DelayUiThreadAction (1000, () =>
            {
                ShowDialog(BaseOkDialog.NewInstance(this, errorMessage, "young_voc_loading_error_dialog") );
            } ) ;
        }
    }

    private async Task LoadAccentuatedWords ()
    {
        string errorMessage = await AccentuatedWords.TryLoadAccentuatedWordsFile() ;
        if ( errorMessage != null )
        {
            // Needs slightly delay to be sure that screen size is correctly initialised
            DelayTool.DelayUiThreadAction (1000, () =>
            {
                ShowDialog(BaseOkDialog.NewInstance(this, errorMessage, "accentuated_words_loading_error_dialog") );
            } ) ;
        }
    }

    /// <summary>
    /// Opens four package files: forward and reverse graphs for version 8 (previous) and version 9
    /// (last). They are passed to WordsList.Build in the order previous, last, previous reverse,
    /// last reverse. A file that fails to open throws into LoadAsyncStuff and stops the loads after
    /// it.
    /// </summary>
    private static async Task LoadDawg ()
    {
        await using Stream previousOdsVersionStream = await FileSystem.OpenAppPackageFileAsync( "files/words_dawg_ods_" + 8.ToString() + ".txt" ) ;
        await using Stream lastOdsVersionStream = await FileSystem.OpenAppPackageFileAsync( "files/words_dawg_ods_" + 9.ToString() + ".txt" ) ;
        
        await using Stream previousOdsVersionReverseStream = await FileSystem.OpenAppPackageFileAsync( "files/words_dawg_reverse_ods_" + 8.ToString() + ".txt" ) ;
        await using Stream lastOdsVersionReverseStream = await FileSystem.OpenAppPackageFileAsync( "files/words_dawg_reverse_ods_" + 9.ToString() + ".txt" ) ;

        WordsList.Build( previousOdsVersionStream, lastOdsVersionStream, previousOdsVersionReverseStream, lastOdsVersionReverseStream ) ;

        // The streams are closed explicitly after Build. They are also disposed by await using
        // when the method ends.
        previousOdsVersionStream.Close();
        lastOdsVersionStream.Close();
        previousOdsVersionReverseStream.Close();
        lastOdsVersionReverseStream.Close();
    }

    /// <summary>
    /// Set on the first OnAppearing so the startup dialogs and the protection check run once per
    /// page instance, however often the page reappears.
    /// </summary>
    private bool StartupDialogsHandled { get ; set ; }

    /// <summary>
    /// A failed load shows a toast and skips conjugations. A successful one initialises
    /// conjugations on the thread pool, and that step is awaited, so LoadOdsPwd starts only
    /// afterwards.
    /// </summary>
    private async Task LoadDefs ()
    {
        bool isLoaded = await WordsDefinitions.LoadAssetsData() ;
        if ( !isLoaded )
        {
            ShowToast( @"Suite à un problème, les définitions ne seront pas disponibles", false, false ) ;
        }
        else
        {
            await Task.Run(VerbConjugations.Init);
        }
    }

    /// <summary>
    /// Reads the file line by line into a HashSet, so duplicate lines collapse and a blank line
    /// adds an empty string. The set is assigned only after the whole file is read, so on any
    /// failure the previous AuthorizedWordsList stays as it was and the error is only logged.
    /// </summary>
    private static async Task LoadOdsPwd ()
    {
        try
        {
            await using Stream inputStream = await FileSystem.OpenAppPackageFileAsync( "files/ods_pwd.txt" ) ;
            using StreamReader reader = new StreamReader( inputStream, Encoding.UTF8 ) ;
            HashSet< string > odsPwdWordsList = new HashSet< string >();
            string word ;
            while ( ( word = await reader.ReadLineAsync() ) != null )
            {
                odsPwdWordsList.Add( word ) ;
            }

            OdsPasswordTool.AuthorizedWordsList = odsPwdWordsList ;
        }
        catch ( Exception e )
        {
            Logger.Log( "ODS pwd file analyzing failed. Error: " + e ) ;
        }
    }
    
    /// <summary>
    /// Each appearance adds the size listener and OnDisappearing removes it, so listeners stay
    /// paired. The new-version button is refreshed every time, while the startup work runs once.
    /// </summary>
    protected override void OnAppearing ()
    {
        base.OnAppearing() ;
        
        if ( PlatformTool.IsWindows )
        {
            BasePage.ScreenTool.InitDesktopWindowSizeAndPosition( Window! ) ;
        }

        TextTool.InitSkTypefaces();
        AddSizeChangeListener() ;
        UpdateNewVersionButton();

        if ( !StartupDialogsHandled )
        {
            // The flag is set before the dialogs are shown, so an appearance that happens while
            // they are open does not trigger them again.
            StartupDialogsHandled = true ;
            HandleStartupDialogs() ;

            TryHandleProtectionStuff();
        }
    }

    /// <summary>
    /// The button shows only when a stored available version exists and
    /// OnlineVersionInfo.IsNewVersion ranks it above the running version. During Init, BaseInit
    /// writes the running version under this same key.
    /// </summary>
    private void UpdateNewVersionButton ()
    {
        if ( NewVersionAvailableButton != null )
        {
            string storedAvailableVersion = PreferencesHelper.GetStringFromPrefs( Connector.AppStoredVersionKey, null ) ;
            NewVersionAvailableButton.IsVisible = storedAvailableVersion != null && OnlineVersionInfo.IsNewVersion( PlatformDependant.AppVersionString, storedAvailableVersion ) ;
        }
    }

    private void UpdateButtonsEventHandler ( object sender, EventArgs e )
    {
        // Rebuilds all menu buttons, then unsubscribes so later appearances keep the current
        // buttons.
        UpdateButtons();
        Appearing -= UpdateButtonsEventHandler ;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        RemoveSizeChangeListener();
    }

    /// <summary>
    /// Logs one launch line with app name, version and device model. The first-launch time in
    /// milliseconds is stored only when the read returns the default 0, meaning nothing was stored
    /// before.
    /// </summary>
    private static void HandleAppLaunched ()
    {
        Logger.Log( "=============== " + Options.AppName + " v" + PlatformDependant.AppVersionString + " LAUNCHED [" + PlatformDependant.DeviceModel + "] ===============" ) ;
        long firstLaunchDate = PreferencesHelper.GetLongFromPrefs( "first_date_launch", 0 ) ;
        if ( firstLaunchDate == 0 )
        {
            firstLaunchDate = TimeUtils.NowMs();
            PreferencesHelper.StoreLongInPrefs( "first_date_launch", firstLaunchDate ) ;
        }
    }

    /// <summary>
    /// Order: log the device ID, run the platform hooks, clean old results and files, count this
    /// launch and store the running version, compute the board offset, then run the server-URL
    /// warning and the licence database check.
    /// </summary>
    protected virtual void BaseInit ()
    {
        LogDeviceId();
        
        PlatformDependant.TryInitTeamViewer();
        PlatformDependant.TryCreateAppDataShortcut();

        CleanGameResults() ;
        CleanAppDataGarbageFiles() ;

        // The launch count read from PlatformDependant plus one is written back, so it grows by
        // one per BaseInit. TryAskSubscribeAsTesterDialog compares it against 30.
        long launchesNumber = PlatformDependant.LaunchesNumber + 1 ;
        PreferencesHelper.StoreLongInPrefs( "launches_number", launchesNumber ) ;
        PreferencesHelper.StoreStringInPrefs( Connector.AppStoredVersionKey, PlatformDependant.AppVersionString ) ;
        
        InitBoardSideOffset();
        TryDisplayTestServerMessage() ;
        TryAutoUpdateLicenciesDatabase() ;
    }

    /// <summary>
    /// With no stored check date, the date used is now minus 8 days, which is already more than 7
    /// days old, so the first run always schedules an update. Otherwise the update runs once more
    /// than 7 days have passed: a check 10 days ago plus 7 is 3 days ago, earlier than now. The
    /// task starts after a 17000 delay.
    /// </summary>
    private static void TryAutoUpdateLicenciesDatabase ()
    {
        string lastLicenciesDbUpdateStr = LastLicenciesDbUpdateStr ;
        DateTime lastLicenciesUpdateDateTime = lastLicenciesDbUpdateStr != null ? DateTools.ConvertToDateTime( lastLicenciesDbUpdateStr, "yyyy-MM-dd HH:mm:ss" ) : DateTime.Now.AddDays( -8 ) ;
        if ( DateTime.Now > lastLicenciesUpdateDateTime.AddDays( 7 ) )
        {
            DelayTool.DelayAction( 17000, () =>
            {
                TryAutoUpdateLicenciesDatabaseTask.DoInBackgroundAsync() ;
            } ) ;
        }
    }

    /// <summary>
    /// True as soon as any check date has been stored, whatever its value.
    /// </summary>
    public static bool HasCheckedLicenciesDbUpdateYet => LastLicenciesDbUpdateStr != null ;

    /// <summary>
    /// Read from preferences on every access, and parsed in TryAutoUpdateLicenciesDatabase with the
    /// pattern yyyy-MM-dd HH:mm:ss.
    /// </summary>
    public static string LastLicenciesDbUpdateStr => PreferencesHelper.GetStringFromPrefs( "last_licencies_db_check_date_key", null ) ;

    private void TryDisplayTestServerMessage ()
    {
        // If baseUrl is not null, it means that we are not doing requests on the normal URL.
        // So it means that we are in a development phase.
        // In this case we want to let the developer know that we are doing requests on a different base URL.
        string baseUrl = FileTool.GetStoredBaseUrl() ;
        if ( !string.IsNullOrEmpty( baseUrl ) )
        {
            baseUrl = baseUrl.Trim();
            int index = baseUrl.IndexOf( "//", StringComparison.Ordinal ) ;
            if ( index > 0 )
            {
                baseUrl = baseUrl.Substring( index + 2 );
            }
            if ( baseUrl.Last().Equals( '/' ) )
            {
                baseUrl = baseUrl.Remove( baseUrl.Length - 1 );
            }

            ShowDialog(BaseOkDialog.NewInstance(this, "Attention, TalreLia est actuellement configuré pour envoyer les requêtes à l'adresse //" + baseUrl + "//.", "custom_server_url_warning_dialog" ) ) ;
        }
    }

    /// <summary>
    /// Runs on every BaseInit and cleans the stored results of both topping and free-training
    /// games.
    /// </summary>
    private static void CleanGameResults ()
    {
        StatsHelper.CleanToppingGameResults() ;
        StatsHelper.CleanFreeTrainingGameResults() ;
    }

    private static void CleanAppDataGarbageFiles ()
    {
        // Deletes one leftover database file from the app data folder on every BaseInit.
        FileTool.TryDeleteFile( Path.Combine( FileTool.BaseAppDataSystemFolder, "tournoi_topping_.db3" ) ) ;
    }

    private static void LogDeviceId ()
    {
        string deviceId ;
        // On Windows three hardware-derived values are logged. On other platforms one unique ID is
        // logged.
        if ( PlatformTool.IsWindows )
        {
            deviceId = "cpu_hash = " + PlatformDependant.CpuHash + " / volume_hash = " + PlatformDependant.VolumeHash + " / MachineGuid = " + PlatformDependant.MachineGuid ;
        }
        else
        {
            deviceId = "id = " + PlatformDependant.UniqueId ;
        }
        Logger.Log( "Device ID [" + deviceId + "]" ) ;
    }

    /// <summary>
    /// Shown in this order: the other-instance warning, the tournament news, then the app version
    /// check when the subclass enables it. Subclasses may override the whole sequence.
    /// </summary>
    protected virtual void HandleStartupDialogs ()
    {
        CheckOpenInstanceYet();
        CheckForTournamentNews();

        if (ShouldCheckForNewAppVersion)
        {
            CheckForNewAppVersion(false);
        }
    }

    private void CheckIfNeedsRenewLicense ( string licenseNumber )
    {
        if ( HasCheckedLicenciesDbUpdateYet ) // Don't want to display this message if the licencies db file has not been downloaded yet
        {
            if ( DatabaseTool.NeedsToRenewLicense( licenseNumber ) == true ) // == true -> if null, does not display the message
            {
                DateTime now = DateTime.Now ;
                // Months before September belong to the season that started the previous year. In
                // month 3 of year Y the text reads Y-1/Y, and in month 10 it reads Y/Y+1.
                int seasonStartYear = now.Year - ( now.Month < 9 ? 1 : 0 ) ;
                BaseAskDialog dialog = SimpleAskDialog.NewInstance( this , "Votre licence n'est pas à jour !", @"//Pensez à régler votre cotisation pour la saison " + seasonStartYear + "/" + ( seasonStartYear +1 ) + @" pour continuer à jouer avec TalreLia.//" + "\n\n" + @"Si c'est déjà fait, cliquez sur 'Mettre à jour' pour que ce message ne s'affiche plus." + "\n\n" + @"Notez que l'inscription de votre renouvellement dans la base de données par la RenneTo peut prendre quelques jours.", "renew_license_dialog" ) ;
                // "Mettre à jour" forces a new check of the licence file, so a renewal that is
                // already recorded stops the message from showing again.
                dialog.SetButton( BaseAskDialog.ButtonType.NEGATIVE, "Mettre à jour", () =>
                {
                    CheckForNewLicenciesFileVersion( true, false );
                }, false );
                dialog.SetButton( BaseAskDialog.ButtonType.POSITIVE, "OK", null, false );
                ShowDialog( dialog ) ;
            }
        }
    }
    
    private void CheckForTournamentNews ()
    {
        // The news shows while its preference is still true, as it is by default, and the current
        // time is before the news end time. The message names the start day, adds the start month
        // only when it differs from the end month, and names the end day and month.
        bool shouldShowNews = PreferencesHelper.GetBooleanFromPrefs( "e_scrabble_championship_1_news_key", true ) ;
        DateTime startDateTime = new DateTime( 2021, 01, 23 ) ;
        DateTime endDateTime = new DateTime( 2021, 04, 11 ) ;
        DateTime newsEndDateTime = DateTools.ConvertToDateTime( "2021-03-07 20:00:00", "yyyy-MM-dd HH:mm:ss" ) ;
        if ( shouldShowNews && DateTime.Now < newsEndDateTime )
        {
            string message = "Du "   + DateTools.GetDayName( startDateTime.DayOfWeek ) + " " + startDateTime.Day + ( ( endDateTime.Month != startDateTime.Month ) ? " " + DateTools.GetMonthName( startDateTime.Month ) : "" )
                             + " au " + DateTools.GetDayName( endDateTime.DayOfWeek ) + " " + endDateTime.Day + " " + DateTools.GetMonthName( endDateTime.Month )
                             + ", la RenneTo vous propose de participer à un //championnat e-scrabble sur TalreLia//.\n\nInscrivez-vous dès aujourd'hui." ;
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceCrossToQuit( this, "Championnat e-scrabble", message, "e_scrabble_championship_news_dialog", false ) ;
            // "Ne plus afficher" stores false under the same key read above, so the news never
            // shows again, and then dismisses the dialog.
            dialog.SetButton( BaseAskDialog.ButtonType.NEGATIVE, "Ne plus afficher", () =>
            {
                PreferencesHelper.StoreBooleanInPrefs( "e_scrabble_championship_1_news_key", false ) ;
                dialog.Dismiss();
            }, false ) ;
            dialog.SetButton( BaseAskDialog.ButtonType.POSITIVE, "Plus d'informations", () =>
            {
                PlatformDependant.OpenWebPage( ConnectionTool.RennetoServerBaseUrl + "tournois.php?id=20156" );
            }, false ) ;
            ShowDialog( dialog ) ;
        }
    }
    
    /// <summary>
    /// Resets the bubble tutorial steps for the three game types and removes their three
    /// explanation-seen keys, so every tutorial starts from the beginning again.
    /// </summary>
    private static void ResetAllTuto ()
    {
        BubbleStepHelper.Reset( BubbleType.TALRELIA_TOPPING ) ;
        BubbleStepHelper.Reset( BubbleType.CLASSIC_TOPPING ) ;
        BubbleStepHelper.Reset( BubbleType.FREE_TRAINING );
        PreferencesHelper.RemoveKeys( "BUBBLES_EXPLANATION_FREE_TRAINING_OK_KEY" ) ;
        PreferencesHelper.RemoveKeys( "BUBBLES_EXPLANATION_TALRELIA_TOPPING_OK_KEY" ) ;
        PreferencesHelper.RemoveKeys( "BUBBLES_EXPLANATION_CLASSIC_TOPPING_OK_KEY" ) ;
    }

    /// <summary>
    /// HandleProtectionStuff runs only when Connector.ShouldCheckProtection is true.
    /// </summary>
    public void TryHandleProtectionStuff ()
    {
        if ( Connector.ShouldCheckProtection )
        {
            HandleProtectionStuff();
        }
    }

    private void HandleProtectionStuff ()
    {
        // Checking protection
        string activationKey = null ;
        string licenseNumber = null ;
        string visitorLicenseNumber = null ;
        int expirationDate = -1 ;
        // CheckProtection fills the four ref values and returns an error message, or null when the
        // key checks out.
        string errorMessage = BasePage.SecurityTool.CheckProtection( ref licenseNumber, ref visitorLicenseNumber, ref activationKey, ref expirationDate ) ;
        if ( errorMessage != null )
        {
            // On any error the stored licence number is removed. The blocking key dialog appears
            // only for players who are not unsubscribed; unsubscribed players use the unlock
            // button instead.
            PreferencesHelper.RemoveKeys( "player_license_number_key" ) ;
            if ( !SecurityTool.IsUnsubscribedPlayer )
            {
                Logger.Log( "Protection KO [error = " + errorMessage + "]" );
                HandleProtectionProblem( errorMessage, false ) ;
            }
        }
        else
        {
            // The success branch records the licence number and clears the unsubscribed state. It
            // extends the key when a number and a key are both present, and checks renewal only
            // when there is a real licence number.
            SecurityTool.CurrentPlayerLicenseNumber = licenseNumber ;

            // Player has joined the RenneTo yet?
            if ( SecurityTool.IsUnsubscribedPlayer )
            {
                SetNotUnsubscribedPlayerAnymore();
            }

            // Needs to extend protection ?
            string licenceOrVisitorNumber = licenseNumber ?? visitorLicenseNumber ;
            if ( !string.IsNullOrEmpty( licenceOrVisitorNumber ) && !string.IsNullOrEmpty( activationKey ) )
            {
                new ExtendActivationKeyTask( this, licenceOrVisitorNumber, activationKey ).DoInBackgroundAsync();
            }
            
            // Needs to renew license ?
            if ( licenseNumber != null )
            {
                CheckIfNeedsRenewLicense( licenseNumber ) ;
            }
        }
    }

    /// <summary>
    /// Clears the unsubscribed flag and deletes the stored free-training game.
    /// </summary>
    public static void SetNotUnsubscribedPlayerAnymore ()
    {
        SecurityTool.IsUnsubscribedPlayer = false ;
        new FreeTrainingGameStorer().RemoveStoredGame();
    }

    private void HandleProtectionProblem ( string errorMessage, bool canBeDismissed )
    {
        ShowDialog( UserValidationKeyDialog.NewInstance( this, errorMessage, canBeDismissed ) );
    }

    /// <summary>
    /// Does nothing by default; subclasses override it.
    /// </summary>
    public virtual void PlayFreely()
    {
    }

    /// <summary>
    /// The result is displayed either way. The tester question is asked only when the extension
    /// succeeded and isTester is null. A known status, such as false, skips it.
    /// </summary>
    public void ExtendKeyTaskDone ( string errorMessage, bool? isTester )
    {
        if ( errorMessage != null )
        {
            Logger.Log( "Displaying extension error message [error = " + errorMessage + "]" );
        }
        DisplayExtendAccessValidationMessage( errorMessage, "Date d'expiration repoussée avec succès" );
        if ( errorMessage == null && isTester == null )
        {
            TryAskSubscribeAsTesterDialog();
        }
    }

    public override void LicenciesDatabaseQuietlyUpdated( string errorMessage )
    {
        base.LicenciesDatabaseQuietlyUpdated( errorMessage ) ;
        DisplayExtendAccessValidationMessage( errorMessage, "La base de données des licencié(e)s a été mise à jour" ) ;
    }

    /// <summary>
    /// On mobile only errors are shown, as a dialog, and a success is silent. On desktop the label
    /// shows either text, in the not-valid colour for errors or black otherwise, and is cleared
    /// after the matching delay. The clearing is wrapped so any exception is only logged.
    /// </summary>
    private void DisplayExtendAccessValidationMessage(string errorMessage, string successText)
    {
        bool hasErrorMessage = errorMessage != null ;
        if ( PlatformTool.IsMobile )
        {
            if ( hasErrorMessage )
            {
                ShowDialog( BaseOkDialog.NewInstance( this, errorMessage, "expiration_error_message_dialog" ) ) ;
            }
        }
        else
        {
            KeyExpirationExtensionMessageLabel.Text = hasErrorMessage ? errorMessage : successText ;
            KeyExpirationExtensionMessageLabel.TextColor = errorMessage != null ? TalreLia.utils.Colors.wordIsNotValidTextColor : Microsoft.Maui.Graphics.Colors.Black ;
            DelayTool.DelayUiThreadAction ( errorMessage != null ? BOTTOM_RIGHT_TMP_ERROR_MESSAGE_TIME_SEC : BOTTOM_RIGHT_TMP_MESSAGE_TIME_SEC, () =>
            {
                try
                {
                    KeyExpirationExtensionMessageLabel.Text = "";
                }
                catch ( Exception e )
                {
                    Logger.Log( e.ToString() ) ;
                }
            } ) ;
        }
    }

    private void CheckOpenInstanceYet ()
    {
        // The other-instance check is skipped when a subclass overrides
        // ShouldCheckOtherInstanceOpened to false.
        if( ShouldCheckOtherInstanceOpened && BasePage.PlatformDependant.IsSomeInstanceOpenYet() )
        {
            Logger.Log( "TalreLia instance opened yet" );
            ShowDialog(BaseOkDialog.NewInstance(this, "TalreLia semble déjà ouvert. Il est //fortement conseillé de fermer l'autre instance// de l'application avant de continuer." + "\n\n"
                                                      + "Si TalreLia n'est ouvert qu'une seule fois, vous pouvez ignorer ce message.", "talrelia_instance_open_yet_dialog" ) );
        }
    }

    protected virtual bool ShouldCheckOtherInstanceOpened => true ;

    /// <summary>
    /// Mobile only. The default pixel resolution is converted to dp, and the long side is divided
    /// by the short side. Screens with a ratio below 1.5 get a negative offset equal to the short
    /// side times (ratio / 1.5 - 1). For example, 1200x1600 dp gives 1.333 and -133, while 800x1280
    /// gives 1.6 and 0.
    /// </summary>
    private static void InitBoardSideOffset()
    {
        if ( PlatformTool.IsMobile )
        {
            TalreLia.utils.Size resolution = ScreenTool.GetDefaultResolutionPx();
            
            // Resolution seems to be fixed at value of 2560x1600 when device is restarting.
            TalreLia.utils.Size resolutionDp = new TalreLia.utils.Size( ScreenTool.PxToDp( resolution.Width ), ScreenTool.PxToDp( resolution.Height ) ) ;
            
            double smallestSide = Math.Min( resolutionDp.Width, resolutionDp.Height ) ;
            double largestSide = Math.Max( resolutionDp.Width, resolutionDp.Height ) ;
            double screenRatio = largestSide / smallestSide ;
            
            const double standardRatio = 1.5d;
            int sideOffset = 0;
            if ( screenRatio < standardRatio )
            {
                sideOffset = ( int ) Math.Round( smallestSide * ( screenRatio / standardRatio - 1 ) ) ;
            }
            LayoutTool.MobileBoardSideOffset = sideOffset;
        }
    }

    protected override void TryToQuit( bool forceCloseApp = false )
    {
        base.TryToQuit( forceCloseApp );
        // After the base quit attempt the window is brought to the front.
        BasePage.PlatformDependant.BringWindowToFront();
    }

    protected void ClickOnQuitAppButton ()
    {
        TryToQuit( false );
    }

    private void AboutButton_OnAlternativeClicked ( object sender, EventArgs e )
    {
        // The alternative click opens the same About dialog in debug mode.
        ClickOnAboutButton( true );
    }

    protected void ClickOnAboutButton ( bool isDebug = false )
    {
        ShowAboutDialog( isDebug ) ;
    }

    protected void ClickOnHotlineButton ()
    {
        PlatformDependant.IxroNixProcessState state = BasePage.PlatformDependant.TryRunTeamViewer() ;
        // Problem shows an error dialog. Success and UncompressWait need no action. D8NotInstalled
        // and any other state reach AssertTool.ShouldNotBeCalled.
        switch ( state )
        {
            case PlatformDependant.IxroNixProcessState.Problem:
                ShowDialog(BaseOkDialog.NewInstance(this, "Un problème est survenu lors du lancement de TeamViewer.", "teamviewer_problem_dialog" ) );
                break;
            case PlatformDependant.IxroNixProcessState.Success:
            case PlatformDependant.IxroNixProcessState.UncompressWait:
                break;
            case PlatformDependant.IxroNixProcessState.D8NotInstalled:
            default:
                AssertTool.ShouldNotBeCalled();
                break ;
        }
    }

    /// <summary>
    /// Explains that the component appName needs is missing. "Retour" only closes the dialog, and
    /// the positive button opens the download page.
    /// </summary>
    public void ShowInstallD8Dialog ( string appName )
    {
        BaseAskDialog d8Dialog = SimpleAskDialog.NewInstance( this, "IxroNix 8 ne semble pas installé sur votre ordinateur. " + appName + " nécessite la présence de IxroNix 8 pour pouvoir fonctionner.\n" + "Veuillez l'installer, en cliquant sur le bouton ci-dessous, puis en cliquant sur l'image \"IxroNix\".\n", "d8_launcher_not_installed_dialog") ;
        d8Dialog.SetButton( BaseAskDialog.ButtonType.NEGATIVE, "Retour", null, false );
        d8Dialog.SetButton( BaseAskDialog.ButtonType.POSITIVE, "Installer IxroNix 8", () =>
        {
            PlatformDependant.OpenWebPage( "https://www.renneto.example/logiciels.php" );
        }, false ) ;
        ShowDialog( d8Dialog );
    }

    protected void ClickOnDisconnectKeyMenuButton ()
    {
        // Without embedded protection the user is pointed elsewhere to deactivate. With it, a
        // stored JWT must exist before the confirmation is offered, and confirming starts
        // DeactivateKeyTask in the background.
        if ( !Options.IS_PROTECTION_EMBEDDED )
        {
            ShowDialog(BaseOkDialog.NewInstance(this, "Merci de désactiver votre clé depuis le lanceur de IxroNix 8.", "deactivate_key_from_launcher_dialog") );
        }
        else
        {
            if ( string.IsNullOrWhiteSpace( FileTool.GetStoredJwt() ) )
            {
                ShowDialog( BaseOkDialog.NewInstance( this,"Il semble y avoir un problème, merci de contacter le support pour désactiver votre clé.", "problem_while_deactivating_key_dialog" ) );
                return;
            }
            BaseAskDialog dialog = SimpleAskDialog.NewInstance( this, "Vous vous apprêtez à désactiver la clé actuellement activée sur cet appareil.\n" + "\nConfirmez-vous la désactivation ?" , "ask_deactivate_key_dialog" );
            dialog.SetButton( BaseAskDialog.ButtonType.NEGATIVE, "Retour", null, false );
            dialog.SetButton( BaseAskDialog.ButtonType.POSITIVE, "Désactiver", () =>
            {
                new DeactivateKeyTask().DoInBackgroundAsync() ;
            }, false ) ;
            ShowDialog( dialog ) ;
        }
    }

    public void KeyDeactivationSuccess ()
    {
        // The stored free-training game is removed first. The dialog's OK then runs CloseApp, so
        // the app closes after this dialog.
        new FreeTrainingGameStorer().RemoveStoredGame() ;
        BaseOkDialog deactivatedKeyDialog = BaseOkDialog.NewInstance( this, "Votre clé a été désactivée sur cet appareil, TalreLia va maintenant se fermer.", "talrelia_is_closing_dialog", false ) ;
        deactivatedKeyDialog.SetOkRunnable( CloseApp, "OK" ) ;
        ShowDialog( deactivatedKeyDialog ) ;
    }

    public void KeyDeactivationFailure ( string errorMessage )
    {
        BaseOkDialog deactivatedKeyDialog = BaseOkDialog.NewInstance( this, errorMessage, "deactivating_key_problem_dialog" ) ;
        ShowDialog( deactivatedKeyDialog ) ;
    }
    
    public void VisitorKeyEntered ( string activationKey )
    {
        // The key is stored in upper case, while the visitor form receives it exactly as entered.
        PreferencesHelper.StoreStringInPrefs( "talrelia_stored_activation_key", activationKey.ToUpper() ) ;
        BaseAskDialog visitorFormDialog = VisitorFormDialog.NewInstance( this, activationKey ) ;
        ShowDialog( visitorFormDialog ) ;
    }
    
    public void GamesListRetrieved ( List<DownloadedGameInfo> gamesList, TournamentPlayer player, string password, DateTime? gamesDayDateTime = null )
    {
        // The login is stored before the list is shown, for the same player and password the list
        // was fetched with.
        PlayerPasswordDialog.TryStorePlayerLogin( player, password ) ;
        var gamesListDialog = OnlineGamesListDialog.NewInstance( gamesList, player, password, gamesDayDateTime ) ;
        ShowDialog( gamesListDialog ) ;
    }

    public override void AppOnlineVersionRetrieved ( OnlineVersionInfo versionInfo, bool canDisplayNoNewVersionDialog )
    {
        base.AppOnlineVersionRetrieved( versionInfo, canDisplayNoNewVersionDialog ) ;
        // Runs after the base handling, so the new-version button reflects the version just
        // retrieved.
        UpdateNewVersionButton();
    }

    /// <summary>
    /// Logs the identified account out (a licence key now identifies the player, or the player
    /// asked for it).
    /// </summary>
    public virtual void DisconnectFromAccount ()
    {
        // Delegates to the manual logout with forceDisconnection false.
        DisconnectManuallyFromAccount( false ) ;
    }

    protected void DisconnectManuallyFromAccount ( bool forceDisconnection )
    {
        // Passes the account identifier, which is null when there is no account info, and whether
        // a licensed player is identified.
        AccountServerTask.RunLogOutTask( Connector.AccountInfo?.Identifier, !Connector.IsNotLicencieIdentified, forceDisconnection ) ;
    }

    public virtual void KeyActivatedSuccessfully ( bool isVisitorKey )
    {
        UpdateButtons() ;
    }

    // RIGHT PANEL ////

    protected virtual CustomImageButton SettingsButton => null ;
    /// <summary>
    /// Both right-panel hooks default to null, for pages without these views.
    /// </summary>
    protected virtual CustomStackLayout BottomBar => null ;
    /// <summary>
    /// Reports false when the panel grid is null.
    /// </summary>
    public override bool IsRightPanelDisplayed => RightMenuPanelOverallGrid?.IsVisible ?? false ;

    /// <summary>
    /// Shows the right panel over the darkened menu.
    /// </summary>
    protected void ClickOnSettingsButton ()
    {
        // The panel and the dimming view are shown together, and CloseRightMenuPanel hides both.
        RightMenuPanelOverallGrid.IsVisible = true ;
        MenuBackgroundOpacityView.IsVisible = true ;
    }

    protected void ClickOutsideMenu ( object sender, EventArgs e )
    {
        CloseRightMenuPanel() ;
    }

    public override void CloseRightMenuPanel ()
    {
        // Does nothing when the grid is null, so pages without a right panel can still call it.
        if ( RightMenuPanelOverallGrid != null )
        {
            RightMenuPanelOverallGrid.IsVisible = false ;
            MenuBackgroundOpacityView.IsVisible = false ;
        }
    }

    protected override void InitMenusLayout ()
    {
        base.InitMenusLayout() ;
        // The right panel always starts closed after the base menu layout is built.
        CloseRightMenuPanel() ;
    }

    private void TryDisplayServerConfigurationDialog ()
    {
        ShowDialog( HandleServerDialog.NewInstance() );
    }

    protected virtual void IdentifyPlayer ( IdentificationType identificationType, bool trySkipPasswordStep = false )
    {
        // The players list is shown with true here; AuthenticationCanceled shows it with false and
        // no skip.
        DatabaseTool.ShowLicenciesPlayersList( this, this, true, identificationType, trySkipPasswordStep ) ;
    }

    private void AuthenticationCanceled ( IdentificationType identificationType )
    {
        DatabaseTool.ShowLicenciesPlayersList( this, this, false, identificationType, false ) ;
    }

    private void TryAskSubscribeAsTesterDialog ()
    {
        string licenseNumber = SecurityTool.CurrentPlayerLicenseNumber ;
        // Needs a non-blank licence number, plus either a test device or more than 30 launches. A
        // count of 30 does not ask, and 31 does.
        if ( !string.IsNullOrWhiteSpace( licenseNumber ) )
        {
            if ( TestTool.IsTestDevice() || PlatformDependant.LaunchesNumber > 30 )
            {
                AskSubscribeAsTesterDialog( licenseNumber );
            }
        }
    }

    private void AskSubscribeAsTesterDialog ( string licenseNumber )
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance( this, "Devenir testeur\uFEFF(se)", "Afin de vérifier que les nouvelles versions de " + PlatformDependant.AppName + " sur " + BasePage.PlatformDependant.OsTypeStr + " fonctionnent bien avant leur publication, //nous cherchons des licencié(e)s pour les tester// au préalable.\n\n" +
                                                           "Le test consiste simplement à //jouer comme vous en avez l'habitude//, sur ces versions bêta.\n\n" +
                                                           "Si vous acceptez, nous vous contacterons par email le moment venu.\n\n" +
                                                           "Merci !", "ask_subscribe_as_tester_dialog", true );
        // Declining and accepting both call SubscribeAsTester, so the player's answer is sent
        // either way.
        dialog.SetButton( BaseAskDialog.ButtonType.NEGATIVE, "Décliner", () =>
        {
            SubscribeAsTester( licenseNumber, false );
        }, false );
        dialog.SetButton( BaseAskDialog.ButtonType.POSITIVE, "Accepter", () =>
        {
            SubscribeAsTester( licenseNumber, true );
        }, false );
        ShowDialog( dialog );
    }

    private void SubscribeAsTester ( string licenseNumber, bool setAsTester )
    {
        new SubscribeAsTesterTask( this, licenseNumber, setAsTester ).DoInBackgroundAsync( this );
    }

    protected async void Admin_ManuallySetTesterStatus ()
    {
        // Both admin options must be non-blank. The request is sent with false, and the dialog
        // shows either the error text or the confirmation.
        if ( !string.IsNullOrWhiteSpace(Options.Admin_ManuallySetTesterStatusGeneratedUrl) && !string.IsNullOrWhiteSpace(Options.Admin_ManuallySetTesterStatusIdentifier) )
        {
            string errorMessage = await SubscribeAsTesterTask.Admin_ManuallySetTesterStatus( Options.Admin_ManuallySetTesterStatusGeneratedUrl, false, Options.Admin_ManuallySetTesterStatusIdentifier ) ;
            string message = errorMessage != null ? "Problème lors de l'envoi de votre réponse.\n\n" + errorMessage : "Modification effectuée." ;
            DisplayOkDialog( message, "admin_set_tester_status_result_dialog" ) ;
        }
        else
        {
            DisplayOkDialog( "Admin_ManuallySetTesterStatus appelé avec des informations incorrectes.", "admin_set_tester_status_dialog" ) ;
        }
    }

    /// <summary>
    /// Starts the server on the given port, refreshes the server button and confirms with a toast.
    /// </summary>
    public void CreateServer ( int port )
    {
        BasePage.Connector.InitServer( port );
        UpdateServerButton();
        ShowToast( "Le serveur a bien été créé", false, false ) ;
    }

    public void UpdateServerButton ()
    {
        string newServerButtonText = BasePage.IsServerConnected ? "Gérer le serveur" : "Créer un serveur" ;
        ( ( MainMenuButton ) ServerButton.Children[ 0 ] ).UpdateText( newServerButtonText );
        // Enabled while the server is null or online, or while the client is null or connected.
        ServerButton.IsEnabled = BasePage.Connector.IsServerNullOrOnline || BasePage.Connector.IsClientNullOrConnected;
    }

    protected void ClickOnServerButton ()
    {
        // A client connection without a server blocks creating one, and a toast explains why.
        if ( Connector.IsServerNull && Connector.IsConnectedAsClient )
        {
            ShowToast( "Vous ne pouvez pas créer de serveur si vous êtes déjà connecté à un serveur", false, false ) ;
            return ;
        }

        if ( Connector.IsServerNull )
        {
            BasePage.DestroyServer() ;
        }

        TryDisplayServerConfigurationDialog() ;
    }

    protected virtual void ClickOnClientButton ()
    {
        // An existing client is disconnected and the server button refreshed before identification
        // restarts with the online type.
        if ( !Connector.IsClientNull )
        {
            Logger.Log( "Client should be null" ) ;
            BasePage.DisconnectFromServer();
            UpdateServerButton();
        }
        IdentifyPlayer( OnlineIdentificationType ) ;
    }

    /// <summary>
    /// Connects the client of the mode to the server of the connector; returns an error message, or
    /// null once connected.
    /// </summary>
    public string TryConnectToServer ( string playerId )
    {
        // Returns null when InitClient succeeds; otherwise it returns a fixed error message.
        return Connector.InitClient( Connector.IpAddress, Connector.Port, playerId ) ? null : "La connexion au serveur a échoué." ;
    }

    /// <summary>
    /// Logs the account in, then connects to the game server, as for a licensed player.
    /// </summary>
    protected void TryLogInToGameServer ( PlayerPasswordDialog dialog, string identifier, string password )
    {
        // The identifier is wrapped as the licence number of a new TournamentPlayer so the usual
        // login task can be reused.
        new ServerLoginTask( dialog, new TournamentPlayer { LicenseNumber = identifier }, password, OnlineIdentificationType ).DoInBackgroundAsync() ;
    }

    /// <summary>
    /// Connects to the game server with the stored account, without asking anything.
    /// </summary>
    protected void TryConnectDirectlyToServer ( bool showErrorDialog )
    {
        string errorMessage = TryConnectToServer( Connector.AccountInfo?.Identifier ) ;
        // The error dialog appears only when the caller asks for it; otherwise a failure passes
        // silently.
        if ( errorMessage != null && showErrorDialog )
        {
            ShowDialog( BaseOkDialog.NewInstance( this, errorMessage, "connect_to_server_error_dialog" ) ) ;
        }
    }

    private void TryDismissConnectToServerProgressDialog ()
    {
        // When no dialog with that ID is open, the null-conditional call does nothing.
        FindDialogById( ConnectToServerProgressDialog.DIALOG_ID )?.Dismiss() ;
    }

    public override void ConnectionToServerOkUiUpdate ()
    {
        base.ConnectionToServerOkUiUpdate();
        TryDismissConnectToServerProgressDialog();
        // After a successful connection the progress dialog is closed and the server button
        // refreshed.
        UpdateServerButton();
    }

    /// <summary>
    /// The server refused the player (its whitelist, the licence already connected, the player not
    /// retrieved, another version): the wait for the connection ends with the refusal's message.
    /// </summary>
    public override void NotWhitelistedPlayerUiUpdate ( string errorMessage )
    {
        TryDismissConnectToServerProgressDialog();
        ShowDialog( BaseOkDialog.NewInstance( this, errorMessage, "connect_to_server_error_dialog" ) ) ;
    }

    /// <summary>
    /// Each refusal variant below builds its own message and goes through
    /// NotWhitelistedPlayerUiUpdate, so the progress dialog is always closed first.
    /// </summary>
    public override void AlreadyConnectedPlayerUiUpdate ( string playerId ) =>
        NotWhitelistedPlayerUiUpdate( "Le joueur " + playerId + " est déjà connecté au serveur." ) ;

    public override void PlayerConnectionKoUiUpdate ( string playerId ) =>
        NotWhitelistedPlayerUiUpdate( "Le serveur n'a pas pu retrouver le joueur " + playerId + "." ) ;

    public override void WrongBattleVersionUiUpdate ( string clientVersion, string serverVersion ) =>
        NotWhitelistedPlayerUiUpdate( "La version de l'application (" + clientVersion + ") n'est pas celle du serveur (" + serverVersion + ")." ) ;

    public override void ServerErrorWhileListeningIncomingConnections ()
    {
        base.ServerErrorWhileListeningIncomingConnections();
        // After a listening error the server button is refreshed, which may disable it depending
        // on the connector state.
        UpdateServerButton();
    }

    public static bool IsConnectorDebug => BasePage.Connector.IsDebug;

    /// <summary>
    /// Where a non-licensed player's subscription stands.
    /// </summary>
    public enum SubscriptionState { NONE, Subscribed }

    protected CustomStackLayout RetrieveMatchButton { get ; set ; }
    /// <summary>
    /// Must hold a row whose first child is a MainMenuButton for UpdateServerButton to work.
    /// </summary>
    protected CustomStackLayout ServerButton { get ; set ; }
    protected CustomStackLayout ConnectionButton { get ; set ; }
}

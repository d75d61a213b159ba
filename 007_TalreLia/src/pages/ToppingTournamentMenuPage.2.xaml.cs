/*
 * Menu page for the topping tournament mode, built around the shared
 * ToppingTournamentProofListener singleton that holds the current player, token, countdown and the
 * confirmed and authenticated flags. On navigation it selects the last stored player, reports
 * missing configuration files and opens a training game storage. When a page loads, it either
 * redirects to the closed-menu or proof page or builds the tournament info label. Every redirect
 * stores the current tournament's internal id through LocalStorageManager before navigating.
 * Quitting clears the listener state.
 */
using TalreLia.ToppingTournament;
using TalreLia.save;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.value;
using TalreLia.word;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ToppingTournamentMenuPage : BaseMenuPage
{
    public ToppingTournamentMenuPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// UpdateConfigFileText appends to this label's Text rather than replacing it.
    /// </summary>
    private CustomSpannableLabel InfoLabel { get; set; } = null!;

    private CustomStackLayout ChangeInfoLayout { get; set; } = null!;

    /// <summary>
    /// Loading a game needs no action on this menu, so the override is empty.
    /// </summary>
    public override void GameLoaded(IGameStorage gameStorage, TrainingMode mode)
    {
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        SwitchToLandscapeMode();

        // The stored tournament duration is reset to zero each time the page appears.
        new LocalStorageManager().SaveTournamentDuration(0);
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        MainLayout.SetDevicesLayoutSettings(true, 10);
        // InitPlayer must run first, because the visibility check and PageLoadedAction both read
        // the CurrentTournamentPlayer it sets.
        InitPlayer();
        // Default file names are added before UpdateConfigFileText, so its checks see the filled
        // entries.
        ConfigManager.Instance.ItemsToFileNames!.AddMissingDefaultFileNames();
        UpdateConfigFileText();
        if (ToppingTournamentProofListener.Instance.CurrentTournamentPlayer != null)
            UpdateChangeInfoLayoutVisibility();
        const TrainingMode mode = TrainingMode.ToppingTournament;
        // The storage is named with the "ToppingTournament_" prefix, and its completion callback
        // ignores its result.
        GameStorageManager.Instance.NewTrainingGameStorage(mode, $"{mode}_", _ => { });
    }

    protected override void PageLoadedAction(BasePage page, BasePage loadedPage)
    {
        // The checks run in a fixed priority. An ended tournament wins over an unconfirmed player,
        // and both win over a return from PublishResultsPage.
        if (GameStorageManager.Instance.IsTournamentEnded())
        {
            // The id is stored before navigating so the next page can read which tournament was
            // active.
            StoreCurrentTournamentInternalId(page.CurrentTournament.InternalId);
            Device.BeginInvokeOnMainThread(() =>
            {
                Shell.Current.GoToAsync($"{nameof(ToppingTournamentClosedMenuPage)}");
            });
            return;
        }
        // A player that exists but is not confirmed (InitPlayer always leaves Confirmed false) is
        // sent to the proof page.
        if (ToppingTournamentProofListener.Instance.CurrentTournamentPlayer != null &&
            ToppingTournamentProofListener.Instance.Confirmed == false)
        {
            StoreCurrentTournamentInternalId(page.CurrentTournament.InternalId);
            Device.BeginInvokeOnMainThread(() =>
            {
                Shell.Current.GoToAsync($"{nameof(ToppingProofPage)}");
            });
            return;
        }

        if (loadedPage is PublishResultsPage)
        {
            StoreCurrentTournamentInternalId(page.CurrentTournament.InternalId);
            Device.BeginInvokeOnMainThread(() =>
            {
                Shell.Current.GoToAsync($"{nameof(ToppingTournamentClosedMenuPage)}");
            });
            return;
        }

        // The flag is passed once and then cleared, so later loads pass false.
        Init(LoadConfigurationBeforePage);
        LoadConfigurationBeforePage = false;
    }

    /// <summary>
    /// Requires a current player and throws ApplicationException without one. It rebuilds the
    /// page's tournament from that player and formats the info label from the player's level,
    /// division and the current language.
    /// </summary>
    public sealed override void Init(bool isFirstInit)
    {
        SwitchToLandscapeMode();
        TournamentPlayer? player = ToppingTournamentProofListener.Instance.CurrentTournamentPlayer;
        if (player == null)
            throw new ApplicationException("Current tournament player null.");
        GetCurrentPage().CurrentTournament = player.ToppingTournament(null);
        LocalLanguageManager localLanguageManager = LocalLanguageManager.Instance;
        TournamentInfoLabel.FormattedText = GetCurrentPage().CurrentTournament
            .ToFormattedString(player.Level, player.Division, localLanguageManager.CurrentLanguage);
    }

    /// <summary>
    /// Resets the listener for a fresh session: countdown -1 and both flags false. The player is
    /// the first one whose user name equals the stored last player name, or null when none matches
    /// or Players is null.
    /// </summary>
    private void InitPlayer()
    {
        ToppingTournamentProofListener proofListener = ToppingTournamentProofListener.Instance;
        string lastPlayer = new LocalStorageManager().ReadLastPlayer();
        proofListener.CountDown = -1;
        proofListener.CurrentTournamentPlayer = ToppingTournamentManager.Instance.Players?.FirstOrDefault(x => x.ToppingUser?.UserName == lastPlayer);
        proofListener.Confirmed = false;
        proofListener.Authenticated = false;
    }

    /// <summary>
    /// Each missing or default file adds one message line, and every line except the last gets a
    /// trailing newline.
    /// </summary>
    private void UpdateConfigFileText()
    {
        if (ConfigManager.Instance.ItemsToFileNames!.PositionsFileName.IsDefaultOrMissing())
        {
            InfoLabel.Text += GetCurrentPage().NoFilePositionsMessage +
                              Environment.NewLine;
        }

        if (ConfigManager.Instance.ItemsToFileNames!.DimensionsFileName.IsDefaultOrMissing())
        {
            InfoLabel.Text += GetCurrentPage().NoFileDimensionsMessage +
                              Environment.NewLine;
        }

        if (ConfigManager.Instance.ItemsToFileNames!.CharactersFileName.IsDefaultOrMissing())
        {
            InfoLabel.Text += GetCurrentPage().NoFileCharactersMessage +
                              Environment.NewLine;
        }

        if (ConfigManager.Instance.ItemsToFileNames!.BackgroundsFileName.IsDefaultOrMissing())
        {
            InfoLabel.Text += GetCurrentPage().NoFileDimensionsMessage;
        }
    }

    /// <summary>
    /// Replaces ChangeInfoLayout with a new, empty horizontal stack that fills its width and is
    /// centred vertically.
    /// </summary>
    private void InitChangeInfoLayout()
    {
        ChangeInfoLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center
        };
    }

    private void InitButtons()
    {
        const double buttonmargin = 0;
        const double bottomButtonHeight = 0;
        const double checkButtonVertMargin = 40;
        // Button height scales the standard input height by the layout's height proportion. For
        // example, a height of 60 gives a top constraint of 0 - 60 = -60.
        double buttonHeight = CommonValues.StandardInputHeight * MainLayout.GetHeightProportion();
        RelativeLayout.SetTopConstraint(ButtonsLayout,
            Constraint.RelativeToParent(_ => bottomButtonHeight - buttonHeight));
        CheckWordButton.SetAbsoluteLayoutParams(buttonmargin,
            checkButtonVertMargin, 20, 0, true);
    }

    /// <summary>
    /// Does nothing when the tournament has no backgrounds. Otherwise it empties the change-info
    /// layout and paints the select-background label text and four frame borders in the page's
    /// background colour.
    /// </summary>
    private void UpdateChangeInfoLayoutVisibility()
    {
        TournamentPlayer? player = ToppingTournamentProofListener.Instance.CurrentTournamentPlayer;
        if (player == null)
            throw new ApplicationException("Current tournament player null.");
        Tournament tournament = player.ToppingTournament(null);
        int nbBackgrounds = tournament.Params!.NbBackgrounds;
        // With zero backgrounds the layout and colours are left untouched.
        if (nbBackgrounds == 0)
            return;
        Color windowBackgroundColor = GetCurrentPage().BackgroundColor;
        ChangeInfoLayout.Children.Clear();
        GetCurrentPage().SelectBackgroundLabel.TextColor = windowBackgroundColor;
        GetCurrentPage().GlobalOptionsFrame.BorderColor = windowBackgroundColor;
        GetCurrentPage().SquaresBoardFrame.BorderColor = windowBackgroundColor;
        GetCurrentPage().WordsListFrame.BorderColor = windowBackgroundColor;
        GetCurrentPage().BackgroundImageFrame.BorderColor = windowBackgroundColor;
    }

    /// <summary>
    /// OpenDatabase returns the chosen path. An empty string means nothing was chosen, and no CSV
    /// is written.
    /// </summary>
    private static void ExportGameResultsButton_OnClicked(object? sender, EventArgs e)
    {
        string selectedFileAbsolutePath = (App.Current as App)!.OpenDatabase();
        if (selectedFileAbsolutePath.Length > 0)
            GameStorageManager.Instance.ToCsvFile(selectedFileAbsolutePath);
    }

    private void PlayButton_OnClicked(object? sender, EventArgs e)
    {
        // The id is stored first. The storage is then created on the main thread just before
        // navigating to TournamentPage, using the player's level, the tournament params and the
        // user name.
        StoreCurrentTournamentInternalId(CurrentTournament.InternalId);
        TournamentPlayer? player = ToppingTournamentProofListener.Instance.CurrentTournamentPlayer;
        Device.BeginInvokeOnMainThread(() =>
        {
            GameStorageManager.Instance.NewTournamentGameStorage(player.Level,
                GetCurrentPage().CurrentTournament.Params!, player.ToppingUser?.UserName, false);
            Shell.Current.GoToAsync($"{nameof(TournamentPage)}");
        });
    }

    private void ResultsButton_OnClicked(object? sender, EventArgs e)
    {
        ShowPlayBeforeSeeResultsDialog(GetCurrentPage(),
            GameStorageManager.Instance.IsTournamentStarted(), GameStorageManager.Instance.IsTournamentEnded());
    }

    /// <summary>
    /// Results open only when the tournament is both started and ended. Started but not ended, for
    /// example, still shows the play-first dialog.
    /// </summary>
    public static void ShowPlayBeforeSeeResultsDialog(BasePage page, bool gameStarted, bool gameEnded)
    {
        if (gameStarted == false || gameEnded == false)
        {
            PlayBeforeSeeResultsDialog.ShowPlayBeforeSeeResultsDialog(page);
            return;
        }

        StoreCurrentTournamentInternalId(page.CurrentTournament.InternalId);
        
        Device.BeginInvokeOnMainThread(() =>
        {
            Shell.Current.GoToAsync($"{nameof(ToppingTournamentClosedMenuPage)}");
        });
    }

    private static void StoreCurrentTournamentInternalId(string tournamentInternalId)
        => new LocalStorageManager().StoreCurrentTournamentInternalId(tournamentInternalId);

    /// <summary>
    /// The language is saved only when quitting is forced or the quit menu was clicked.
    /// DoBeforeFinish runs in every case, with its default closeApp of false.
    /// </summary>
    protected override void TryToQuit(bool forceCloseApp = false)
    {
        bool quit = forceCloseApp || QuitTournamentMenuClicked;
        if (quit == true)
            new LocalStorageManager().SaveCurrentLanguage(CurrentLang);
        DoBeforeFinish();
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        // Empty tournament games are cleaned before the listener is cleared. The countdown here
        // becomes 0, unlike the -1 that InitPlayer sets.
        GameStorageManager.Instance.CleanEmptyTournamentGames();
        ToppingTournamentProofListener.Instance.CurrentTournamentPlayer = null;
        ToppingTournamentProofListener.Instance.CountDown = 0;
        ToppingTournamentProofListener.Instance.Confirmed = false;
        ToppingTournamentProofListener.Instance.Authenticated = false;
        ToppingTournamentProofListener.Instance.Token = null;
    }

    /// <summary>
    /// Records the authenticated player and its token in the listener. Then, on the main thread, it
    /// reloads the menu labels, re-initialises the page, opens a new training storage and navigates
    /// back to this page.
    /// </summary>
    private void AuthenticationSuccessed(TournamentPlayer player)
    {
        ToppingTournamentProofListener.Instance.CurrentTournamentPlayer = player;
        ToppingTournamentProofListener.Instance.Token = player.ToppingUser?.Token;
        ToppingTournamentProofListener.Instance.Authenticated = true;
        Device.BeginInvokeOnMainThread(() =>
        {
            InitLabels(ResourceTextExtension.LoadLanguageResourcesStr("ToppingTournamentMenu"));
            Init(LoadConfigurationBeforePage);
            LoadConfigurationBeforePage = false;
            GameStorageManager.Instance.NewTrainingGameStorage(TrainingMode.ToppingTournament,
                $"{TrainingMode.ToppingTournament}_", _ => { });
            Shell.Current.GoToAsync($"{nameof(ToppingTournamentMenuPage)}");
        });
    }

    private void DivisionChosen(int divisionNumber)
    {
        TournamentPlayer? player = ToppingTournamentProofListener.Instance.CurrentTournamentPlayer;

        if (player == null)
            throw new ApplicationException("Current tournament player null.");
        // The cast to byte keeps only the low eight bits, so 256 would become 0.
        player.Division = (byte)divisionNumber;
        // The same reload sequence as after authentication runs, so the info label reflects the
        // new division.
        Device.BeginInvokeOnMainThread(() =>
        {
            InitLabels(ResourceTextExtension.LoadLanguageResourcesStr("ToppingTournamentMenu"));
            Init(LoadConfigurationBeforePage);
            LoadConfigurationBeforePage = false;
            GameStorageManager.Instance.NewTrainingGameStorage(TrainingMode.ToppingTournament,
                $"{TrainingMode.ToppingTournament}_", _ => { });
            Shell.Current.GoToAsync($"{nameof(ToppingTournamentMenuPage)}");
        });
    }

    private void QuitTournamentMenuButton_OnClicked(object? sender, EventArgs e)
    {
        // Passing true forces the language to be saved before the ".." route returns one level
        // back.
        TryToQuit(true);
        Device.BeginInvokeOnMainThread(() =>
        {
            Shell.Current.GoToAsync($"..");
        });
    }
}

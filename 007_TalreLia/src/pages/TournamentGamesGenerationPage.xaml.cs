/*
 * Sets up a page for building tournament games. It keeps two editable game lists: one plain list,
 * and a week schedule with one list per day in which a main game can be followed by alternative
 * games. Each game is a TournamentGenerationGameLayout. Every add or remove renumbers its list
 * through UpdateGamesLayout or UpdateWeekGamesLayout. That renumbering then makes the
 * custom-settings state the same across the whole list, since one enabled game turns it on for
 * all. The Get properties read the entry fields each time they are called and return null or -1
 * when the text is not valid. The boolean options are shown as check box images by the Update
 * methods.
 */
using System.ComponentModel;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.ToppingTournament;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.pages;

public partial class TournamentGamesGenerationPage : BasePage
{
    /// <summary>
    /// Zero is valid, so a game can have no overtime penalty; only negative values are rejected.
    /// </summary>
    private static bool IsPenaltyTimeSecValid(int penaltyTimeSec) => penaltyTimeSec >= 0;

    public TournamentGamesGenerationPage()
    {
        InitializeComponent();
    }

    public override void Init(bool isFirstInit)
    {
        base.Init(isFirstInit);

        // The buttons and fields come first: the games layouts read them.
        InitButtons();
        // Starts the plain list with a single game numbered 1; later games copy the settings of
        // the last one.
        InitGamesLayout();
        // Fills the default week schedule before the pickers and check boxes are set.
        InitWeekGamesLayout();
        InitTimeSettingsPicker();
        InitVocLevelPicker();
        UpdateSendResultsCheckBox();
        UpdateIsPauseAuthorizedCheckBox();
        UpdateUseLastOdsCheckBoxImage();
        UpdateUseWeekLastOdsCheckBoxImage();
        // Comes last, after every option image has been set from its property.
        UpdateLayoutAfterOnlineGameCheck();
    }

    // The options of the page, each shown by its check box image.
    private bool IsOnlineGame { get; set; }
    private bool IsWeekOnlineGame { get; set; }
    private bool SendResults { get; set; }
    private bool IsPauseAuthorized { get; set; }
    private bool IsRoundSkipAuthorized { get; set; }
    private bool IsInternetConnectionRequired { get; set; }
    /// <summary>
    /// The two "last" options start checked, while every other option starts unchecked.
    /// </summary>
    private bool UseLastOds { get; set; } = true;
    private bool UseWeekLastOds { get; set; } = true;

    // Made by InitButtons.
    private ISimpleLabelButton AddGameButton { get; set; }
    private ISimpleLabelButton AddMondayGameButton { get; set; }
    private ISimpleLabelButton AddTuesdayMondayGameButton { get; set; }
    private ISimpleLabelButton AddWednesdayGameButton { get; set; }
    private ISimpleLabelButton AddThursdayGameButton { get; set; }
    private ISimpleLabelButton AddFridayGameButton { get; set; }
    private ISimpleLabelButton AddSaturdayGameButton { get; set; }
    private ISimpleLabelButton AddSundayGameButton { get; set; }
    private ISimpleLabelButton ExportFileButton { get; set; }
    private CustomBoldEntry GenerationFilesNumberEntry { get; set; }
    private CustomRegularLabel GenerationFilesFirstLabel { get; set; }
    private Grid GenerationFilesFirstLabelGrid { get; set; }
    private CustomBoldEntry GenerationFilesStartDateEntry { get; set; }
    private Grid GenerationFilesSecondLabelGrid { get; set; }
    private CustomBoldEntry GenerationFilesGameNumEntry { get; set; }

    private static string GetCheckBoxImageName(bool isChecked) => isChecked ? "checkbox_checked_background" : "checkbox_unchecked_background";

    /// <summary>
    /// Results are sent only for a tournament registered on the server (a public id), never for
    /// online games.
    /// </summary>
    private void UpdateSendResultsCheckBox()
    {
        // GetPublicId is read only here, so the enabled state follows the ID entry only when this
        // method runs again.
        SendResultCheckBoxVar.IsButtonEnabled = !IsOnlineGame && !IsWeekOnlineGame && GetPublicId > 0;
        SendResultsImageVar.ImageSourceName = GetCheckBoxImageName(SendResults);
    }

    private void UpdateIsOnlineGameCheckBox() => IsOnlineGameImageVar.ImageSourceName = GetCheckBoxImageName(IsOnlineGame);
    private void UpdateIsWeekOnlineGameCheckBox() => IsWeekOnlineGameImageVar.ImageSourceName = GetCheckBoxImageName(IsWeekOnlineGame);
    private void UpdateIsPauseAuthorizedCheckBox() => IsPauseAuthorizedImageVar.ImageSourceName = GetCheckBoxImageName(IsPauseAuthorized);
    private void UpdateIsRoundSkipAuthorizedCheckBox() => IsRoundSkipAuthorizedImageVar.ImageSourceName = GetCheckBoxImageName(IsRoundSkipAuthorized);

    /// <summary>
    /// Weekly batches never require an Internet connection, so the box is disabled for them.
    /// </summary>
    private void UpdateIsInternetConnectionRequiredCheckBox()
    {
        IsInternetConnectionRequiredCheckBoxVar.IsButtonEnabled = !IsWeekOnlineGame;
        IsInternetConnectionRequiredImageVar.ImageSourceName = GetCheckBoxImageName(IsInternetConnectionRequired);
    }

    private void UpdateUseLastOdsCheckBoxImage() => UseLastOdsImageVar.ImageSourceName = GetCheckBoxImageName(UseLastOds);
    private void UpdateUseWeekLastOdsCheckBoxImage() => UseWeekLastOdsImageVar.ImageSourceName = GetCheckBoxImageName(UseWeekLastOds);

    /// <summary>
    /// The round time shows the time of the chosen mode.
    /// </summary>
    private void InitTimeSettingsPicker()
    {
        foreach (var timeSettings in BaseTimeSettings)
        {
            TimeSettingsPickerVar.Items.Add(timeSettings.PickerDisplayText);
        }
        // The handler is attached before the default index is set below, so that assignment
        // already fills the round time entry.
        TimeSettingsPickerVar.SelectedIndexChanged += (_, _) =>
        {
            // SelectedIndex is -1 when nothing is selected, which would be out of range for
            // BaseTimeSettings.
            if (TimeSettingsPickerVar.SelectedIndex >= 0)
            {
                RoundTimeEntryVar.Text = BaseTimeSettings[TimeSettingsPickerVar.SelectedIndex].RoundTime.ToString();
            }
        };
        // If the default value is not in BaseTimeSettings, IndexOf gives -1 and the handler above
        // leaves the round time entry untouched.
        TimeSettingsPickerVar.SelectedIndex = BaseTimeSettings.IndexOf(DuplicateTimeSettings.DefaultValue);
    }

    private void InitVocLevelPicker()
    {
        foreach (var vocLevel in VocLevels)
        {
            VocLevelPickerVar.Items.Add(VocLevelHelper.GetDisplayName(vocLevel));
        }
        // Selects the last level in VocLevels. With an empty list this is -1, which GetVocLevel
        // could not index.
        VocLevelPickerVar.SelectedIndex = VocLevels.Count - 1;
    }

    private void UpdateRoundTimeLayoutEnabled()
    {
        // Greys the whole round time row to 30% opacity when its entry is disabled, instead of
        // hiding it.
        RoundTimeLayoutVar.Opacity = RoundTimeEntryVar.IsEnabled ? 1 : 0.3;
    }

    /// <summary>
    /// An invalid name is turned into null, so callers test for null rather than re-validating the
    /// text.
    /// </summary>
    private string GetTournamentName => IsTournamentNameValid(TournamentNameEntryVar.Text) ? TournamentNameEntryVar.Text : null;
    /// <summary>
    /// Whatever ParseDateTime returns is passed on unchanged, including null.
    /// </summary>
    private DateTime? GetStartDateTime => ParseDateTime(StartDateEntryVar.Text);
    private DateTime? GetEndDateTime => ParseDateTime(EndDateEntryVar.Text);
    /// <summary>
    /// -1 when the text is not a positive number.
    /// </summary>
    private int GetPublicId => int.TryParse(PublicIDEntryVar.Text, out int publicId) && publicId > 0 ? publicId : -1;

    /// <summary>
    /// The three words joined as a pasted password is ("A-B-C"); null when not valid.
    /// </summary>
    private string GetOverallPassword
    {
        get
        {
            // Empty words still get their dashes (for example "A--C"), so the form check below
            // decides validity.
            string password = TournamentPasswordWord1EntryVar.Text + "-" + TournamentPasswordWord2EntryVar.Text + "-" + TournamentPasswordWord3EntryVar.Text;
            return dialogs.EnterPasswordDialog.IsOverallPasswordFormValid(password, true) ? password : null;
        }
    }

    /// <summary>
    /// Null when the round time is not a positive number of seconds.
    /// </summary>
    private DuplicateTimeSettings GetDuplicateTimeSettings => int.TryParse(RoundTimeEntryVar.Text, out int roundTime) && roundTime > 0 ? new DuplicateTimeSettings(roundTime, true) : null;

    /// <summary>
    /// -1 when the penalty is not a number or is negative.
    /// </summary>
    private int GetPenaltyTimeSec => int.TryParse(OvertimePenaltyEntryVar.Text, out int penaltyTimeSec) && IsPenaltyTimeSecValid(penaltyTimeSec) ? penaltyTimeSec : -1;

    /// <summary>
    /// Relies on the picker having a selection; InitVocLevelPicker sets the last entry.
    /// </summary>
    private VocLevel GetVocLevel => VocLevels[VocLevelPickerVar.SelectedIndex];

    /// <summary>
    /// The tournament's games, each with the page's vocabulary level, time and penalty.
    /// </summary>
    private List<OnlineGameGenerationSettings> GetGameTypeInfos(VocLevel vocLevel, DuplicateTimeSettings timeSettings, int penaltyTimeSec)
    {
        // OfType skips any child that is not a game layout. Games come out in on-screen order,
        // each sharing the vocabulary level, time settings and penalty passed in.
        return GamesLayoutVar.Children.OfType<TournamentGenerationGameLayout>()
            .Select(gameLayout => new OnlineGameGenerationSettings(gameLayout.GameSettings, gameLayout.IsJokerGame, vocLevel, timeSettings,
                gameLayout.TournamentGameMode, gameLayout.IsSynchronizedGame, gameLayout.TruncatedGameRoundsNumber, penaltyTimeSec))
            .ToList();
    }

    /// <summary>
    /// The first Monday after today.
    /// </summary>
    private static DateTime NextMonday
    {
        get
        {
            // Adding 7 before the modulo keeps the result between 0 and 6. For a Wednesday (3)
            // this is (1 - 3 + 7) % 7 = 5, and five days later is Monday.
            int daysToMonday = ((int)DayOfWeek.Monday - (int)DateTime.Today.DayOfWeek + 7) % 7;
            // When today is Monday the difference is 0, so a full week is added and today is never
            // returned.
            return DateTime.Today.AddDays(daysToMonday == 0 ? 7 : daysToMonday);
        }
    }

    /// <summary>
    /// A tournament zip is opened with its password; the password dialog tells the outcome and
    /// then runs endAction.
    /// </summary>
    private void TryUnzipTournamentFile(string filePath, Action<tools.FileTool.UnzipResult> unzipResultAction, Action endAction)
    {
        ShowDialog(dialogs.EnterPasswordDialog.NewInstance(this, filePath, endAction));
    }

    private void InitGamesLayout()
    {
        AddGameLayout(1);
    }

    private void InitWeekGamesLayout()
    {
        // Days 1 to 5 each get eight main games. Game 4 varies the settings or the joker flag,
        // game 5 is blitz, game 6 changes the vocabulary level, game 7 is truncated and game 8 is
        // in DUPLICATE mode.
        AddWeekGameLayout(dayNum: 1, gameNum: 1);
        AddWeekGameLayout(dayNum: 1, gameNum: 2);
        AddWeekGameLayout(dayNum: 1, gameNum: 3);
        AddWeekGameLayout(dayNum: 1, gameNum: 4, isJokerGame: true);
        AddWeekGameLayout(dayNum: 1, gameNum: 5, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz));
        AddWeekGameLayout(dayNum: 1, gameNum: 6, vocLevel: VocLevel.CHILD);
        AddWeekGameLayout(dayNum: 1, gameNum: 7, truncatedGameRoundsNumber: true);
        AddWeekGameLayout(dayNum: 1, gameNum: 8, tournamentGameMode: TournamentGameMode.DUPLICATE);

        AddWeekGameLayout(dayNum: 2, gameNum: 1);
        AddWeekGameLayout(dayNum: 2, gameNum: 2);
        AddWeekGameLayout(dayNum: 2, gameNum: 3);
        AddWeekGameLayout(dayNum: 2, gameNum: 4, gameSettings: Get7On8GameSettings());
        AddWeekGameLayout(dayNum: 2, gameNum: 5, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz));
        AddWeekGameLayout(dayNum: 2, gameNum: 6, vocLevel: VocLevel.TEENAGER);
        AddWeekGameLayout(dayNum: 2, gameNum: 7, truncatedGameRoundsNumber: true);
        AddWeekGameLayout(dayNum: 2, gameNum: 8, tournamentGameMode: TournamentGameMode.DUPLICATE);

        // Wednesday's first three games use the HalfFast time mode instead of the default.
        AddWeekGameLayout(dayNum: 3, gameNum: 1, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.HalfFast));
        AddWeekGameLayout(dayNum: 3, gameNum: 2, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.HalfFast));
        AddWeekGameLayout(dayNum: 3, gameNum: 3, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.HalfFast));

        AddWeekGameLayout(dayNum: 3, gameNum: 4, isJokerGame: true, gameSettings: Get7On8GameSettings());
        AddWeekGameLayout(dayNum: 3, gameNum: 5, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz));
        AddWeekGameLayout(dayNum: 3, gameNum: 6, vocLevel: VocLevel.CHILD);
        AddWeekGameLayout(dayNum: 3, gameNum: 7, truncatedGameRoundsNumber: true);
        AddWeekGameLayout(dayNum: 3, gameNum: 8, tournamentGameMode: TournamentGameMode.DUPLICATE);

        AddWeekGameLayout(dayNum: 4, gameNum: 1);
        AddWeekGameLayout(dayNum: 4, gameNum: 2);
        AddWeekGameLayout(dayNum: 4, gameNum: 3);
        AddWeekGameLayout(dayNum: 4, gameNum: 4, gameSettings: Get7And8GameSettings());
        AddWeekGameLayout(dayNum: 4, gameNum: 5, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz));
        AddWeekGameLayout(dayNum: 4, gameNum: 6, vocLevel: VocLevel.TEENAGER);
        AddWeekGameLayout(dayNum: 4, gameNum: 7, truncatedGameRoundsNumber: true);
        AddWeekGameLayout(dayNum: 4, gameNum: 8, tournamentGameMode: TournamentGameMode.DUPLICATE);

        AddWeekGameLayout(dayNum: 5, gameNum: 1);
        AddWeekGameLayout(dayNum: 5, gameNum: 2);
        AddWeekGameLayout(dayNum: 5, gameNum: 3);
        AddWeekGameLayout(dayNum: 5, gameNum: 4, isJokerGame: true, gameSettings: Get7And8GameSettings());
        AddWeekGameLayout(dayNum: 5, gameNum: 5, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz));
        AddWeekGameLayout(dayNum: 5, gameNum: 6, vocLevel: VocLevel.CHILD);
        AddWeekGameLayout(dayNum: 5, gameNum: 7, truncatedGameRoundsNumber: true);
        AddWeekGameLayout(dayNum: 5, gameNum: 8, tournamentGameMode: TournamentGameMode.DUPLICATE);

        // Saturday has twelve layouts: eight main games, with two alternatives after game 3 and
        // two after game 4. Sunday gets no games.
        AddWeekGameLayout(dayNum: 6, gameNum: 1, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.HalfFast));
        AddWeekGameLayout(dayNum: 6, gameNum: 2, isJokerGame: true);
        AddWeekGameLayout(dayNum: 6, gameNum: 3, gameSettings: Get7On8GameSettings());
        // mainGameIndex 2 is game 3's position at this moment, because games 1 and 2 occupy
        // indices 0 and 1.
        AddAlternativeGameLayout(dayNum: 6, gameNum: 3, mainGameIndex: 2, isJokerGame: true, gameSettings: Get7On8GameSettings());
        AddAlternativeGameLayout(dayNum: 6, gameNum: 3, mainGameIndex: 2, gameSettings: Get7On8GameSettings());
        AddWeekGameLayout(dayNum: 6, gameNum: 4, gameSettings: Get7And8GameSettings());
        // Game 4 sits at index 5, after game 3 (index 2) and its two alternatives (indices 3 and
        // 4).
        AddAlternativeGameLayout(dayNum: 6, gameNum: 4, mainGameIndex: 5, gameSettings: Get7And8GameSettings());
        AddAlternativeGameLayout(dayNum: 6, gameNum: 4, mainGameIndex: 5, isJokerGame: true, gameSettings: Get7And8GameSettings());

        AddWeekGameLayout(dayNum: 6, gameNum: 5, timeSettings: DuplicateTimeSettings.ConvertFromTimeMode(BaseTimeMode.Blitz));
        AddWeekGameLayout(dayNum: 6, gameNum: 6, vocLevel: VocLevel.TEENAGER);
        AddWeekGameLayout(dayNum: 6, gameNum: 7, truncatedGameRoundsNumber: true);
        AddWeekGameLayout(dayNum: 6, gameNum: 8, tournamentGameMode: TournamentGameMode.DUPLICATE);
    }

    /// <summary>
    /// Draws 8 letters but allows at most 7 to be played, while Get7And8GameSettings allows all 8.
    /// </summary>
    private static GameSettings Get7On8GameSettings() => new GameSettings(pulledLettersNumber: 8, maxPlayedLettersNumber: 7, ScrabbleBonusValues.DefaultAllBonusValue);
    private static GameSettings Get7And8GameSettings() => new GameSettings(pulledLettersNumber: 8, maxPlayedLettersNumber: 8, ScrabbleBonusValues.DefaultAllBonusValue);

    private void AddGameLayout(int gameNum)
    {
        // The cast assumes every child of GamesLayoutVar is a game layout. An empty list gives
        // null, so the defaults below apply.
        TournamentGenerationGameLayout? lastChildLayout = GamesLayoutVar.Children.Any() ? (TournamentGenerationGameLayout)GamesLayoutVar.Children.Last() : null;
        // A new game copies time, rules, joker flag, level, mode, sync and truncation from the
        // last game, and every copy change goes through UpdateAllGameSettingsLayouts.
        TournamentGenerationGameLayout gameLayout = new TournamentGenerationGameLayout(
            gameNum: gameNum,
            timeSettings: lastChildLayout?.TimeSettings ?? DuplicateTimeSettings.DefaultValue,
            gameSettings: lastChildLayout?.GameSettings ?? GameSettings.DefaultValue,
            isJokerGame: lastChildLayout?.IsJokerGame ?? false,
            vocLevel: lastChildLayout?.VocLevel ?? VocLevel.ADULT,
            tournamentGameMode: lastChildLayout?.TournamentGameMode ?? TournamentGameMode.TOPPING,
            isSynchronizedGame: lastChildLayout?.IsSynchronizedGame ?? false,
            isGameTruncated: lastChildLayout?.IsGameTruncated ?? false,
            gameModePickerUpdatedAction: UpdateAllGameSettingsLayouts);


        GamesLayoutVar.Children.Add(gameLayout);

        // Renumbers every game, including the new one, before its remove handler is attached.
        UpdateGamesLayout();

        // GameLayoutIndex is read when the remove button fires, so it follows any renumbering done
        // after this point.
        gameLayout.RemoveGameAction += () => RemoveGameLayout(gameLayout.GameLayoutIndex);

        // DelayTool runs ScrollToBot later on the UI thread instead of scrolling immediately.
        DelayTool.DelayUiThreadAction(100, ScrollToBot);
    }

    private void AddWeekGameLayout(
        int dayNum,
        int gameNum,
        DuplicateTimeSettings? timeSettings = null,
        GameSettings? gameSettings = null,
        bool isJokerGame = false,
        VocLevel vocLevel = VocLevel.ADULT,
        TournamentGameMode tournamentGameMode = TournamentGameMode.TOPPING,
        bool isSynchronizedGame = false,
        bool truncatedGameRoundsNumber = false)
    {
        // Unlike AddGameLayout, nothing is copied from the previous game; unset arguments take the
        // defaults. The first trailing flag is false here and true in AddAlternativeGameLayout.
        TournamentGenerationGameLayout gameLayout = new TournamentGenerationGameLayout(
            gameNum: gameNum,
            timeSettings: timeSettings ?? DuplicateTimeSettings.DefaultValue,
            gameSettings: gameSettings ?? GameSettings.DefaultValue,
            isJokerGame: isJokerGame,
            vocLevel: vocLevel,
            tournamentGameMode: tournamentGameMode,
            isSynchronizedGame: isSynchronizedGame,
            isGameTruncated: truncatedGameRoundsNumber,
            gameModePickerUpdatedAction: UpdateAllWeekGameSettingsLayouts,
            false,
            true,
            true);

        // Appended at the end of the day, so this method is only for main games; alternatives are
        // inserted by position.
        GetWeekDayLayoutFromDay(dayNum).Children.Add(gameLayout);

        UpdateWeekGamesLayout();

        // dayNum is captured, while the index and number are read when the action fires. This
        // keeps the action correct after games around it move.
        gameLayout.RemoveGameAction += () => RemoveWeekGameLayout(dayNum, gameLayout.GameLayoutIndex);
        // The new alternative gets this game's current number and is inserted after it and its
        // existing alternatives.
        gameLayout.AddAlternativeGameAction += () => AddAlternativeGameLayout(dayNum, gameLayout.GameNum, gameLayout.GameLayoutIndex);
    }

  

    private CustomStackLayout GetWeekDayLayoutFromDay(int dayNum)
    {

        // Days are numbered 1 (Monday) to 7 (Sunday). Any other value hits the assertion and
        // returns null, so callers only loop from 1 to 7.
        switch (dayNum)
        {
            case 1:
                return MondayWeekOnlineGamesLayoutVar;
            case 2:
                return TuesdayWeekOnlineGamesLayoutVar;
            case 3:
                return WednesdayWeekOnlineGamesLayoutVar;
            case 4:
                return ThursdayWeekOnlineGamesLayoutVar;
            case 5:
                return FridayWeekOnlineGamesLayoutVar;
            case 6:
                return SaturdayWeekOnlineGamesLayoutVar;
            case 7:
                return SundayWeekOnlineGamesLayoutVar;
            default:
                AssertTool.ShouldNotBeCalled();
                return null;
        }
    }


    private void UpdateAllGameSettingsLayouts()
    {
        // If any one game has custom game settings enabled, every game in the list is updated with
        // true; otherwise all get false.
        bool shouldEnableGameSettings = false;
        foreach (View childView in GamesLayoutVar.Children)
        {
            TournamentGenerationGameLayout childLayout = (TournamentGenerationGameLayout)childView;
            if (childLayout.IsCustomGameSettingsEnabled)
            {
                shouldEnableGameSettings = true;
                break;
            }
        }

        foreach (View childView in GamesLayoutVar.Children)
        {
            TournamentGenerationGameLayout childLayout = (TournamentGenerationGameLayout)childView;
            childLayout.UpdateCustomGameSettingsLayout(shouldEnableGameSettings);
        }
    }

    private void UpdateAllWeekGameSettingsLayouts()
    {
        bool shouldEnableGameSettings = false;
        // The break below leaves only the current day's loop. Later days are still scanned, which
        // does not change a flag that is already true.
        for (int dayNum = 1; dayNum < 8; dayNum++)
        {
            foreach (View childView in GetWeekDayLayoutFromDay(dayNum).Children)
            {
                TournamentGenerationGameLayout childLayout = (TournamentGenerationGameLayout)childView;
                if (childLayout.IsCustomGameSettingsEnabled)
                {
                    shouldEnableGameSettings = true;
                    break;
                }
            }
        }

        // The result is applied to every game of every day, so the week shares one custom-settings
        // state, separate from the plain list.
        for (int dayNum = 1; dayNum < 8; dayNum++)
        {
            foreach (View childView in GetWeekDayLayoutFromDay(dayNum).Children)
            {
                TournamentGenerationGameLayout childLayout = (TournamentGenerationGameLayout)childView;
                childLayout.UpdateCustomGameSettingsLayout(shouldEnableGameSettings);
            }
        }
    }

    private void KeepOnlyFirstGame()
    {
        // Removes from the end down to index 1, so the indices still to be removed stay valid.
        // Index 0 is kept, and a list of zero or one game is left as is.
        for (int gameIndex = GamesLayoutVar.Children.Count - 1; gameIndex > 0; gameIndex--)
            RemoveGameLayout(gameIndex);
    }

    private void ScrollToBot()
    {
        // Scrolls so that the add button row ends at the bottom of the view.
        MainScrollViewVar.ScrollToAsync(AddGameButtonLayoutVar, ScrollToPosition.End, animated: false);
    }

    private void RemoveGameLayout(int gameIndex)
    {
        // Renumbering after RemoveAt keeps every remaining layout's GameLayoutIndex equal to its
        // position, which the remove handlers depend on.
        GamesLayoutVar.Children.RemoveAt(gameIndex);
        UpdateGamesLayout();
    }

    private void RemoveWeekGameLayout(int dayNum, int gameIndex)
    {
        List<IView> children = GetWeekDayLayoutFromDay(dayNum).Children.ToList();
        // Removing a main game also removes the alternatives right after it. For Saturday game 3
        // at index 2, index 2 is removed three times (the game and its two alternatives) until
        // game 4 moves into index 2 and stops the loop.
        if (((TournamentGenerationGameLayout)children[gameIndex]).IsAlternativeGame == false)
        {
            do
            {
                GetWeekDayLayoutFromDay(dayNum).RemoveAt(gameIndex);
            } while (gameIndex < GetWeekDayLayoutFromDay(dayNum).Children.Count && ((TournamentGenerationGameLayout)GetWeekDayLayoutFromDay(dayNum).Children[gameIndex]).IsAlternativeGame == true);
        }
        else
            GetWeekDayLayoutFromDay(dayNum).RemoveAt(gameIndex);
        UpdateWeekGamesLayout();
    }

    private void AddAlternativeGameLayout(
        int dayNum,
        int gameNum,
        int mainGameIndex,
        DuplicateTimeSettings? timeSettings = null,
        GameSettings? gameSettings = null,
        bool isJokerGame = false,
        VocLevel vocLevel = VocLevel.ADULT,
        TournamentGameMode tournamentGameMode = TournamentGameMode.TOPPING,
        bool isSynchronizedGame = false,
        bool truncatedGameRoundsNumber = false)
    {
        // The alternative is placed after the main game plus the count that
        // GetAlternativeGamesNumber returns for that day and game number. With a main game at
        // index 2 and a count of 0, it goes to index 3.
        int gameLayoutIndex = mainGameIndex + GetAlternativeGamesNumber(dayNum, gameNum) + 1;
        TournamentGenerationGameLayout gameLayout = new TournamentGenerationGameLayout(
            gameNum: gameNum,
            timeSettings: timeSettings ?? DuplicateTimeSettings.DefaultValue,
            gameSettings: gameSettings ?? GameSettings.DefaultValue,
            isJokerGame: isJokerGame,
            vocLevel: vocLevel,
            tournamentGameMode: tournamentGameMode,
            isSynchronizedGame: isSynchronizedGame,
            isGameTruncated: truncatedGameRoundsNumber,
            gameModePickerUpdatedAction: UpdateAllWeekGameSettingsLayouts,
            true,
            true,
            true);
        // Insert, not Add, keeps the alternative next to its main game instead of at the end of
        // the day.
        GetWeekDayLayoutFromDay(dayNum).Children.Insert(gameLayoutIndex, gameLayout);

        UpdateWeekGamesLayout();

        // Alternatives get no add-alternative handler, only removal. Removing an alternative takes
        // just that one layout.
        gameLayout.RemoveGameAction += () => RemoveWeekGameLayout(dayNum, gameLayout.GameLayoutIndex);
    }

    private void UpdateGamesLayout()
    {
        for (int layoutIndex = 0; layoutIndex < GamesLayoutVar.Children.Count; layoutIndex++)
        {
            TournamentGenerationGameLayout layout = (TournamentGenerationGameLayout)GamesLayoutVar.Children[layoutIndex];
            // Game numbers are 1-based and indices 0-based, so in the plain list they always
            // differ by one. The last flag is false here and true for week layouts.
            layout.SetGameNumAndIndex(layoutIndex + 1, layoutIndex, false);
        }

        UpdateAllGameSettingsLayouts();
    }

    private void UpdateWeekGamesLayout()
    {
        for (int dayNum = 1; dayNum < 8; dayNum++)
        {
            CustomStackLayout dayWeekLayout = GetWeekDayLayoutFromDay(dayNum);
            // The game number rises only on main games, so alternatives share their main game's
            // number. Saturday's indices 0 to 5 are numbered 1, 2, 3, 3, 3, 4.
            int layoutNum = 0;
            for (int layoutIndex = 0; layoutIndex < dayWeekLayout.Children.Count; layoutIndex++)
            {
                TournamentGenerationGameLayout layout = (TournamentGenerationGameLayout)dayWeekLayout.Children[layoutIndex];
                if (layout.IsAlternativeGame == false)
                    layoutNum++;

                layout.SetGameNumAndIndex(layoutNum, layoutIndex, true);

            }
        }

        // Settings state is synced only after every day is renumbered, and the generation label is
        // updated after each week change.
        UpdateAllWeekGameSettingsLayouts();
        UpdateGenerationFilesFirstLabel();
    }
}

/*
 * Backs a page where tournament games are set up and tournament files are generated. Every control
 * reads from and writes to the shared ConfigForTournament.Instance, and most changes are followed
 * by ConfigForTournament.Save. Single-session games (day 0) keep their state in several parallel
 * lists on that instance. Week games live in
 * CurrentWeekGameGenerationSettings.DayGameGenerationSettings, which holds one list of
 * OdsGameSettings per day number. Layouts are not patched in place: adding, removing or changing a
 * setting edits the stored lists, and then UpdateAllGameSettingsLayouts and
 * UpdateAllWeekGameSettingsLayouts rebuild the views from them. The export path checks the form,
 * builds OnlineGameGenerationSettings per week day or per game, and passes them to TournamentFile.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = TalreLia.uiutils.Colors;
using LayoutOptions = Microsoft.Maui.Controls.LayoutOptions;

namespace TalreLia.pages;

public partial class TournamentGamesGenerationPage : BasePage
{
    /// <summary>
    /// These backing fields start as fresh controls rather than null, so the page can read them
    /// before the matching write-only property further down is ever assigned.
    /// </summary>
    private Entry GenerationFilesNumberEntryVar = new();
    private Label GenerationFilesFirstLabelVar = new();
    private Grid GenerationFilesFirstLabelGridVar = new();
    private Entry GenerationFilesStartDateEntryVar = new();
    private Grid GenerationFilesSecondLabelGridVar = new();
    private Entry GenerationFilesGameNumEntryVar = new();
    /// <summary>
    /// Maps a week day number to the add-game button currently placed in that day's parent layout.
    /// A rebuild uses it to take the old button out before inserting the new one, so buttons do not
    /// pile up across rebuilds.
    /// </summary>
    private readonly Dictionary<int, Button> DayAddGameButtons = new();

    /// <summary>
    /// InitializeComponent must run first because Init(true) reaches straight into the named
    /// controls that it creates.
    /// </summary>
    public TournamentGamesGenerationPage()
    {
        InitializeComponent();

        Init(true);
    }

    /// <summary>
    /// Write-only: each assignment appends the new control's view to its host layout. Nothing here
    /// removes what was appended before, so any caller that rebuilds must clear the host layout
    /// first, as UpdateAllGameSettingsLayouts does before reassigning AddGameButton.
    /// </summary>
    private ISimpleLabelButton AddGameButton
    {
        set => AddGameButtonLayoutVar.Children.Add(value.Control);
    }

    private ISimpleLabelButton AddMondayGameButton
    {
        set => AddMondayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton AddTuesdayMondayGameButton
    {
        set => AddTuesdayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton AddWednesdayGameButton
    {
        set => AddWednesdayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton AddThursdayGameButton
    {
        set => AddThursdayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton AddFridayGameButton
    {
        set => AddFridayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton AddSaturdayGameButton
    {
        set => AddSaturdayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton AddSundayGameButton
    {
        set => AddSundayGameButtonLayoutVar.Children.Add(value.Control); 
    }

    private ISimpleLabelButton ExportFileButton
    {
        set => ExportFileLayoutVar.Children.Add(value.Control);
    }

    /// <summary>
    /// Write-only properties that swap in another control for the backing field. The page itself
    /// reads the backing fields directly.
    /// </summary>
    private Entry GenerationFilesNumberEntry { set => GenerationFilesNumberEntryVar = value; }

    private Label GenerationFilesFirstLabel { set => GenerationFilesFirstLabelVar = value; }

    private Grid GenerationFilesFirstLabelGrid { set => GenerationFilesFirstLabelGridVar = value; }

    private Entry GenerationFilesStartDateEntry { set => GenerationFilesStartDateEntryVar = value; }

    private Grid GenerationFilesSecondLabelGrid { set => GenerationFilesSecondLabelGridVar = value; }

    private Entry GenerationFilesGameNumEntry { set => GenerationFilesGameNumEntryVar = value; }

    /// <summary>
    /// Besides switching the check box image, this shows or hides the label and image tied to
    /// sending results. The caller decides the value from two config flags combined.
    /// </summary>
    private bool SendResults
    {
        set
        {
            SendResultCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg;
            SendResultsLabelVar.IsVisible = value;
            SendResultsImageVar.IsVisible = value;
        }
    }

    /// <summary>
    /// These setters only change the check box picture. The config flag behind each box is toggled
    /// and saved by the matching _OnClicked handler, which then calls the Update* method that
    /// assigns here.
    /// </summary>
    private bool IsOnlineGame { set => IsSimultaneCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg; }

    private bool IsWeekOnlineGame { set => IsWeekSimultaneCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg;}

    private bool IsPauseAuthorized { set => IsPauseAuthorizedCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg; }

    private bool IsRoundSkipAuthorized { set => IsRoundSkipAuthorizedCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg; }

    private bool IsInternetConnectionRequired { set => IsInternetConnectionRequiredCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg; }

    private bool UseLastOds { set => UseLastOdsCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg; }

    private bool UseWeekLastOds { set => UseWeekLastOdsCheckBoxVar.BrushImage = value ? ImageTools.CheckBoxOnImg : ImageTools.CheckBoxOffImg; }

    /// <summary>
    /// Rebuilds the whole page state from ConfigForTournament.Instance. It is called with true from
    /// the constructor and with false after a file import or an online-mode toggle, so every step
    /// must cope with running again on an already populated page.
    /// </summary>
    public sealed override void Init(bool isFirstInit)
    {
        base.Init(isFirstInit);

        // InitGamesLayout runs before InitWeekGamesLayout. The latter is where
        // CurrentWeekGameGenerationSettings is created when missing, and AddWeekGameLayout builds
        // nothing while that value is null.
        InitGamesLayout();
        InitWeekGamesLayout();
        InitButtons();
        InitWeekOnlineGamesLayout();
        InitTimeSettingsLayout();
        InitVocLevelPicker();
        // The Init*CheckBox calls reset every box to the off image. The Update* calls further down
        // then set the real state from config, so this group must stay ahead of them.
        InitIsOnlineGameCheckBox();
        InitIsWeekOnlineGameCheckBox();
        InitSendResultsCheckBox();
        InitIsPauseAuthorizedCheckBox();
        InitIsRoundSkipAuthorizedCheckBox();
        InitIsInternetConnectionRequiredCheckBox();
        InitUseLastOdsCheckBox();
        InitUseWeekLastOdsCheckBox();
        // From here on, each visible control is synced to the stored config: labels, the
        // tournament info block's children, and the check box images.
        UpdateGenerationFilesFirstLabel();
        UpdateExportFileButtonText();
        UpdateTournamentNameLayout();
        UpdateTournamentDateLayout();
        UpdateTournamentPublidIdLayout();
        UpdateTournamentPasswordLayout();
        UpdateGameParametersLayout();
        UpdateSendResultsCheckBox();
        UpdateIsOnlineGameCheckBox();
        UpdateIsWeekOnlineGameCheckBox();
        UpdateIsPauseAuthorizedCheckBox();
        UpdateIsRoundSkipAuthorizedCheckBox();
        UpdateWeekLayoutVisibility();
        UpdateIsInternetConnectionRequiredCheckBox();
        UpdateUseLastOdsCheckBoxImage();
        UpdateUseWeekLastOdsCheckBoxImage();
        UpdateLayoutAfterOnlineGameCheck();

    }

    /// <summary>
    /// Creates one "day +" button per week day. Each label is the day text from
    /// WeekCalToppingTournament with "+" appended, and the null-forgiving operator asserts that
    /// text exists. Every button adds a game to its own day's list.
    /// </summary>
    private void InitWeekOnlineGamesLayout()
    {
        AddMondayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Monday)!+"+", Colors.ButtonAltBackground, false, false,
            AddMondayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
        
        AddTuesdayMondayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Tuesday)!+"+", Colors.ButtonAltBackground, false, false,
            AddTuesdayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
        
        AddWednesdayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Wednesday)!+"+", Colors.ButtonAltBackground, false, false,
            AddWednesdayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
        
        AddThursdayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Thursday)!+"+", Colors.ButtonAltBackground, false, false,
            AddThursdayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
        
        AddFridayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Friday)!+"+", Colors.ButtonAltBackground, false, false,
            AddFridayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
        
        AddSaturdayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Saturday)!+"+", Colors.ButtonAltBackground, false, false,
            AddSaturdayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
        
        AddSundayGameButton = new ColorLabelButton(this, WeekCalToppingTournament.GetDayOfWeekText(DayOfWeek.Sunday)!+"+", Colors.ButtonAltBackground, false, false,
            AddSundayWeekGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true);
    }
    
    
    private void InitTimeSettingsLayout()
    {
        InitTimeSettingsPicker();
        InitRoundTimeLayout();

    }
    /// <summary>
    /// The round time entry cannot be edited by the user. Its text changes only when code sets it,
    /// and each change runs the handler below.
    /// </summary>
    private void InitRoundTimeLayout()
    {
        RoundTimeEntryVar.IsReadOnly = true;
        RoundTimeEntryVar.TextChanged += RoundTimeEntry_OnTextChanged;
    }
    
    /// <summary>
    /// Stores the round time only when the parsed value reaches MainGameRoundTimeMinValue, and
    /// saves right away. It then refreshes whether the round time row is enabled and rebuilds the
    /// game layouts through UpdateRoundTimeLayoutUi.
    /// </summary>
    private void RoundTimeEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        var text = e.NewTextValue;
        if (text == null)
            return;
        // TryParse leaves result at 0 for text that is not a number. Such text therefore falls
        // below the minimum and is not stored.
        int.TryParse(text, out var result);
        if (result >= TournamentMeetingInfoForPlay.MainGameRoundTimeMinValue) 
        {
            ConfigForTournament.Instance.MainGameRoundTimeSec = result;
            ConfigForTournament.Save();
        }
        // UpdateRoundTimeLayoutUi may write the minimum back into the entry, which fires this
        // handler again. On that second pass the value equals the minimum, so it is stored and no
        // further rewrite happens.
        UpdateRoundTimeLayoutEnabled();
        UpdateRoundTimeLayoutUi();
    }

    /// <summary>
    /// Disabling also fades the entry and its two labels to 30% opacity, so the whole row reads as
    /// inactive rather than just the entry.
    /// </summary>
    private void SetRoundTimeLayoutEnabled(bool enable)
    {
        RoundTimeEntryVar.IsEnabled = enable;
        RoundTimeEntryVar.Opacity = enable ? 1 : 0.3;
        RoundTimeSecondsLabelVar.Opacity = enable ? 1 : 0.3;
        RoundTimeSettingsLabelVar.Opacity = enable ? 1 : 0.3;


    }
    /// <summary>
    /// Items are added in the order of AllTimeSettingsEnums, so a picker index maps straight back
    /// to that list. If IndexOf returns -1, the picker shows no selection. The handler is attached
    /// only after SelectedIndex is set, so filling the picker does not trigger a save.
    /// </summary>
    private void InitTimeSettingsPicker()
    {
        TimeSettingsPickerVar.Items.Clear();

        foreach (var timeSettingsEnum in ConfigForTournament.AllTimeSettingsEnums)
        {
            TimeSettingsPickerVar.Items.Add(timeSettingsEnum.TextTrad.Get()!);
        }

        TimeSettingsPickerVar.SelectedIndex = ConfigForTournament.AllTimeSettingsEnums.IndexOf(TournamentMeetingInfoForPlay.CurrentTimeSettings);

        TimeSettingsPickerVar.SelectedIndexChanged += TimeSettingsPicker_OnSelectedIndexChanged;
    }
    
    private void TimeSettingsPicker_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        var index = TimeSettingsPickerVar.SelectedIndex;
        // A negative index means nothing is selected, for example right after Items.Clear, so
        // there is nothing to store.
        if (index < 0)
            return;

        ConfigForTournament.Instance.TimeSettings = ConfigForTournament.AllTimeSettingsEnums[index];
        ConfigForTournament.Save();
        
        // The round time row depends on the time setting, and every game layout reads the current
        // time setting when it is built. That is why both game rebuilds follow the save.
        UpdateRoundTimeLayoutEnabled();
        UpdateRoundTimeLayoutUi();
        UpdateAllGameSettingsLayouts(); 
        UpdateAllWeekGameSettingsLayouts();

        ScrollToBot();
    }

    /// <summary>
    /// The round time row is usable only when the current time setting is ALL_TIMED. Every other
    /// setting disables and fades it.
    /// </summary>
    private void UpdateRoundTimeLayoutEnabled()
    {
        SetRoundTimeLayoutEnabled(TournamentMeetingInfoForPlay.CurrentTimeSettings == DuplicateTimeSettings.ALL_TIMED);
    }
    
    /// <summary>
    /// Fills the vocabulary level picker in the order of AllVocLevels and selects the current
    /// level. No change handler is attached here.
    /// </summary>
    private void InitVocLevelPicker()
    {
        VocLevelPickerVar.Items.Clear();

        foreach (var vocLevel in ConfigForTournament.AllVocLevels)
        {
            VocLevelPickerVar.Items.Add(vocLevel.TextTrad.Get()!);
        }

        VocLevelPickerVar.SelectedIndex = ConfigForTournament.AllVocLevels.IndexOf(TournamentMeetingInfoForPlay.CurrentVocLevel);
    }

    /// <summary>
    /// Each of these resets one check box to the off image. The matching Update* method, called
    /// later in Init, shows the stored value.
    /// </summary>
    private void InitIsOnlineGameCheckBox()
    {
        IsSimultaneCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitIsWeekOnlineGameCheckBox()
    {
        IsWeekSimultaneCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitSendResultsCheckBox()
    {
        SendResultCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitIsPauseAuthorizedCheckBox()
    {
        IsPauseAuthorizedCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitIsRoundSkipAuthorizedCheckBox()
    {
        IsRoundSkipAuthorizedCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitIsInternetConnectionRequiredCheckBox()
    {
        IsInternetConnectionRequiredCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitUseLastOdsCheckBox()
    {
        UseLastOdsCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    private void InitUseWeekLastOdsCheckBox()
    {
        UseWeekLastOdsCheckBoxVar.BrushImage = ImageTools.CheckBoxOffImg;
    }
    
    /// <summary>
    /// Results sending appears checked only when the game is online and the send flag is set. With
    /// IsOnlineGame false the box shows off, even if SendResultsToServer is still true in config.
    /// </summary>
    private void UpdateSendResultsCheckBox()
    {
        SendResults = ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.SendResultsToServer;
    }
    
    private void UpdateIsOnlineGameCheckBox()
    {
        IsOnlineGame = ConfigForTournament.Instance.IsOnlineGame;
    }
    
    private void UpdateIsWeekOnlineGameCheckBox()
    {
        IsWeekOnlineGame = ConfigForTournament.Instance.IsWeekOnlineGame;
    }
    
    private void UpdateIsPauseAuthorizedCheckBox()
    {
        IsPauseAuthorized = ConfigForTournament.Instance.IsPauseAuthorizedInOnlineGames;
    }
    
    private void UpdateIsRoundSkipAuthorizedCheckBox()
    {
        IsRoundSkipAuthorized = ConfigForTournament.Instance.IsRoundSkipAuthorized;
    }
    
    private void UpdateIsInternetConnectionRequiredCheckBox()
    {
        IsInternetConnectionRequired = ConfigForTournament.Instance.IsInternetConnectionRequired;
    }
    
    private void UpdateUseLastOdsCheckBoxImage()
    {
        UseLastOds = ConfigForTournament.Instance.UseLastOdsInOnlineGame;
    }
    
    private void UpdateUseWeekLastOdsCheckBoxImage()
    {
        UseWeekLastOds = ConfigForTournament.Instance.UseWeekLastOdsInOnlineGame;
    }
    
    /// <summary>
    /// Both wrappers just perform a full rebuild. Init uses them as its first two steps.
    /// </summary>
    private void InitGamesLayout()
    {
        UpdateAllGameSettingsLayouts();
    }
    
    private void InitWeekGamesLayout()
    {
        UpdateAllWeekGameSettingsLayouts();
    }

    /// <summary>
    /// Gathers the per-game values for day-0 game gameNum and builds its layout through
    /// AddWeekGameLayout with day 0. When the game is online and the last ODS is to be reused,
    /// every value falls back to a default: null time and game settings, ADULT, TOPPING and false
    /// flags.
    /// </summary>
    private void AddGameLayout(int gameNum)
    {
        var timeSettings = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame)  ?
            null : 
            TournamentMeetingInfoForPlay.CurrentTimeSettings;
        
        var gameSettings = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame)  ?
            null : 
            TournamentMeetingInfoForPlay.CurrentGameSettings;
        
        // Flags stored per game are read at gameNum - 1, and game 0 always gets false or TOPPING.
        // For example, gameNum 3 reads CurrentIsJokerGames[2], CurrentTournamentGameModes[2] and
        // CurrentTruncatedGameRoundsNumbers[2].
        var isJokerGame = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame) ? 
            false : 
            gameNum == 0 ? false : ConfigForTournament.Instance.CurrentIsJokerGames[gameNum - 1];
        
        var vocLevel = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame)  ? 
            VocLevel.ADULT : 
            ConfigForTournament.Instance.CurrentVocLevel;
        
        var tournamentGameMode = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame)  ? 
            TournamentGameMode.TOPPING :
            gameNum == 0 ? TournamentGameMode.TOPPING : ConfigForTournament.Instance.CurrentTournamentGameModes[gameNum - 1];
        
        var truncatedGameRoundsNumber = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame) ? 
            false : 
            gameNum == 0 ? false : ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers[gameNum - 1];

        AddWeekGameLayout(0, gameNum, timeSettings, gameSettings, isJokerGame, vocLevel, tournamentGameMode, truncatedGameRoundsNumber);
    }

    /// <summary>
    /// Builds the view for one game entry, where day 0 is the single-session list and days above 0
    /// are week days. The view holds a mode picker with a link label, a time settings component, an
    /// ODS settings component, and remove and alternative-game buttons. The view is then attached
    /// to the games layout or to the day's part of the week calendar.
    /// </summary>
    private void AddWeekGameLayout(int dayNum, int gameNum, DuplicateTimeSettings? timeSettings = null,
        GameSettings? gameSettings = null, bool isJokerGame = false, VocLevel vocLevel = VocLevel.ADULT, 
        TournamentGameMode tournamentGameMode = TournamentGameMode.TOPPING, bool truncatedGameRoundsNumber = false)
    {
        // Every read below goes through CurrentWeekGameGenerationSettings, so nothing is built
        // until UpdateAllWeekGameSettingsLayouts has created it.
        if (ConfigForTournament.Instance.CurrentWeekGameGenerationSettings == null)
            return;

        var mainGamesLayout = new StackLayout
        {
            Spacing = 10,
            HorizontalOptions = LayoutOptions.Center
        };
        
        var gamesLayout = new StackLayout
        {
            Spacing = 10
        };

        var mainRow = new StackLayout
        {
            Spacing = 10,
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center
        };

        // The picker offers only TOPPING and SIMULTANE. If CreatePicker reports -1 as the selected
        // index, the first entry is selected.
        var tournamentGameModes = new List<TournamentGameMode>
            { TournamentGameMode.TOPPING, TournamentGameMode.SIMULTANE };
        var gameTypePickers = Tools.CreatePicker(null, tournamentGameModes, out int selectedWeekModeGameIndex, w => w.ShortNameTrad.Get() ?? "", Tools.PickerWidthLl, PICKER_HEIGHT_LL);
        gameTypePickers.SelectedIndex = selectedWeekModeGameIndex == -1 ? 0 : selectedWeekModeGameIndex;

        var linkColumn = new StackLayout()
        {
            WidthRequest = Tools.LinkColumnWidthLl,
            VerticalOptions = LayoutOptions.Center
        };
        var trueOrFalseStringArray = new List<string>(["Faux","Vrai"]);
        Label linkLabel;
        // The link column shows entry 0 of the two-entry text list for a TOPPING game. Otherwise
        // it shows entry 1 when truncatedGameRoundsNumber is true and entry 0 when it is false.
        if (tournamentGameMode == TournamentGameMode.TOPPING)
        {
            linkLabel = Tools.CreateStandardLabel(linkColumn, trueOrFalseStringArray[0]);
            linkLabel.HorizontalTextAlignment = TextAlignment.Center;
            linkLabel.HorizontalOptions = LayoutOptions.Center;
            linkLabel.VerticalTextAlignment = TextAlignment.Center;
            linkLabel.VerticalOptions = LayoutOptions.Center;
        }
        else
        {
            linkLabel = Tools.CreateStandardLabel(linkColumn, trueOrFalseStringArray[truncatedGameRoundsNumber ? 1 : 0]);
            linkLabel.HorizontalTextAlignment = TextAlignment.Center;
            linkLabel.HorizontalOptions = LayoutOptions.Center;
            linkLabel.VerticalTextAlignment = TextAlignment.Center;
            linkLabel.VerticalOptions = LayoutOptions.Center;
        }

        // A null settings object is passed when the game is online and the last week ODS is
        // reused. Otherwise the stored ODS settings for TOPPING are loaded.
        var generationSettings = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseWeekLastOdsInOnlineGame) ?
            null :
            GenerationSettingsManager.GetOdsFileSettingsForGame(TournamentGameMode.TOPPING);
        
        // The ODS component is built for TOPPING and may only offer the ALL_TIMED and ALL_FREE
        // time settings. The picker handler below switches its mode later.
        var complexOdsComponent = new OdsGenerationGlobalSettingsComponent(this, generationSettings,
            TournamentGameMode.TOPPING, false, null, [TimeSettingsSelectorComponent.TimeSettingsItem.ALL_TIMED,
                TimeSettingsSelectorComponent.TimeSettingsItem.ALL_FREE]);

        // Runs when the picker changes. It ignores out-of-range indices, moves the ODS component
        // to the chosen mode, sets the link label to entry 1 for SIMULTANE and entry 0 otherwise,
        // reopens the file chooser, and then stores the mode for this day and game slot.
        PickerSelectedIndexChangedEventHandler gameTypesPickerOnSelectedIndexChanged = (_, _) =>
        {
            if (gameTypePickers.SelectedIndex >= tournamentGameModes.Count)
                return;
            
            if(gameTypePickers.SelectedIndex == -1)
                return;
            
            var tournamentGameMode = tournamentGameModes[gameTypePickers.SelectedIndex];
            complexOdsComponent.TournamentGameMode = tournamentGameMode;

            if(tournamentGameMode == TournamentGameMode.SIMULTANE)
            {
                linkLabel.Text = trueOrFalseStringArray[1];
                linkLabel.HorizontalTextAlignment = TextAlignment.Center;
                linkLabel.HorizontalOptions = LayoutOptions.Center;
                linkLabel.VerticalTextAlignment = TextAlignment.Center;
                linkLabel.VerticalOptions = LayoutOptions.Center;
            }
            else
            {
                linkLabel.Text = trueOrFalseStringArray[0];
                linkLabel.HorizontalTextAlignment = TextAlignment.Center;
                linkLabel.HorizontalOptions = LayoutOptions.Center;
                linkLabel.VerticalTextAlignment = TextAlignment.Center;
                linkLabel.VerticalOptions = LayoutOptions.Center;
            }
            

            // If the user picks a file, reuse of the last week ODS is switched off and saved, and
            // the check box, the day visibility and the info layouts are refreshed to match.
            GenerationSettingsDataRequest generationSettingsDataRequest = new()
            {
                TournamentGameMode = tournamentGameMode,
                IsMondayWeekGameAllowed = false,
                OnFileChosenEvent = _ =>
                {
                    ConfigForTournament.Instance.UseWeekLastOdsInOnlineGame = false;
                    ConfigForTournament.Save();
                    UpdateUseWeekLastOdsCheckBoxImage();
                    UpdateWeekLayoutVisibility();
                    UpdateGameParametersLayout();
                }
            };
            complexOdsComponent.UpdateWithFileChooser(generationSettingsDataRequest);


            // The mode is written straight into the stored slot and saved without a rebuild, so
            // only the controls changed above reflect the new mode.
            ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[dayNum][gameNum].GameMode =
                tournamentGameMode;
            ConfigForTournament.Save();
        };
        gameTypePickers.SelectedIndexChanged += gameTypesPickerOnSelectedIndexChanged;
        

        // Only entries that are not the very first one get link button data, and the time settings
        // component is created with or without a link button on that basis.
        LinkButtonData? linkButtonInitData = null; 
        if (gameNum > 0 || dayNum > 0)
        {
            linkButtonInitData = new LinkButtonData();
        }

        var form1TimeSettingsComponent = new BaseTimeSettingsComponent(this, linkButtonInitData);
        // Round time input starts disabled and is turned on only when the stored time setting is
        // ALL_TIMED.
        form1TimeSettingsComponent.RoundTimeLayout.IsEnabled = false;

        var generationData = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings.DayGameGenerationSettings[dayNum][gameNum];
        // The random-start list is read as if each day had seven slots. For example, dayNum 2 and
        // gameNum 1 read CurrentRandomStarts[15]. GetDataRequest receives that value along with
        // the stored settings.
        var previousRndNum = ConfigForTournament.Instance.CurrentRandomStarts[7*dayNum + gameNum]; 
        var generationDataRequest = generationData.GetDataRequest(previousRndNum);

        complexOdsComponent.Update(generationDataRequest);
        
        // The stored time setting is forced onto the selector. Round time text is filled only for
        // ALL_TIMED, while the total penalty time is always filled.
        form1TimeSettingsComponent.TimeSettingsSelectorComponent.ForceTimeSettings(generationDataRequest.DuplicateTimeSettings);
        if(generationDataRequest.DuplicateTimeSettings == TimeSettingsSelectorComponent.TimeSettingsItem.ALL_TIMED)
        {
            form1TimeSettingsComponent.RoundTimeLayout.IsEnabled = true;
            form1TimeSettingsComponent.RoundTimeEntry.Text = generationDataRequest.RoundTimeSec.ToString();
        }
        
        form1TimeSettingsComponent.GamePenaltyTimeEntry.Text = generationDataRequest.GamePenaltyTotalTimeSec.ToString();
        
        // The time settings block is shown for every entry except the first of day 0. The joker
        // link state is applied only to day-0 entries, taken from the isJokerGame argument.
        if (gameNum > 0 || dayNum > 0)
        {
            if(dayNum == 0)
                form1TimeSettingsComponent.LinkButtonComponent!.IsLink = isJokerGame;
            gamesLayout.Children.Add(form1TimeSettingsComponent.Layout);
        }

        // The picker row is attached only for entries other than the first of day 0, while the
        // picker inside it is visible only for game 0. As a result, the picker appears for the
        // first game of a week day, and later games show only the link column.
        if(gameNum != 0 || dayNum != 0)
            mainGamesLayout.Children.Add(mainRow);
        gameTypePickers.IsVisible = gameNum == 0;
        mainRow.Children.Add(gameTypePickers);
        mainRow.Children.Add(linkColumn);
        
        gamesLayout.Children.Add(complexOdsComponent.OdsLabel);
        
        gamesLayout.Children.Add(complexOdsComponent.Layout);
        complexOdsComponent.UpdateGenerationSettings(false);
        
        mainGamesLayout.Children.Add(gamesLayout);
        // The remove button sends day-0 entries to RemoveGameLayout and week entries to
        // RemoveWeekGameLayout. The handler captures dayNum and gameNum from the build, so it
        // removes whatever slot that index holds when the button is clicked.
        var removeGameButton = new ColorLabelButton(this, Tr.Get(TransKey.DELETE_GAME)!, Colors.ButtonFail, false, false,
            (_, _) =>
            {
                if (dayNum == 0)
                    RemoveGameLayout(gameNum);
                else
                    RemoveWeekGameLayout(dayNum, gameNum);
            }, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true).Control;
        
        if(gameNum != 0 || dayNum != 0)
            mainGamesLayout.Children.Add(removeGameButton);

        // Both branches open an alternative game for the same slot. They differ only in label
        // text: the week version uses its own translation key.
        Button addAlternativeGameButton;
        if(dayNum == 0)
        {
            addAlternativeGameButton = new ColorLabelButton(this, Tr.Get(TransKey.ADD_ALTERNATIVE_GAME)!, Colors.ButtonAltMain, false, false,
                (_, _) => AddAlternativeGameLayout(dayNum, gameNum, gameNum), false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true).Control;
        }
        else
        {
            addAlternativeGameButton = new ColorLabelButton(this, Tr.Get(TransKey.ADD_ALTERNATIVE_WEEK_GAME)!, Colors.ButtonAltMain, false, false,
                (_, _) => AddAlternativeGameLayout(dayNum, gameNum, gameNum), false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true).Control;
        }

        var addAlternativeGameButtonOverallLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 10,
            HorizontalOptions = LayoutOptions.Center
        };
        
        // Week entries always get the alternative button. Day-0 entries get it only when at least
        // one mode is stored and the last stored mode is not SIMULTANE. For the first entry of day
        // 0, the button goes into a row that is never attached, so it does not appear.
        if(dayNum != 0 || (ConfigForTournament.Instance.CurrentTournamentGameModes.Count > 0 && ConfigForTournament.Instance.CurrentTournamentGameModes[^1] != TournamentGameMode.SIMULTANE))
        {
            if(gameNum != 0 || dayNum != 0)
                mainGamesLayout.Children.Add(addAlternativeGameButtonOverallLayout);
            
            addAlternativeGameButtonOverallLayout.Children.Add(addAlternativeGameButton);
        }

        if(dayNum == 0 && ConfigForTournament.Instance.CurrentAlternativeGameNumbers.Count <= gameNum)
        {
            // These four lists grow by one only when a day-0 layout is built for a game that has no
            // entry yet, so rebuilding all layouts does not append again. They must stay the same length as each other.
            ConfigForTournament.Instance.CurrentIsJokerGames.Add(isJokerGame);
            ConfigForTournament.Instance.CurrentAlternativeGameNumbers.Add(0);
            ConfigForTournament.Instance.CurrentTournamentGameModes.Add(tournamentGameMode);
            ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers.Add(truncatedGameRoundsNumber);
            ConfigForTournament.Save();
        }

        // Day-0 views go into the page's games layout. Week views go into the calendar part for
        // that day, found by turning the number into a DayOfWeek through WeekCalToppingTournament.
        if(dayNum == 0)
        {
            GamesLayoutVar.Children.Add(mainGamesLayout);
        }
        else
        {
            var dayId = WeekCalToppingTournament.GetDayOfWeekEnum(dayNum);
            var dayLayout = WeekCalToppingTournament.GetMeetingLayoutPart(dayId);
            dayLayout.Children.Add(mainGamesLayout);
        }
    }

    /// <summary>
    /// Clears the games layout and builds one view per CurrentGameRoundsNumbers entry, so the count
    /// of views follows that list, not the other parallel lists. Because of the clear, the add
    /// button can be recreated without being duplicated.
    /// </summary>
    private void UpdateAllGameSettingsLayouts()
    {
        GamesLayoutVar.Children.Clear();
        for (int i = 0; i < ConfigForTournament.Instance.CurrentGameRoundsNumbers.Count; ++i)
        {
            AddGameLayout(i);
        }
        AddGameButtonLayoutVar.Children.Clear();
        AddGameButton = new ColorLabelButton(this, Tr.Get(TransKey.ADD_GAME)!, Colors.ButtonAltBackground, false, false,
            AddGameButton_OnClicked, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:false);
    }
    
    /// <summary>
    /// Rebuilds every week day's views from stored settings. If none exist yet, it first creates
    /// and saves them with the current IsWeekSimultane flag. It then fills each day other than the
    /// start day, gives each day a fresh add button, and finally adds the calendar's main-day
    /// layout to the page.
    /// </summary>
    private void UpdateAllWeekGameSettingsLayouts()
    {
        if (ConfigForTournament.Instance.CurrentWeekGameGenerationSettings == null)
        {
            ConfigForTournament.Instance.CurrentWeekGameGenerationSettings =
                new WeekGenerationSettings(ConfigForTournament.Instance.IsWeekSimultane);
            ConfigForTournament.Save();
        }

        WeekCalToppingTournament.IsShadeEnabled = true;
        WeekCalToppingTournament.IsShadeLabelsEnabled = true;
        
        // The null-forgiving .Value assumes a week start day is stored; a null there throws
        // InvalidOperationException. The enum value is then used as a day number.
        var weekStartDay = ConfigForTournament.Instance.WeekMeetingStartDay!.Value;
        var weekStartNum = (int)weekStartDay;
        
        var daysToIterateAfterStart = new List<int>();
        // Days are visited starting from the day after the start day, running up to 7, and then
        // wrapping to 1 up to the day before the start. For example, with a start of 3 the order
        // is 4, 5, 6, 7, 1, 2. With a start of 0 it is 1 through 7 and the second list is empty.
        // The start day itself is never passed to the day action.
        for (var i = weekStartNum + 1; i <= 7; i++)
        {
            daysToIterateAfterStart.Add(i);
        }

        var daysToIterateBeforeStart = new List<int>();
        for (var i = 1; i <= weekStartNum - 1; i++)
        {
            daysToIterateBeforeStart.Add(i);
        }

        // For one day number, this clears the day's calendar part, seeds a game if the day has
        // none, builds every stored game, and replaces the day's add button.
        Action<int> addDayGamesAction = (dayNum) =>
        {
            WeekCalToppingTournament.ClearMeetingLayoutPart((DayOfWeek)dayNum);
            var mainWeekDays = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings.DayGameGenerationSettings;

            // A day that has no games is given one, so each visited day always shows at least one
            // entry. The first constructor argument is 0 when the main week day's list is empty
            // and 1 otherwise.
            if (dayNum > mainWeekDays.Count || mainWeekDays[dayNum].Count == 0)
            {
                GenerationSettingsManager.GetOrCreateWeekOdsFileSettings();
                var newOdsGameSettings = new OdsGameSettings(mainWeekDays[WeekCalToppingTournament.WeekMainDayNum].Count == 0 ? 0 : 1, 0);
                mainWeekDays[dayNum].Add(newOdsGameSettings);
                ConfigForTournament.Save();
            }

            for (int j = 0; j < mainWeekDays[dayNum].Count; ++j)
            {
                AddWeekGameLayout(dayNum, j);
            }

            // This day's add button appends a settings entry to this day's list, with 0 as the
            // first argument when the list is empty and 1 otherwise. It then saves, rebuilds all
            // week days and scrolls down.
            var addGameButton = new ColorLabelButton(this, Tr.Get(TransKey.ADD_GAME)!, Colors.ButtonAltBackground,
                false, false,
                    (_, _) =>
                    {
                        mainWeekDays[dayNum].Add(new OdsGameSettings(mainWeekDays[dayNum].Count == 0 ? 0 : 1, 0));
                        ConfigForTournament.Save();
                        UpdateAllWeekGameSettingsLayouts();
                        ScrollToBot();
                    }, false, ButtonSize.EXTRA_SMALL,
                    allowTextWrapping: false)
                .Control;
            // The button goes into the parent of the day's calendar part, not into the part
            // itself, so clearing the part does not remove it. The dictionary is used instead to
            // remove the previous button.
            var dayParentLayout = WeekCalToppingTournament.GetMeetingLayoutPart((DayOfWeek)dayNum).Parent as StackLayout;
            if (DayAddGameButtons.TryGetValue(dayNum, out var previousAddGameButton))
                dayParentLayout!.Children.Remove(previousAddGameButton);
            DayAddGameButtons[dayNum] = addGameButton;
            dayParentLayout!.Children.Add(addGameButton);
        };

        foreach (var allAfterStartDayNum in daysToIterateAfterStart)
        {
            addDayGamesAction(allAfterStartDayNum);
        }

        foreach (var allBeforeStartDayNum in daysToIterateBeforeStart)
        {
            addDayGamesAction(allBeforeStartDayNum);
        }
        MondayWeekOnlineGamesLayoutVar.Children.Add(WeekCalToppingTournament.GetMainDayLayout());
        
    }

    /// <summary>
    /// Trims the stored game lists. When week games are on, day 0 keeps only its first entry and
    /// every other day is emptied. Each day-0 parallel list then keeps only its last element, and
    /// everything is saved.
    /// </summary>
    private void KeepOnlyFirstGame()
    {
        if(ConfigForTournament.Instance.IsWeekOnlineGame && ConfigForTournament.Instance.CurrentWeekGameGenerationSettings != null)
        {
            for (int i = 0; i < ConfigForTournament.Instance.CurrentWeekGameGenerationSettings.DayGameGenerationSettings.Count; ++i)
            {
                var dayGames =
                    ConfigForTournament.Instance.CurrentWeekGameGenerationSettings.DayGameGenerationSettings[i];
                if (i == 0)
                {
                    // RemoveRange(1, Count - 1) leaves element 0 in place. The continue skips the
                    // Clear that every other day receives.
                    dayGames.RemoveRange(1, dayGames.Count - 1);
                    continue;
                }

                dayGames.Clear();
            }
                
        }
        
        // Each list drops everything except its last element. Math.Max keeps the remove count at 0
        // for an empty list. For example, a list of 3 removes indices 0 and 1, so the old index 2
        // remains.
        ConfigForTournament.Instance.CurrentIsJokerGames.RemoveRange(0, Math.Max(0, ConfigForTournament.Instance.CurrentIsJokerGames.Count - 1));
        ConfigForTournament.Instance.CurrentGames.RemoveRange(0, Math.Max(0, ConfigForTournament.Instance.CurrentGames.Count - 1));
        ConfigForTournament.Instance.CurrentGamesSettings.RemoveRange(0, Math.Max(0, ConfigForTournament.Instance.CurrentGamesSettings.Count - 1));
        ConfigForTournament.Instance.CurrentGameRoundsNumbers.RemoveRange(0, Math.Max(0, ConfigForTournament.Instance.CurrentGameRoundsNumbers.Count - 1));
        
        ConfigForTournament.Instance.CurrentAlternativeGameNumbers.RemoveRange(0, 
            Math.Max(0, ConfigForTournament.Instance.CurrentAlternativeGameNumbers.Count - 1));
        ConfigForTournament.Instance.CurrentTournamentGameModes.RemoveRange(0, 
            Math.Max(0, ConfigForTournament.Instance.CurrentTournamentGameModes.Count - 1));
        ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers.RemoveRange(0, 
            Math.Max(0, ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers.Count - 1));
        ConfigForTournament.Save();
    }

    /// <summary>
    /// The scroll is started but not awaited, so the method returns before the animation to the end
    /// of the left layout finishes.
    /// </summary>
    private void ScrollToBot()
    {
        MainScrollViewVar.ScrollToAsync(LeftOverallLayoutVar, ScrollToPosition.End, true);
    }

    /// <summary>
    /// Removes a day-0 game from the stored lists, saves, and rebuilds both game areas. When only
    /// one entry of CurrentGameRoundsNumbers remains, the four game lists are emptied instead of
    /// being indexed. Otherwise gameIndex is removed from each, with the joker flag taken at
    /// gameIndex - 1.
    /// </summary>
    private void RemoveGameLayout(int gameIndex)
    {
        if (ConfigForTournament.Instance.CurrentGameRoundsNumbers.Count == 1)
        {
            ConfigForTournament.Instance.CurrentIsJokerGames.Clear();
            ConfigForTournament.Instance.CurrentGames.Clear();
            ConfigForTournament.Instance.CurrentGamesSettings.Clear();
            ConfigForTournament.Instance.CurrentGameRoundsNumbers.Clear();
        }
        else
        {
            ConfigForTournament.Instance.CurrentIsJokerGames.RemoveAt(gameIndex - 1);
            ConfigForTournament.Instance.CurrentGames.RemoveAt(gameIndex);
            ConfigForTournament.Instance.CurrentGamesSettings.RemoveAt(gameIndex);
            ConfigForTournament.Instance.CurrentGameRoundsNumbers.RemoveAt(gameIndex);
        }

        // In CurrentAlternativeGameNumbers, a value of 0 marks a main game, and the non-zero
        // entries after it are its alternatives. Removing a main game also removes the
        // alternatives that follow it. For example, for [0, 0, 1, 1, 0], removing index 1 scans
        // indices 2 and 3, stops at 4, and removes three entries starting at 1.
        var gameNum = ConfigForTournament.Instance.CurrentAlternativeGameNumbers[gameIndex];
        if (gameNum == 0)
        {
            var indexToToRemove = gameIndex;
            for (var i = gameIndex + 1; i < ConfigForTournament.Instance.CurrentAlternativeGameNumbers.Count; ++i)
            {
                if(ConfigForTournament.Instance.CurrentAlternativeGameNumbers[i] == 0)
                    break;
            
                indexToToRemove = i;
            }
            
            ConfigForTournament.Instance.CurrentAlternativeGameNumbers.RemoveRange(gameIndex, indexToToRemove - gameIndex + 1);
            ConfigForTournament.Instance.CurrentTournamentGameModes.RemoveRange(gameIndex, indexToToRemove - gameIndex + 1);
            ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers.RemoveRange(gameIndex, indexToToRemove - gameIndex + 1);
        }
        else
        {
            ConfigForTournament.Instance.CurrentAlternativeGameNumbers.RemoveAt(gameIndex);
            ConfigForTournament.Instance.CurrentTournamentGameModes.RemoveAt(gameIndex);
            ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers.RemoveAt(gameIndex);
        }
        
        ConfigForTournament.Save();

        UpdateAllGameSettingsLayouts(); 
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }

    /// <summary>
    /// Removes a week game with the same grouping rule as the day-0 lists, but reads
    /// IsLinkedWithPreviousGame on each stored entry. It then saves and rebuilds both areas.
    /// </summary>
    private void RemoveWeekGameLayout(int dayNum, int gameIndex)
    {
        var mainWeekDays = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings;

        // An unlinked entry is a main game, and it is removed together with the linked entries
        // right after it. For example, with links [false, true, true, false], removing index 0
        // takes out indices 0 to 2.
        var gameNum = mainWeekDays[dayNum][gameIndex].IsLinkedWithPreviousGame;
        if (!gameNum)
        {
            var indexToToRemove = gameIndex;
            for (var i = gameIndex + 1; i < mainWeekDays[dayNum].Count; ++i)
            {
                if(!mainWeekDays[dayNum][i].IsLinkedWithPreviousGame)
                    break;
            
                indexToToRemove = i;
            }
            mainWeekDays[dayNum].RemoveRange(gameIndex, indexToToRemove - gameIndex + 1);
        }
        else
        {
            mainWeekDays[dayNum].RemoveAt(gameIndex);
        }

        ConfigForTournament.Save();
        UpdateAllGameSettingsLayouts();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }

    /// <summary>
    /// Builds a view for an alternative attached to a main game, then records that alternative in
    /// the stored lists. For day 0 it appends to the four parallel lists. For a week day it appends
    /// an OdsGameSettings entry. The view is added to the matching layout.
    /// </summary>
    private void AddAlternativeGameLayout(int dayNum, int gameNum, int mainGameIndex, 
        DuplicateTimeSettings? timeSettings = null, GameSettings? gameSettings = null, 
        bool isJokerGame = false, VocLevel vocLevel = VocLevel.ADULT, 
        TournamentGameMode tournamentGameMode = TournamentGameMode.TOPPING,
        bool truncatedGameRoundsNumber = false)
    {
        // Alternatives can hang only from a main game. If the target is itself an alternative (a
        // non-zero number for day 0, or a linked entry for a week day), nothing is built or
        // stored.
        if(dayNum == 0)
        {
            var mainIndexForAlternatives = ConfigForTournament.Instance.CurrentAlternativeGameNumbers[mainGameIndex];
            if (mainIndexForAlternatives != 0)
                return;
        }
        else
        {
            var mainIndexForAlternatives = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[dayNum][mainGameIndex].IsLinkedWithPreviousGame;
            if (mainIndexForAlternatives)
                return;
        }
        
        // When no time setting is given, the new alternative is forced to ALL_TIMED.
        var timeSettingsValue = timeSettings ?? TimeSettingsSelectorComponent.TimeSettingsItem.ALL_TIMED;
        
        var mainGamesLayout = new StackLayout
        {
            Spacing = 10,
            HorizontalOptions = LayoutOptions.Center
        };
        
        var gamesLayout = new StackLayout
        {
            Spacing = 10
        };
        
        var mainRow = new StackLayout
        {
            Spacing = 10,
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center
        };
        

        var tournamentGameModes = new List<TournamentGameMode>
            { TournamentGameMode.TOPPING, TournamentGameMode.SIMULTANE };
        var gameTypePickers = Tools.CreatePicker(null, tournamentGameModes, out var selectedWeekModeGameIndex, w => w.ShortNameTrad.Get() ?? "", Tools.PickerWidthLl, PICKER_HEIGHT_LL);
        gameTypePickers.SelectedIndex = selectedWeekModeGameIndex == -1 ? 0 : selectedWeekModeGameIndex;

        var linkColumn = new StackLayout()
        {
            WidthRequest = Tools.LinkColumnWidthLl,
            VerticalOptions = LayoutOptions.Center
        };
        var trueOrFalseStringArray = new List<string>(["Faux","Vrai"]);
        var linkLabel = Tools.CreateStandardLabel(linkColumn, trueOrFalseStringArray[0]);
        linkLabel.HorizontalTextAlignment = TextAlignment.Center;
        linkLabel.HorizontalOptions = LayoutOptions.Center;
        linkLabel.VerticalTextAlignment = TextAlignment.Center;
        linkLabel.VerticalOptions = LayoutOptions.Center;
        
        // Here the day-0 flag UseLastOdsInOnlineGame decides whether stored ODS settings are
        // loaded, even when the alternative belongs to a week day.
        var generationSettings = (ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.UseLastOdsInOnlineGame) ?
            null : 
            GenerationSettingsManager.GetOdsFileSettingsForGame(tournamentGameMode);
        
        var complexOdsComponent = new OdsGenerationGlobalSettingsComponent(this, generationSettings,
            TournamentGameMode.TOPPING, false, null, [TimeSettingsSelectorComponent.TimeSettingsItem.ALL_TIMED,
                TimeSettingsSelectorComponent.TimeSettingsItem.ALL_FREE]);

        PickerSelectedIndexChangedEventHandler gameTypesPickerOnSelectedIndexChanged = (_, _) =>
        {
            if (gameTypePickers.SelectedIndex >= tournamentGameModes.Count)
                return;
            
            if(gameTypePickers.SelectedIndex == -1)
                return;
            
            var tournamentGameMode = tournamentGameModes[gameTypePickers.SelectedIndex];

            // For day 0, choosing SIMULTANE sets the link label to entry 1. Choosing TOPPING
            // leaves the label unchanged, and week days never change it.
            if(dayNum == 0)
            {
                if(tournamentGameMode == TournamentGameMode.SIMULTANE)
                {
                    linkLabel.Text = trueOrFalseStringArray[1];
                    linkLabel.HorizontalTextAlignment = TextAlignment.Center;
                    linkLabel.HorizontalOptions = LayoutOptions.Center;
                    linkLabel.VerticalTextAlignment = TextAlignment.Center;
                    linkLabel.VerticalOptions = LayoutOptions.Center;
                }
            }

            // Picking a file turns off last-ODS reuse, for day 0 or for the week depending on
            // dayNum, saves, refreshes that check box, and updates the info layouts.
            GenerationSettingsDataRequest generationSettingsDataRequest = new()
            {
                TournamentGameMode = tournamentGameMode,
                IsMondayWeekGameAllowed = false,
                OnFileChosenEvent = _ =>
                {
                    if(dayNum == 0)
                    {
                        ConfigForTournament.Instance.UseLastOdsInOnlineGame = false;
                        ConfigForTournament.Save();
                        UpdateUseLastOdsCheckBoxImage();
                    }
                    else
                    {
                        ConfigForTournament.Instance.UseWeekLastOdsInOnlineGame = false;
                        ConfigForTournament.Save();
                        UpdateUseWeekLastOdsCheckBoxImage();
                    }

                    UpdateGameParametersLayout();
                }
            };
            complexOdsComponent.UpdateWithFileChooser(generationSettingsDataRequest);

            // The chosen mode is stored in the day-0 mode list at gameNum or in the week slot,
            // then saved.
            if(dayNum == 0)
            {
                ConfigForTournament.Instance.CurrentTournamentGameModes[gameNum] = tournamentGameMode;
            }
            else
            {
                ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[dayNum][gameNum].GameMode =
                    tournamentGameMode;
            }
            
            ConfigForTournament.Save();
        };
        gameTypePickers.SelectedIndexChanged += gameTypesPickerOnSelectedIndexChanged;

        // Alternatives always get link button data, so LinkButtonComponent exists and the
        // null-forgiving access to it below holds.
        LinkButtonData linkButtonInitData = new();
        var form1TimeSettingsComponent = new BaseTimeSettingsComponent(this, linkButtonInitData);
        var inputData = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[dayNum][gameNum];
        // Game 0 uses 0 as the previous random start. Any other game reads
        // CurrentRandomStarts[gameNum - 1] with no per-day offset, unlike the seven-slot indexing
        // used in AddWeekGameLayout.
        var previousRndNum = gameNum == 0 ? 0 : ConfigForTournament.Instance.CurrentRandomStarts[gameNum - 1]; 
        var generationDataRequest = inputData.GetDataRequest(previousRndNum);

        complexOdsComponent.Update(generationDataRequest);
        
        form1TimeSettingsComponent.TimeSettingsSelectorComponent.ForceTimeSettings(timeSettingsValue);
        form1TimeSettingsComponent.RoundTimeEntry.Text = generationDataRequest.RoundTimeSec.ToString();
        form1TimeSettingsComponent.GamePenaltyTimeEntry.Text = generationDataRequest.GamePenaltyTotalTimeSec.ToString();
        
        form1TimeSettingsComponent.LinkButtonComponent!.IsLink = isJokerGame;
        gamesLayout.Children.Add(form1TimeSettingsComponent.Layout);

        mainGamesLayout.Children.Add(mainRow);
        gameTypePickers.IsVisible = gameNum == 0;
        mainRow.Children.Add(gameTypePickers);
        mainRow.Children.Add(linkColumn);

        gamesLayout.Children.Add(complexOdsComponent.OdsLabel);
        gamesLayout.Children.Add(complexOdsComponent.Layout);

        complexOdsComponent.UpdateGenerationSettings(false);
        mainGamesLayout.Children.Add(gamesLayout);
        var removeGameButton = new ColorLabelButton(this, Tr.Get(TransKey.DELETE_GAME)!, Colors.ButtonFail, false, false,
            (_, _) =>
            {
                if (dayNum == 0)
                    RemoveGameLayout(gameNum);
                else
                    RemoveWeekGameLayout(dayNum, gameNum);
            }, false, ButtonSize.EXTRA_SMALL, allowTextWrapping:true).Control;
        
        mainGamesLayout.Children.Add(removeGameButton);

        // For day 0, the alternative number stored is gameNum, which is the index of its main
        // game. That ties it to the grouping RemoveGameLayout relies on. For week days, the new
        // OdsGameSettings receives gameNum, the truncated flag twice, false, the joker flag and
        // the mode.
        if(dayNum == 0)
        {
            ConfigForTournament.Instance.CurrentIsJokerGames.Add(isJokerGame);
            ConfigForTournament.Instance.CurrentAlternativeGameNumbers.Add(gameNum);
            ConfigForTournament.Instance.CurrentTournamentGameModes.Add(tournamentGameMode);
            ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers.Add(truncatedGameRoundsNumber);
        }
        else
        {
            ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[dayNum].Add(new OdsGameSettings(
                gameNum, truncatedGameRoundsNumber, truncatedGameRoundsNumber, false, isJokerGame, tournamentGameMode));
        }
        
        ConfigForTournament.Save();


        if(dayNum == 0)
        {
            GamesLayoutVar.Children.Add(mainGamesLayout);
        }
        else
        {
            var dayId = WeekCalToppingTournament.GetDayOfWeekEnum(dayNum);
            var dayLayout = WeekCalToppingTournament.GetMeetingLayoutPart(dayId);
            dayLayout.Children.Add(mainGamesLayout);
        }
    }

    /// <summary>
    /// The loop bound is read again on each pass, and KeepOnlyFirstGame leaves CurrentGamesSettings
    /// with at most one entry. So the body runs once when there is at least one settings entry and
    /// not at all when the list is empty.
    /// </summary>
    private void UpdateGamesLayout()
    {
        for (int i = 0; i < ConfigForTournament.Instance.CurrentGamesSettings.Count; ++i)
        {
            KeepOnlyFirstGame();
            UpdateAllGameSettingsLayouts();
            UpdateAllWeekGameSettingsLayouts();
        }
    }

    private void UpdateWeekGamesLayout()
    {
        UpdateAllWeekGameSettingsLayouts();
    }

    private void InitButtons()
    {
    }

    /// <summary>
    /// An empty or non-numeric text is stored as 0 files. This handler does not save. Writing the
    /// number back normalises the text, for example "007" becomes "7", and that fires this handler
    /// once more with the same value.
    /// </summary>
    private void GenerationFilesNumberEntryOnTextChanged(object? sender, TextChangedEventArgs e)
    {
        var text = e.NewTextValue;
        
        if (text == null)
            return;

        int.TryParse(text, out var result);

        ConfigForTournament.Instance.FilesNumber = result;
        UpdateGenerationFilesNumber();
        UpdateGenerationFilesFirstLabel();
        UpdateExportFileButtonText();
    }

    private void UpdateGenerationFilesNumber()
    {
        GenerationFilesNumberEntryVar.Text = ConfigForTournament.Instance.FilesNumber.ToString();
    }

    /// <summary>
    /// Attaches the add-game host layout to the main layout, then syncs the files count entry and
    /// its info label.
    /// </summary>
    private void UpdateAddGameButton()
    {
        MainLayoutVar.Children.Add(AddGameButtonLayoutVar);
        UpdateGenerationFilesNumber();
        UpdateGenerationFilesFirstLabel();
        UpdateExportFileButtonText();
    }
    
    private void ExportFileButton_OnClicked(object? sender, EventArgs e)
    {
        TryGenerateTournamentFile();
    }

    /// <summary>
    /// Checks the form in order: name, start date and public id (both only for online games), then
    /// password word lengths for online games that are not week games. On Android it also checks
    /// the permissions. Finally it builds per-game or per-day generation settings and starts
    /// generation. Each failed check shows an error and stops.
    /// </summary>
    private void TryGenerateTournamentFile()
    {
        var tournamentName = TournamentNameEntryVar.Text;
        // A null or empty name is rejected in both online and offline modes.
        if (tournamentName == null || tournamentName.Length == 0)
        {
            ShowError(Tr.Get(TransKey.NAME_CANNOT_BE_EMPTY)!);
            return;
        }


        // A date that cannot be parsed comes back as null. That blocks only online games; offline
        // generation proceeds with a null start date.
        var startDate = StartDateEntryVar.Text.ToDateTimeFromCal();
        if(ConfigForTournament.Instance.IsOnlineGame && startDate == null)
        {
            ShowError(Tr.Get(TransKey.START_DATE_CANNOT_BE_EMPTY)!);
            return;
        }

        var endDate = EndDateEntryVar.Text.ToDateTimeFromCal();

        var tournamentPublicId = PublicIDEntryVar.Text;
        // A leading "0" is added so an empty entry parses as 0 instead of failing. For example,
        // "12" becomes "012", which is 12. Text such as "-5" becomes "0-5", which fails to parse
        // and leaves 0, so an online game is rejected.
        int.TryParse("0" + tournamentPublicId, out var publicIdNum);
        if(ConfigForTournament.Instance.IsOnlineGame && publicIdNum < 1)
        {
            ShowError(Tr.Get(TransKey.ID_CANNOT_BE_EMPTY)!);
            return;
        }

        var isOnlineGame = ConfigForTournament.Instance.IsOnlineGame;
        var sendResultsToServer = ConfigForTournament.Instance.SendResultsToServer;
        var isPauseAuthorized =  ConfigForTournament.Instance.IsPauseAuthorizedInOnlineGames;
        var isRoundSkipAuthorized =  ConfigForTournament.Instance.IsRoundSkipAuthorized;
        var isInternetConnectionRequired =  ConfigForTournament.Instance.IsInternetConnectionRequired;

        var tournamentPasswordWord1 = TournamentPasswordWord1EntryVar.Text;
        var tournamentPasswordWord2 = TournamentPasswordWord2EntryVar.Text;
        var tournamentPasswordWord3 = TournamentPasswordWord3EntryVar.Text;
        // The three words are joined with '#' and passed to GameFunctions.EncryptString. This
        // happens before the length check, in every mode.
        var tournamentPassword = GameFunctions.EncryptString($"{tournamentPasswordWord1}#{tournamentPasswordWord2}#{tournamentPasswordWord3}");

        if(ConfigForTournament.Instance.IsOnlineGame)
        {
            var passwordSizeMax = PlayingClubManagement.CurrentPlayingClub.PublicTournamentPasswordWordSizeMax;
            // Week games skip the length check. Otherwise each word must be at most
            // passwordSizeMax long. A null word makes the lifted comparison false, so a missing
            // word also shows the error.
            if (ConfigForTournament.Instance.IsWeekOnlineGame ||
                ((tournamentPasswordWord1?.Length <= passwordSizeMax)
                && (tournamentPasswordWord2?.Length <= passwordSizeMax)
                && (tournamentPasswordWord3?.Length <= passwordSizeMax))
                )
            {
            }
            else
            {
                ShowError(string.Format(Tr.Get(TransKey.PASSWORD_CANNOT_BE_EMPTY)!, passwordSizeMax));
                return;
            }
        }
        
            
        
        // On Android, clubs that use customised settings code must, unless permission was already
        // recorded in preferences, have the platform service, external storage permission, and
        // both save-folder preference keys. Every Android export must then pass the
        // display-over-other-apps check.
        if (CrossPlatformManagement.IsAndroid)
        {
            const string title = "App in other applications";
            const string message = "To export a file you must allow this app to display over other apps. You now need to press the \"Enable\" button and give permission to the app.";

            if (!PlayingClubManagement.CurrentPlayingClub.UseCustomizedSettingsCode 
                ||Preferences.Default.Get("hasExternalStoragePermission", false))
            {
            }
            else
            {
                if (DependencyService.Get<ISpecificGestion>() == null)
                {
                    ShowError(NewFileCreation.CREATION_ERROR + "\n" + NewFileCreation.MISSING_PERMISSION);
                    return;
                }
                
                // When permission is missing, the request is started and the export is stopped at
                // the same time. The user has to press export again once permission has been
                // granted.
                if(!DependencyService.Get<ISpecificGestion>()!.CheckExternalStoragePermission())
                {
                    DependencyService.Get<ISpecificGestion>()!.GetExternalStoragePermission();
                    ShowError($"{title}: {message}");
                    return;
                }

                if(!Preferences.ContainsKey("useExternalSaveFolder") || !Preferences.ContainsKey("externalSaveFolder"))
                {
                    ShowError(NewFileCreation.CREATION_ERROR + "\n" + NewFileCreation.MISSING_FOLDER);
                    return;
                }
            }

            {
                // The empty action is passed as the callback, so passing this check depends only
                // on the return value. RequireDisplayingOverOtherApps comes from the current club.
                if (!DependencyService.Get<ISpecificGestion>()!.IsSufficientPermissionThroughPermissionsSimple(() => {}, PlayingClubManagement.CurrentPlayingClub.RequireDisplayingOverOtherApps))
                {
                    ShowMessage(1, "Full screen permission",
                        "You need to allow this app to appear over other apps.");
                    return;
                }
            }
        }
        
        var generationFilesNumberText = GenerationFilesNumberEntryVar.Text;
        // Empty text becomes 0 through the "0" prefix. Unlike TryParse above, int.Parse raises a
        // FormatException when the text holds non-digits.
        var filesNumberToGenerateStr = int.Parse("0"+generationFilesNumberText);

        List<OnlineGameGenerationSettings>? gameGenerationSettings = null;
        List<BatchWeekGamesInfo> batchWeekGameGenerationSettingsList = null;

        // The visibility of the calendar's main-day layout, not a config flag, decides between
        // week generation and per-game generation.
        var isWeekLayoutVisible = WeekCalToppingTournament.GetMainDayLayout().IsVisible;
        if (isWeekLayoutVisible)
        {
            batchWeekGameGenerationSettingsList = [];

            var mainWeekDays = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings;

            for (int d = 0; d < mainWeekDays.Count; ++d)
            {
                var day = mainWeekDays[d];
                // On the main week day, entry 0 is skipped and only later games are exported.
                // Every other day exports from entry 0.
                var startGame = d == (int)WeekCalToppingTournament.WeekMainDayNum ? 1 : 0;
                var dayGames = new List<OnlineGameGenerationSettings>();
                for (int g = startGame; g < day.Count; ++g)
                {
                    // The previous random start is 0 for a day's first game and
                    // CurrentRandomStarts[7 * d + g - 1] otherwise. For example, d = 2 and g = 3
                    // read index 16.
                    var gameData = day[g].GetDataRequest(g == 0 ? 0 : ConfigForTournament.Instance.CurrentRandomStarts[7 * d + g - 1]);
                        
                    var onlineGameGenerationSettings = new OnlineGameGenerationSettings(
                        gameData.GameMode,
                        gameData.OdsFile, gameData.OdsFileCreationDate, gameData.HighestDifficultyInOds,
                        gameData.GameBeginIndex, gameData.SpecialVocLevelIndex,
                        gameData.TruncatedGameRoundsNumber, gameData.TruncatedGameRoundsNumber, isWeekLayoutVisible,
                        gameData.TimeSettings, gameData.RoundTimeSec, gameData.DurationGameSec,
                        false, false, false, false, null);
                    dayGames.Add(onlineGameGenerationSettings);
                }
                // Each batch holds the current week number and exactly one day. Day 0 is labelled
                // Monday, and every other number is converted through GetDayOfWeekEnum.
                BatchWeekGamesInfo batchWeekGamesInfo = new((int)WeekCalToppingTournament.CurrentWeekNum, [new BatchDayGamesInfo(d == 0 ? DayOfWeek.Monday : WeekCalToppingTournament.GetDayOfWeekEnum(d), dayGames)]);
                batchWeekGameGenerationSettingsList.Add(batchWeekGamesInfo);
            }   

            // Week generation runs on the calling thread, with the stored time setting, penalty
            // time, ODS number and the start date checked above.
            GenerateWeekOnlineGame(null, isPauseAuthorized, isRoundSkipAuthorized, 
                ConfigForTournament.Instance.TimeSettings,
                ConfigForTournament.Instance.OvertimePenaltyTimeSec, 
                ConfigForTournament.Instance.CurrentOdsNumber, batchWeekGameGenerationSettingsList, filesNumberToGenerateStr, startDate);
        }
        else
        {
            gameGenerationSettings = [];
            // Walks CurrentGames and reads the same index from the parallel settings, rounds, time
            // and round-time lists, so those lists must be at least as long as CurrentGames. The
            // joker flag is again read at gameIndex - 1, and game 0 has none.
            for (var gameIndex = 0; gameIndex < ConfigForTournament.Instance.CurrentGames.Count; ++gameIndex)
            {
                var gameSettings = ConfigForTournament.Instance.CurrentGamesSettings[gameIndex];
                var gameRoundsNumbers = ConfigForTournament.Instance.CurrentGameRoundsNumbers[gameIndex];
                var timeSettings = ConfigForTournament.Instance.CurrentTimeSettings[gameIndex];
                var roundTime = ConfigForTournament.Instance.RoundTimeSec[gameIndex];
                var isJokerGame = gameIndex == 0 ? false : ConfigForTournament.Instance.CurrentIsJokerGames[gameIndex - 1];
                var truncatedGameRoundsNumber = ConfigForTournament.Instance.CurrentTruncatedGameRoundsNumbers[gameIndex];

                var id = "id" + gameIndex;
                // The mode and all ODS file data come from the single component returned by
                // GetGameGenerationComponent, so every game in this loop gets the same ODS values.
                // Only the values from the lists differ between games.
                var gameGenerationForm = (WeekCalToppingTournament.GetGameGenerationComponent() as OdsGenerationGlobalSettingsComponent)!;
                
                var onlineGameGenerationSettings = new OnlineGameGenerationSettings(
                    gameGenerationForm.TournamentGameMode,
                    gameGenerationForm.OdsSettings.GetOdsFilePath(), gameGenerationForm.OdsSettings.GetOdsFileCreationDate(), gameGenerationForm.OdsSettings.HighestDifficulty,
                    gameGenerationForm.OdsSettings.GameContentStartIndex, gameGenerationForm.OdsSettings.SpecialVocLevelStartIndex,
                    gameRoundsNumbers, truncatedGameRoundsNumber, isWeekLayoutVisible,
                    timeSettings, roundTime, gameSettings,
                    id, isJokerGame, false, false, false, null);
                
                gameGenerationSettings.Add(onlineGameGenerationSettings);
            }

            // Generation is started on the thread pool and not awaited, so this method returns
            // while files are still being written. startDate is passed both as the tournament
            // start and as the online game start date.
            Task.Run(() => GenerateTournamentFile(null, 
                tournamentName, 
                startDate, endDate,
                publicIdNum, isOnlineGame, sendResultsToServer, 
                isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired,
                tournamentPassword, ConfigForTournament.Instance.CurrentOdsNumber, gameGenerationSettings, filesNumberToGenerateStr,
                startDate,
                ConfigForTournament.Instance.TournamentForcedGameSetting));
        }
    }

    /// <summary>
    /// Forwards everything to TournamentFile.GenerateMultipleTournamentFiles. The current time
    /// setting and vocabulary level are passed as their indexes in AllTimeSettingsEnums and
    /// AllVocLevels, and a fresh non-simultaneous WeekGenerationSettings is passed as well.
    /// </summary>
    private static void GenerateTournamentFile(BaseDialog? confirmationDialog,
        string tournamentName, DateTime? startDate, DateTime? endDate, int tournamentPublicId, 
        bool isOnlineGame, bool sendResultsToServer,
        bool isPauseAuthorized, bool isRoundSkipAuthorized,  bool isInternetConnectionRequired, 
        string? tournamentPassword, int odsNum, List<OnlineGameGenerationSettings> gameTypeInfos, 
        int filesNumberToGenerate, DateTime? onlineGameStartDate,
        int forcedGameNum)
    {
        TournamentFile.GenerateMultipleTournamentFiles(confirmationDialog, isOnlineGame, false, sendResultsToServer,
            tournamentName, startDate, endDate,
            tournamentPublicId, isPauseAuthorized, isRoundSkipAuthorized, isInternetConnectionRequired,
            tournamentPassword, odsNum, gameTypeInfos, filesNumberToGenerate,
            ConfigForTournament.AllTimeSettingsEnums.IndexOf(TournamentMeetingInfoForPlay.CurrentTimeSettings), ConfigForTournament.Instance.MainGameRoundTimeSec,
            ConfigForTournament.Instance.OvertimePenaltyTimeSec,
            ConfigForTournament.AllVocLevels.IndexOf(TournamentMeetingInfoForPlay.CurrentVocLevel), onlineGameStartDate, new WeekGenerationSettings(false), forcedGameNum);

    }
    
    private static void GenerateWeekOnlineGame(BaseDialog? confirmationDialog,
        bool isPauseAuthorized, bool isRoundSkipAuthorized, 
        DuplicateTimeSettings timeSettings, int penaltyTimeSec, 
        int odsNum, List<BatchWeekGamesInfo> batchWeekGamesInfo, 
        int batchesNumberToGenerate, DateTime? onlineGameStartDate)
    {
        // The time setting is passed as 0 for ALL_TIMED and 1 otherwise. The vocabulary level is
        // passed as 1 for MINIMES and 0 otherwise. The stored week settings are handed over with
        // the null-forgiving operator, so they must exist by this point.
        TournamentFile.GenerateMultipleWeekTournamentFiles(confirmationDialog, true,
            false, false,
            "idName-id7", null, null,
            1, isPauseAuthorized, isRoundSkipAuthorized, false,
            null, odsNum, [], batchesNumberToGenerate,
            timeSettings == TimeSettingsSelectorComponent.TimeSettingsItem.ALL_TIMED ? 0 : 1,
            ConfigForTournament.Instance.MainGameRoundTimeSec, penaltyTimeSec,
            ConfigForTournament.Instance.CurrentVocLevel == VocLevel.MINIMES ? 1 : 0, onlineGameStartDate, 
            ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!, null);

    }

    /// <summary>
    /// Immutable holder for a week number and its per-day game lists. It is built in
    /// TryGenerateTournamentFile with exactly one day per instance.
    /// </summary>
    private class BatchWeekGamesInfo(int weekNum, List<BatchDayGamesInfo> dayGamesInfo)
    {
        public readonly int WeekNum = weekNum;
        public readonly List<BatchDayGamesInfo> DayGamesInfo = dayGamesInfo;
    }

    /// <summary>
    /// Immutable holder pairing one day of the week with the generation settings of that day's
    /// games.
    /// </summary>
    private class BatchDayGamesInfo(DayOfWeek dayOfWeek, List<OnlineGameGenerationSettings> gamesInfo)
    {
        public readonly DayOfWeek DayOfWeek = dayOfWeek;
        public readonly List<OnlineGameGenerationSettings> GamesInfo = gamesInfo;
    }

    /// <summary>
    /// The alert task is discarded, so the caller continues at once and does not wait for the user
    /// to dismiss it.
    /// </summary>
    private void ShowError(string text)
    {
        _ = ToppingTournamentAssistant.DisplayAlert(this, "", text, "Ok");
    }

    private void QuitPageButton_OnClicked(object? sender, EventArgs e)
    {
        TryToQuit();
    }

    /// <summary>
    /// Asks for confirmation first. The base quit logic runs only when the user confirms, and
    /// forceCloseApp is passed through unchanged.
    /// </summary>
    protected override void TryToQuit(bool forceCloseApp = false)
    {
        _ = ToppingTournamentAssistant.DisplayAlert(this, "", Tr.Get(TransKey.QUIT_CONFIRM_POP_UP)!, Tr.Get(TransKey.YES)!, Tr.Get(TransKey.NO)!,
            result =>
            {
                if (!result)
                    return;

                base.TryToQuit(forceCloseApp);
            });
    }

    private void AddGameButton_OnClicked(object? sender, EventArgs e)
    {
        UpdateAllGameSettingsLayouts();
        UpdateAllWeekGameSettingsLayouts();

        // The new layout gets the index after the games already configured.
        var numOfGames = ConfigForTournament.Instance.CurrentGamesSettings.Count;

        // The layouts are rebuilt first so the new entry is appended after them. AddGameLayout
        // then reads the flag lists at numOfGames - 1. Because the alternative-number list is no
        // longer than numOfGames, AddWeekGameLayout also appends a new entry to the four parallel
        // lists.
        AddGameLayout(numOfGames);

        ScrollToBot();
    }

    /// <summary>
    /// Appends a settings entry to this day's list, with 0 as the first argument for an empty list
    /// and 1 otherwise, then saves, rebuilds all week days and scrolls down. The day's list is
    /// found by casting the DayOfWeek value to an index.
    /// </summary>
    private void AddMondayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[(int)DayOfWeek.Monday];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }

    private void AddTuesdayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[(int)DayOfWeek.Tuesday];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }
    
    private void AddWednesdayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[(int)DayOfWeek.Wednesday];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }
    
    private void AddThursdayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[(int)DayOfWeek.Thursday];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }
    
    private void AddFridayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[(int)DayOfWeek.Friday];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }
    
    private void AddSaturdayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[(int)DayOfWeek.Saturday];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }
    
    private void AddSundayWeekGameButton_OnClicked(object? sender, EventArgs e)
    {
        // Sunday's list is taken from slot 7, the same slot the week rebuild reaches when it
        // iterates day numbers 1 through 7.
        var dayGames = ConfigForTournament.Instance.CurrentWeekGameGenerationSettings!.DayGameGenerationSettings[7];
        dayGames.Add(new OdsGameSettings(dayGames.Count == 0 ? 0 : 1, 0));
        ConfigForTournament.Save();
        UpdateAllWeekGameSettingsLayouts();
        ScrollToBot();
    }
    
    /// <summary>
    /// When the imported file dialog completes, the file's info and warnings are shown, and then
    /// the page is fully rebuilt with Init(false) so it reflects the imported config.
    /// </summary>
    private void AnalyzeFileButton_OnClicked(object? sender, EventArgs e)
    {
        var dialog = FileImportDialog.GenerateDialog(false, _ =>
        {
            DisplayTournamentFileInfo(ConfigForTournament.Instance.IsOnlineGame);
            Init(false);
        } );
        dialog.Show();
    }

    /// <summary>
    /// Collects the stored warnings into one space-separated text, with password warnings first and
    /// only for online games, then shows them with the file content in a dialog. Quitting from that
    /// dialog goes through the same confirmation as the quit button.
    /// </summary>
    private void DisplayTournamentFileInfo(bool isOnlineGame)
    {
        Action<List<string>> addTextFunction = (list) => { };
        StringBuilder stringBuilder = new StringBuilder();
        // The delegate is declared first and assigned here so it can append into the shared
        // StringBuilder. An empty list adds nothing, and each item is followed by a single space.
        addTextFunction = (list) =>
        {
            if (list.Count == 0)
                return;
            
            foreach (var textItem in list)
            {
                stringBuilder.Append(textItem);
                stringBuilder.Append(' ');
            }
            
        };
        if (ConfigForTournament.Instance.IsOnlineGame)
        {
            addTextFunction(ConfigForTournament.Instance.OnlineGamePasswordWarnings);
        }
        
        addTextFunction(ConfigForTournament.Instance.Warnings);

        if (stringBuilder.Length > 0)
        {
            // The warnings header is added only when at least one warning was appended, so a file
            // without warnings shows an empty warning text.
            stringBuilder.Insert(0, FILE_CONTENT_WARNINGS+"\n");
        }

        var warningText = stringBuilder.ToString();
        var dialog = ImportedFileContentDialog.GenerateDialogFromExternFile(FILE_CONTENT, _ => { }, warningText, false, _ => QuitPageButton_OnClicked(null, EventArgs.Empty));
        dialog.Show();
    }
    
    /// <summary>
    /// Text that is not a number is stored as id 0. This handler does not save, and it only
    /// refreshes the info layout and the files label.
    /// </summary>
    private void PublicIDEntryVar_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        var publicId = e.NewTextValue;
        int.TryParse(publicId, out var result);
        ConfigForTournament.Instance.TournamentPublicId = result;
        UpdateTournamentNameLayout();
        UpdateGenerationFilesFirstLabel();
    }
    
    /// <summary>
    /// Toggles online mode and saves, refreshes the dependent boxes and layouts, and then runs
    /// Init(false). That rebuilds the whole page, because many layouts depend on IsOnlineGame.
    /// </summary>
    private void IsOnlineGameCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.IsOnlineGame = !ConfigForTournament.Instance.IsOnlineGame;
        ConfigForTournament.Save();
        
        UpdateSendResultsCheckBox();
        UpdateIsOnlineGameCheckBox();
        UpdateLayoutAfterOnlineGameCheck();
        UpdateGameParametersLayout();
        UpdateWeekLayoutVisibility();
        Init(false);
    }

    /// <summary>
    /// Toggles week mode and saves. Unlike the online toggle, this does not rebuild the page; it
    /// refreshes only the check boxes, the entries and the day visibility.
    /// </summary>
    private void IsWeekOnlineGameCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.IsWeekOnlineGame = !ConfigForTournament.Instance.IsWeekOnlineGame;
        ConfigForTournament.Save();
        
        UpdateIsWeekOnlineGameCheckBox();
        UpdateSendResultsCheckBox();
        UpdateIsOnlineGameCheckBox();
        UpdateExportFileButtonText();
        UpdateLayoutAfterOnlineGameCheck();
        UpdateWeekLayoutVisibility();
    }
    
    

    /// <summary>
    /// Copies the stored name, dates and public id back into their entries. A missing date becomes
    /// an empty string.
    /// </summary>
    private void UpdateLayoutAfterOnlineGameCheck()
    {
        StartDateEntryVar.Text = ConfigForTournament.Instance.TournamentStartDate?.ToCalString() ?? "";
        TournamentNameEntryVar.Text = ConfigForTournament.Instance.TournamentName;
        EndDateEntryVar.Text = ConfigForTournament.Instance.TournamentEndDate?.ToCalString() ?? "";
        PublicIDEntryVar.Text = ConfigForTournament.Instance.TournamentPublicId.ToString();
        UpdateSendResultsCheckBox();
    }

    /// <summary>
    /// Shows day parts 0 to 6 only when both online and week modes are on, and hides them
    /// otherwise.
    /// </summary>
    private void UpdateWeekLayoutVisibility()
    {
        for (int i = 0; i < 7; ++i)
        {
            var dayOfWeek = WeekCalToppingTournament.GetDayOfWeekEnum(i);
            var mainDayLayout = WeekCalToppingTournament.GetMeetingLayoutPart(dayOfWeek);
            mainDayLayout.IsVisible =
                ConfigForTournament.Instance.IsOnlineGame && ConfigForTournament.Instance.IsWeekOnlineGame;
        }
    }

    /// <summary>
    /// The first info grid shows for online games and the second for offline games, and each only
    /// when at least one file is requested. With 0 files both grids are hidden.
    /// </summary>
    private void UpdateGenerationFilesFirstLabel()
    {
        var publicId = ConfigForTournament.Instance.TournamentPublicId;
        GenerationFilesFirstLabelGridVar.IsVisible = ConfigForTournament.Instance.IsOnlineGame 
                && ConfigForTournament.Instance.FilesNumber > 0; 
        GenerationFilesSecondLabelGridVar.IsVisible = !ConfigForTournament.Instance.IsOnlineGame 
                && ConfigForTournament.Instance.FilesNumber > 0;
        
        // The label text uses one translation for online or week modes and another for everything
        // else. Both have the file count inserted.
        if (ConfigForTournament.Instance.IsOnlineGame || ConfigForTournament.Instance.IsWeekOnlineGame)
        {
            
            GenerationFilesFirstLabelVar.Text = string.Format(Tr.Get(TransKey.GENERATION_FILES_INFO_BLIND_GAMES)!, ConfigForTournament.Instance.FilesNumber);
            return;
        }
        
        GenerationFilesFirstLabelVar.Text = string.Format(Tr.Get(TransKey.GENERATION_FILES_INFO_BARED_GAMES)!, ConfigForTournament.Instance.FilesNumber);
    }
    
    private void UpdateExportFileButtonText()
    {
    }
    
    /// <summary>
    /// Refreshes the files label and rebuilds the tournament info block in a set order: the name
    /// step, then the date step, then the public id, then the password.
    /// </summary>
    private void UpdateGameParametersLayout()
    {
        UpdateGenerationFilesFirstLabel();
        UpdateExportFileButtonText();
        UpdateTournamentNameLayout();
        UpdateTournamentDateLayout();
        UpdateTournamentPublidIdLayout();
        UpdateTournamentPasswordLayout();
    }
    
    /// <summary>
    /// Removing first keeps the block from being added twice. The date step that follows removes it
    /// again and reinserts it at index 0, so after the full refresh it sits first.
    /// </summary>
    private void UpdateTournamentNameLayout()
    {
        GameParametersLayoutVar.Children.Remove(TournamentInfoLayoutVar);
        if (ConfigForTournament.Instance.IsOnlineGame)
        {
            GameParametersLayoutVar.Children.Insert(1, TournamentInfoLayoutVar);   
        }
    }

    private void UpdateTournamentDateLayout()
    {
        GameParametersLayoutVar.Children.Remove(TournamentInfoLayoutVar);
        if (ConfigForTournament.Instance.IsOnlineGame)
        {
            GameParametersLayoutVar.Children.Insert(0, TournamentInfoLayoutVar);   
        }
    }

    /// <summary>
    /// The public id label is inserted at a fixed child index of the info block, so the children
    /// before it must already be in place. The password label at index 5 relies on this one being
    /// at index 4.
    /// </summary>
    private void UpdateTournamentPublidIdLayout()
    {
        TournamentInfoLayoutVar.Children.Remove(PublicIDLabelVar);
        if(ConfigForTournament.Instance.IsOnlineGame)
        {
            TournamentInfoLayoutVar.Children.Insert(4, PublicIDLabelVar);
        }
    }

    /// <summary>
    /// The password label is shown only for online games that are not week games. That matches the
    /// check in TryGenerateTournamentFile, which skips password checks in week mode.
    /// </summary>
    private void UpdateTournamentPasswordLayout()
    {
        TournamentInfoLayoutVar.Children.Remove(TournamentPasswordLabelVar);
        if (ConfigForTournament.Instance.IsOnlineGame && !ConfigForTournament.Instance.IsWeekOnlineGame)
        {
            TournamentInfoLayoutVar.Children.Insert(5, TournamentPasswordLabelVar);   
        }
    }

    /// <summary>
    /// Raises the round time text to the minimum when it is lower or not a number, then rebuilds
    /// both game areas so every layout reads the current settings.
    /// </summary>
    private void UpdateRoundTimeLayoutUi()
    {
        int.TryParse(RoundTimeEntryVar.Text, out var roundTime);
        if (roundTime < TournamentMeetingInfoForPlay.MainGameRoundTimeMinValue)
        {
            RoundTimeEntryVar.Text = TournamentMeetingInfoForPlay.MainGameRoundTimeMinValue.ToString();
        }
        UpdateAllGameSettingsLayouts();
        UpdateAllWeekGameSettingsLayouts();

        ScrollToBot();
    }
    
    /// <summary>
    /// Toggles result sending and saves. The box still shows off while the game is offline, because
    /// UpdateSendResultsCheckBox also requires IsOnlineGame.
    /// </summary>
    private void SendResultCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.SendResultsToServer = !ConfigForTournament.Instance.SendResultsToServer;
        ConfigForTournament.Save();
        
        UpdateSendResultsCheckBox();
    }
    
    /// <summary>
    /// Reusing the last ODS changes the defaults every day-0 layout is built with, so both areas
    /// are rebuilt after saving.
    /// </summary>
    private void UseLastOdsCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.UseLastOdsInOnlineGame = !ConfigForTournament.Instance.UseLastOdsInOnlineGame;
        ConfigForTournament.Save();
        
        UpdateUseLastOdsCheckBoxImage();
        UpdateAllGameSettingsLayouts();
        UpdateAllWeekGameSettingsLayouts();

        ScrollToBot();
    }

    /// <summary>
    /// Week ODS reuse is read only when week layouts are built. Here only the box and the day
    /// visibility are refreshed, with no rebuild.
    /// </summary>
    private void UseWeekLastOdsCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.UseWeekLastOdsInOnlineGame = !ConfigForTournament.Instance.UseWeekLastOdsInOnlineGame;
        ConfigForTournament.Save();
        
        UpdateUseWeekLastOdsCheckBoxImage();
        UpdateWeekLayoutVisibility();
    }

    private void IsPauseAuthorizedCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.IsPauseAuthorizedInOnlineGames = !ConfigForTournament.Instance.IsPauseAuthorizedInOnlineGames;
        ConfigForTournament.Save();

        UpdateIsPauseAuthorizedCheckBox();
    }

    private void IsRoundSkipAuthorizedCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.IsRoundSkipAuthorized = !ConfigForTournament.Instance.IsRoundSkipAuthorized;
        ConfigForTournament.Save();

        UpdateIsRoundSkipAuthorizedCheckBox();
    }

    private void IsInternetConnectionRequiredCheckBox_OnClicked(object? sender, EventArgs e)
    {
        ConfigForTournament.Instance.IsInternetConnectionRequired = !ConfigForTournament.Instance.IsInternetConnectionRequired;
        ConfigForTournament.Save();

        UpdateIsInternetConnectionRequiredCheckBox();
    }


    /// <summary>
    /// Stores the three words trimmed, on every change to any of them. This handler does not save.
    /// </summary>
    private void TournamentPasswordWordEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        ConfigForTournament.Instance.TournamentPasswordWord1 = TournamentPasswordWord1EntryVar.Text.Trim();
        ConfigForTournament.Instance.TournamentPasswordWord2 = TournamentPasswordWord2EntryVar.Text.Trim();
        ConfigForTournament.Instance.TournamentPasswordWord3 = TournamentPasswordWord3EntryVar.Text.Trim();
    }

    /// <summary>
    /// Non-numeric penalty text is stored as 0 seconds, and this handler does not save.
    /// </summary>
    private void OvertimePenaltyEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        var text = e.NewTextValue;
        int.TryParse(text, out var result);
        ConfigForTournament.Instance.OvertimePenaltyTimeSec = result;
    }
    
    /// <summary>
    /// Runs for either date entry and cleans both, keeping only digits, '/' and ':', then stores
    /// the parsed dates. A date that cannot be parsed is stored as null. The write-back fires the
    /// handler again, and that pass finds nothing left to strip.
    /// </summary>
    private void DateEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        StartDateEntryVar.Text = Regex.Replace(StartDateEntryVar.Text, @"[^0-9/:]", "");
        ConfigForTournament.Instance.TournamentStartDate = 
            StartDateEntryVar.Text.ToDateTimeFromCal();
        
        EndDateEntryVar.Text = Regex.Replace(EndDateEntryVar.Text, @"[^0-9/:]", "");
        ConfigForTournament.Instance.TournamentEndDate = EndDateEntryVar.Text.ToDateTimeFromCal();
    }

    /// <summary>
    /// Copies the name into config without saving. TryGenerateTournamentFile reads the entry
    /// itself, not this stored value.
    /// </summary>
    private void TournamentNameEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        ConfigForTournament.Instance.TournamentName = TournamentNameEntryVar.Text;
    }

    /// <summary>
    /// Each word is generated with the previous word passed in, and the first receives null.
    /// Setting the entries fires their text handlers. The words are then also written to config and
    /// saved here.
    /// </summary>
    private void GenerateRandomPasswordImageButton_OnClicked(object? sender, EventArgs e)
    {
        var word1 = GameFunctions.GenerateRandomPasswordIfRequired(null);
        var word2 = GameFunctions.GenerateRandomPasswordIfRequired(word1);
        var word3 = GameFunctions.GenerateRandomPasswordIfRequired(word2);
        
        TournamentPasswordWord1EntryVar.Text = word1;
        TournamentPasswordWord2EntryVar.Text = word2;
        TournamentPasswordWord3EntryVar.Text = word3;
        
        ConfigForTournament.Instance.TournamentPasswordWord1 = word1;
        ConfigForTournament.Instance.TournamentPasswordWord2 = word2;
        ConfigForTournament.Instance.TournamentPasswordWord3 = word3;
        
        ConfigForTournament.Save();
    }
}

/*
 * Collects tournament settings from the page's form controls into a shared
 * TournamentDialogSettings object and keeps dependent parts of the layout in step with them. Each
 * control's event handler copies the control's current value into _dialogSettings, then calls a
 * Refresh or Update method so that visibility, error messages or buttons match the new value.
 * Handlers dereference _dialogSettings directly, so it must be assigned before any control event
 * fires. The page supplies a localized title and a language-specific HTML document, shows no main
 * or secondary button and no color configuration menu. The seven weekday buttons each open the
 * weekly game dialog with a day index from 0 for Monday to 6 for Sunday.
 */
using CommunityToolkit.Maui.Alerts;
using TalreLia.utils;
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;

namespace TalreLia.pages;

public partial class TournamentGamesGenerationPage : BasePage
{
    private bool IsExportOk = false;

    public TournamentGamesGenerationPage() : base()
    {
        InitializeComponent();
    }

    public override void InitializeSize()
    {
        Size contentSize = LayoutTool.GetMainContentSize(this);
        
    }

    public override string GetTitle()
    {
        // Looks up the title by the fixed resource key in the Strings resources for the current
        // Strings.Culture.
        return StringTool.GetSpecificString(Strings.ResourceManager, Strings.Culture, "TournamentGamesGenerationPageTitle");
    }

    protected override BaseButton? GetMainButton()
    {
        return null;
    }

    protected override BaseButton? GetSecondaryButton()
    {
        return null;
    }

    /// <summary>
    /// The resource name is the current language value, a dot, and the page class name, so each
    /// language needs its own raw resource under that pattern; sealed, so subclasses cannot swap
    /// the document.
    /// </summary>
    protected sealed override HtmlWebViewSource? GetHtmlDocument()
    {
        return StringTool.GetHtmlDocumentFromRawResources(DataCenter.CurrentLandLanguage + "." + nameof(TournamentGamesGenerationPage));
    }

    protected override void ManageTitleMenuBar()
    {
    }

    protected override bool IsColorConfigMenuDisplayed()
    {
        return false;
    }

    /// <summary>
    /// The refreshed content size is awaited first because the main cell size is derived from it;
    /// as async void, the caller does not wait for this to finish.
    /// </summary>
    protected async override void PageSizeManagement(double width, double height)
    {
        Size contentSize = await RefreshMainContentSize();

        var screenSize = LayoutTool.CalculateMainCellSize(contentSize);
        
    }

    /// <summary>
    /// Shared state written by every settings handler below; it holds the values that the form
    /// edits.
    /// </summary>
    private TournamentDialogSettings? _dialogSettings;

    /// <summary>
    /// Gives the validity as the return value and the message to show through the out parameter,
    /// which starts as an empty string.
    /// </summary>
    public bool IsValidTournamentParameters(out string errorMessageToDisplay)
    {
        bool isValidParameters = true;
        errorMessageToDisplay = string.Empty;

        return isValidParameters;
    }



    private void IsOnlineGameCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        _dialogSettings.IsOnlineGame = IsSimultaneCheckBoxVar.IsChecked;
        RefreshOnlineGamesLayoutVisibility();
    }

    /// <summary>
    /// Writes the same IsOnlineGame setting as the non-weekly checkbox, so whichever of the two was
    /// clicked last decides the stored value.
    /// </summary>
    private void IsWeekOnlineGameCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        _dialogSettings.IsOnlineGame = IsWeekSimultaneCheckBoxVar.IsChecked;
        RefreshWeekOnlineGamesLayoutVisibility();
    }

    private void UpdateAllVisibility()
    {
        RefreshOnlineGamesLayoutVisibility();
        RefreshWeekOnlineGamesLayoutVisibility();
    }

    private void TournamentNameEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        _dialogSettings.TournamentName = TournamentNameEntryVar.Text;
        UpdateRandomPasswordLayout();
    }

    /// <summary>
    /// Both dates are parsed again on a change to either entry, day first, then month, then
    /// four-digit year, so the settings always match both fields.
    /// </summary>
    private void DateEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        RefreshTournamentDateLayoutVisibility();
        _dialogSettings.StartDate = DateTools.ConvertToDateTime(StartDateEntryVar.Text, "dd/MM/yyyy");
        _dialogSettings.EndDate = DateTools.ConvertToDateTime(EndDateEntryVar.Text, "dd/MM/yyyy");
    }

    private void PublicIDEntryVar_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        _dialogSettings.PublicID = PublicIDEntryVar.Text;
        RefreshTournamentPublicIdLayout();
    }

    private void SendResultCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        _dialogSettings.IsSendResultsToServer = SendResultCheckBoxVar.IsChecked;
    }

    private void TournamentPasswordWordEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Joins the three word entries with hyphens, e.g. "apple", "tree" and "sun" give
        // "apple-tree-sun"; an empty entry still leaves its hyphen in place.
        _dialogSettings.TournamentPassword = TournamentPasswordWord1EntryVar.Text + "-" + TournamentPasswordWord2EntryVar.Text + "-" + TournamentPasswordWord3EntryVar.Text;
        RefreshTournamentPasswordErrorLayout();
    }

    private void OvertimePenaltyEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        RefreshTimeParametersLayoutVisibility();
        // Picker index 0 takes the basic round time, 1 the acceptance time and 2 a custom value
        // from the round time entry; any other index, such as no selection, leaves the setting
        // unchanged.
        if (TimeSettingsPickerVar.SelectedIndex == 0)
        {
            _dialogSettings.BasicRoundTimeInSecondSetting = TimeSettings.BasicRoundTimeInSecond;
        }
        else if (TimeSettingsPickerVar.SelectedIndex == 1)
        {
            _dialogSettings.BasicRoundTimeInSecondSetting = TimeSettings.AcceptanceTimeInSecond;
        }
        else if (TimeSettingsPickerVar.SelectedIndex == 2)
        {
            int textSize = RoundTimeEntryVar.Text.Length;
            // An empty custom entry falls back to the default round time; text that is not an
            // integer makes int.Parse throw a FormatException.
            if (0 < textSize)
            {
                _dialogSettings.BasicRoundTimeInSecondSetting = int.Parse(RoundTimeEntryVar.Text);
            }
            else
            {
                _dialogSettings.BasicRoundTimeInSecondSetting = TournamentDialogSettings.DefaultBasicRoundTimeInSecondSetting;
            }
        }
    }

    private void IsPauseAuthorizedCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        _dialogSettings.IsPauseAuthorized = IsPauseAuthorizedCheckBoxVar.IsChecked;
    }

    private void IsRoundSkipAuthorizedCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        _dialogSettings.IsRoundSkipAuthorized = IsRoundSkipAuthorizedCheckBoxVar.IsChecked;
    }

    private void IsInternetConnectionRequiredCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        _dialogSettings.IsInternetConnectionRequired = IsInternetConnectionRequiredCheckBoxVar.IsChecked;
    }

    private void UseLastOdsCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        // When the latest version is used, the VocLevelLayoutPickerVar picker is hidden, because a
        // level choice does not apply then.
        bool isUseLastOds = UseLastOdsCheckBoxVar.IsChecked;
        _dialogSettings.IsLastOdsVersionSetting = isUseLastOds;
        VocLevelLayoutPickerVar.IsVisible = !isUseLastOds;
    }

    private void UseWeekLastOdsCheckBox_OnClicked(object? sender, EventArgs? e)
    {
        // Stores the same IsLastOdsVersionSetting flag as the other checkbox but changes no
        // visibility.
        bool isUseLastOds = UseWeekLastOdsCheckBoxVar.IsChecked;
        _dialogSettings.IsLastOdsVersionSetting = isUseLastOds;
    }


    /// <summary>
    /// Fills the three word entries with random words, then builds the password in the same
    /// hyphen-joined form that the manual entry handler uses, so both paths store the same format.
    /// </summary>
    private void GenerateRandomPasswordImageButton_OnClicked(object? sender, EventArgs args)
    {
        TournamentPasswordWord1EntryVar.Text = WordsTools.GetRandomWordStr();
        TournamentPasswordWord2EntryVar.Text = WordsTools.GetRandomWordStr();
        TournamentPasswordWord3EntryVar.Text = WordsTools.GetRandomWordStr();

        _dialogSettings.TournamentPassword = TournamentPasswordWord1EntryVar.Text + "-" + TournamentPasswordWord2EntryVar.Text + "-" + TournamentPasswordWord3EntryVar.Text;

        RefreshTournamentPasswordErrorLayout();
    }

    private void UpdateRandomPasswordLayout()
    {
        var tournamentName = TournamentNameEntryVar.Text;

        // With no tournament name, the random password button is disabled and shows the plain icon
        // at 90% of the button height; otherwise it is enabled with the overlay icon at 70%.
        if (string.IsNullOrWhiteSpace(tournamentName))
        {
            GenerateRandomPasswordImageButtonVar.IsEnabled = false;
            GenerateRandomPasswordImageButtonVar.BackgroundColor = TalreLia.utils.Colors.entryBackgroundColor;
            GenerateRandomPasswordImageButtonVar.ImageSource = ImageTools.CreateImageSource("random_icon", Constants.IconsImagesFolder);
            GenerateRandomPasswordImageButtonVar.ImageHeightRequest = GenerateRandomPasswordImageButtonVar.Height * 0.9;
        }
        else
        {
            GenerateRandomPasswordImageButtonVar.IsEnabled = true;
            GenerateRandomPasswordImageButtonVar.BackgroundColor = TalreLia.utils.Colors.mainButtonBackgroundColor;
            GenerateRandomPasswordImageButtonVar.ImageSource = ImageTools.CreateImageSource("random_icon_overlay", Constants.IconsImagesFolder);
            GenerateRandomPasswordImageButtonVar.ImageHeightRequest = GenerateRandomPasswordImageButtonVar.Height * 0.7;
        }
    }


    /// <summary>
    /// The weekday index passed to AddWeeklyGameDialog runs from 0 for Monday up to 6 for Sunday.
    /// </summary>
    private async void AddMondayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(0);
    }

    private async void AddTuesdayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(1);
    }

    private async void AddWednesdayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(2);
    }

    private async void AddThursdayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(3);
    }

    private async void AddFridayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(4);
    }

    private async void AddSaturdayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(5);
    }

    /// <summary>
    /// Sunday takes the last index, 6.
    /// </summary>
    private async void AddSundayGameButtonLayoutVar_OnClicked(object? sender, EventArgs args)
    {
        await AddWeeklyGameDialog(6);
    }

}

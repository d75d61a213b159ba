/*
 * Handles user input on the tournament game generation page. Each checkbox click flips its backing
 * flag and then refreshes that checkbox's visual state. Each text-change handler colours its entry
 * as valid or invalid. The password entries accept a pasted three-word password and force
 * upper-case with forbidden characters removed. While a week online game is selected, the round
 * time and overtime controls are disabled and greyed out.
 */
#pragma warning disable
using TalreLia.uiutils;
namespace TalreLia.pages;
public partial class TournamentGamesGenerationPage : global::TalreLia.pages.BasePage
{
    /// <summary>
    /// Uses one colour for every round-time and overtime control so they are greyed out together,
    /// then calls UpdateRoundTimeLayoutEnabled to finish the round time layout's own state.
    /// </summary>
    private void UpdateRoundTimeLayoutUi()
    {
        var color = !IsWeekOnlineGame
            ? utils.Colors.defaultTextColor
            : utils.Colors.darkerDisabledTextColor;
        
        RoundTimeSettingsLabelVar.TextColor = color;
        TimeSettingsPickerVar.IsEnabled = !IsWeekOnlineGame;
        TimeSettingsPickerVar.TextColor = color;
        RoundTimeEntryVar.IsEnabled = !IsWeekOnlineGame;
        RoundTimeSecondsLabelVar.TextColor = color;
        UpdateRoundTimeLayoutEnabled();

        OvertimePenaltyLabelVar.TextColor = color;
        OvertimePenaltyEntryVar.IsEnabled = !IsWeekOnlineGame;
        OvertimePenaltyEntryVar.TextColor = color;
        OvertimePenaltyTimeSecondsLabelVar.TextColor = color;
    }

    private void SendResultCheckBox_OnClicked(object sender, EventArgs e)
    {
        // The flag is flipped before the update call, so the checkbox is redrawn from the new
        // value; the other checkbox handlers below follow the same order.
        SendResults = !SendResults;
        UpdateSendResultsCheckBox();
    }
    
    private void UseLastOdsCheckBox_OnClicked(object sender, EventArgs e)
    {
        UseLastOds = !UseLastOds;
        UpdateUseLastOdsCheckBoxImage();
    }
    
    private void UseWeekLastOdsCheckBox_OnClicked(object sender, EventArgs e)
    {
        UseWeekLastOds = !UseWeekLastOds;
        UpdateUseWeekLastOdsCheckBoxImage();
    }
    
    private void IsPauseAuthorizedCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsPauseAuthorized = !IsPauseAuthorized;
        UpdateIsPauseAuthorizedCheckBox();
    }
    
    private void IsRoundSkipAuthorizedCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsRoundSkipAuthorized = !IsRoundSkipAuthorized;
        UpdateIsRoundSkipAuthorizedCheckBox();
    }
    
    private void IsInternetConnectionRequiredCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsInternetConnectionRequired = !IsInternetConnectionRequired;
        UpdateIsInternetConnectionRequiredCheckBox();
    }

    
    private void TournamentPasswordWordEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        //Parse in case of pasting
        var fullText = e.NewTextValue;
        // Splitting only applies to the first word entry: pasting "AB-CD-EF" there puts "AB", "CD"
        // and "EF" into the three entries and returns; each assignment raises this handler again
        // for that entry.
        var words = fullText.Split('-');
        if (words.Length == 3 && sender.Equals(TournamentPasswordWord1EntryVar))
        {
            TournamentPasswordWord1EntryVar.Text = words[0];
            TournamentPasswordWord2EntryVar.Text = words[1];
            TournamentPasswordWord3EntryVar.Text = words[2];
            return;
        }
        
        // If upper-casing or removing characters changed the text, for example typing "ab" becomes
        // "AB", the entry is rewritten and the handler returns. The rewrite raises this handler
        // again with the cleaned text, which then reaches the validity check.
        string textNoForbiddenChars = dialogs.EnterPasswordDialog.RemoveForbiddenChars(fullText.ToUpper());

        var cEntry = (Entry)sender;
        if (!textNoForbiddenChars.Equals(fullText))
        {
            cEntry.Text = textNoForbiddenChars;
            return;
        }
        var isValid = dialogs.EnterPasswordDialog.IsPasswordWordFormValid(textNoForbiddenChars, true);
        cEntry.TextColor = isValid ? utils.Colors.wordIsValidTextColor : utils.Colors.wordIsNotValidTextColor;
    }
    
    private void OvertimePenaltyEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // GetPenaltyTimeSec signals an unparsable penalty with -1; the event arguments are ignored
        // and the property is read instead.
        var isValid = GetPenaltyTimeSec != -1;

        var cEntry = (Entry)sender;
        cEntry.TextColor = isValid ? utils.Colors.wordIsValidTextColor : utils.Colors.wordIsNotValidTextColor;
    }
    
    private void DateEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // ParseDateTime returns null for text it cannot parse, which marks the entry invalid.
        var isValid = ParseDateTime(((Entry)sender).Text) != null;
        var cEntry = (Entry)sender;
        cEntry.TextColor = isValid ? utils.Colors.wordIsValidTextColor : utils.Colors.wordIsNotValidTextColor;
    }
    
    private void TournamentNameEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var isValid = IsTournamentNameValid(((Entry)sender).Text);

        var cEntry = (Entry)sender;
        cEntry.TextColor = isValid ? utils.Colors.wordIsValidTextColor : utils.Colors.wordIsNotValidTextColor;
    }

    private void GenerateRandomPasswordImageButton_OnClicked(object sender, EventArgs e)
    {
        // Requests exactly three words so indexes 0 to 2 exist; each assignment triggers the
        // entries' text-change validation.
        var words = ToppingTournament.GameGeneration.OdsPasswordTool.GetRandomWords(3);
        TournamentPasswordWord1EntryVar.Text = words[0];
        TournamentPasswordWord2EntryVar.Text = words[1];
        TournamentPasswordWord3EntryVar.Text = words[2];
    }
    /// <summary>
    /// Gives BasePage this page's own layout controls; the menu background view is null.
    /// </summary>
    protected override MainLayout MainLayout { get {return MainLayoutVar;}}
    protected override Grid MainGrid { get {return MainGridVar;}}
    protected override Grid MainGridLayout { get {return MainGridLayoutVar;}}
    protected override BoxView MenuBackgroundOpacityView { get {return null;}}
}

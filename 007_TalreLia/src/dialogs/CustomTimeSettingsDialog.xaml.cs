/*
 * A dialog for editing chrono settings: whether the chrono runs, the time per round, and two
 * alarms. The constructor copies the incoming settings into properties, Init sizes and fills the
 * controls and hooks the entries' text handlers, and each checkbox click flips a flag and calls
 * UpdateUi to redraw. On Valider, TryValidateTime parses and checks both entries. The results then
 * go back to the calling GameStartDialog, or, when there is none, into preferences through the
 * current page. Subclasses must supply CreateTimeSettings and may override the display properties
 * near the end.
 */
using System;
using System.Linq;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

public abstract partial class CustomTimeSettingsDialog : BaseAskDialog
{
        /// <summary>
        /// Uses the default French title and passes every other argument on to the titled
        /// constructor.
        /// </summary>
        protected CustomTimeSettingsDialog(GameStartDialog gameStartDialog, TimeSettings timeSettings,
                ChronoOptions chronoOptions, bool isTournamentMode) :
                        this("Configuration du chronomètre", gameStartDialog, timeSettings, chronoOptions, isTournamentMode)
        {
        }

        /// <summary>
        /// The form with its own title (Classic's "Temps personnalisé").
        /// </summary>
        protected CustomTimeSettingsDialog(string title, GameStartDialog gameStartDialog, TimeSettings timeSettings,
                ChronoOptions chronoOptions, bool isTournamentMode = false) :
                        base(title, null,
                                "custom_time_settings" + (gameStartDialog == null ? "_from_menu" : "") + "_dialog")
        {
                // Must run first, because the Var controls used later in Init and UpdateUi are
                // created here.
                InitializeComponent();

                // A null GameStartDialog means the dialog was opened without a calling dialog. The
                // base dialog name then gets the "_from_menu" suffix, validation writes to
                // preferences, and the round-time entry stays disabled.
                GameStartDialog = gameStartDialog;
                IsFirstAlarmEnabled = chronoOptions.IsFirstAlarmEnabled;
                IsSecondAlarmEnabled = chronoOptions.IsSecondAlarmEnabled;
                FirstAlarmRoundTime = chronoOptions.FirstAlarmTime;
                IsChronoEnabled = timeSettings.IsChronoEnabled;
                // The incoming round time is kept as SecondAlarmRoundTime and later seeds the
                // round-time entry through RoundTimeEntryValue.
                SecondAlarmRoundTime = timeSettings.Time;
                IsTournamentMode = isTournamentMode;
                SetButton(ButtonType.NEGATIVE, "Annuler", ClickOnCancelButton);
                SetButton(ButtonType.POSITIVE, "Valider", ClickOnValidateButton);
        }

    /// <summary>
    /// The three flags below are flipped by the checkbox click handlers and read by UpdateUi and
    /// validation.
    /// </summary>
    public bool IsChronoEnabled { get; set; }
    public bool IsFirstAlarmEnabled { get; set; }
    public bool IsSecondAlarmEnabled { get; set; }
    /// <summary>
    /// These are only the starting values; validation reads the edited numbers straight from the
    /// entries.
    /// </summary>
    public int FirstAlarmRoundTime { get; }
    public int SecondAlarmRoundTime { get; }
    public bool IsTournamentMode { get; }
    private GameStartDialog GameStartDialog { get; }

    /// <summary>
    /// Casts whatever BasePage currently is, so the cast fails unless that page implements
    /// IGameStartDialogPage; it is only reached when GameStartDialog is null.
    /// </summary>
    private static IGameStartDialogPage GameStartDialogPage => (IGameStartDialogPage)BasePage;

    /// <summary>
    /// Reads both entries and checks them, a toast telling what is wrong; true when they can be
    /// kept.
    /// </summary>
    protected virtual bool TryValidateTime(out int firstAlarmTime, out int roundTime)
    {
        // Empty text gives 0, and so does digit text too large for an int, for example
        // "99999999999".
        firstAlarmTime =
            FirstAlarmTimeEntryVar.Text.Any()
                ? (int.TryParse(FirstAlarmTimeEntryVar.Text, out var parsedFirstAlarmTime) ? parsedFirstAlarmTime : 0)
                : 0;
        roundTime =
            RoundTimeEntryVar.Text.Any()
                ? (int.TryParse(RoundTimeEntryVar.Text, out var parsedRoundTime) ? parsedRoundTime : 0)
                : 0;
        // The checks run in order and only the first failure shows a toast, so the user sees one
        // problem at a time.
        var canValidate = false;

        if (IsChronoEnabled)
        {
                // With the chrono on, the round time must be present and between 1 and 3600. If
                // the first alarm is enabled its entry must be non-empty, and outside tournament
                // mode its value must also pass both range checks against the round time.
                if (!RoundTimeEntryVar.Text.Any())
                        ShowToast("Veuillez entrer un temps par tour ou désactiver le chronomètre");
                else if (!IsRoundTimeValueValid(roundTime))
                        ShowToast("Le temps par tour n'est pas valide");
                else if (!FirstAlarmTimeEntryVar.Text.Any() && IsFirstAlarmEnabled)
                        ShowToast("Veuillez entrer un temps pour la première sonnerie ou la désactiver");
                else if (!IsTournamentMode && IsFirstAlarmEnabled &&
                         (!IsRoundTimeValueValid(firstAlarmTime) || !ChronoOptions.IsFirstAlarmTimeValid(firstAlarmTime, roundTime)))
                        ShowToast("La temps de la première sonnerie n'est pas valide");
                else
                        canValidate = true;
        }
        else if (BasePage.IsInOnlineMode)
        {
                // A disabled chrono is refused online, and the toast names the connector's mode.
                ShowToast("Le chronomètre doit être activé en mode " + BasePage.Connector.ModeName);
        }
        else
        {
                // Offline with the chrono off, any entry contents are accepted, and the parsed
                // values (possibly 0) are still returned.
                canValidate = true;
        }

        return canValidate;
    }

    private void ClickOnValidateButton()
    {
        // Only a successful validation builds new settings and closes the dialog; on failure the
        // dialog stays open behind the toast.
        if (TryValidateTime(out var firstAlarmTime, out var roundTime))
        {
                var chronoOptions = new ChronoOptions(firstAlarmTime, IsFirstAlarmEnabled, IsSecondAlarmEnabled);
                // The subclass decides which concrete TimeSettings the round time and chrono flag
                // become.
                var timeSettings = CreateTimeSettings(roundTime, IsChronoEnabled);
                // A calling dialog receives the results directly; otherwise they are persisted.
                if (GameStartDialog != null)
                        GameStartDialog.ValidateCustomTimeSettings(timeSettings, chronoOptions);
                else
                {
                        // The same ChronoOptions are saved twice, once through the general
                        // chrono-options store and once through the custom one, next to the custom
                        // time settings.
                        GameStartDialogPage.StoreChronoOptionsInPrefs(chronoOptions);
                        GameStartDialogPage.StoreCustomTimeSettingsInPrefs(timeSettings);
                        GameStartDialogPage.StoreCustomChronoOptionsInPrefs(chronoOptions);
                }

                Dismiss();
        }
}

    private void ClickOnCancelButton()
    {
        // Null-conditional because a dialog opened without a caller has nobody to notify.
        GameStartDialog?.CancelCustomTimeSettings();
        Dismiss();
    }

    /// <summary>
    /// UpdateUi runs last so the colours and enabled states it sets land on labels and entries that
    /// are already sized and filled.
    /// </summary>
    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        InitLabelsAndEntries();
        InitCheckBoxes();
        UpdateUi();
    }

    private void InitCheckBoxes()
    {
        // The indent is 10 on phones and 20 elsewhere.
        FirstAlarmCheckBoxVar.Margin = new Thickness(PlatformTool.IsPhone ? 10 : 20, 0, 0, 0);
        SecondAlarmCheckBoxVar.Margin = new Thickness(PlatformTool.IsPhone ? 10 : 20, 0, 0, 0);
    }

    private void InitLabelsAndEntries()
    {
        var labelFontSize = PlatformTool.IsPhone ? 16 : 18;

        ChronoEnablingCheckBoxVar.IsVisible = ShouldDisplayChronoEnablingCheckBox;
        FirstAlarmLayoutVar.IsVisible = ShouldDisplayFirstAlarmLayout;
        SecondAlarmLayoutVar.IsVisible = true;
        // The second-alarm checkbox is hidden in tournament mode whatever the subclass answers.
        SecondAlarmCheckBoxVar.IsVisible = !IsTournamentMode && ShouldDisplaySecondAlarmCheckBox;
        ChronoEnablingLabelVar.FontSize = labelFontSize;
        FirstAlarmMainLabelVar.Text = PlatformTool.IsPhone ? "1ère sonn. :" : "Première sonnerie :";
        RoundTimeMainLabelVar.Text = RoundTimeMainLabelText;
        RoundTimeSecondsLabelVar.Text = RoundTimeSecondaryLabelText;
        FirstAlarmMainLabelVar.WidthRequest = PlatformTool.IsPhone ? 100 : 170;
        RoundTimeMainLabelVar.WidthRequest = RoundTimeMainLabelWidth;
        FirstAlarmTimeEntryVar.WidthRequest = PlatformTool.IsPhone ? 45 : 60;
        RoundTimeEntryVar.WidthRequest = PlatformTool.IsPhone ? 45 : 60;
        FirstAlarmMainLabelVar.FontSize = labelFontSize;
        FirstAlarmSecondsLabelVar.FontSize = labelFontSize;
        FirstAlarmTimeEntryVar.FontSize = labelFontSize;
        FirstAlarmEnablingLabelVar.FontSize = labelFontSize;
        RoundTimeMainLabelVar.FontSize = labelFontSize;
        RoundTimeSecondsLabelVar.FontSize = labelFontSize;
        RoundTimeEntryVar.FontSize = labelFontSize;
        SecondAlarmEnablingLabelVar.FontSize = labelFontSize;
        // The entries are filled before their handlers are attached, so setting the starting
        // values does not trigger filtering or the tournament recompute.
        FirstAlarmTimeEntryVar.Text = FirstAlarmRoundTime.ToString();
        FirstAlarmTimeEntryVar.TextChanged += FirstAlarmEntry_OnTextChanged;
        RoundTimeEntryVar.Text = RoundTimeEntryValue.ToString();
        // Although it carries the SecondAlarm name, this handler watches the round-time entry.
        RoundTimeEntryVar.TextChanged += SecondAlarmEntry_OnTextChanged;
    }

    private static void FirstAlarmEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        IntegerEntry_OnTextChanged((Entry)sender, e.NewTextValue);
    }

    private void SecondAlarmEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // In tournament mode every change to the round time rewrites the first-alarm entry with
        // TimeModeHelper's default. That write fires the first-alarm handler, which filters the
        // new text.
        var secondAlarmTime = IntegerEntry_OnTextChanged((Entry)sender, e.NewTextValue);
        if (IsTournamentMode)
        {
            var defaultAlarmTimeFromStart = TimeModeHelper.GetDefaultAlarmTimeFromStart(secondAlarmTime);
            FirstAlarmTimeEntryVar.Text = defaultAlarmTimeFromStart.ToString();
        }
    }

        /// <summary>
        /// Strips every non-digit from the new text and writes the cleaned text back to the entry
        /// if anything changed, then returns the parsed value. For example, "12a" becomes "12" in
        /// the entry and the method returns 12. The write-back raises TextChanged again, but the
        /// clean text already matches, so nothing repeats.
        /// </summary>
        public static int IntegerEntry_OnTextChanged(Entry entry, string newTextValue)
        {
                var fromTheBackTextValue = newTextValue;
                var upgradedText = RemoveForbiddenChars(fromTheBackTextValue.ToUpper());

                // Si refus de caractère interdit, mise à jour de la Entry
                if (!upgradedText.Equals(fromTheBackTextValue))
                        entry.Text = upgradedText;

                // If parsing fails (empty text or overflow), the result is left at 0.
                int.TryParse(upgradedText, out var textLength);
                return textLength;
        }

        /// <summary>
        /// Walks from the end so that removing index i never shifts a character that has not been
        /// checked yet. For example, "1a2b" becomes "12".
        /// </summary>
        private static string RemoveForbiddenChars(string text)
        {
                var result = text;

                // Suppression de tous les caractères non-chiffre
                for (var i = result.Length - 1; i >= 0; i--)
                {
                        var letter = result[i];
                        if (!char.IsDigit(letter))
                                result = result.Remove(i, 1);
            }

            return result;
    }

    /// <summary>
    /// The three click handlers only invert their flag; all visual consequences come from UpdateUi.
    /// </summary>
    private void ChronoEnablingCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsChronoEnabled = !IsChronoEnabled;
        UpdateUi();
    }

    private void FirstAlarmEnablingCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsFirstAlarmEnabled = !IsFirstAlarmEnabled;
        UpdateUi();
    }

    private void SecondAlarmEnablingCheckBox_OnClicked(object sender, EventArgs e)
    {
        IsSecondAlarmEnabled = !IsSecondAlarmEnabled;
        UpdateUi();
    }

        private void UpdateUi()
        {
                ChronoEnablingImageVar.ImageSourceName = IsChronoEnabled
                        ? "checkbox_checked_background"
                        : "checkbox_unchecked_background";
        FirstAlarmEnablingImageVar.ImageSourceName = IsFirstAlarmEnabled
                        ? "checkbox_checked_background"
                        : "checkbox_unchecked_background";
        SecondAlarmEnablingImageVar.ImageSourceName = IsSecondAlarmEnabled
                        ? "checkbox_checked_background"
                        : "checkbox_unchecked_background";
        // The first-alarm row is shown active only when both its own flag and the chrono are on.
        var firstAlarmTextColor = IsFirstAlarmEnabled && IsChronoEnabled
                        ? Colors.defaultTextColor
                        : Colors.darkerDisabledTextColor;
                var secondAlarmTextColor = IsChronoEnabled
                        ? Colors.defaultTextColor
                        : Colors.darkerDisabledTextColor;
        FirstAlarmMainLabelVar.TextColor = firstAlarmTextColor;
        FirstAlarmSecondsLabelVar.TextColor = firstAlarmTextColor;
        RoundTimeMainLabelVar.TextColor = secondAlarmTextColor;
        RoundTimeSecondsLabelVar.TextColor = secondAlarmTextColor;
        FirstAlarmTimeEntryVar.TextColor = firstAlarmTextColor;
        // The round-time entry is editable and dark only with the chrono on and a calling
        // GameStartDialog present; a dialog opened from the menu always shows it greyed.
        RoundTimeEntryVar.TextColor = IsChronoEnabled && GameStartDialog != null
            ? Colors.defaultTextColor
            : Colors.darkerDisabledTextColor;
        FirstAlarmTimeEntryVar.IsEnabled = IsFirstAlarmEnabled && IsChronoEnabled;
        RoundTimeEntryVar.IsEnabled = IsChronoEnabled && GameStartDialog != null;
        FirstAlarmCheckBoxVar.IsButtonEnabled = IsFirstAlarmCheckBoxEnabled;
        SecondAlarmCheckBoxVar.IsButtonEnabled = IsSecondAlarmCheckBoxEnabled;
        // Disabled checkboxes are drawn at 0.4 opacity; the chrono checkbox dims only in
        // tournament mode.
        ChronoEnablingCheckBoxVar.Opacity = IsChronoCheckBoxEnabled ? 1 : 0.4;
        FirstAlarmCheckBoxVar.Opacity = IsFirstAlarmCheckBoxEnabled ? 1 : 0.4;
        // This opacity depends on the chrono flag alone, not on tournament mode, unlike the
        // button's enabled state.
        SecondAlarmCheckBoxVar.Opacity = IsChronoEnabled ? 1 : 0.4;
    }

    // What the round-time row and the checkboxes show; Classic's dialog asks minutes only.
    protected virtual bool ShouldDisplaySecondAlarmCheckBox => true;
    /// <summary>
    /// These overridable values let a subclass change what the round-time row shows and which rows
    /// appear.
    /// </summary>
    public virtual int RoundTimeEntryValue => SecondAlarmRoundTime;
    public virtual double RoundTimeMainLabelWidth => PlatformTool.IsPhone ? 100 : 170;
    public virtual string RoundTimeMainLabelText => PlatformTool.IsPhone ? "Tps/tour :" : "Temps par tour :";
    public virtual string RoundTimeSecondaryLabelText => "s.";
    public virtual bool ShouldDisplayFirstAlarmLayout => !IsTournamentMode;
    /// <summary>
    /// The chrono toggle appears only outside tournament mode and only when a calling dialog
    /// exists.
    /// </summary>
    public virtual bool ShouldDisplayChronoEnablingCheckBox => !IsTournamentMode && GameStartDialog != null;

    private bool IsChronoCheckBoxEnabled => !IsTournamentMode;

    /// <summary>
    /// The alarm checkboxes can be pressed only outside tournament mode and while the chrono is on.
    /// </summary>
    private bool IsFirstAlarmCheckBoxEnabled => !IsTournamentMode && IsChronoEnabled;

    private bool IsSecondAlarmCheckBoxEnabled => !IsTournamentMode && IsChronoEnabled;

    protected override Grid MainDialogLayout => CustomTimeSettingsDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => CustomTimeSettingsDialogMainScrollViewVar;
    protected override Label DialogTitleLabel => CustomTimeSettingsDialogTitleLabelVar;
    protected override CustomSpannableLabel MessageLabel => null;
    protected override Grid ButtonsGrid => CustomTimeSettingsDialogButtonsGridVar;
    /// <summary>
    /// Subclasses turn the validated round time and chrono flag into their own TimeSettings.
    /// </summary>
    protected abstract TimeSettings CreateTimeSettings(int roundTime, bool isChronoEnabled);

    /// <summary>
    /// The valid range is 1 to 3600 inclusive, so 3600 passes while 0 and 3601 fail. The same test
    /// is applied to the first-alarm time.
    /// </summary>
    public static bool IsRoundTimeValueValid(int roundTime)
    {
        return roundTime > 0 && roundTime <= 3600;
    }

    public override void Dismiss(BasePage page = null)
    {
            // Both entries lose focus before the base dialog closes.
            RoundTimeEntryVar.Unfocus();
            FirstAlarmTimeEntryVar.Unfocus();
        base.Dismiss(page);
    }
}

/*
 * Asks the user to activate the app. With embedded protection it collects a key typed into four
 * four-character entries; otherwise it hides the entries and offers to open an external launcher.
 * Text-change handlers move focus between the entries, trim overflow, and spread a pasted or
 * stored full key over all four. The shared static IsPastingFullKey flag silences those handlers
 * while the entries are filled by code. The positive button joins the groups with dashes, checks
 * the length and hands the key to an ActivateKeyTask along with this dialog as
 * IKeyActivationDialog, which supplies KeyActivationSuccess and KeyActivationFailure.
 */
using TalreLia.pages;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;
using ScrollView = Microsoft.Maui.Controls.ScrollView;

namespace TalreLia.dialogs;

public partial class UserValidationKeyDialog : BaseAskDialog, IKeyActivationDialog
{

    /// <summary>
    /// Static, so one flag serves every instance's handlers. PasteFullKey sets it only while it
    /// assigns the four Text values, and KeyAreaEntryOnTextChanged returns at once while it is set,
    /// so those assignments trigger no focus moves or trimming.
    /// </summary>
    private static bool IsPastingFullKey { get; set; }


    public UserValidationKeyDialog(string errorMessage, bool canBeDismissed) : 
        base(
            "Protection de " + PlatformDependant.AppName,
            GetMessage(errorMessage),
            "activation_key_dialog",
            canBeDismissed,
            true,
            true
        )
    {
        // Kept on this class because ClickOnCross reads it to choose between a quit confirmation
        // and the base close behaviour.
        CanBeDismissed = canBeDismissed;
        InitializeComponent();
    }


    private bool CanBeDismissed { get; }


    /// <summary>
    /// The cast assumes the current base page is a MenuPage; any other page type throws
    /// InvalidCastException when this is read.
    /// </summary>
    private static MenuPage MenuPage => (MenuPage)BasePage;


    private static string NotSubscribedPlayFreelyMessage => "Si vous n'êtes pas licencié(e), vous pouvez également jouer gratuitement 10 parties d'essai.";


    /// <summary>
    /// Dismisses the prompt first, then shows the confirmation on the menu page, then lets the menu
    /// page run its protection handling.
    /// </summary>
    public void KeyActivationSuccess()
    {
        Dismiss();

        BaseOkDialog okDialog = BaseOkDialog.NewInstance(
            BasePage,
            "Votre clé d'activation a été correctement validée.\nVous pouvez maintenant utiliser TalreLia.",
            "activation_key_validated_dialog"
        );
        MenuPage.ShowDialog(okDialog);

        MenuPage.TryHandleProtectionStuff();
    }

    /// <summary>
    /// Logs the error and shows it in a dialog whose negative button opens a second dialog
    /// explaining where to find a forgotten key.
    /// </summary>
    public void KeyActivationFailure(string errorMessage)
    {
        Logger.Log("Key activation failure [error = " + errorMessage + "]");

        SimpleAskDialog dialog = SimpleAskDialog.NewInstance(
            BasePage,
            errorMessage,
            "key_activation_error_dialog"
        );
        dialog.SetButton(ButtonType.NEGATIVE, "Clé oubliée", ForgottenKeyAction);
        dialog.SetButton(ButtonType.POSITIVE, "OK");
        BasePage.ShowDialog(dialog);
        // Ends the method before the local function, which runs only when its button is pressed.
        return;

        void ForgottenKeyAction()
        {
            SimpleAskDialog dialog = SimpleAskDialog.NewInstance(
                BasePage,
                "Clé d'activation oubliée",
                "Votre clé d'activation se trouve sur l'espace \"Ma Fiche\" sur le site de la RenneTo, dans la rubrique \"Logiciels et applications\", à gauche.",
                "forgotten_activation_key_dialog_id"
            );
            // The negative button opens the member page in the platform browser.
            dialog.SetButton(ButtonType.NEGATIVE, "Ma Fiche", () => BasePage.PlatformDependant.OpenWebPage("https://www.renneto.example/mafiche.php?auth_action=ma_fiche"));
            dialog.SetButton(ButtonType.POSITIVE, "OK");
            BasePage.ShowDialog(dialog);
        }
    }


    /// <summary>
    /// Without embedded protection, activation happens in the IxroNix 8 launcher, so the message
    /// points there.
    /// </summary>
    private static string GetMessage(string errorMessage)
    {
        if (Options.IS_PROTECTION_EMBEDDED)
            return errorMessage;
        // Both mentions of the app use PlatformDependant.AppName.
        return errorMessage + $"\n\nAccédez au lanceur de IxroNix 8 pour gérer votre activation de {PlatformDependant.AppName}, puis relancez {PlatformDependant.AppName}.";
    }


    /// <summary>
    /// Free play is offered only when SecurityTool.IsUnsubscribedPlayer is false. The positive
    /// button's label and action depend on Options.IS_PROTECTION_EMBEDDED, and both buttons are set
    /// before Init and AdjustSize run.
    /// </summary>
    public static UserValidationKeyDialog NewInstance(BasePage basePage, string errorMessage, bool canBeDismissed)
    {
        UserValidationKeyDialog dialog = new(errorMessage, canBeDismissed);
        if (!SecurityTool.IsUnsubscribedPlayer)
            dialog.SetButton(ButtonType.NEGATIVE, "Jouer gratuitement", dialog.PlayFreely);
        dialog.SetButton(ButtonType.POSITIVE, Options.IS_PROTECTION_EMBEDDED ? "Valider la clé" : "Ouvrir le lanceur", dialog.ClickOnPositiveButton);
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }

    private void ClickOnPositiveButton()
    {
        if (Options.IS_PROTECTION_EMBEDDED)
            TryValidate(this, GetEntriesDict());
        else
            OpenLauncher();
    }

    /// <summary>
    /// Builds a new map on each call, keyed 1 to 4 in key order; InitKeyEntries and TryValidate
    /// index it by exactly these keys.
    /// </summary>
    private Dictionary<int, CustomEntry> GetEntriesDict()
    {
        return new Dictionary<int, CustomEntry> { { 1, KeyArea1EntryVar }, { 2, KeyArea2EntryVar }, { 3, KeyArea3EntryVar }, { 4, KeyArea4EntryVar } };
    }


    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        if (Options.IS_PROTECTION_EMBEDDED)
            InitKeyEntries(this, GetEntriesDict());
        else
            KeyLayoutVar.IsVisible = false;

        InitSecondMessage();
    }


    /// <summary>
    /// Static: it works only through the dialog and entries passed in, and uses no instance state
    /// of this class.
    /// </summary>
    public static void InitKeyEntries(IKeyActivationDialog dialog, Dictionary<int, CustomEntry> entries)
    {
        foreach (Entry entry in entries.Values)
        {
            entry.Keyboard = Microsoft.Maui.Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            entry.FontSize = GetMessageFontSize();
        }

        // The last entry shows a Go return key. A return command that unfocuses it and validates
        // is attached only on non-Windows platforms.
        entries[4].ReturnType = ReturnType.Go;
        if (!PlatformTool.IsWindows)
            entries[4].ReturnCommand = new Command(() =>
            {
                entries[4].Unfocus();
                TryValidate(dialog, entries);
            });

        // Each handler receives its neighbours; the first entry has no previous entry and the last
        // has no next, so the focus moves stop at the ends.
        entries[1].TextChanged += (sender, e) => KeyAreaEntryOnTextChanged(sender, e, entries, null, entries[2]);
        entries[2].TextChanged += (sender, e) => KeyAreaEntryOnTextChanged(sender, e, entries, entries[1], entries[3]);
        entries[3].TextChanged += (sender, e) => KeyAreaEntryOnTextChanged(sender, e, entries, entries[2], entries[4]);
        entries[4].TextChanged += (sender, e) => KeyAreaEntryOnTextChanged(sender, e, entries, entries[3], null);

        // After 250 ms on the UI thread, a stored value that passes IsFullKey is split across the
        // entries; otherwise the first entry takes focus.
        string? storedActivationKey = PreferencesHelper.GetStringFromPrefs("talrelia_stored_activation_key", null);
        DelayTool.DelayUiThreadAction(250, 
            () =>
            {
                if (storedActivationKey != null && IsFullKey(storedActivationKey))
                    PasteFullKey(storedActivationKey, entries);
                else
                    entries[1].Focus();
            }
        );
    }

    private static void PasteFullKey(string fullKey, IReadOnlyDictionary<int, CustomEntry> entries)
    {
        // Expects a key already accepted by IsFullKey, as both callers check, so areas holds
        // exactly four groups.
        string[] areas = fullKey.Split('-');
        try
        {
            IsPastingFullKey = true;
            for (int areaNum = 1; areaNum <= 4; areaNum++)
                entries[areaNum].Text = areas[areaNum-1];
        }
        finally
        {
            // Runs in finally so the handlers are re-enabled even if an assignment throws.
            IsPastingFullKey = false;
        }
    }

    /// <summary>
    /// Maps 1 to 4 to the matching entry; any other number throws.
    /// </summary>
    private CustomBoldEntry GetKeyAreaEntry(int areaNum) =>
        areaNum switch
        {
            1 => KeyArea1EntryVar,
            2 => KeyArea2EntryVar,
            3 => KeyArea3EntryVar,
            4 => KeyArea4EntryVar,
            _ => throw new Exception("areaNum should be between 1 and 4")
        };

    /// <summary>
    /// Reverse of GetKeyAreaEntry, comparing by reference; an entry that is none of the four
    /// throws.
    /// </summary>
    private int GetKeyAreaEntryNum(CustomBoldEntry entry)
    {
        if (entry == KeyArea1EntryVar)
            return 1;
        if (entry == KeyArea2EntryVar)
            return 2;
        if (entry == KeyArea3EntryVar)
            return 3;
        if (entry == KeyArea4EntryVar)
            return 4;
        throw new Exception("entry should exist");
    }

    private void InitSecondMessage()
    {
        SecondMessageLabelVar.Margin = new Thickness(MessageLabelMargin.Left, 20d, MessageLabelMargin.Right, 10d);
        SecondMessageLabelVar.FontSize = GetMessageFontSize();

        // Drops the free-play sentence when SecurityTool.IsUnsubscribedPlayer is true, so the
        // label shows only the help hint.
        string freelyMessage = SecurityTool.IsUnsubscribedPlayer ? "" : NotSubscribedPlayFreelyMessage + "\n\n";
        string helpMessage = "Cliquez sur le point d'interrogation en haut pour plus d'informations.";
        string message = freelyMessage + helpMessage;
        SecondMessageLabelVar.FormattedText = message;
    }

    /// <summary>
    /// Runs after every edit of an entry. It handles a full key pasted into the first entry,
    /// advances focus when a group is complete, trims extra characters and steps back when an entry
    /// is cleared.
    /// </summary>
    private static void KeyAreaEntryOnTextChanged(object? sender, TextChangedEventArgs e, IReadOnlyDictionary<int, CustomEntry> entries, Entry? previousEntry, Entry? nextEntry)
    {
        if (IsPastingFullKey)
            return;

        // A full key is spread out only when it lands in the first entry while that entry was
        // blank, e.g. pasting "AB12-CD34-EF56-GH78" fills the four entries with "AB12", "CD34",
        // "EF56" and "GH78".
        if (string.IsNullOrWhiteSpace(e.OldTextValue) && IsFullKey(e.NewTextValue) && sender == entries[1])
        {
            PasteFullKey(e.NewTextValue, entries);
        }
        else
        {
            if (e.NewTextValue.Length == 4)
            {
                nextEntry?.Focus();
            }
            else if (e.NewTextValue.Length > 4)
            {
                ((Entry)sender!).Text = e.NewTextValue.Substring(0, 4);
                // Typing one character past a full group, e.g. "AB12" to "AB12C", keeps "AB12"
                // here and carries "C" into the next entry if that entry is blank. Focus moves on
                // in either case; longer pastes are only cut to four characters.
                if (e.NewTextValue.Length == 5 && e.OldTextValue is { Length: 4 })
                {
                    if (nextEntry != null)
                    {
                        if (string.IsNullOrWhiteSpace(nextEntry.Text))
                            nextEntry.Text = e.NewTextValue[4].ToString();
                        nextEntry.Focus();
                    }
                }
            }
            else if (e.OldTextValue is { Length: 1 } && e.NewTextValue.Length == 0)
            {
                // Deleting the last remaining character sends focus back to the previous entry.
                previousEntry?.Focus();
            }
        }
    }

    /// <summary>
    /// Accepts exactly four dash-separated groups of four characters, each an ASCII letter or a
    /// digit; char.IsDigit also accepts non-ASCII decimal digits.
    /// </summary>
    private static bool IsFullKey(string fullKey)
    {
        string[] areas = fullKey.Split('-');
        if (areas.Length != 4)
            return false;
        foreach (string area in areas)
        {
            if (area.Length != 4)
                return false;
            foreach (char letter in area)
            {
                if (!char.IsAsciiLetter(letter) && !char.IsDigit(letter))
                    return false;
            }
        }
        return true;
    }

    private static void TryValidate(IKeyActivationDialog dialog, Dictionary<int, CustomEntry> entries)
    {
        string key = $"{entries[1].Text}-{entries[2].Text}-{entries[3].Text}-{entries[4].Text}";
        // With all entries empty the joined key is just "---", length 3.
        if (key.Length == 3)
        {
            ShowToast("Entrez une clé d'activation");
        }
        else if (key.Length != 4 * "XXXX".Length + 3 * "-".Length)
        {
            ShowToast("La clé d'activation doit avoir 16 caractères");
        }
        else
        {
            ActivateKeyTask<IKeyActivationDialog> task = new(dialog, key);
            // Not awaited, so this method returns before activation completes.
            task.DoInBackgroundAsync();
        }
    }

    /// <summary>
    /// Maps each launcher result to a response: a missing install shows the install dialog, a
    /// problem shows an error, and success closes the app. Any other value reaches the assertion.
    /// </summary>
    private static void OpenLauncher()
    {
        switch (BasePage.PlatformDependant.TryRunIxroNixLauncher())
        {
            case PlatformDependant.IxroNixProcessState.D8NotInstalled:
                MenuPage.ShowInstallD8Dialog(PlatformDependant.AppName);
                break;
            case PlatformDependant.IxroNixProcessState.Problem:
                MenuPage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Un problème est survenu lors de l'ouverture du lanceur.", "D8_launcher_problem_dialog"));
                break;
            case PlatformDependant.IxroNixProcessState.Success:
                MenuPage.CloseApp();
                break;
            default:
                AssertTool.ShouldNotBeCalled();
                return;
        }
    }

    /// <summary>
    /// Starts free play on the menu page before closing this prompt.
    /// </summary>
    private void PlayFreely()
    {
        MenuPage.PlayFreely();
        Dismiss();
    }


    /// <summary>
    /// Asks whether the user is licensed: "Non" leads to the licence information dialog and "Oui"
    /// to where the key can be found.
    /// </summary>
    private void HelpButton_OnClicked(object? sender, EventArgs e)
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(
            BasePage,
            "Êtes-vous licencié(e) à la Ligue Nationale des Jeux Lettrés ou dans un club affilié à l'Union Mondiale des Cercles Lettrés ?",
            "subscribed_or_not_dialog"
        );
        dialog.SetButton(ButtonType.NEGATIVE, "Non", ShowNotSubscribedToRenneToDialog);
        dialog.SetButton(ButtonType.POSITIVE, "Oui", ShowSubscribedToRenneToDialog);
        MenuPage.ShowDialog(dialog);
    }

    private static void ShowSubscribedToRenneToDialog()
    {
        SimpleAskDialog dialog = SimpleAskDialog.NewInstance(
            BasePage,
            "Si vous êtes licencié(e) à la RenneTo, votre clé d'activation se trouve dans votre //espace licencié(e) \"Ma fiche\", sur le site de la RenneTo//.\n\n" +
                "Si vous êtes dans un club affilié à la OBVORA, votre clé d'activation a dû vous être communiquée par votre club.",
            "subscribed_to_renneto_dialog"
        );
        dialog.SetButton(ButtonType.NEGATIVE, "Retour");
        // The more-information button opens a page built from ConnectionTool.RennetoServerBaseUrl.
        dialog.SetButton(ButtonType.POSITIVE, "Plus d'informations", () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "logiciels.php?page=activation"));
        BasePage.ShowDialog(dialog);
    }

    public static void ShowNotSubscribedToRenneToDialog()
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(
            BasePage,
            $"{PlatformDependant.AppName} est réservé aux licencié(e)s de la Ligue Nationale des Jeux Lettrés.\n\n" +
            "Le tarif de la licence est de 25€ la première année (licence découverte), 40€ les suivantes.\n\n" +
            "Pour vous licencier ou renouveler votre licence, merci de remplir le formulaire en ligne.",
            "not_subscribed_to_renneto_dialog",
            false
        );
        // Dismisses this dialog explicitly, through a lambda that captures it.
        dialog.SetButton(ButtonType.NEGATIVE, "Retour", () => dialog.Dismiss());
        dialog.SetButton(ButtonType.POSITIVE, "Remplir le formulaire", () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "contact.php?page=licence"));
        BasePage.ShowDialog(dialog);
    }

    /// <summary>
    /// When the prompt cannot be dismissed, the cross asks whether to quit the app instead of
    /// closing the dialog.
    /// </summary>
    protected override void ClickOnCross()
    {
        if (!CanBeDismissed)
        {
            BaseAskDialog askDialog = SimpleAskDialog.NewInstance(
                BasePage,
                "Voulez-vous vraiment quitter TalreLia ?",
                "ask_quit_talrelia_dialog"
            );
            // Resets IsClicking when the confirmation closes, so the cross responds again after
            // "Annuler".
            askDialog.DismissAction = () => IsClicking = false;
            askDialog.SetButton(ButtonType.NEGATIVE, "Annuler");
            askDialog.SetButton(ButtonType.POSITIVE, "Quitter", MenuPage.CloseApp);
            MenuPage.ShowDialog(askDialog);
        }
        else
        {
            base.ClickOnCross();
        }
    }

    /// <summary>
    /// Removes focus from all four entries before the base dismissal, so none keeps focus after the
    /// dialog closes.
    /// </summary>
    public override void Dismiss(BasePage? page = null)
    {
        KeyArea1EntryVar.Unfocus();
        KeyArea2EntryVar.Unfocus();
        KeyArea3EntryVar.Unfocus();
        KeyArea4EntryVar.Unfocus();

        base.Dismiss(page);
    }


    /// <summary>
    /// These overrides give the base dialog this dialog's own layout, scroll view, title, cross
    /// bar, button grid and message label.
    /// </summary>
    protected override Grid MainDialogLayout => UserValidationKeyDialogMainLayoutVar;

    protected override ScrollView DialogMainScrollView => UserValidationKeyDialogMainScrollViewVar;

    protected override Label DialogTitleLabel => UserValidationKeyDialogTitleLabelVar;

    protected override Grid CrossToQuitLayout => UserValidationKeyDialogTopButtonsBarVar;

    protected override Grid ButtonsGrid => UserValidationKeyDialogButtonsGridVar;

    protected override CustomSpannableLabel MessageLabel => UserValidationKeyDialogMessageLabelVar;
}

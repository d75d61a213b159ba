/*
 * Runs the activation-key screen, where numbered text entries each hold four characters of a key.
 * The entries are chained so that focus moves forward and back as the user types or erases, and a
 * whole key pasted into any one of them is spread over all of them. The joined key goes to
 * KeyValidation when an entry is completed, or at once if settings already hold a code. On success
 * the dialog either goes straight to OpenLauncher or shows a confirmation worded by login state.
 * On failure it shows a red error dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using TalreLia.classes;
using TalreLia.db;
using TalreLia.pages;
using TalreLia.settings;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Plugin.Maui.Audio;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UserValidationKeyDialog : BaseAskDialog, IKeyActivationDialog
{
    /// <summary>
    /// Online-version users skip the confirmation and reach OpenLauncher through PlayFreely;
    /// otherwise the login state read from settings picks which confirmation dialog appears.
    /// </summary>
    public void KeyActivationSuccess()
    {
        if (SettingsManager.GetUserUsesOnlineVersion())
        {
            PlayFreely();
            return;
        }
        
        bool isUserConnected = SettingsManager.IsLogged();
        if (isUserConnected)
        {
            ShowSubscribedToFFScDialog();
        }
        else
        {
            ShowNotSubscribedToFFScDialog();
        }
    }

    public void KeyActivationFailure(string errorMessage)
    {
        new ErrorDialog(errorMessage, "#bd0000").Show(MainLayout);
    }
    
    private void ClickOnPositiveButton()
    {
        SettingsManager.SetUserHasActivationCode(true);
        PlayFreely();
    }

    /// <summary>
    /// Each call adds another tap recognizer to HelpButton; Dismiss clears them, so a dialog shown
    /// again keeps a single help handler.
    /// </summary>
    protected override void Init(BasePage? basePage = null)
    {
        HelpButton.GestureRecognizers.Add(
            new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    MainPage.PlayClickSound(MainEnvironnement.audioManager);
                    // Clickables are removed during the click sound and the 500 ms pause and
                    // restored only after the help dialog has been opened.
                    await RemoveClickablesForAMoment();
                    await Task.Delay(500);
                    HelpButton_OnClicked(null!, null!);
                    await RestoreClickables();
                })
            }
        );
        InitEvent();
        InitSecondMessage();
    }
    
    /// <summary>
    /// An entry gets a next link only when its key is below 4 and a previous link only when it is
    /// above 1, so with keys 1 to 4 focus stops at both ends. When a code is already stored, it is
    /// pasted and validated at once, and no handlers are attached.
    /// </summary>
    public static void InitKeyEntries(IKeyActivationDialog dialog, Dictionary<int, CustomEntry> entries)
    {
        string? activationCode = SettingsManager.GetUserActivationCode();
        if (!string.IsNullOrEmpty(activationCode))
        {
            PasteFullKey(activationCode, entries);
            TryValidate(dialog, entries);
            return;
        }

        foreach (KeyValuePair<int, CustomEntry> pair in entries)
        {
            int fieldNumber = pair.Key;
            CustomEntry keyAreaEntry = pair.Value;

            Entry? nextEntry = null;
            if (fieldNumber < 4)
            {
                nextEntry = entries[fieldNumber + 1];
            }

            Entry? previousEntry = null;
            if (fieldNumber > 1)
            {
                previousEntry = entries[fieldNumber - 1];
            }

            keyAreaEntry.TextChanged += (s, e) =>
            {
                KeyAreaEntryOnTextChanged(s!, e, entries, previousEntry!, nextEntry!);
            };

            keyAreaEntry.Completed += (_, _) =>
            {
                // Completing any single entry validates the whole key, not just that field.
                TryValidate(dialog, entries);
            };
        }
    }

    /// <summary>
    /// Writes consecutive four-character slices into entries 1, 2, 3 and on: i at 0, 4 and 8 fills
    /// keys 1, 2 and 3. The key needs at least NB_ENTRIES * 4 characters, or Substring throws; any
    /// extra characters are ignored.
    /// </summary>
    private static void PasteFullKey(string fullKey, IReadOnlyDictionary<int, CustomEntry> entries)
    {
        int shift = 1;
        for (int i = 0; i < KeyValidation.NB_ENTRIES * 4; i += 4)
        {
            entries[shift].Text = fullKey.Substring(i, 4);
            shift++;
        }
    }

    private void InitSecondMessage()
    {
        SecondMessageLabel.Text = SettingsManager.GetUserHasFreePlay()
            ? "Vous aurez toutefois la possibilité " +
              "de souscrire une licence d'utilisation “Free-Play Stratège‧ge” lorsque Duplicata " +
              "Jeu atteindra une version stable (Parution écrite ou numérique).\n\n"
            : string.Empty;
    }
    
    /// <summary>
    /// The order of checks matters: a full-length paste is tested before the over-four case, which
    /// would otherwise cut it back to the old text.
    /// </summary>
    private static void KeyAreaEntryOnTextChanged(object sender, TextChangedEventArgs e,
        IReadOnlyDictionary<int, CustomEntry> entries,
        Entry? previousEntry, Entry? nextEntry)
    {
        CustomEntry keyAreaEntry = (CustomEntry) sender;
        // A key pasted into one entry is spread over all entries, including this one, which keeps
        // only its own slice.
        if (e.NewTextValue?.Length == KeyValidation.NB_ENTRIES * 4)
        {
            PasteFullKey(e.NewTextValue, entries);
            return;
        }
        if (e.NewTextValue?.Length > 4)
        {
            // With more than four characters, the entry falls back to its previous text, capped at
            // four characters or null, and focus moves on; old "ABCD" with new "ABCDE" stays
            // "ABCD".
            keyAreaEntry.Text = e.OldTextValue == null ? null : e.OldTextValue[..Math.Min(4, e.OldTextValue.Length)];
            Focus(nextEntry);
            return;
        }

        // Going from one character straight to three keeps only the first new character and moves
        // on, so "A" becoming "ABC" leaves "A".
        if (e.NewTextValue?.Length == 3 && e.OldTextValue is { Length: 1 })
        {
            keyAreaEntry.Text = e.NewTextValue[0].ToString();
            Focus(nextEntry);
            return;
        }
        // A lone space is cleared instead of counting as a typed character.
        if (e.NewTextValue == " ")
        {
            keyAreaEntry.Text = null;
            return;
        }
        // If the user wipes the text, focus the previous entry
        if (e.NewTextValue is "" or null)
        {
            Focus(previousEntry);
        }
        // If the user types a character, focus the next entry
        else if (e.NewTextValue.Length is 1)
        {
            Focus(nextEntry);
        }
    }
    
    /// <summary>
    /// Concatenates entries 1 to NB_ENTRIES in key order; an empty entry adds nothing, so a shorter
    /// key is still passed to KeyValidation.
    /// </summary>
    private static void TryValidate(IKeyActivationDialog dialog,
        Dictionary<int, CustomEntry> entries)
    {
        string fullKey = string.Empty;
        int shift = 1;
        for (int i = 0; i < KeyValidation.NB_ENTRIES; i++)
        {
            fullKey += entries[shift].Text;
            shift++;
        }
        
        KeyValidation.ValidateKeyActivationCode(dialog, fullKey);
    }
    
    /// <summary>
    /// Dismisses the current native view controller with animation and, once that finishes, calls
    /// Utils.CloseGame, a second time on Mac Catalyst. If no view controller is found, nothing
    /// happens.
    /// </summary>
    private static void OpenLauncher()
    {
        Platform.GetCurrentUIViewController()?.DismissViewController(true, () =>
        {
            Utils.CloseGame();
            if (DeviceInfo.Platform == DevicePlatform.MacCatalyst)
            {
                Utils.CloseGame();
            }
        });
    }

    private void PlayFreely()
    {
        OpenLauncher();
    }

    private void HelpButton_OnClicked(object sender, EventArgs e)
    {
        // Help opens only while KeyLayout is fully opaque; at any other opacity the tap is
        // ignored.
        if (KeyLayout.Opacity != 1)
        {
            return;
        }

        // The dialog's grandparent must be a BasePage, or the cast throws.
        BasePage page = ((BasePage) Parent.Parent);
        HintDialog hintDialog = new(page);
        hintDialog.InitLabel("appel à jetons");
        hintDialog.AddButton("retour",
            _ => OpenLauncher());
        // Only the label depends on the free-play flag; both labels lead to PlayFreely.
        hintDialog.AddButton(SettingsManager.GetUserHasFreePlay() ? "jouer" : "s’inscrire",
            _ => PlayFreely());
        hintDialog.ShowWithInput(MainLayout);
    }
    
    private static void ShowSubscribedToFFScDialog()
    {
        HintDialog hintDialog = new();
        hintDialog.InitLabel("clé validée.");
        hintDialog.AddButton("retour",
            _ => OpenLauncher());
        hintDialog.AddButton("jouer",
            _ => KeyActivationSuccessAction.Get());
        hintDialog.ShowWithInput();
    }

    public static void ShowNotSubscribedToFFScDialog()
    {
        HintDialog hintDialog = new();
        hintDialog.InitLabel("clé validée.\n" +
                             "pensez à vous identifier pour en bénéficier.");
        hintDialog.AddButton("retour",
            _ => OpenLauncher());
        hintDialog.AddButton("jouer",
            _ => KeyActivationSuccessAction.Get());
        hintDialog.ShowWithInput();
    }
    
    protected override void ClickOnCross()
    {
        Dismiss();
        OpenLauncher();
    }

    public override void Dismiss(BasePage? page = null)
    {
        base.Dismiss(page);
        HelpButton.GestureRecognizers.Clear();
    }

    public UserValidationKeyDialog()
    {
        InitializeComponent();
    }
}

/*
 * Asks the player for a password. While typing, the entry is cut to 9 characters. TryValidate
 * checks the trimmed text against emptiness, the forgotten-password text, length and UTF-16 byte
 * size, and dismisses the dialog only if every check passes. Each failure is shown through
 * App.HandleException and the dialog stays open. A checkbox toggles a storing flag kept on the
 * shared Folders service. TryStorePlayerLogin saves the player and password there only while that
 * flag is true. Show clears the field and focuses it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;

namespace TalreLia.dialogs;

public partial class PlayerPasswordDialog : BaseAskDialog
{
    /// <summary>
    /// These write-only static setters write straight into the Folders service, so the values
    /// outlive this dialog.
    /// </summary>
    private static bool IsPasswordStoringEnabled { set => ProviderOfServices.Folders().PlayerPasswordStoringAllowed = value; }
    private static string? StoredPassword { set => ProviderOfServices.Folders().StoredPassword = value; }
    private static TournamentPlayer? StoredPlayer { set => ProviderOfServices.Folders().StoredPlayer = value; }


    protected override void Init(BasePage basePage)
    {
        InitPasswordEntry();
    }

    private void InitPasswordEntry()
    {
        var passwordEntry = PasswordEntryVar;

        // Typed or pasted text longer than 9 characters keeps its first 9; pasting 12 characters
        // leaves 9.
        passwordEntry.TextChanged += (_, __) =>
        {
            if (passwordEntry.Text?.Length >= 9)
            {
                passwordEntry.Text = passwordEntry.Text[..9];
            }
        };
    }

    private void UpdateCheckBoxUi()
    {
        // Only an explicit true shows the checked image. A null flag shows as unchecked.
        PasswordStoringCheckBoxImageVar.Source = ProviderOfServices.Folders().PlayerPasswordStoringAllowed == true ?
            App.ExperienceConfig.GetImageFileNameSource(MyConstants.CheckboxCheckedImageFile) :
            App.ExperienceConfig.GetImageFileNameSource(MyConstants.CheckboxUncheckedImageFile);
    }

    public override void Show(Grid mainLayout)
    {
        base.Show(mainLayout);

        UpdateCheckBoxUi();

        // A previous attempt's text is cleared each time the dialog is shown.
        PasswordEntryVar.Text = null;

        FocusOnEntry();
    }

    public void TryValidate()
    {
        try
        {
            string? password = PasswordEntryVar.Text?.Trim();

            // Entering exactly the forgotten-password text is treated like an empty entry.
            if (string.IsNullOrWhiteSpace(password) || password == Strings.PasswordDialog_Forgottenpassword)
            {
                throw new Exception("To continue, you must enter a password.");
            }

            // Both length bounds are inclusive.
            if (password.Length < MyConstants.PasswordMinLength || password.Length > MyConstants.PasswordMaxLength)
            {
                throw new Exception($"Your password must contain between {MyConstants.PasswordMinLength} and {MyConstants.PasswordMaxLength} characters.");
            }

            if (password[..1] == " " || password [^1..] == " ")
            {
                throw new Exception("Password can't start or end with space.");
            }

            // Encoding.Unicode is UTF-16 little-endian, two bytes per char, so an 8-character
            // password gives 16 bytes.
            byte[] passwordUnicode = Encoding.Unicode.GetBytes(password);

            if (passwordUnicode.Length < MyConstants.PasswordMinUnicodeBytes || passwordUnicode.Length > MyConstants.PasswordMaxUnicodeBytes)
            {
                throw new Exception($"The characters of your password are too unusual.");
            }
            
            // This point is reached only when no check threw.
            Dismiss();
        }
        catch (Exception e)
        {
            App.HandleException(e);
        }
    }

    public void ResetPasswordField()
    {
        PasswordEntryVar.Text = null;
    }

    /// <summary>
    /// The login is stored only when the flag is exactly true, so a null flag stores nothing.
    /// </summary>
    public static void TryStorePlayerLogin(TournamentPlayer player, string password)
    {
        if (ProviderOfServices.Folders().PlayerPasswordStoringAllowed != true)
        {
            return;
        }

        StoredPlayer = player;
        StoredPassword = password;
    }

    private void FocusOnEntry()
    {
        PasswordEntryVar.Focus();

        // The cursor goes to the end of the text, or to 0 when the text is null.
        PasswordEntryVar.CursorPosition = PasswordEntryVar.Text?.Length ?? 0;
        PasswordEntryVar.SelectPreviouslyEnteredText();
    }

    private void AutoIdentificationCheckBox_OnClicked(object? sender, EventArgs e)
    {
        // Null or false becomes true, and true becomes false.
        IsPasswordStoringEnabled = ProviderOfServices.Folders().PlayerPasswordStoringAllowed != true;

        UpdateCheckBoxUi();
    }

    protected override void ClickOnCross()
    {
        try
        {
            base.ClickOnCross();
            QuitAction();
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }

    public override void Dismiss(BasePage? page = null)
    {
        try
        {
            // The entry loses focus before the base dismissal runs.
            PasswordEntryVar.Unfocus();

            base.Dismiss(page);
        }
        catch (Exception e)
        {
            App.HandleException(e);
        }
    }

    private void ForgottenPasswordButton_OnClicked(object? sender, EventArgs e)
    {
        try
        {
            // Closing through the cross path also runs QuitAction before the message dialog with
            // its Ok button is shown.
            ClickOnCross();

            basePage.ModalDialog.New<SimpleMessageDialog>(d => d.CreateTitleWithMessageOnly(
                    Strings.PasswordDialog_Forgottenpassword,
                    Strings.PasswordDialog_ForgottenPasswordInfo))
                .AddButton(Strings.DialogButton_Ok, SimpleMessageDialog.Close);
        }
        catch (Exception exception)
        {
            basePage.App.HandleException(exception);
        }
    }
}

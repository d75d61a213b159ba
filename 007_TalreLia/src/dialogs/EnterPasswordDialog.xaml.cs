/*
 * Asks the user for a tournament password, cleans and colours the typed text as it changes, and
 * uses it to unzip a tournament file. NewInstance builds the dialog, wires Cancel to Dismiss and
 * OK to TryValidate, then runs Init, which attaches the text handler, and AdjustSize. Typed text
 * is uppercased, filtered to A–Z and '-', and coloured by whether it has the three-word form. On
 * OK the form is checked again, a fixed suffix is appended and the zip at ZipFilePath is opened. A
 * wrong password keeps the dialog open, and any other result dismisses it.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament.GameGeneration;
using TalreLia.utils;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class EnterPasswordDialog : BaseAskDialog
{

    public EnterPasswordDialog(string zipFilePath, Action endAction) : base("Mot de passe du tournoi", 
        "Entrez le mot de passe du tournoi qui vous a été communiqué par l'organisateur.", 
        "enter_password_dialog", true, false, true, null, LeftOrRight.DEFAULT)
    {
        InitializeComponent();

        this.ZipFilePath = zipFilePath;
        this.EndAction = endAction;
    }
    
    private string ZipFilePath { get; }
    private Action EndAction { get; }

    /// <summary>
    /// Buttons are set before Init and AdjustSize, so sizing takes place with both buttons already
    /// in place.
    /// </summary>
    public static EnterPasswordDialog NewInstance(BasePage? basePage, string filePath, Action endAction)
    {
        EnterPasswordDialog dialog = new(filePath, endAction);
        
        dialog.SetButton(ButtonType.NEGATIVE, "Annuler", () => dialog.Dismiss());
        dialog.SetButton(ButtonType.POSITIVE, "OK", dialog.TryValidate);
        dialog.Init(basePage);
        dialog.AdjustSize();

        return dialog;
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        
        PasswordEntryVar.FontSize = PlatformTool.IsPhone ? 17 : 19;
        
        PasswordEntryVar.TextChanged += PasswordEntryOnTextChanged;
    }
    
    /// <summary>
    /// Assigning the cleaned text raises TextChanged again; that second pass finds the text
    /// unchanged and only sets the colour, so the colour is always judged on filtered text. For
    /// example, typing "ab1" is replaced by "AB", which is then coloured.
    /// </summary>
    private void PasswordEntryOnTextChanged(object? sender, TextChangedEventArgs e)
    {
        string newText = e.NewTextValue;
        string newUpperText = RemoveForbiddenChars(newText.ToUpper());
        
        if (newUpperText.Equals(newText))
        {
            bool isTextValid = IsOverallPasswordFormValid(newUpperText, false);
            PasswordEntryVar.TextColor = isTextValid ? utils.Colors.wordIsValidTextColor : utils.Colors.wordIsNotValidTextColor;
        }
        else
        {
            PasswordEntryVar.Text = newUpperText;
        }
    }
    
    /// <summary>
    /// Example: "ABCDE-FGHIJ-KLMNO" splits into three words of five letters and is valid, while
    /// "ABCD-FGHIJ-KLMNO" fails on the four-letter first word and "ABCDE-FGHIJ" fails on the count
    /// of two.
    /// </summary>
    public static bool IsOverallPasswordFormValid(string? text, bool checkOdsValidity)
    {
        bool isFormValid = false;

        if (text != null)
        {
            string[] splitText = text.Split('-');

            if (splitText.Length == 3
                && IsPasswordWordFormValid(splitText[0], checkOdsValidity)
                && IsPasswordWordFormValid(splitText[1], checkOdsValidity)
                && IsPasswordWordFormValid(splitText[2], checkOdsValidity))
            {
                isFormValid = true;
            }
        }

        return isFormValid;
    }

    /// <summary>
    /// A word needs 5 to 8 characters and no lowercase letter; the dictionary check through
    /// OdsPasswordTool runs only when checkOdsValidity is true, and the calls in this dialog pass
    /// false.
    /// </summary>
    public static bool IsPasswordWordFormValid(string word, bool checkOdsValidity)
    {
        return word.Length >= 5
               && word.Length <= 8
               && word.ToUpper().Equals(word)
               && (!checkOdsValidity || OdsPasswordTool.IsWordValidForPassword(word));
    }
    
    public static string RemoveForbiddenChars(string text)
    {
        // Walking from the end means removing a character never shifts the indices still to be
        // checked, so "AB-C1" becomes "AB-C".
        for (int i = text.Length - 1; i >= 0; i--)
        {
            if (!IsCharAllowed(text[i]))
            {
                text = text.Remove(i, 1);
            }
        }
        
        return text;
    }
    
    private static bool IsCharAllowed(char c)
    {
        return c >= 'A' && c <= 'Z' || c == '-';
    }

    public override void Show(Grid? mainLayout)
    {
        base.Show(mainLayout);
        
        // Focus is requested 100 ms after the base Show rather than at once.
        DelayTool.DelayUiThreadAction(100, FocusOnEntry);
    }
    
    private void TryValidate()
    {
        string resultText = PasswordEntryVar.Text;
        
        if (IsOverallPasswordFormValid(resultText, false))
        {
            // The password sent to the unzip call is the typed text with a fixed suffix appended,
            // so the user never types that suffix.
            string password = $"{resultText}<TOURNAMENT_PASSWORD_SUFFIX>";
            
            FileTool.UnzipResult unzipResult = BasePage.FileTool.TryUnzipFile(ZipFilePath, password);

            // Only WRONG_PASSWORD keeps the dialog open; every other result type dismisses it
            // below.
            if (unzipResult.Type == FileTool.UnzipResult.UnzipResultType.WRONG_PASSWORD)
            {
                ShowToast("Le mot de passe n'est pas correct");
                FocusOnEntry();
            }
            else
            {
                Dismiss();

                // When the host is a ToppingTournamentMenuPage, the result is not handed on; the
                // page is closed and a retry message is shown after 1000 ms.
                if (BasePage is ToppingTournamentMenuPage)
                {
                    BasePage!.ClosePage();
                    DelayTool.DelayToast(BasePage, 1000, "Un problème est survenu, merci de réessayer", false);
                }
                else
                {
                    BasePage!.UnzipFileResult(unzipResult, EndAction);
                }
            }
        }
        else
        {
            ShowToast("La forme du mot de passe n'est pas valide");
            FocusOnEntry();
        }
    }
    
    private void FocusOnEntry()
    {
        PasswordEntryVar.Focus();
    }

    public override void Dismiss(BasePage? page = null)
    {
        PasswordEntryVar.Unfocus();
        base.Dismiss(page);
    }

    protected override Grid? MainDialogLayout => EnterPasswordDialogMainLayoutVar;
    protected override ScrollView? DialogMainScrollView => EnterPasswordDialogMainScrollViewVar;
    protected override Label? DialogTitleLabel => EnterPasswordDialogTitleLabelVar;
    protected override Grid? ButtonsGrid => EnterPasswordDialogButtonsGridVar;
    protected override CustomSpannableLabel MessageLabel => MessageLabelVar;
    protected override Grid CrossToQuitLayout => TitleLayoutVar;
}

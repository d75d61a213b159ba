/*
 * Collects a last name, first name and email to finish activating a trial key, then starts a
 * background activation and shows the outcome in a follow-up dialog. NewInstance builds the form:
 * it wires a quit button and a validate button, then runs Init and AdjustSize. TryValidate checks
 * the fields in a fixed order and shows a toast for the first problem. If every field passes, it
 * hands the trimmed values and the dialog itself to ActivateVisitorKeyTask. KeyActivationSuccess
 * closes the form and confirms; KeyActivationFailure logs the error and shows it while the form
 * stays open.
 */
using System.CodeDom.Compiler;
using TalreLia.pages;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Mail;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitorFormDialog : BaseAskDialog, IKeyActivationDialog
    {
        /// <summary>
        /// The key is kept only in ActivationKey here; Init later copies it into KeyValueLabelVar,
        /// so Init must run after construction, as NewInstance does.
        /// </summary>
        public VisitorFormDialog(string activationKey)
            : base("Activation de votre clé",
                   "Pour terminer l'activation de votre clé d'essai, veuillez renseigner les champs suivants :",
                   "visitor_form_dialog",
                   false,
                   true,
                   false)
        {
            InitializeComponent();
            this.ActivationKey = activationKey;
        }

        /// <summary>
        /// Set once in the constructor; shown in the form and sent with the activation request.
        /// </summary>
        private string ActivationKey { get; }

        public void KeyActivationSuccess()
        {
            // The form is closed before the confirmation dialog is built and shown.
            Dismiss();

            BaseOkDialog baseOkDialog = BaseOkDialog.NewInstance(
                basePage: BasePage,
                message: "Votre clé d'essai a été correctement validée.\nVous pouvez maintenant utiliser TalreLia.",
                dialogId: "activation_key_validated_dialog"
            );

            BasePage.ShowDialog(baseOkDialog);
        }

        public void KeyActivationFailure(string errorMessage)
        {
            // Failure does not dismiss the form, so the user can correct the fields and validate
            // again.
            Logger.Log($"Key activation failure [error = {errorMessage}]");

            BaseOkDialog baseOkDialog = BaseOkDialog.NewInstance(
                basePage: BasePage,
                message: errorMessage,
                dialogId: "key_activation_error_dialog"
            );

            BasePage.ShowDialog(baseOkDialog);
        }

        public static VisitorFormDialog NewInstance(BasePage basePage, string activationKey)
        {
            VisitorFormDialog dialog = new VisitorFormDialog(activationKey);

            // The negative button closes the whole application through the platform layer, not
            // just this dialog.
            dialog.SetButton(
                buttonType: ButtonType.NEGATIVE,
                text: "Quitter TalreLia",
                action: () => BasePage.PlatformDependant.CloseApp()
            );

            // The positive button only validates; the dialog is dismissed later by
            // KeyActivationSuccess.
            dialog.SetButton(
                buttonType: ButtonType.POSITIVE,
                text: "Valider la clé",
                action: dialog.TryValidate
            );

            // Init sets the font sizes and key text before AdjustSize runs.
            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        protected override void Init(BasePage basePage = null)
        {
            base.Init(basePage);

            // Text is 17 on phones and 19 on other devices, for every label and entry.
            KeyLabelVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            LastNameEntryVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            FirstNameEntryVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            EmailEntryVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            KeyValueLabelVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            LastNameLabelVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            FirstNameLabelVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);
            EmailLabelVar.FontSize = (PlatformTool.IsPhone ? 17 : 19);

            KeyValueLabelVar.Text = ActivationKey;
        }

        public override void Show(Microsoft.Maui.Controls.Grid mainLayout)
        {
            base.Show(mainLayout);

            // The last-name entry is focused 100 ms later on the UI thread, not directly after
            // base.Show.
            DelayTool.DelayUiThreadAction(
                delay: 100,
                action: () => LastNameEntryVar.Focus()
            );
        }

        private void TryValidate()
        {
            // A null Text stays null through ?. and is caught by IsNullOrEmpty. Trimming means "
            // Jo " is checked as "Jo"; email is also lowercased.
            string lastName = LastNameEntryVar.Text?.Trim();
            string firstName = FirstNameEntryVar.Text?.Trim();
            string email = EmailEntryVar.Text?.Trim().ToLower();

            string errorMessage = null;

            // Only the first failing rule sets the message. Lengths count after trimming, so " a "
            // fails the two-letter rule.
            if (string.IsNullOrEmpty(lastName))
            {
                errorMessage = "Veuillez entrer votre nom";
            }
            else if (lastName.Length < 2)
            {
                errorMessage = "Veuillez entrer au moins deux lettres pour votre nom";
            }
            else if (string.IsNullOrEmpty(firstName))
            {
                errorMessage = "Veuillez entrer votre prénom";
            }
            else if (firstName.Length < 2)
            {
                errorMessage = "Veuillez entrer au moins deux lettres pour votre prénom";
            }
            else if (string.IsNullOrEmpty(email))
            {
                errorMessage = "Veuillez entrer votre adresse e-mail";
            }
            else if (!IsValidEmail(email))
            {
                errorMessage = "L'adresse e-mail n'est pas valide";
            }

            if (errorMessage != null)
            {
                BaseDialog.ShowToast(errorMessage);
                return;
            }

            // The task is started without awaiting, so TryValidate returns at once.
            new ActivateVisitorKeyTask(
                dialog: this,
                activationKey: ActivationKey,
                lastName: lastName,
                firstName: firstName,
                email: email
            ).DoInBackgroundAsync();
        }

        private static bool IsValidEmail(string email)
        {
            try
            {
                MailAddress mailAddress = new MailAddress(email);
                return mailAddress.Address == email;
            }
            catch
            {
                return false;
            }
        }

        public override void Dismiss(BasePage page = null)
        {
            // All three entries lose focus before the base dismissal runs.
            EmailEntryVar.Unfocus();
            LastNameEntryVar.Unfocus();
            FirstNameEntryVar.Unfocus();

            base.Dismiss(page);
        }

        /// <summary>
        /// These overrides hand the base dialog the named elements of this form's XAML layout.
        /// </summary>
        protected override Microsoft.Maui.Controls.Grid MainDialogLayout
        {
            get => VisitorFormDialogMainLayoutVar;
        }

        protected override Microsoft.Maui.Controls.ScrollView DialogMainScrollView
        {
            get => VisitorFormDialogMainScrollViewVar;
        }

        protected override Microsoft.Maui.Controls.Label DialogTitleLabel
        {
            get => VisitorFormDialogTitleLabelVar;
        }

        protected override Microsoft.Maui.Controls.Grid ButtonsGrid
        {
            get => VisitorFormDialogButtonsGridVar;
        }

        protected override CustomSpannableLabel MessageLabel
        {
            get => MessageLabelVar;
        }
    }
}

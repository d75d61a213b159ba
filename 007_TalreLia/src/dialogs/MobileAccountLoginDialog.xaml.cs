/*
 * Shows a login dialog that collects an identifier and password and hands them to
 * AccountServerTask for sign-in. NewInstance builds the dialog, wires its three buttons, then
 * calls Init, which sets platform-specific sizes, keyboard return handling, stored credentials and
 * the checkbox image. The optional email switches both the message and the neutral button between
 * a first-visit flow and a "check your inbox" flow after sign-up. The remember-me choice is a
 * persisted preference shared by every instance, read at login time and toggled by the checkbox.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.connection;
using TalreLia.connection.serverbackup;
using TalreLia.notlicencie;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileAccountLoginDialog : MobileFullScreenBaseAskDialog {

        public const string DIALOG_ID = "mobile_account_login_dialog";

        /// <summary>
        /// Only builds the XAML controls; entries and labels stay unconfigured until Init runs,
        /// which NewInstance does right after the buttons are set.
        /// </summary>
        public MobileAccountLoginDialog(string email) : base("Connexion",
                                                              GetMessage(email),
                                                              DIALOG_ID,
                                                              false,
                                                              false,
                                                              false) {
            InitializeComponent();
        }

        /// <summary>
        /// Static and backed by stored preferences, so the choice outlives the dialog; it reads as
        /// true until the user first unticks it.
        /// </summary>
        private static bool RememberMeEnabled {
            get { return BasePage.PreferencesHelper.GetBooleanFromPrefs("remember_me_account_enabled_key", true); }
            set { BasePage.PreferencesHelper.StoreBooleanInPrefs("remember_me_account_enabled_key", value); }
        }

        private static string GetMessage(string email) {
            if (email == null) {
                return "Connectez-vous à votre compte ou créez-en un nouveau pour jouer en ligne.";
            }
            else {
                return "Nous venons d'envoyer un email à l'adresse //" + email +
                       "// contenant votre identifiant d'utilisateur.\n\n" +
                       "Vérifiez votre boîte de réception (ou vos spams) et reportez ici votre identifiant.";
            }
        }

        public static MobileAccountLoginDialog NewInstance(string email = null) {
            var dialog = new MobileAccountLoginDialog(email);
            dialog.SetButton(ButtonType.NEGATIVE, "Retour", () => { dialog.Dismiss(); }, false);
            // With an email, the action resends the verification email and leaves this dialog
            // open. Without one, it swaps to the account-creation dialog.
            dialog.SetButton(ButtonType.NEUTRAL,
                             email != null ? "Renvoyer l'email" : "Je n'ai pas encore de compte",
                             () => {
                                 if (email != null) {
                                     AccountServerTask.RunSendVerificationEmailTask(email);
                                 }
                                 else {
                                     dialog.NoAccountYet();
                                 }
                             },
                             false);
            dialog.SetButton(ButtonType.POSITIVE, "Se connecter", dialog.TryLogin, false);
            // Init runs after the buttons are registered and before AdjustSize, so sizing sees the
            // configured controls.
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        private void InitEntries() {
            IdentifierEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            PasswordEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;

            if (PlatformTool.IsMobile) {
                IdentifierEntryVar.HeightRequest = 35;
                PasswordEntryVar.HeightRequest = 35;

                // Only the password entry gets the Go key, because pressing return there submits
                // rather than moving on.
                PasswordEntryVar.ReturnType = ReturnType.Go;

                // iOS uses the entries' Completed event, while Android uses the custom
                // ReturnButtonAction hook. On both, return on the identifier moves to the
                // password, and return on the password drops focus and attempts login.
                if (PlatformTool.IsIos) {
                    IdentifierEntryVar.Completed += (sender, args) => { PasswordEntryVar.Focus(); };
                    PasswordEntryVar.Completed += (sender, args) => {
                        PasswordEntryVar.Unfocus();
                        TryLogin();
                    };
                }
                else if (PlatformTool.IsAndroid) {
                    IdentifierEntryVar.ReturnButtonAction = () => { PasswordEntryVar.Focus(); };
                    PasswordEntryVar.ReturnButtonAction = () => {
                        PasswordEntryVar.Unfocus();
                        TryLogin();
                    };
                }
            }

            // Fields are prefilled only when remembering is on and credentials were actually
            // stored. Otherwise they stay as the XAML left them.
            if (AccountInfo.RememberAccountInfo && AccountInfo.HasStoredLoginInfo) {
                IdentifierEntryVar.Text = AccountInfo.StoredIdentifier;
                PasswordEntryVar.Text = AccountInfo.StoredPassword;
            }
        }

        private void InitLabels() {
            RememberMeCheckBoxLabelVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            ForgottenIdOrPasswordButtonVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
        }

        private void UpdateCheckBoxUi() {
            RememberMeCheckBoxImageVar.ImageSourceName = RememberMeEnabled ? "checkbox_checked_background" : "checkbox_unchecked_background";
        }

        protected override void Init(TalreLia.pages.BasePage basePage = null) {
            base.Init(basePage);

            InitEntries();
            InitLabels();

            UpdateCheckBoxUi();
        }

        public override void Show(Grid mainLayout) {
            base.Show(mainLayout);

            // Autofocus happens only when no identifier was prefilled. The 100 ms delay lets the
            // base Show finish placing the dialog first.
            if (string.IsNullOrWhiteSpace(IdentifierEntryVar.Text)) {
                DelayTool.DelayUiThreadAction(100, FocusOnIdentifierEntry);
            }
        }

        private void TryLogin() {
            string identifier = IdentifierEntryVar.Text;
            string password = PasswordEntryVar.Text;

            // The identifier is checked first, so when both are blank only its toast appears.
            // Whitespace-only input counts as missing, but valid values are sent untrimmed.
            if (string.IsNullOrWhiteSpace(identifier)) {
                ShowToast("L'identifiant doit être spécifié");
            }
            else if (string.IsNullOrWhiteSpace(password)) {
                ShowToast("Le mot de passe doit être spécifié");
            }
            else {
                // The remember-me value is read at this moment, so toggling the checkbox just
                // before logging in takes effect.
                AccountServerTask.RunLogInAsNotLicencieTask(identifier, password, RememberMeEnabled);
            }
        }

        private void NoAccountYet() {
            // Cancelling account creation reopens a fresh login dialog with no email, which
            // returns the user to the first-visit wording and buttons.
            void CancelAction() { BasePage.ShowDialog(NewInstance(null)); }

            BasePage.ShowDialog(MobileCreateAccountDialog.NewInstance(CancelAction));
            // This dialog is dismissed only after the creation dialog is shown, so a dialog stays
            // on screen throughout.
            Dismiss();
        }

        /******************************************************
         *                    DIALOG UI                       *
         ******************************************************/

        protected override Grid MainDialogLayout => MainDialogLayoutVar;

        /// <summary>
        /// These overrides hand the XAML-named controls to the base dialog class so it can reach
        /// the title, buttons, message and scroll view.
        /// </summary>
        protected override Label DialogTitleLabel => DialogTitleLabelVar;

        protected override Grid ButtonsGrid => ButtonsGridVar;

        protected override CustomSpannableLabel MessageLabel => MessageLabelVar;

        protected override ScrollView MainScrollView => MainScrollViewVar;

        /******************************************************
         *                  PASSWORD RESET                    *
         *****************************************************/

        public void ResetPasswordField() {
            // This is public so other code can clear a rejected password and put the cursor back
            // in the field for retyping.
            PasswordEntryVar.Text = "";
            FocusOnPasswordEntry();
        }

        private void FocusOnIdentifierEntry() { IdentifierEntryVar.Focus(); }

        private void FocusOnPasswordEntry() { PasswordEntryVar.Focus(); }

        /******************************************************
         *                    USER INPUT                      *
         *****************************************************/

        /**
         * Simple checkbox
         */
        private void RememberMeCheckBox_OnClicked(object sender, EventArgs e) { ClickOnStorePasswordCheckBox(); }

        /**
         * Click on simple checkbox
         */
        private void ClickOnStorePasswordCheckBox() {
            // The preference is flipped before the image refresh, because UpdateCheckBoxUi reads
            // the stored value to pick the image.
            RememberMeEnabled = !RememberMeEnabled;
            UpdateCheckBoxUi();
        }

        public override void Dismiss(BasePage page = null) {
            // Both entries lose focus before the base dismissal, so neither one keeps input focus
            // once the dialog closes.
            IdentifierEntryVar.Unfocus();
            PasswordEntryVar.Unfocus();
            base.Dismiss(page);
        }

        /**
         * Id or password forgotten button
         */
        private void ForgottenIdOrPasswordButton_OnClicked(object sender, EventArgs e) { BasePage.ShowDialog(MobileAccountPasswordResetDialog.NewInstance()); }
    }
}

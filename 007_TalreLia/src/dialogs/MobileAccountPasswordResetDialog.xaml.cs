/*
 * Full-screen ask dialog that collects an email address and passes it to
 * AccountServerTask.RunReinitPasswordTask. Callers should build it with NewInstance, which
 * attaches both buttons, runs Init to size the entry and label and wire the return key, and then
 * calls AdjustSize. The positive button, the Android return-key action and the iOS Completed event
 * all lead to TrySend, which turns away blank input with a toast. Show moves focus to the entry
 * only while it is still empty.
 */
using System;
using TalreLia.connection.serverbackup;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs {

    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class MobileAccountPasswordResetDialog : MobileFullScreenBaseAskDialog {

        public const string DIALOG_ID = "mobile_account_password_reset_dialog";

        public MobileAccountPasswordResetDialog() : base( "Identifiant/mot de passe oublié", GetMessage(), DIALOG_ID, false, false, false ) {
            this.InitializeComponent();
        }

        private static string GetMessage() {
            return "Saisissez votre adresse e-mail afin de recevoir un email contenant votre identifiant ainsi qu'un lien pour réinitialiser votre mot de passe.";
        }

        public static MobileAccountPasswordResetDialog NewInstance() {
            MobileAccountPasswordResetDialog dialog = new MobileAccountPasswordResetDialog();
            // Retour only dismisses, while the send button calls TrySend, which never dismisses,
            // so the dialog stays open after a request.
            dialog.SetButton( ButtonType.NEGATIVE, "Retour", () => dialog.Dismiss(), false );
            dialog.SetButton( ButtonType.POSITIVE, "Envoyer l'email", dialog.TrySend, false );
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        private void InitEntries() {
            // Mobile gets 15-point text, a 35-high entry and return-key sending, and other
            // platforms get 19-point text with none of these.
            this.EmailEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            if ( PlatformTool.IsMobile ) {
                this.EmailEntryVar.HeightRequest = 35;
                this.EmailEntryVar.ReturnType = ReturnType.Go;
                if ( PlatformTool.IsIos ) {
                    // iOS uses the Entry Completed event and Android uses ReturnButtonAction, and
                    // both unfocus before sending.
                    this.EmailEntryVar.Completed += ( sender, args ) => {
                        this.EmailEntryVar.Unfocus();
                        this.TrySend();
                    };
                } else if ( PlatformTool.IsAndroid ) {
                    this.EmailEntryVar.ReturnButtonAction = () => {
                        this.EmailEntryVar.Unfocus();
                        this.TrySend();
                    };
                }
            }
        }

        private void InitLabels() {
            this.EmailLabelVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
        }

        protected override void Init(TalreLia.pages.BasePage basePage = null) {
            base.Init(basePage);
            this.InitEntries();
            this.InitLabels();
        }

        public override void Show( Grid mainLayout ) {
            base.Show( mainLayout );
            // An entry that still holds text keeps its focus state, while an empty or whitespace
            // entry gets focus 100 ms later on the UI thread.
            if ( String.IsNullOrWhiteSpace( this.EmailEntryVar.Text ) ) {
                DelayTool.DelayUiThreadAction( 100, FocusOnEmailEntry );
            }
        }

        private void TrySend() {
            String email = this.EmailEntryVar.Text;
            // Whitespace-only input such as "   " counts as missing, and any other text is sent
            // untrimmed.
            if ( String.IsNullOrWhiteSpace( email ) ) {
                ShowToast( "L\'email doit être spécifié" );
                return;
            }
            AccountServerTask.RunReinitPasswordTask( email );
        }

        private void FocusOnEmailEntry() {
            this.EmailEntryVar.Focus();
        }

        #region Dismiss
        public override void Dismiss( TalreLia.pages.BasePage page = null ) {
            this.EmailEntryVar.Unfocus();
            base.Dismiss( page );
        }
        #endregion Dismiss

        #region UI values
        /// <summary>
        /// These overrides hand the base class this dialog's named XAML elements.
        /// </summary>
        protected override Grid MainDialogLayout {
            get {
                return this.MainDialogLayoutVar;
            }
        }
        protected override Label DialogTitleLabel {
            get {
                return this.DialogTitleLabelVar;
            }
        }
        protected override Grid ButtonsGrid {
            get {
                return this.ButtonsGridVar;
            }
        }
        
        protected override TalreLia.uiutils.CustomSpannableLabel MessageLabel {
            get {
                return this.MessageLabelVar;
            }
        }
      
        protected override ScrollView MainScrollView {
            get {
                return this.MainScrollViewVar;
            }
        }
        #endregion UI values
    }
}

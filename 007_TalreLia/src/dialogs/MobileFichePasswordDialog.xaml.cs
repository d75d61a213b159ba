/*
 * Shows a full-screen mobile dialog that asks for a player's "Ma Fiche" password before
 * identifying them as that tournament player. The password entry setup, validation and
 * store-password checkbox are handled by static helpers on PlayerPasswordDialog, which receive
 * this dialog's own controls together with the handler, player and identification type.
 * NewInstance is the construction path: it dismisses any open dialog with the same ID, wires the
 * three buttons, then runs Init and AdjustSize. UpdatePlayer swaps the player while the dialog
 * stays open.
 */
using TalreLia.pages;
using TalreLia.ToppingTournament;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileFichePasswordDialog : MobileFullScreenBaseAskDialog, IFichePasswordDialog
    {
        /// <summary>
        /// Used both to register this dialog with the base class and to find and dismiss an earlier
        /// copy in NewInstance.
        /// </summary>
        public const string DIALOG_ID = "mobile_fiche_password_dialog";

        private IChoosePlayerHandler ChoosePlayerHandler { get; }
        /// <summary>
        /// The only settable property, because UpdatePlayer replaces the player without recreating
        /// the dialog.
        /// </summary>
        private TournamentPlayer Player { get; set; }
        private IdentificationType IdentificationType { get; }

        public MobileFichePasswordDialog(IChoosePlayerHandler choosePlayerHandler,
            TournamentPlayer player, IdentificationType identificationType) : base("Identification", GetMessage(player),
            DIALOG_ID, false, false, false)
        {
            InitializeComponent();
            ChoosePlayerHandler = choosePlayerHandler;
            Player = player;
            IdentificationType = identificationType;
        }

        /// <summary>
        /// Static because it is evaluated in the base-constructor argument list, before the
        /// instance exists; the player is concatenated through its string conversion.
        /// </summary>
        private static string GetMessage(TournamentPlayer player)
        {
            return "Vous allez être identifié en tant que " + player + ".\n\nEntrez //le mot de passe de votre espace \"Ma Fiche\"//.";
        }

        public static MobileFichePasswordDialog NewInstance(IChoosePlayerHandler choosePlayerHandler,
            TournamentPlayer player, IdentificationType identificationType, Action cancelAction)
        {
            MobileFichePasswordDialog dialog = new MobileFichePasswordDialog(choosePlayerHandler, player, identificationType);

            // Closes any dialog already open under this ID so the new one does not stack on top of
            // it.
            BasePage.FindDialogById(DIALOG_ID)?.Dismiss();
            // The neutral button hands control back to the caller through cancelAction, while
            // "Retour" only dismisses.
            dialog.SetButton(ButtonType.NEUTRAL, "Changer de joueur", cancelAction);
            dialog.SetButton(ButtonType.NEGATIVE, "Retour", () => dialog.Dismiss());
            dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.TryValidate);

            // Runs after the constructor has stored the handler, player and identification type,
            // which Init passes on to the entry setup.
            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        public void UpdatePlayer(TournamentPlayer player)
        {
            Player = player;
            UpdateMessage(GetMessage(player));
            // Repeats the entry setup from Init with the new player, so the entry matches the
            // player now shown in the message.
            PlayerPasswordDialog.InitPasswordEntry(this, ChoosePlayerHandler, PasswordEntryVar, IdentificationType, player);
        }

        protected override void Init()
        {
            base.Init();
            PlayerPasswordDialog.InitPasswordEntry(this, ChoosePlayerHandler, PasswordEntryVar, IdentificationType, Player);
            PlayerPasswordDialog.InitLabels(PasswordStoringCheckBoxLabelVar);
            PlayerPasswordDialog.UpdateCheckBoxUi(PasswordStoringCheckBoxImageVar);
            // 15 on mobile platforms, 19 otherwise.
            ForgottenPasswordButtonVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
        }

        /// <summary>
        /// Reads the current Player, so the answer changes after UpdatePlayer.
        /// </summary>
        public bool IsThereCorrespondingStoredPassword => PlayerPasswordDialog.IsTherePlayerStoredPassword(Player);

        public override void Show(AbsoluteLayout mainLayout)
        {
            base.Show(mainLayout);
            // A prefilled entry is left alone; an empty one gets focus 100 ms later on the UI
            // thread rather than immediately.
            if (string.IsNullOrEmpty(PasswordEntryVar.Text))
                DelayTool.DelayUiThreadAction(100, FocusOnEntry);
        }

        public void TryValidate() => PlayerPasswordDialog.TryValidate(this, ChoosePlayerHandler, PasswordEntryVar, Player, IdentificationType);

        /// <summary>
        /// Clears the entry and focuses it again so a new password can be typed at once.
        /// </summary>
        public void ResetPasswordField()
        {
            PasswordEntryVar.Text = "";
            FocusOnEntry();
        }

        private void FocusOnEntry()
        {
            PasswordEntryVar.Focus();
        }

        private void StorePasswordCheckBox_OnClicked(object sender, EventArgs e) => PlayerPasswordDialog.ClickOnStorePasswordCheckBox(PasswordStoringCheckBoxImageVar);

        public override void Dismiss(string stackTrace = "", BasePage page = null)
        {
            // The entry loses focus before the base class removes the dialog.
            PasswordEntryVar.Unfocus();
            base.Dismiss(stackTrace, page);
        }

        private void ForgottenIdOrPasswordButton_OnClicked(object sender, EventArgs e)
        {
            BasePage.ShowDialog(MobileAccountPasswordResetDialog.NewInstance());
        }

        private void HelpButton_OnClicked(object sender, EventArgs e)
        {
            // The help dialog's positive button opens the server base URL in a web page and does
            // not close the help dialog.
            BaseAskDialog dialog = BaseAskDialog.NewInstance(
                "Le mot de passe demandé est celui //de votre fiche personnelle//, sur le site web de la Fédération Française de Scrabble.", "help_fiche_password_dialog", false);
            dialog.SetButton(ButtonType.NEUTRAL, "Retour", () => dialog.Dismiss());
            dialog.SetButton(ButtonType.POSITIVE, "Accéder au site web",
                () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.FfscServerBaseUrl));
            BasePage.ShowDialog(dialog);
        }

        /// <summary>
        /// These overrides hand the XAML-generated controls to the base class, which fills in the
        /// title, message and buttons.
        /// </summary>
        protected override Grid MainDialogLayout => MainDialogLayoutVar;
        protected override Label DialogTitleLabel => DialogTitleLabelVar;
        protected override Grid ButtonsGrid => ButtonsGridVar;
        protected override CustomSpannableLabel MessageLabel => MessageLabelVar;
        protected override ScrollView MainScrollView => MainScrollViewVar;
    }
}

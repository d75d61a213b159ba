/*
 * Shows a full-screen dialog where the user types an activation key split across four text fields,
 * with an optional error line, a help dialog and a link to a second information dialog.
 * NewInstance is the intended entry point: it wires the two buttons, runs Init, then sizes the
 * dialog. Init and the positive button both hand the same position-to-field map to
 * UserValidationKeyDialog, which sets up and checks the entries. Show moves focus to the first
 * field when it is empty, and Dismiss clears focus from all four fields before the base dismissal
 * runs.
 */
using System.Collections.Generic;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileLicencieActivationKeyDialog : MobileFullScreenBaseAskDialog
    {
        /// <summary>
        /// Identifier passed to the base constructor for this dialog.
        /// </summary>
        public const string DIALOG_ID = "mobile_activation_key_dialog";
        public const double INFO_BUTTON_WIDTH = 30;

        private const string BASE_MESSAGE = "Saisissez votre clé d'activation de licencié(e) afin de débloquer ClassiJeu.\n" +
                                            "Cliquez sur le point d'interrogation en haut à droite si vous ne savez pas où trouver cette clé.";

        /// <summary>
        /// Set once in the constructor; null means no error line is shown.
        /// </summary>
        private string ErrorMessage { get; }

        protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.FULL_SCREEN;

        /// <summary>
        /// Only stores the error text; buttons, Init and sizing are done by NewInstance, so
        /// building through this constructor alone leaves the dialog unconfigured.
        /// </summary>
        public MobileLicencieActivationKeyDialog(string errorMessage)
            : base("Clé d'activation", BASE_MESSAGE, DIALOG_ID, false, true, false)
        {
            InitializeComponent();
            ErrorMessage = errorMessage;
        }

        public static MobileLicencieActivationKeyDialog NewInstance(string errorMessage = null)
        {
            // Buttons are set before Init, and AdjustSize runs last, after Init has appended the
            // link button to the layout.
            var instance = new MobileLicencieActivationKeyDialog(errorMessage);
            instance.SetButton(ButtonType.NEGATIVE, "Retour", instance.ClickOnNegativeButton);
            instance.SetButton(ButtonType.POSITIVE, "Valider la clé", instance.ClickOnPositiveButton);
            instance.Init();
            instance.AdjustSize();
            return instance;
        }

        private void ClickOnNegativeButton()
        {
            // Passes an empty string as the stack trace marker, unlike the helper dialogs below,
            // which pass a named marker.
            Dismiss("");
        }

        private void ClickOnPositiveButton()
        {
            // A fresh map is built on each click, so validation always reads the current four
            // fields.
            UserValidationKeyDialog.TryValidate(this, GetEntriesDict());
        }

        protected override void Init()
        {
            base.Init();
            // Uses the same map as TryValidate: keys 1 to 4 point to the four key fields in order.
            UserValidationKeyDialog.InitKeyEntries(this, GetEntriesDict());
            InitErrorMessage();
            InitSecondMessage();
            InitLinkButton();
        }

        private Dictionary<int, CustomEntry> GetEntriesDict()
        {
            return new Dictionary<int, CustomEntry>
            {
                    {1, KeyArea1EntryVar},
                    {2, KeyArea2EntryVar},
                    {3, KeyArea3EntryVar},
                    {4, KeyArea4EntryVar}
            };
        }

        private void InitErrorMessage()
        {
            // The check is for null only: NewInstance() with no argument hides the label, while an
            // empty string still shows it, with no text.
            ErrorMessageLabelVar.IsVisible = ErrorMessage != null;
            if (ErrorMessage != null)
            {
                ErrorMessageLabelVar.Text = ErrorMessage;
            }
        }

        private void InitSecondMessage()
        {
            SecondMessageLabelVar.Margin = new Thickness(MessageLabelMargin.Left, 20, MessageLabelMargin.Right, 10);
            // 14 on mobile platforms, 19 elsewhere.
            SecondMessageLabelVar.FontSize = PlatformTool.IsMobile ? 14 : 19;
            SecondMessageLabelVar.SecureFormattedString = "Si vous n'êtes pas licencié(e), vous pouvez vous licencier en cliquant sur ce lien :";
        }

        private void InitLinkButton()
        {
            var linkButton = new LinkButton(true, Color.FromHex("1293CA"))
            {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 35,
                    Text = "Je souhaite me licencier",
                    FontSize = GetMessageFontSize()
            };
            // The handler is static, so the second dialog it opens does not depend on this
            // instance's state.
            linkButton.Clicked += (sender, args) => ShowNotSubscribedToRenneToDialog();
            // Children.Add appends, so the link ends up after everything already declared in the
            // main layout.
            MainLayoutVar.Children.Add(linkButton);
        }

        public override void Show(AbsoluteLayout mainLayout)
        {
            base.Show(mainLayout);
            // Focus is only moved when the first field is blank or whitespace, and it is deferred
            // 100 ms on the UI thread instead of being set directly inside Show.
            if (string.IsNullOrWhiteSpace(KeyArea1EntryVar.Text))
            {
                DelayTool.DelayUiThreadAction(100, () => KeyArea1EntryVar.Focus());
            }
        }

        private void HelpButton_OnClicked(object sender, System.EventArgs e)
        {
            // Opens a separate information dialog on top of this one through the shared base page;
            // this dialog stays as it is.
            var dialog = BaseAskDialog.NewInstance("Si vous êtes licencié(e) à la RenneTo, votre clé d'activation se trouve dans votre " +
                                                   "//espace licencié \"Ma fiche\", sur le site de la RenneTo// (menu de gauche, rubrique \"TalreLia IxroNix > clés d'activation\")." +
                                                   "\n\nSi vous êtes dans un club affilié à la FISF, votre clé d'activation a dû vous être communiquée par votre club.",
                    "mobile_subscribed_to_renneto_dialog", false);
            dialog.SetButton(ButtonType.NEGATIVE, "Retour",
                    () => dialog.Dismiss(">HelpButton_OnClicked"));
            dialog.SetButton(ButtonType.POSITIVE, "Plus d'informations",
                    () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "logiciels.php?page=activation"));
            BaseDialog.BasePage.ShowDialog(dialog);
        }

        private static void ShowNotSubscribedToRenneToDialog()
        {
            var dialog = BaseAskDialog.NewInstance("La licence vous permet d'accéder à ClassiJeu ainsi qu'aux autres applications de l'Union nationale des jeux de lettres." +
                                                   "\n\nLe tarif de la licence est de 25€ la première année (licence découverte), 40€ les suivantes." +
                                                   "\n\nPour vous licencier, merci de remplir le formulaire en ligne.", "not_subscribed_to_renneto_dialog", false);
            dialog.SetButton(ButtonType.NEGATIVE, "Retour",
                    () => dialog.Dismiss(">ShowNotSubscribedToRenneToDialog"));
            dialog.SetButton(ButtonType.POSITIVE, "Remplir le formulaire",
                    () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "contact.php?page=licence"));
            BaseDialog.BasePage.ShowDialog(dialog);
        }

        public override void Dismiss(string stackTrace = "", BasePage page = null)
        {
            // All four fields lose focus before the base dismissal, so none of them keeps focus
            // after the dialog is gone.
            KeyArea1EntryVar.Unfocus();
            KeyArea2EntryVar.Unfocus();
            KeyArea3EntryVar.Unfocus();
            KeyArea4EntryVar.Unfocus();
            base.Dismiss(stackTrace, page);
        }

        /// <summary>
        /// These overrides give the base dialog class the layout, title, buttons grid, message
        /// label and scroll view declared in this dialog's XAML.
        /// </summary>
        protected override Grid MainDialogLayout => MobileLicencieActivationKeyDialogMainLayoutVar;
        protected override Label DialogTitleLabel => MobileLicencieActivationKeyDialogTitleLabelVar;
        protected override Grid ButtonsGrid => MobileLicencieActivationKeyDialogButtonsGridVar;
        protected override CustomSpannableLabel MessageLabel => MobileLicencieActivationKeyDialogMessageLabelVar;
        protected override ScrollView MainScrollView => MainScrollViewVar;
    }
}

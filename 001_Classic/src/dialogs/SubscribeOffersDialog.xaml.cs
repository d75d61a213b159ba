/*
 * A full-screen dialog that offers an annual subscription or a licence. NewInstance builds it: it
 * sets the two footer buttons to open web pages, then Init hides the message label and places a
 * background view behind each offer grid, and only then is the size adjusted. The subscribe button
 * shows a progress dialog and then starts the platform's purchase request. The licence button
 * opens a contact page. The property overrides at the end hand the elements named in the XAML to
 * the base dialog.
 */
using System;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.wpf;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscribeOffersDialog : MobileFullScreenBaseAskDialog
    {
        public const string DIALOG_ID = "subscribe_offers_dialog";

        /// <summary>
        /// Passed to ProgressDialog.NewInstance as the key of the progress dialog shown while a
        /// subscription is pending.
        /// </summary>
        public const string PENDING_SUBSCRIPTION_PROGRESS_DIALOG_KEY = "pending_subscription_progress_dialog";

        public SubscribeOffersDialog() : base("S'abonner", null, DIALOG_ID, true, false, true)
        {
            InitializeComponent();
        }

        public static SubscribeOffersDialog NewInstance()
        {
            var dialog = new SubscribeOffersDialog();
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Conditions d'utilisation", () => BasePage.PlatformDependant.OpenWebPage("https://www.apple.com/legal/internet-services/itunes/dev/stdeula/"), false);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Engagement de confidentialité", () => BasePage.PlatformDependant.OpenWebPage("https://privacy.example/statement"), false);
            // Init runs before AdjustSize, so the offer backgrounds are already in the grid when
            // the size is adjusted.
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        protected override Color CustomBackgroundColor => Color.FromArgb("73BDA8");

        protected override void Init(BasePage basePage = null)
        {
            base.Init();
            MessageLabel.IsVisible = false;
            InitOfferLayouts();
        }

        private void InitOfferLayouts()
        {
            var premiumLayout = CreateBackgroundView();
            var licenceLayout = CreateBackgroundView();
            // Column 0, rows 0 and 1 match the positions of the PREMIUM and LICENCE grids that
            // these backgrounds sit behind.
            OffersGridVar.Add(premiumLayout, 0, 0);
            OffersGridVar.Add(licenceLayout, 0, 1);
            // A ZIndex of -1 sends each background to the back of the grid, so the PREMIUM and LICENCE
            // grids declared in the XAML stay drawn on top of it. Without this the backgrounds,
            // added after those grids, would cover them.
            premiumLayout.ZIndex = -1;
            licenceLayout.ZIndex = -1;
        }

        private static View CreateBackgroundView()
        {
            IDialogBackgroundView background;
            // Picks the WPF background implementation only when running on WPF, and the default
            // one elsewhere.
            if (!PlatformTool.IsWpf)
                background = new DialogBackgroundView(Colors.mainMenuNewButtonBackgroundColor, true);
            else
                background = new WpfDialogBackgroundView(Colors.mainMenuNewButtonBackgroundColor, true);
            // Both implementations are assumed to derive from View. If one did not, this cast
            // would throw an InvalidCastException.
            var element = (View)(object)background;
            element.HorizontalOptions = LayoutOptions.FillAndExpand;
            element.VerticalOptions = LayoutOptions.FillAndExpand;
            return element;
        }

        private void SubscribeButton_OnClicked(object sender, EventArgs e)
        {
            // The progress dialog is shown before the purchase is requested, so the user sees the
            // wait message while the platform handles it.
            var dialog = ProgressDialog.NewInstance(BasePage, "Abonnement", "Veuillez patienter pendant que la procédure d'abonnement est en cours...", PENDING_SUBSCRIPTION_PROGRESS_DIALOG_KEY, null, null);
            BasePage.ShowDialog(dialog);
            BasePage.PlatformDependant.AskPurchaseAnnualSubscription(BasePage);
        }

        private void LicencieButton_OnClicked(object sender, EventArgs e)
        {
            // The licence page address is built by appending the contact path and query to the
            // server's base URL.
            BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "contact.php?page=licence");
        }

        protected override Grid MainDialogLayout => MainDialogLayoutVar;

        protected override Label DialogTitleLabel => DialogTitleLabelVar;

        protected override Grid ButtonsGrid => ButtonsGridVar;

        protected override CustomSpannableLabel MessageLabel => MessageLabelVar;

        /// <summary>
        /// The close-cross role is filled by the title layout rather than by a separate layout.
        /// </summary>
        protected override StackLayout CrossToQuitStackLayout => TitleLayoutVar;

        protected override ScrollView MainScrollView => MainScrollViewVar;
    }
}

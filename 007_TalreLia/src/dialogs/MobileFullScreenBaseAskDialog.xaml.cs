/*
 * Base for full-screen ask dialogs: it requests full-screen width, and after the base dialog's
 * initialisation it removes the main layout's padding and lets the subclass's scroll view fill the
 * height.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class MobileFullScreenBaseAskDialog : BaseAskDialog
    {
        /// <summary>
        /// Each subclass must return a non-null scroll view here by the time Init runs.
        /// </summary>
        protected abstract ScrollView MainScrollView
        {
            get;
        }

        protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.FULL_SCREEN;

        protected  MobileFullScreenBaseAskDialog(string title, string message, string dialogId
                , bool cancelable, bool dismissOnButtonClick = true, bool addCrossToQuit = false)
            : base(title, message, dialogId, cancelable, dismissOnButtonClick, addCrossToQuit)
        {
            InitializeComponent();
        }

        protected override void Init(pages.BasePage basePage = null)
        {
            base.Init(basePage);
            // Runs after base.Init, so these layout settings are applied last.
            MakeDialogMobileFullScreen(MainDialogLayout, MainScrollView);
        }

        /// <summary>
        /// Static, so other dialogs can apply the same layout changes.
        /// </summary>
        public static void MakeDialogMobileFullScreen(Grid mainDialogLayout, ScrollView mainScrollView)
        {
            mainDialogLayout.Padding = new Thickness(0);
            mainScrollView.VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
}

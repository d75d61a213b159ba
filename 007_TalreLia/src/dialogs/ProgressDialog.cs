/*
 * A progress dialog built on BaseAskDialog: NewInstance constructs it, runs Init, then AdjustSize.
 * Init applies a platform-dependent content margin, shows a single negative button only when both
 * a cancel text and a cancel action are given (otherwise it hides the buttons grid), and
 * initialises the spin icon. Dismiss stops that icon after the base dismissal. The overridden
 * layout properties point the base class at the elements named in the XAML.
 */
using CommunityToolkit.Maui.Core.Extensions;
using TalreLia.pages;
using TalreLia.tools;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.uiutils;
using TalreLia.utils;
using static TalreLia.tools.LayoutTool;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ProgressDialog : BaseAskDialog
{
    public ProgressDialog(string title, string message, string dialogId, string cancelText = null, Action cancelAction = null) : base(title, message, dialogId) 
    {
        InitializeComponent();
        // These are stored here because Init, called later, reads them to decide on the cancel
        // button.
        CancelText = cancelText;
        CancelAction = cancelAction;
    }

    private string CancelText { get; }
    private Action CancelAction { get; }

    protected override Thickness MessageLabelMargin => new Thickness(10, 0, 0, 0);

    public static ProgressDialog NewInstance(BasePage basePage, string title, string message, string dialogId, string cancelText = null, Action cancelAction = null)
    {
        ProgressDialog dialog = new ProgressDialog(title, message, dialogId, cancelText, cancelAction);
        dialog.Init();
        // AdjustSize runs after Init, once the buttons grid's visibility has been set.
        dialog.AdjustSize();
        return dialog;
    }

    protected override void Init(BasePage basePage = null)
    {
        base.Init(basePage);
        // The bottom margin is 0 on mobile and 5 elsewhere.
        ProgressDialogContentLayoutVar.Margin = new Thickness(10, 0, 10, PlatformTool.IsMobile ? 0 : 5);

        // Both are required: a cancel text with a null action hides the buttons entirely.
        if(CancelText != null && CancelAction != null)
            SetButton(ButtonType.NEGATIVE, CancelText, CancelAction);
        else
            ButtonsGrid.IsVisible = false;

        SpinIconVar.Init();
    }

    public override void Dismiss(BasePage page = null)
    {
        base.Dismiss(page);
        SpinIconVar.Stop();
    }

    protected override Grid MainDialogLayout => ProgressDialogMainLayoutVar;

    protected override Label DialogTitleLabel => ProgressDialogTitleLabelVar;

    protected override CustomSpannableLabel MessageLabel => ProgressDialogMessageLabelVar;

    protected override Grid ButtonsGrid => ButtonsGridVar;
}

/*
 * Builds a question dialog by mapping the base dialog's abstract layout properties to controls
 * declared in the XAML and offering static factories for common variants. Each factory passes a
 * different mix of title, cancelability, close cross and explanation type to the constructor, then
 * calls Init(null) and AdjustSize() before returning, so callers receive an initialised, sized
 * dialog.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class SimpleAskDialog : BaseAskDialog
{
    /// <summary>
    /// These overrides give the base class the named elements that InitializeComponent creates from
    /// the XAML.
    /// </summary>
    protected override Grid MainDialogLayout => SimpleAskDialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => SimpleAskDialogMainScrollViewVar;
    protected override Label DialogTitleLabel => SimpleAskDialogTitleLabelVar;
    protected override Grid ButtonsGrid => SimpleAskDialogButtonsGridVar;
    protected override CustomSpannableLabel MessageLabel => SimpleAskDialogMessageLabelVar;
    /// <summary>
    /// The cross-to-quit slot maps to the title row's grid rather than a separate element.
    /// </summary>
    protected override Grid CrossToQuitLayout => SimpleAskDialogTitleLayoutVar;

    /// <summary>
    /// Protected, so callers go through the factories below; InitializeComponent runs after the
    /// base constructor has taken the options.
    /// </summary>
    protected SimpleAskDialog(string? title, string? message = null, string? dialogId = null, bool cancelable = true, bool dismissOnButtonClick = true, bool addCrossToQuit = false, ExplanationDialogType? explanationDialogType = null, LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT) : base(title, message, dialogId, cancelable, dismissOnButtonClick, addCrossToQuit, explanationDialogType, displayToTheLeftOrRight)
    {
        InitializeComponent();
    }

    public static SimpleAskDialog NewInstance(BasePage basePage, string message, string dialogId, bool dismissOnButtonClick = true)
    {
        // Untitled variant; cancelable keeps its default of true.
        var diag = new SimpleAskDialog(null, message, dialogId, dismissOnButtonClick: dismissOnButtonClick);
        diag.Init(null);
        diag.AdjustSize();
        return diag;
    }

    public static SimpleAskDialog NewInstance(BasePage basePage, string title, string message, string dialogId,
        bool cancelable = true)
    {
        var diag = new SimpleAskDialog(title, message, dialogId, cancelable);
        diag.Init(null);
        diag.AdjustSize();
        return diag;
    }

    public static SimpleAskDialog NewInstanceCrossToQuit(BasePage basePage, string title, string message, string dialogId, bool dismissOnButtonClick = true)
    {
        var diag = new SimpleAskDialog(title, message, dialogId, dismissOnButtonClick: dismissOnButtonClick, addCrossToQuit: true);
        diag.Init(null);
        diag.AdjustSize();
        return diag;
    }

    public static SimpleAskDialog NewInstanceDontShowAgain(BasePage basePage, string message,
        ExplanationDialogType dialogType,
        string dialogId, bool cancelable = true)
    {
        // Only this factory sets an explanation dialog type, again with no title.
        var diag = new SimpleAskDialog(null, message, dialogId, cancelable, explanationDialogType: dialogType);
        diag.Init(null);
        diag.AdjustSize();
        return diag;
    }
}

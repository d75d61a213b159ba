/*
 * Abstract dialog built around one text entry that each subclass supplies through MainEditText.
 * Init fills the entry with the starting text and the message font size. Show focuses the entry
 * after a 100 ms delay on the UI thread. Dismiss unfocuses the entry before the base class closes
 * the dialog.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;

namespace TalreLia.dialogs;

public abstract partial class EditTextDialog : BaseDialogWithTitle
{
    protected abstract CustomEntry MainEditText { get; }
    
    private string BaseText { get; }

    protected EditTextDialog(string title, string baseText, string dialogId, bool addCrossToQuit = false, LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT) : base(title, dialogId, addCrossToQuit, displayToTheLeftOrRight, true)
    {
        InitializeComponent();
        BaseText = baseText;
    }

    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);
        InitEntry();
    }
    
    protected virtual void InitEntry()
    {
        MainEditText.Text = BaseText;
        MainEditText.FontSize = GetMessageFontSize();
    }
    
    public override void Dismiss(BasePage? page = null)
    {
        MainEditText.Unfocus();
        base.Dismiss(page);
    }
    
    public override void Show(Grid mainLayout) {
        base.Show(mainLayout);
        DelayTool.DelayUiThreadAction(100, () => MainEditText.Focus()); 
    }
    
}

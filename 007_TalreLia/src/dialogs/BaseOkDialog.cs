/*
 * A message dialog with one positive button, built through static factories. Each factory
 * constructs the dialog, calls Init and then AdjustSize, and returns it ready to show. The
 * factories differ in title, cancelability and width. Show adds an "OK" positive button when none
 * was set, so a dialog shown without SetOkRunnable still gets one.
 */
namespace TalreLia.dialogs;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using View = Microsoft.Maui.Controls.View;

using TalreLia.pages;
using TalreLia.utils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public class BaseOkDialog : SimpleAskDialog
{
    protected BaseOkDialog(string? title, string? message = null, string? dialogId = null,
                        bool cancelable = true, bool dismissOnButtonClick = true, bool addCrossToQuit = false,
                        ExplanationDialogType? explanationDialogType = null)
        : base(title, message, dialogId, cancelable, dismissOnButtonClick, addCrossToQuit, explanationDialogType, LeftOrRight.DEFAULT)
    {
    }

    /// <summary>
    /// Init-only, so only an object initializer such as NewInstanceWide's sets it. True selects the
    /// WIDE width, otherwise NORMAL.
    /// </summary>
    private bool IsWide { get; init; }
    protected override DialogManager.DialogWidth DialogWidth => IsWide ? DialogManager.DialogWidth.WIDE : DialogManager.DialogWidth.NORMAL;
    
    public static BaseOkDialog NewInstance(BasePage basePage, string title, string message, string dialogId)
    {
        var baseOkDialog = new BaseOkDialog(title, message, dialogId);
        // The same order, Init then AdjustSize, is used in every factory here.
        baseOkDialog.Init();
        baseOkDialog.AdjustSize();
        return baseOkDialog;
    }

    public static BaseOkDialog NewInstance(BasePage basePage, string message, string dialogId, bool cancelable = true)
    {
        // Passes a null title and hands cancelable through; it defaults to true.
        var baseOkDialog = new BaseOkDialog(null, message, dialogId, cancelable);
        baseOkDialog.Init();
        baseOkDialog.AdjustSize();
        return baseOkDialog;
    }

    /// <summary>
    /// The older form (Classic's), on the current page.
    /// </summary>
    public static BaseOkDialog NewInstance(string message, string dialogId, bool cancelable = true) => NewInstance(BasePage, message, dialogId, cancelable);

    public static BaseOkDialog NewInstanceWide(BasePage basePage, string title, string message, string dialogId)
    {
        // IsWide is set in the initializer, before Init and AdjustSize run.
        var baseOkDialog = new BaseOkDialog(title, message, dialogId) { IsWide = true};
        baseOkDialog.Init();
        baseOkDialog.AdjustSize();
        return baseOkDialog;
    }

    public static BaseOkDialog NewInstanceWide(BasePage basePage, string message, string dialogId)
    {
        var baseOkDialog = new BaseOkDialog(null, message, dialogId) { IsWide = true };
        baseOkDialog.Init();
        baseOkDialog.AdjustSize();
        return baseOkDialog;
    }

    public static BaseOkDialog NewInstanceNotCancelable(BasePage basePage, string title, string message, string dialogId)
    {
        // Passes false for cancelable; the other flags keep their defaults.
        var baseOkDialog = new BaseOkDialog(title, message, dialogId, false);
        baseOkDialog.Init();
        baseOkDialog.AdjustSize();
        return baseOkDialog;
    }

    /// <summary>
    /// Registers action under POSITIVE with the given label. A null action is accepted, as Show's
    /// default uses.
    /// </summary>
    public void SetOkRunnable(Action? action, string text = "OK")
    {
        SetButton(ButtonType.POSITIVE, text, action, false);
    }

    public override void Show(Grid mainLayout)
    {
        // Adds the default only when no positive button is registered yet, so an earlier
        // SetOkRunnable keeps its action and text.
        if (!buttonInfo.ContainsKey(ButtonType.POSITIVE))
        {
            SetOkRunnable(null, "OK");
        }
        base.Show(mainLayout);
    }
}

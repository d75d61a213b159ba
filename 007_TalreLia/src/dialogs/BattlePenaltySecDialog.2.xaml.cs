/*
 * Dialog for editing the penalty seconds. Init fills the entry from the clock setup, measures the
 * label, and registers Cancel plus a Validate action built from the entry and the duplimatch flag,
 * then calls base.Init.
 */
using TalreLia.uiutils;
using TalreLia.utils;
using KT;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class BattlePenaltySecDialog
{
    #region private methods
    /// <summary>
    /// Validate goes through EnterKeyPressed, the same path the Enter key takes.
    /// </summary>
    private void ClickOnValidateButton() => EnterKeyPressed();
    protected override void Init(BasePage? basePage = null)
    {
        InitLabelsAndEntries();
		
        TextUtils.MeasuredLabelPropsMaximize( PenaltySecLabel);
		
        SetButton(ButtonType.Negative, UiConstants.Cancel, ActionsUtils.NoAdditionalActionToPerform);
		
        SetButton(ButtonType.Positive, UiConstants.Validate,
                  ActionsUtils.GetActionToUpdatePenaltySecToCount(ActionsUtils.NoAdditionalActionToPerform,
                                                                  Program.Instance.ClockSetup.IsADuplimatchChema,
                                                                  PenaltySecEntry));
        UpdateButtonText(ButtonType.Positive, UiConstants.ValidateParameters);
        UpdateButtonText(ButtonType.Negative, UiConstants.Cancel);
        
        base.Init(basePage);
    }
    private void InitLabelsAndEntries()
    {
        // Subscribed before Text is set, so the initial value also reaches the handler when that
        // assignment changes the text.
        PenaltySecEntry.TextChanged += PenaltySecOnTextChanged;
        PenaltySecEntry.Text        =  Program.Instance.ClockSetup.PenaltySec.ToString();
    }

    private static void PenaltySecOnTextChanged(object sender, TextChangedEventArgs e) => ActionsUtils.TextPenaltySecChangesActionPerform(sender, e);

    public override void Dismiss(TalreLia.pages.BasePage? page = null)
    {
        // Writes PenaltySec back into the entry before closing, then hides the soft keyboard after
        // the base dismissal.
        PenaltySecEntry.Text = PenaltySec.ToString();
        base.Dismiss(page);

        KeyboardExtention.HideKeyboard();
    }
    #endregion

}

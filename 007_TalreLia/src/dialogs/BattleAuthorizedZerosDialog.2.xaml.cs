/*
 * Dialog for editing the authorized zeros count. Init fills the entry from the clock setup and
 * registers Cancel plus a Validate action built from the entry and the duplimatch flag, then calls
 * base.Init. Closing resets the entry and the no-limit image from AuthorizedZerosCount.
 */
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class BattleAuthorizedZerosDialog
{
    /// <summary>
    /// Swaps the checkbox image. A count of zero or below means no limit, so 0 shows the box
    /// checked and 3 shows it unchecked.
    /// </summary>
    private bool             IsNoLimit            {set => NoLimitImage.Source = value ? UiConstants.CheckedImagePath : UiConstants.UncheckedImagePath;}


	#region private methods
	private void ClickOnValidateButton() => EnterKeyPressed();

	protected override void Init(BasePage? basePage = null)
	{
		InitLabelsAndEntries();
		
		TextUtils.MeasuredLabelPropsInSeveralRows( AuthorizedZerosLabel);
		TextUtils.MeasuredLabelPropsInSeveralRows( NoLimitLabel);

		SetButton(ButtonType.Negative, UiConstants.Cancel, ActionsUtils.NoAdditionalActionToPerform);
		
		SetButton(ButtonType.Positive, UiConstants.Validate,
		          ActionsUtils.GetActionToUpdateAuthorizedZerosToCount(ActionsUtils.NoAdditionalActionToPerform,
		                                                               Program.Instance.ClockSetup.IsADuplimatchChema,
		                                                               AuthorizedZerosEntry));
		
		
		UpdateButtonText(ButtonType.Positive, UiConstants.ValidateParameters);
		UpdateButtonText(ButtonType.Negative, UiConstants.Cancel);
		
		base.Init(basePage);
	}
	
	private void InitLabelsAndEntries()
	{
		// The handler is attached before Text is set, so the initial value also passes through it
		// whenever that assignment changes the text.
		AuthorizedZerosEntry.TextChanged += AuthorizedZeros_OnTextChanged;
		AuthorizedZerosEntry.Text              = Program.Instance.ClockSetup.AuthorizedZeros.ToString();

		IsNoLimit                  = Program.Instance.ClockSetup.AuthorizedZeros <= 0;
	}

	private static void AuthorizedZeros_OnTextChanged(object sender, TextChangedEventArgs e) => ActionsUtils.TextAuthorizedZerosChangesActionPerform(sender, e);

    /// <summary>
    /// This handler only ever checks the box; the remaining work is left to ActionsUtils.
    /// </summary>
    private void NoLimitCheckBox_OnClicked(object sender, EventArgs e)
    {
	    IsNoLimit = true;
	    ActionsUtils.NoLimitCheckBoxOnCheckedChanged();
    }
	
	private void UpdateUi()
	{
		AuthorizedZerosEntry.Text = AuthorizedZerosCount.ToString();
		IsNoLimit           = AuthorizedZerosCount <= 0;
	}
	
	public override void Dismiss(BasePage? page = null)
	{
		// Restores the entry and the image before the base dismissal runs.
		UpdateUi();
		
		base.Dismiss(page);
	}
	#endregion
}

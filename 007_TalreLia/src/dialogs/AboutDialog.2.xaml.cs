/*
 * Sets up the about dialog (title, a tappable website link, scroll reset to the top, a log status
 * button and update-check actions) and handles clicks that open the website, compose a mail or
 * send a bug report. The bug report click drives the progress dialog through init, show and
 * finish, then a second init and show for the result.
 */
using TalreLia.uiutils;
using TalreLia.utils;
using System;
using TalreLia.pages;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class AboutDialog
{
	#region control methods
	protected override void Init(BasePage? basePage = null)
	{
        Title = UiConstants.AboutDialogTitle;
        UiUtils.CreateClickText(WebsiteLabel, WebsiteButton_OnClicked);
        AboutDialogMainScrollView.ScrollToAsync(0,0,false);
		InitLogButton();
        InitCheckUpdateActions();
    }
	
	#endregion
	
	#region private methods
	private void InitLogButton()
	{
		// When logging is off, the button shows the how-to text. When it is on, it shows the
		// active label on a blue background.
		bool enabled = Program.Instance.WritingLog;

		string text;

		if (!enabled)

			text = UiConstants.WrittingLogHowTo;
		else
			text = enabled ? UiConstants.LogActive : UiConstants.LogNotActive;

		LogActionButton.SetLabelAndBackground(text, enabled ? UiConstants.BlueBackgroundColor : UiConstants.GreenBackgroundColor);
    }
    #endregion

    #region private methods to control actions on buttons

    private void WebsiteButton_OnClicked(object? sender, EventArgs e)
	{
		LauncherUtils.WebsiteLauncher.SafeLaunchAsync(UiConstants.RennetoWebsite);
    }

    private async void ReportBugButton_OnClicked(object? sender, EventArgs e)
	{
		// The button stays disabled for the whole await, so a second tap cannot start a parallel
		// report. A null status from Report counts as failure and is shown with the check-internet
		// message.
		ReportBugButton.IsEnabled = false;

		TryInitProgressDialog(UiConstants.ReportBugInformation);
		SetProgressDialog(UiConstants.ReportBugWaitProgressMessage, UiConstants.BugReportItemTitle, UiConstants.ReportBugActionDone);
		ShowProgressDialog();

		int? status = await Program.Instance.LogSendingManager.Report();

		ProgressDialogFinished();

		if (status == null)
		{
			TryInitProgressDialog(UiConstants.ReportBugError, true, UiConstants.CheckInternetMessage);
			ShowProgressDialog();
		}
		else
		{
			TryInitProgressDialog(UiConstants.ReportBugText);
			ShowProgressDialog();
		}

		ReportBugButton.IsEnabled = true;
	}

    private void MailButton_OnClicked(object? sender, EventArgs e)
    {
	    LauncherUtils.MailLauncher.SafeLaunchAsync(UiConstants.EmailAdress, UiConstants.MailSubjectTips);
    }
    #endregion
}

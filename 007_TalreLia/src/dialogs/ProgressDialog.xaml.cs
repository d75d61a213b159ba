/*
 * Shows a progress dialog with a title, a message and a spin icon, but no buttons. Init sets the
 * unused base dialog parts to null and fills in the texts. Dismiss returns early when the dialog
 * is not displayed, so repeated calls are ignored. Otherwise it also deactivates the base page.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Extensions;
using TalreLia.dialogs.layout;
using TalreLia.env;
using TalreLia.pages;
using TalreLia.resx;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class ProgressDialog: BaseAskDialog
{
	protected override void Init(BasePage? basePage = null)
	{
		InitializeComponent();
		DialogMainLayout = ProgressDialogMainLayoutVar;
		ContentLayout = ProgressDialogContentLayoutVar;
		DialogMainScrollView = null;
		DialogTitleLabel = ProgressDialogTitleLabelVar;
		TitleLayout = null;
		MessageLayout = null;
		MessageLabel = ProgressDialogMessageLabelVar;
		ButtonsGrid = ButtonsGridVar;
		FirstButton = null;
		FirstButtonLayout = null;
		FirstButtonLabel = null;
		SecondButton = null;
		SecondButtonLayout = null;
		SecondButtonLabel = null;
		SpinIcon = SpinIconVar;
		
		DialogTitleLabel.Text = tournament.ProgressDialogTitle;
		MessageLabel.Text = tournament.ProgressDialogMessage;
	}

	public override void Dismiss(BasePage? page = null)
	{
		if(!IsDisplayed)
			return;
		base.Dismiss(page);
		BasePage.DeactivateBasePage();
	}
}

/*
 * Asks for a player's password before opening the online games calendar. Init inflates the XAML,
 * wires its parts into the base dialog, sets the labels and focuses the entry once the page is
 * ready. On Show, the entry is cleared unless it holds the hard-coded password, in which case
 * validation runs at once. TryValidate accepts the stored or the hard-coded password, opens the
 * calendar for the stored player and dismisses; otherwise it shakes the dialog. The storing flag,
 * password and player are written into Parameters through write-only properties.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;
using CommunityToolkit.Maui.Extensions;
using TalreLia.env;
using TalreLia.dialogs.layout;
using TalreLia.uiutils.layout;
using TalreLia.pages;
using TalreLia.resx;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class PlayerPasswordDialog: BaseAskDialog
{
	private static bool IsPasswordStoringEnabled
	{
		set => Parameters.Instance.AddBoolParameter(Parameters.PasswordStoringEnabledString,
			value);
	}
	private static string StoredPassword
	{
		set => Parameters.Instance.AddStringParameter(Parameters.StoredPasswordString,
			value);
	}
	private static TournamentPlayer StoredPlayer
	{
		// The player is stored as its AsLine text; TryStorePlayerLogin compares players in that
		// same form.
		set => Parameters.Instance.AddStringParameter(Parameters.StoredPlayerString,
			value.AsLine());
	}
	
	protected override void Init(BasePage? basePage = null)
	{
		InitializeComponent();
		DialogMainLayout = DialogMainLayoutVar;
		TitleLayout = TitleLayoutVar;
		DialogTitleLabel = DialogTitleLabelVar;
		ButtonsGrid = ButtonsGridVar;
		DialogMainScrollView = DialogMainScrollViewVar;
		MessageLabel = MessageLabelVar;
		InitPasswordEntry();
		FirstButtonLabel.Text = DownloadedGamesListMgr.OkLabel;
		SecondButtonLabel.Text = DownloadedGamesListMgr.CancelLabel;
	}
	
	private void InitPasswordEntry()
	{
		ForgottenPasswordLabelVar.Text = DownloadedGamesListMgr.ForgottenPasswordLabel;
		PasswordStoringCheckBoxLabelVar.Text = DownloadedGamesListMgr.PasswordStoringCheckBoxLabel;
		FocusOnEntry();
	}

	private void UpdateCheckBoxUi()
	{
		PasswordStoringCheckBoxImageVar.Source = Parameters.Instance.PasswordStoringEnabled ?
			IColorTheme.CheckedSquare: IColorTheme.UncheckedSquare;
	}
	
	public override void Show(Grid mainLayout)
	{
		base.Show(mainLayout);
		// The entry is kept only when it holds the hard-coded password; a null or any other text
		// is wiped and storing is switched off.
		if (PasswordEntryVar?.Text == null
			|| PasswordEntryVar.Text != IOnlineGamesManager.LifeFindASolutionPassword)
			ResetPasswordField();
		else
			TryValidate();
	}
	
	public void TryValidate()
	{
		if (PasswordEntryVar?.Text == Parameters.Instance.StoredPassword
			// Another password can be hard-coded in IOnlineGamesManager:
			|| PasswordEntryVar?.Text == IOnlineGamesManager.LifeFindASolutionPassword)
		{
			// The password is correct: request the calendar for the player
			OnlineGamesListDialog.OpenOnlineGamesCalendarAction(
				TournamentPlayer.CreatePlayer(Parameters.Instance.StoredPlayer),
				PasswordEntryVar?.Text,
				TournamentUtils.GamePageDisplayableDay);
			Dismiss();
		}
		else
		{
			// The password is incorrect: request the password
			ShakeDialog();
		}
	}
	
	public void ResetPasswordField()
	{
		if(PasswordEntryVar is not null)
			PasswordEntryVar.Text = string.Empty;
		IsPasswordStoringEnabled = false;
		UpdateCheckBoxUi();
	}

	public static void TryStorePlayerLogin(TournamentPlayer? player, string? password)
	{
		var gameStoredPassword = Parameters.Instance.StoredPassword;
		var gameStoredPlayer = Parameters.Instance.StoredPlayer;
		// Storing is only switched on when a password and a player are already stored, the given
		// password equals the stored one, both players have the same line form, and storing is
		// currently off; otherwise nothing changes.
		if (gameStoredPassword != null
			&& gameStoredPlayer != null
			&& password != null
			&& gameStoredPassword == password
			&& TournamentPlayer.CreatePlayer(gameStoredPlayer)?.AsLine() == player?.AsLine()
			&& !Parameters.Instance.PasswordStoringEnabled)
		{
			IsPasswordStoringEnabled = true;
		}
	}

	private void FocusOnEntry()
	{
		WaitPendingPage(() =>
		{
			PasswordEntryVar.Focus();
		});
	}

	private void AutoIdentificationCheckBox_OnClicked(object? sender, EventArgs e)
	{
		// Toggles from the value read back from Parameters, then redraws the checkbox image to
		// match.
		IsPasswordStoringEnabled = !Parameters.Instance.PasswordStoringEnabled;
		UpdateCheckBoxUi();
	}
	
	protected override void ClickOnCross()
	{
		ClickOnCancelButton();
	}
	
	public override void Dismiss(BasePage? page = null)
	{
		base.Dismiss(page);
		// Because ResetPasswordField also turns storing off, every dismissal leaves the flag
		// false.
		ResetPasswordField();
	}

	private void ForgottenPasswordButton_OnClicked(object? sender, EventArgs e)
	{
		// Deactivate player password storing and password storing because they do not work anymore:
		IsPasswordStoringEnabled = false;
		Parameters.Instance.RemovePlayerIdentification();
		ResetPasswordField();
		Dismiss();
	}
}

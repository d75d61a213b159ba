/*
 * Asks the user for the password of an already chosen tournament player and can remember the last
 * successful login in app preferences, stored as the player's JSON plus the password. When
 * identification is the default, BATTLE or CLASSIC type, the remembered password is prefilled if
 * its player has the same license number. Validation only checks that the field is non-empty and
 * then hands the password to the choose-player handler, passing this dialog along. The close cross
 * either dismisses just this dialog or closes the whole page, depending on whether a player was
 * already chosen earlier.
 */
using Newtonsoft.Json;

using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class PlayerPasswordDialog : BaseAskDialog
{
	/// <summary>
	/// Set when the player leaves the server on purpose (Classic's menu), before disconnecting.
	/// </summary>
	public static bool IsManuallyDisconnectedFromServer { get; set; }
	private IChoosePlayerHandler ChoosePlayerHandler { get; }
	private TournamentPlayer Player { get; }
	private IdentificationType IdentificationType { get; }
	private bool IsSomePlayerChosenYet { get; }

	/// <summary>
	/// Defaults to true, so remembering logins is on until the user unticks the checkbox.
	/// </summary>
	private static bool IsPasswordStoringEnabled
	{
		get => PreferencesHelper.GetBooleanFromPrefs("password_storing_enabled_key", true);
		set => PreferencesHelper.StoreBooleanInPrefs("password_storing_enabled_key", value);
	}

	private static string? StoredPassword
	{
		get => PreferencesHelper.GetStringFromPrefs("stored_player_password_key", null);
		set => PreferencesHelper.StoreStringInPrefs("stored_player_password_key", value);
	}

	/// <summary>
	/// Re-reads and deserializes the preference on every access; a JSON string that fails to
	/// deserialize is swallowed and read as null, meaning no remembered player.
	/// </summary>
	private static TournamentPlayer? StoredPlayer
	{
		get
		{
			TournamentPlayer? storedPlayer = null;

			var storedPlayerJson = PreferencesHelper.GetStringFromPrefs("stored_player_json_key", null);
			if (storedPlayerJson != null)
			{
				try
				{
					storedPlayer = JsonConvert.DeserializeObject<TournamentPlayer>(storedPlayerJson);
				}
				catch (Exception ignored) { }
			}

			return storedPlayer;
		}
		// Assigning null writes a null string, which the getter then reads back as no stored
		// player.
		set => PreferencesHelper.StoreStringInPrefs("stored_player_json_key", value == null ? null : JsonConvert.SerializeObject(value));
	}

	private static string GetMessage(TournamentPlayer player)
	{
		return "Vous allez jouer en tant que " + player + ".\n\nEntrez //le mot de passe de votre espace \"Ma Fiche\"// pour vous identifier.";
	}

	public PlayerPasswordDialog(IChoosePlayerHandler choosePlayerHandler, TournamentPlayer player, IdentificationType identificationType, bool isSomePlayerChosenYet) : base("Identification", GetMessage(player), "enter_player_password_dialog", false, false, true)
	{
		InitializeComponent();

		ChoosePlayerHandler = choosePlayerHandler;
		Player = player;
		IdentificationType = identificationType;
		IsSomePlayerChosenYet = isSomePlayerChosenYet;
	}

	/// <summary>
	/// Buttons are registered before Init. "Changer de joueur" runs the caller's cancel action
	/// first and then dismisses. "Valider" does not dismiss by itself.
	/// </summary>
	public static PlayerPasswordDialog NewInstance(BasePage basePage, IChoosePlayerHandler choosePlayerHandler, TournamentPlayer player, IdentificationType identificationType, Action cancelAction, bool isSomePlayerChosenYet)
	{
		var dialog = new PlayerPasswordDialog(choosePlayerHandler, player, identificationType, isSomePlayerChosenYet);
		dialog.SetButton(ButtonType.NEGATIVE, "Changer de joueur", () =>
		{
			cancelAction();
			dialog.Dismiss();
		}, false);
		dialog.SetButton(ButtonType.POSITIVE, "Valider", dialog.TryValidate, false);
		dialog.Init();
		dialog.AdjustSize();
		return dialog;
	}

	protected override void Init(BasePage? basePage = null)
	{
		base.Init(basePage);

		// The remember-password checkbox is shown only for the default, BATTLE and CLASSIC
		// identification types, the same types that allow prefilling below.
		PasswordStoringCheckBoxLayoutVar.IsVisible = IdentificationType is default(IdentificationType) or IdentificationType.BATTLE or IdentificationType.CLASSIC;
		InitPasswordEntry();
		PasswordStoringCheckBoxLabelVar.FontSize = GetMessageFontSize();
		ForgottenPasswordLabelVar.FontSize = GetMessageFontSize();
		ForgottenPasswordLabelVar.FormattedText = TextTool.MakeBoldAndItalicAndRed("&&Cliquez ici si vous avez oublié votre mot de passe.&&", GetMessageFontSize());
		ForgottenPasswordLayoutVar.IsVisible = false;

		UpdateCheckBoxUi();
	}

	private void InitPasswordEntry()
	{
		PasswordEntryVar.FontSize = GetMessageFontSize();

		// Because && binds tighter than ||, debug mode prefills the stored password for any type
		// and any player. Otherwise it needs one of the three types and a matching stored login.
		if (BasePage.Connector.IsDebug || IdentificationType is default(IdentificationType) or IdentificationType.BATTLE or IdentificationType.CLASSIC && IsThereCorrespondingStoredPassword)
		{
			PasswordEntryVar.Text = StoredPassword;
		}

		if (!PlatformTool.IsWindows)
		{
			// The keyboard return key submits the form on platforms other than Windows.
			PasswordEntryVar.ReturnCommand = new Command(() =>
			{
				PasswordEntryVar.Unfocus();
				TryValidate();
			});
		}
	}

	/// <summary>
	/// Matches on license number only. The stored player is deserialized twice here because each
	/// read of the property goes through the getter.
	/// </summary>
	public bool IsThereCorrespondingStoredPassword => IsPasswordStoringEnabled && StoredPlayer != null && Player.LicenseNumber!.Equals(StoredPlayer.LicenseNumber) && !string.IsNullOrEmpty(StoredPassword);

	private void UpdateCheckBoxUi() => PasswordStoringCheckBoxImageVar.ImageSourceName = IsPasswordStoringEnabled ? "checkbox_checked_background" : "checkbox_unchecked_background";

	public override void Show(Grid mainLayout)
	{
		base.Show(mainLayout);

		// Desktop always gets focus; other platforms get it only when nothing was prefilled. The
		// 100 ms delay lets the base Show finish first.
		if (PlatformTool.IsDesktop || string.IsNullOrEmpty(PasswordEntryVar.Text))
		{
			DelayTool.DelayUiThreadAction(100, FocusOnEntry);
		}
	}

	/// <summary>
	/// A null or empty entry only shows a toast and leaves the dialog open; otherwise the handler
	/// receives this dialog and decides what happens next.
	/// </summary>
	public void TryValidate()
	{
		var password = PasswordEntryVar.Text;
		if (string.IsNullOrEmpty(password))
		{
			ShowToast("Le mot de passe doit être spécifié");
			return;
		}

		ChoosePlayerHandler.PasswordRetrieved(this, Player, password, IdentificationType);
	}

	public void ResetPasswordField()
	{
		PasswordEntryVar.Text = "";
		FocusOnEntry();
	}

	/// <summary>
	/// With storing disabled, both entries are overwritten with null, so unticking the box erases
	/// any earlier login the next time this is called.
	/// </summary>
	public static void TryStorePlayerLogin(TournamentPlayer? player, string? password)
	{
		StoredPlayer = IsPasswordStoringEnabled ? player : null;
		StoredPassword = IsPasswordStoringEnabled ? password : null;
	}

	private void FocusOnEntry()
	{
		PasswordEntryVar.Focus();
	}

	private void AutoIdentificationCheckBox_OnClicked(object sender, EventArgs e)
	{
		// The toggle is written to preferences at once, before any login succeeds.
		IsPasswordStoringEnabled = !IsPasswordStoringEnabled;
		UpdateCheckBoxUi();
	}

	protected override void ClickOnCross()
	{
		base.ClickOnCross();

		// With no player chosen yet, leaving the dialog would leave the page without a player, so
		// the page itself is closed.
		if (IsSomePlayerChosenYet)
		{
			Dismiss();
			return;
		}

		BasePage.ClosePage();
	}

	public override void Dismiss(BasePage? page = null)
	{
		// Removes focus before the base dismissal.
		PasswordEntryVar.Unfocus();
		base.Dismiss(page);
	}

	private void ForgottenPasswordButton_OnClicked(object sender, EventArgs e)
	{
		BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "mafiche.php?auth_action=ma_fiche");
	}

	/// <summary>
	/// These overrides give the base dialog class this XAML's elements; the title layout doubles as
	/// the cross-to-quit area.
	/// </summary>
	protected override Grid MainDialogLayout => DialogMainLayoutVar;

	protected override ScrollView DialogMainScrollView => DialogMainScrollViewVar;

	protected override Label DialogTitleLabel => DialogTitleLabelVar;

	protected override Grid ButtonsGrid => ButtonsGridVar;

	protected override CustomSpannableLabel MessageLabel => MessageLabelVar;

	protected override Grid CrossToQuitLayout => TitleLayoutVar;
}

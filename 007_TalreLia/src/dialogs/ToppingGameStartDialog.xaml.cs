/*
 * Runs the start dialog for Topping games, either as offline training or as the settings screen of
 * an online Battle room. Offline, the user picks a Topping mode and an optional not-found penalty.
 * When the game starts, those choices and the inherited game, time, joker, word-list and
 * vocabulary selections are packed into a ToppingContainer. Online, the mode is forced to CLASSIC,
 * the mode and penalty row is hidden, and four Battle rule pickers are shown and initialised from
 * BattleClient.Settings; each change to them goes through TryStoreAndBroadcastSettings. An online
 * game can start only after the server has generated it: the room master's validation requests
 * generation, and other players are told to wait.
 */
using TalreLia.connection.clientserver;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using TalreLia.battle;

namespace TalreLia.dialogs
{
    
public partial class ToppingGameStartDialog : TrainingGameStartDialog
{
	public const string DIALOG_ID = "topping_game_start_dialog";

	/// <summary>
	/// Private, like the other constructor; NewInstance wraps it and adds the Init and AdjustSize
	/// calls that must follow construction.
	/// </summary>
	private ToppingGameStartDialog(IGameStartDialogPage boardPage, DrivenGame? drivenGame): base(boardPage, GetTitle, drivenGame, DIALOG_ID) {
		InitializeComponent();
	}

	/// <summary>
	/// Room-creation constructor: no driven game, and the given players are handed to the base
	/// constructor.
	/// </summary>
	private ToppingGameStartDialog(IGameStartDialogPage boardPage, params OnlinePlayer[] playersToInvite): base(boardPage, GetTitle, null, DIALOG_ID, playersToInvite) {
		InitializeComponent();
	}

	/// <summary>
	/// Static and read once when a constructor passes it to the base, so the title reflects the
	/// state at construction. Room creation takes priority, then offline Topping, then the online
	/// settings title with the room name.
	/// </summary>
	private static string GetTitle => IsCreatingRoom ? "Création d'arène" : (!BasePage.IsInOnlineMode ? "Nouvelle partie - Topping" : $"Paramètres (arène {Client.GameRoomName})");

	protected override string InModeText => " en " + SelectedModeStr;
	/// <summary>
	/// Wraps the mode name in the same // markers the help texts put around key words.
	/// </summary>
	private string SelectedModeStr => "//" + ToppingModeHelper.GetDisplayName(CurrentSelectedToppingMode) + "//";

	/// <summary>
	/// Online, this always reports CLASSIC, whatever the mode picker holds; offline it follows the
	/// picker.
	/// </summary>
	private ToppingMode CurrentSelectedToppingMode => BasePage.IsInOnlineMode ? ToppingMode.CLASSIC : ToppingModePickerLayout.CurrentSelectedMode;
	
	private bool IsCurrentPenaltyEnabled => ToppingPenaltyPickerLayout.IsOverallChecked;
	/// <summary>
	/// The penalty is a fixed 20 seconds when the box is checked, otherwise 0; this value goes into
	/// the ToppingContainer.
	/// </summary>
	private int CurrentPenaltyValueSec => IsCurrentPenaltyEnabled ? 20 : 0;


	/// <summary>
	/// The Battle text leaves out the Topping mode and penalty sections because that row is hidden
	/// online.
	/// </summary>
	protected override string HelpText => !BasePage.IsInOnlineMode ? ToppingHelpText : BattleHelpText;

	/// <summary>
	/// The +10+ concatenation inserts the custom-mode letter limit into the text.
	/// </summary>
	private static string BattleHelpText => "Dans cet écran, choisissez les //paramètres de jeu en Battle//.\n"
	                                        + "\n"
	                                        + "//Type de partie// :\n"
	                                        + "    - //Normal// : partie habituelle\n"
	                                        + "    - //7 sur 8// : à chaque tour, //8 lettres sont tirées//, mais vous ne pouvez //poser que 7 lettres//.\n"
	                                        + "    - //7 et 8// : à chaque tour, //8 lettres sont tirées//, et vous pouvez poser les 8 lettres du tirage. //Une prime de 75 points est attribuée si vous posez les 8 lettres// (la prime de 50 points si vous posez 7 lettres reste active).\n"
	                                        + "    - //Personnalisé// : choisissez vous-même combien de lettres sont tirées à chaque tour, et combien peuvent être posées (jusqu'à "+10+" lettres).\n"
	                                        + "    Vous pouvez sélectionner la case //Joker// pour jouer avec un des 3 types de partie précédents en mode Joker. Chaque tirage //contient ainsi une lettre blanche//. À chaque mot posé, le joker est si possible remplacé sur le plateau par la lettre correspondante dans le sac (qui prend alors sa valeur normale), et le joker est remis dans la main.\n"
	                                        + "\n"
	                                        + "//Temps par tour// :\n"
	                                        + "    Vous pouvez choisir un des 3 temps proposés, ou bien personnaliser le chronomètre en cliquant sur \"Personnalisé\".";
	/// <summary>
	/// Same game-type and time sections as the Battle text, preceded by the Topping mode and
	/// penalty explanations.
	/// </summary>
	private static string ToppingHelpText => "Dans cet écran, choisissez le //type de Topping//, la //pénalité// éventuelle, le //type de partie// et le //temps par tour//.\n"
	                                         + "\n"
	                                         + "//Type de Topping// :\n"
	                                         + "    - //Topping TalreLia// : c'est un système de Topping un peu modifié, destiné plutôt aux joueurs qui ne sont pas encore au niveau de jouer en Topping Classique. Dans ce mode de jeu, //vous avez droit à plusieurs indices si vous ne trouvez pas le top// (valeur, position, direction et longueur du top). Le critère de performance n'est pas seulement le temps que vous mettez à trouver le top, comme en Topping Classique, mais votre //score de Topping//, qui est calculé selon plusieurs critères : si vous trouvez le top ou pas, le temps que vous mettez à le trouver, le nombre d'indices utilisés, etc.\n"
	                                         + "    - //Topping Classique// : c'est la manière habituelle de jouer en Topping. Vous pouvez activer //la pénalité de 20 secondes// si vous ne trouvez pas le top en cochant ou décochant la case \"Pénalité\".\n"
	                                         + "\n"
	                                         + "//Type de partie// :\n"
	                                         + "    - //Normal// : partie habituelle\n"
	                                         + "    - //7 sur 8// : à chaque tour, //8 lettres sont tirées//, mais vous ne pouvez //poser que 7 lettres//.\n"
	                                         + "    - //7 et 8// : à chaque tour, //8 lettres sont tirées//, et vous pouvez poser les 8 lettres du tirage. //Une prime de 75 points est attribuée si vous posez les 8 lettres// (la prime de 50 points si vous posez 7 lettres reste active).\n"
	                                         + "    - //Personnalisé// : choisissez vous-même combien de lettres sont tirées à chaque tour, et combien peuvent être posées (jusqu'à "+10+" lettres).\n"
	                                         + "    Vous pouvez sélectionner la case //Joker// pour jouer avec un des 3 types de partie précédents en mode Joker. Chaque tirage //contient ainsi une lettre blanche//. À chaque mot posé, le joker est si possible remplacé sur le plateau par la lettre correspondante dans le sac (qui prend alors sa valeur normale), et le joker est remis dans la main.\n"
	                                         + "\n"
	                                         + "//Temps par tour// :\n"
	                                         + "    Vous pouvez choisir un des 3 temps proposés, ou bien personnaliser le chronomètre en cliquant sur \"Personnalisé\".";

	/// <summary>
	/// Construct, then Init, then AdjustSize. The page is cast to BasePage, so a page that is not
	/// one makes the cast throw.
	/// </summary>
	public static ToppingGameStartDialog NewInstanceCreateRoom(IGameStartDialogPage boardPage, params OnlinePlayer[] playersToInvite) {
		ToppingGameStartDialog toppingBoardDialog = new ToppingGameStartDialog(boardPage, playersToInvite);
		toppingBoardDialog.Init((BasePage)boardPage);
		toppingBoardDialog.AdjustSize();
		return toppingBoardDialog;
	}
	/// <summary>
	/// Same sequence as NewInstanceCreateRoom, for a dialog bound to drivenGame with no
	/// invitations.
	/// </summary>
	public static ToppingGameStartDialog NewInstance(IGameStartDialogPage boardPage, DrivenGame drivenGame) {
		ToppingGameStartDialog toppingBoardDialog = new ToppingGameStartDialog(boardPage, drivenGame);
		toppingBoardDialog.Init((BasePage)boardPage);
		toppingBoardDialog.AdjustSize();
		return toppingBoardDialog;
	}

	/// <summary>
	/// Online, outside room creation and before a game exists, the room master sees "Générer la
	/// partie" unless the server is already generating. Everyone else, and the master during
	/// generation, sees a waiting label. Every other case uses the base label.
	/// </summary>
	protected override string OkButtonText => BasePage.IsInOnlineMode && !IsCreatingRoom && !BattleClient.HasGameBeenGenerated ? (BattleClient.IsRoomMaster && !BattleClient.IsServerGeneratingNewGame ? "Générer la partie" : "En attente de la partie...") : base.OkButtonText;

	/// <summary>
	/// Extends the base font update to the six pickers this dialog adds.
	/// </summary>
	protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize) {
		base.ApplyFontSize(titleFontSize, subtitleFontSize);
		ToppingPenaltyPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
		ToppingModePickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
		PointsAmountPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
		PointsAttributionPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
		AuthorizedZerosPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
		BattlePenaltySecPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
	}

	/// <summary>
	/// The font pair starts from the base result, is passed through every UpdateButtonsSize call in
	/// turn, and the last result is returned.
	/// </summary>
	protected override Pair<double, double> UpdatePickerButtonsSize(double contentWidth) {
		Pair<double, double> newFontSize = base.UpdatePickerButtonsSize(contentWidth);

		// With N Topping modes, the penalty picker gets contentWidth/(N+2). The mode picker splits
		// the rest, minus a 10-unit gap, among N buttons. Example with N=2 and contentWidth 400:
		// penalty 100, each mode (400-100-10)/2 = 145.
		int toppingModeLayoutWidth = (int) (contentWidth / (ToppingModeHelper.AllValues().Length + 2));
		newFontSize = UpdateButtonsSize(ToppingPenaltyPickerLayout, toppingModeLayoutWidth, newFontSize);
		newFontSize = UpdateButtonsSize(ToppingModePickerLayout, (int)((contentWidth - toppingModeLayoutWidth-10) / ToppingModeHelper.AllValues().Length), newFontSize);
		
		// The points amount and attribution pickers share one row at half the width after a
		// 10-unit gap, e.g. (400-10)/2 = 195 each.
		int passwdWidth = (int) ((contentWidth-10)/2);
		int playInTeamWidth = passwdWidth;
		newFontSize = UpdateButtonsSize(PointsAmountPickerLayout, passwdWidth, newFontSize);
		newFontSize = UpdateButtonsSize(PointsAttributionPickerLayout, playInTeamWidth, newFontSize);

		// The zeros and penalty-seconds row uses the same half-width split.
		int authorizedZerosWidth = (int) ((contentWidth-10)/2);
		int invalidWordPenaltyWidth = authorizedZerosWidth;
		newFontSize = UpdateButtonsSize(AuthorizedZerosPickerLayout, authorizedZerosWidth, newFontSize);
		newFontSize = UpdateButtonsSize(BattlePenaltySecPickerLayout, invalidWordPenaltyWidth, newFontSize);
		return newFontSize;

	}
	/// <summary>
	/// The vocabulary level can be chosen only offline.
	/// </summary>
	protected override bool CanChooseVocLevel => !BasePage.IsInOnlineMode;

	/// <summary>
	/// True while in a room whose game the server has not generated yet.
	/// </summary>
	protected override bool ShouldShowNullDrivenGameNotGeneratedGameMessage => Client.IsInRoom && !BattleClient.HasGameBeenGenerated;

	/// <summary>
	/// Offline, the initial mode and penalty come from ToppingPage's stored values. Online, the
	/// mode is CLASSIC and the box starts unchecked. The last three calls read the pickers, so they
	/// must run after the pickers are initialised.
	/// </summary>
	protected override void InitAdditionalLayout(IGameStartDialogPage page) {
		base.InitAdditionalLayout(page);
		ToppingModePickerLayout.Init(ClickOnToppingModeLayout, BasePage.IsInOnlineMode ? ToppingMode.CLASSIC : ToppingPage.StoredToppingMode);
		ToppingPenaltyPickerLayout.Init(ClickOnPenaltyModeButton, !BasePage.IsInOnlineMode && ToppingPage.IsStoredTopNotFoundPenaltyEnabled, false);
		ToppingModeAndPenaltyLayoutVar.HeightRequest = PlatformTool.IsPhone ? 60 : 75;
		UpdateMargin(ToppingModeAndPenaltyLayoutVar);
		ToppingModeAndPenaltyLayoutVar.IsVisible = !BasePage.IsInOnlineMode;

		InitBattleAdditionalLayout();
		// Needs both the mode picker and the inherited time picker to hold their initial values.
		UpdatePenaltyLayoutEnablation();
		UpdateScoreBarLayoutVisibility(page);
	}

	/// <summary>
	/// Battle pickers are initialised from BattleClient.Settings only online and are locked while
	/// AreOnlineModeSettingsLocked holds. Offline they are left uninitialised and hidden by the two
	/// lines after the block.
	/// </summary>
	private void InitBattleAdditionalLayout() {
		if (BasePage.IsInOnlineMode) {
			// Checked means _1_POINT_THEN_2, the same mapping CurrentBattlePointsAmountRule reads
			// back.
			PointsAmountPickerLayout.Init(ClickOnPointsAmountButton, BattleClient.Settings.BattlePointsAmountRule == BattlePointsAmountRule._1_POINT_THEN_2, AreOnlineModeSettingsLocked);
			PointsAttributionPickerLayout.Init(ClickOnPointsAttributionButton, BattleClient.Settings.BattlePointAttributionRule == BattlePointAttributionRule.HALF_POINTS_FOR_BEST_QUICK_SUB_TOP, AreOnlineModeSettingsLocked);
			PointsAmountsAndAttributionRulesLayout.HeightRequest = PlatformTool.IsPhone ? 45 : 50;
			UpdateMargin(PointsAmountsAndAttributionRulesLayout);

			AuthorizedZerosPickerLayout.Init(ClickOnAuthorizedZerosButton, BattleClient.Settings.AuthorizedInvalidWordsNumber, AreOnlineModeSettingsLocked);
			// The penalty picker receives the authorized-zeros count with the penalty, as in each
			// later Update call on it.
			BattlePenaltySecPickerLayout.Init(ClickOnPenaltySecButton, BattleClient.Settings.AuthorizedInvalidWordsNumber, BattleClient.Settings.InvalidWordSecPenaltyAmount, AreOnlineModeSettingsLocked);
			AuthorizedZerosAndPenaltySecLayout.HeightRequest = PlatformTool.IsPhone ? 60 : 75;
			UpdateMargin(AuthorizedZerosAndPenaltySecLayout);
		}
		PointsAmountsAndAttributionRulesLayout.IsVisible = BasePage.IsInOnlineMode;
		AuthorizedZerosAndPenaltySecLayout.IsVisible = BasePage.IsInOnlineMode;
	}

	/// <summary>
	/// The picker toggles before TryStoreAndBroadcastSettings runs, so
	/// CurrentBattlePointsAmountRule already shows the new state.
	/// </summary>
	private void ClickOnPointsAmountButton(object sender, EventArgs e) {
		PointsAmountPickerLayout.OnClick((View) sender);
		TryStoreAndBroadcastSettings();
	}
	private void ClickOnPointsAttributionButton(object sender, EventArgs e) {
		PointsAttributionPickerLayout.OnClick((View) sender);
		TryStoreAndBroadcastSettings();
	}
	/// <summary>
	/// Opens a sub-dialog seeded with the current count and given this dialog.
	/// ValidateAuthorizedZeroSetting is the public entry for applying a chosen value.
	/// </summary>
	private void ClickOnAuthorizedZerosButton(object sender, EventArgs e) {
		BasePage.ShowDialog(BattleAuthorizedZerosDialog.NewInstance(BasePage, this, CurrentAuthorizedInvalidWordsNumber));
	}
	private void ClickOnPenaltySecButton(object sender, EventArgs e) {
		BasePage.ShowDialog(BattlePenaltySecDialog.NewInstance(BasePage, this, CurrentInvalidWordPenaltySecAmount));
	}
	
	/// <summary>
	/// The penalty picker is refreshed with the new zeros count paired with the penalty from
	/// BattleClient.Settings, not the picker's current value. Only then are the settings stored and
	/// broadcast.
	/// </summary>
	public virtual void ValidateAuthorizedZeroSetting(int authorizedZeros) {
		AuthorizedZerosPickerLayout.UpdateButton(authorizedZeros);
		BattlePenaltySecPickerLayout.Update(authorizedZeros, BattleClient.Settings.InvalidWordSecPenaltyAmount);
		TryStoreAndBroadcastSettings();
	}
	public virtual void ValidatePenaltySecSetting(int penaltySec) {
		BattlePenaltySecPickerLayout.UpdateButton(penaltySec);
		TryStoreAndBroadcastSettings();
	}

	/// <summary>
	/// A mode change can enable or disable the penalty box and changes which best score applies.
	/// </summary>
	private void ClickOnToppingModeLayout(object sender, EventArgs e) {
		ToppingModePickerLayout.OnClick((View) sender);
		UpdatePenaltyLayoutEnablation();
		TryUpdateBestScoreText();
	}

	/// <summary>
	/// The penalty value is part of the ToppingContainer, so the best score shown is refreshed.
	/// </summary>
	private void ClickOnPenaltyModeButton(object sender, EventArgs e) {
		ToppingPenaltyPickerLayout.OnClick((View) sender);
		TryUpdateBestScoreText();
	}

	/// <summary>
	/// Binds the generic best-score lookup to ToppingContainer.
	/// </summary>
	protected override void UpdateBestScoreText(TrainingPage page) {
		UpdateBestScoreText<ToppingContainer>(page);
	}

	/// <summary>
	/// The time picker can turn the chrono on or off, which gates the penalty box.
	/// </summary>
	protected override void ClickOnTimeSettingsPicker(object? sender, EventArgs e) {
		base.ClickOnTimeSettingsPicker(sender, e);
		UpdatePenaltyLayoutEnablation();
	}

	/// <summary>
	/// Reads CurrentSelectedToppingMode, so online it always passes false.
	/// </summary>
	private void UpdateScoreBarLayoutVisibility(IGameStartDialogPage page) {
		// The score bar is only shown for TalreLia mode, whose score is computed from several
		// criteria.
		page.UpdateScoreBarVisibility(CurrentSelectedToppingMode == ToppingMode.TALRELIA);
	}
	/// <summary>
	/// Enabled only for CLASSIC with the chrono on. For example, TALRELIA disables it, and so does
	/// CLASSIC with the chrono off.
	/// </summary>
	private void UpdatePenaltyLayoutEnablation() {
		bool enabled = CurrentSelectedToppingMode == ToppingMode.CLASSIC && CurrentSelectedTimeSettings.IsChronoEnabled;
		ToppingPenaltyPickerLayout.Enable(enabled);
	}

	/// <summary>
	/// The casts through object let the generic method return a concrete ToppingContainer. as Tc
	/// yields null if Tc cannot hold a ToppingContainer, and the time-settings cast throws unless
	/// the selection is a DuplicateTimeSettings.
	/// </summary>
	protected override Tc CurrentTrainingContainer<Tc, Ts>() => (object) new ToppingContainer(CurrentSelectedGameSettings, CurrentSelectedIsJokerGame, (DuplicateTimeSettings) (object) CurrentSelectedTimeSettings, CurrentSelectedOdsNum, CurrentSelectedVocLevel, CurrentSelectedToppingMode, CurrentPenaltyValueSec) as Tc;

	/// <summary>
	/// Online with no DrivenGame, it returns false: the room master requests generation, and any
	/// other player gets an info dialog.
	/// </summary>
	protected override bool TryValidate() {
		if (BasePage.IsInOnlineMode && DrivenGame == null) {
			if (Client.IsRoomMaster) {
				AskServerGenerateGame();
			}
			else {
				BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "La partie avec les paramètres actuels n'a pas encore été générée par le serveur.", "game_not_generated_yet_dialog"));
			}

			return false;
		}

		return true; // On lance la partie dans l'autre cas
	}

	/// <summary>
	/// The waiting dialog is shown before the request is sent.
	/// </summary>
	private static void AskServerGenerateGame() {
		BasePage.ShowDialog(WaitForServerGameGenerationDialog.NewInstance());
		BattleClient.AskServerGenerateGame();
	}

	/// <summary>
	/// Online, a game not yet generated sets the message and short-circuits before
	/// base.CanStartGame runs. Otherwise the base decides and may set errorMessage itself.
	/// </summary>
	protected override bool CanStartGame(out string? errorMessage) {
		errorMessage = null;
		if (BasePage.IsInOnlineMode) {
			if (!BattleClient.HasGameBeenGenerated) {
				errorMessage = "La partie n'a pas été générée par le serveur.";
			}
		}

		return errorMessage == null && base.CanStartGame(out errorMessage);
	}

	/// <summary>
	/// Adds the four Battle rules to the stored preferences, read from the pickers rather than from
	/// BattleClient.Settings, with the enums stored as ints.
	/// </summary>
	protected override void StoreOnlineModeSettings() {
		base.StoreOnlineModeSettings();
		PreferencesHelper.StoreIntInPrefs("stored_battle_settings_authorized_invalid_words_number_key", CurrentAuthorizedInvalidWordsNumber);
		PreferencesHelper.StoreIntInPrefs("stored_battle_settings_invalid_word_sec_penalty_amount_key", CurrentInvalidWordPenaltySecAmount);
		PreferencesHelper.StoreIntInPrefs("stored_battle_settings_points_amount_rule_key", (int) CurrentBattlePointsAmountRule);
		PreferencesHelper.StoreIntInPrefs("stored_battle_settings_point_attribution_rule_key", (int) CurrentBattlePointAttributionRule);
	}

	/// <summary>
	/// The score text is taken directly from the container's DrivenGameScore string.
	/// </summary>
	protected override string GetSpecificScoreText(GameScoreContainer scoreItem) => scoreItem.DrivenGameScore;

	/// <summary>
	/// Prefixes the base time text with the marked-up mode name.
	/// </summary>
	protected override string GetTimeModeText(TimeSettings timeSettings) =>  "en " + SelectedModeStr + ", " + base.GetTimeModeText(timeSettings);

	/// <summary>
	/// TalreLia mode ranks by Topping score, formatted as a float. Classic ranks by time, formatted
	/// from milliseconds to seconds and tenths.
	/// </summary>
	protected override string FormatBestScore<Tc>(float bestScore, Tc trainingContainer) => (trainingContainer as ToppingContainer).ToppingMode == ToppingMode.TALRELIA ? ToppingPage.FormatFloatScore(bestScore) : TimeTool.FormatMsToSecondsAndDs(bestScore);

	/// <summary>
	/// The unit follows the same split as FormatBestScore: TalreLia uses the base unit, Classic
	/// uses "Temps".
	/// </summary>
	protected override string GetBestScoreUnit<Tc>(Tc trainingContainer) => (trainingContainer as ToppingContainer).ToppingMode == ToppingMode.TALRELIA ? base.GetBestScoreUnit<ToppingContainer>(trainingContainer as ToppingContainer) : "Temps";
	
	/// <summary>
	/// Forwards the help button event to the inherited handler.
	/// </summary>
	private void HelpButton_OnClicked(object sender, EventArgs e) {
		ClickOnHelpButton();
	}
	/// <summary>
	/// Forwards the right image button event to the inherited handler.
	/// </summary>
	private void RightImageButton_OnClicked(object sender, EventArgs e) {
		ClickOnRightImageButton();
	}

	/// <summary>
	/// Fixes the generic start to ToppingContainer and DuplicateTimeSettings, matching the casts in
	/// CurrentTrainingContainer.
	/// </summary>
	protected override void TryStartGame() => StartGame<ToppingContainer, DuplicateTimeSettings>();
	/// <summary>
	/// The public flag is the inverse of the private-room picker.
	/// </summary>
	protected override OnlineGameSettings CurrentSelectedSettings => new BattleSettings(!IsCurrentRoomPrivate, IsPlayInTeamEnabled, CurrentAuthorizedInvalidWordsNumber, CurrentInvalidWordPenaltySecAmount, CurrentBattlePointsAmountRule, CurrentBattlePointAttributionRule);
	/// <summary>
	/// Aligns the pickers with BattleClient.Settings. The two checkbox pickers are clicked only
	/// when their rule differs from the shared one, since clicking a matching picker would toggle
	/// it away from the shared value.
	/// </summary>
	public override void UpdateSelectedSettings() {
		if (BattleClient.Settings.BattlePointsAmountRule != CurrentBattlePointsAmountRule) {
			PointsAmountPickerLayout.OnClick(PointsAmountPickerLayout.ButtonView, true);
		}
		if (BattleClient.Settings.BattlePointAttributionRule != CurrentBattlePointAttributionRule) {
			PointsAttributionPickerLayout.OnClick(PointsAttributionPickerLayout.ButtonView, true);
		}
		AuthorizedZerosPickerLayout.UpdateButton(BattleClient.Settings.AuthorizedInvalidWordsNumber);
		BattlePenaltySecPickerLayout.Update(BattleClient.Settings.AuthorizedInvalidWordsNumber, BattleClient.Settings.InvalidWordSecPenaltyAmount, AreOnlineModeSettingsLocked);
		base.UpdateSelectedSettings();
	}

	private int CurrentAuthorizedInvalidWordsNumber => AuthorizedZerosPickerLayout.CurrentAuthorizedZeros;
	private int CurrentInvalidWordPenaltySecAmount => BattlePenaltySecPickerLayout.CurrentPenaltySec;

	private BattlePointsAmountRule CurrentBattlePointsAmountRule => PointsAmountPickerLayout.IsOverallChecked ? BattlePointsAmountRule._1_POINT_THEN_2 : BattlePointsAmountRule._1_POINT;
	/// <summary>
	/// Checked means HALF_POINTS_FOR_BEST_QUICK_SUB_TOP, unchecked means ONLY_IF_TOP_FOUND.
	/// </summary>
	private BattlePointAttributionRule CurrentBattlePointAttributionRule => PointsAttributionPickerLayout.IsOverallChecked ? BattlePointAttributionRule.HALF_POINTS_FOR_BEST_QUICK_SUB_TOP : BattlePointAttributionRule.ONLY_IF_TOP_FOUND;

	/// <summary>
	/// Maps the base class's layout accessors, and this class's private ones, to the elements
	/// declared in the dialog's XAML.
	/// </summary>
	protected override Grid MainDialogLayout => StartToppingDialogMainLayoutVar;
	protected override ScrollView DialogMainScrollView => StartToppingDialogMainScrollViewVar;
	protected override HorizontalStackLayout GameSettingsLayout => GameModeLayoutVar;
	protected override HorizontalStackLayout TimeSettingsLayout => TimeModeLayoutVar;
	protected override HorizontalStackLayout VocLevelLayout => VocLevelLayoutVar;
	protected override HorizontalStackLayout OdsAndJokerLayout => OdsAndJokerLayoutVar;
	protected override GameSettingsPickerLayout GameSettingsPickerLayout => GameModePickerLayoutVar;
	protected override TimeSettingsPickerLayout TimeSettingsPickerLayout => TimeModePickerLayoutVar;
	protected override VocLevelPickerLayout VocLevelPickerLayout => VocLevelPickerLayoutVar;
	protected override JokerGamePickerLayout JokerPickerLayout => JokerGamePickerLayoutVar;
	protected override LastOdsVersionPickerLayout LastOdsVersionPickerLayout => LastOdsVersionPickerLayoutVar;
	protected override SpectatePickerLayout SpectatePickerLayout => SpectatePickerLayoutVar;
	private ToppingModePickerLayout ToppingModePickerLayout => ToppingModePickerLayoutVar;
	private ToppingPenaltyPickerLayout ToppingPenaltyPickerLayout => ToppingPenaltyPickerLayoutVar;
	protected override HorizontalStackLayout PrivateRoomAndTeamLayout => PrivateRoomAndTeamLayoutVar;
	protected override PrivateRoomPickerLayout PrivateRoomPickerLayout => PrivateRoomPickerLayoutVar;
	protected override PlayInTeamPickerLayout PlayInTeamPickerLayout => PlayInTeamPickerLayoutVar;
	private HorizontalStackLayout PointsAmountsAndAttributionRulesLayout => PointsAmountsAndAttributionRulesLayoutVar;
	private PointsAmountPickerLayout PointsAmountPickerLayout => PointsAmountPickerLayoutVar;
	private PointsAttributionPickerLayout PointsAttributionPickerLayout => PointsAttributionPickerLayoutVar;
	private HorizontalStackLayout AuthorizedZerosAndPenaltySecLayout => AuthorizedZerosAndPenaltySecLayoutVar;
	private AuthorizedZerosPickerLayout AuthorizedZerosPickerLayout => AuthorizedZerosPickerLayoutVar;
	private BattlePenaltySecPickerLayout BattlePenaltySecPickerLayout => BattlePenaltySecPickerLayoutVar;
	protected override Label DialogTitleLabel => StartToppingDialogTitleLabelVar;
	protected override Grid ButtonsGrid => StartToppingButtonsGridVar;
	protected override CustomSpannableLabel BestScoreLabel => BestScoreLabelVar;
	protected override CustomSpannableLabel MessageLabel => StartToppingMessageLabelVar;
	protected override CustomImageGridButton RightImageButton => RightImageButtonVar;
	protected override Grid TopMessageLayout => TopMessageLayoutVar;
}
}

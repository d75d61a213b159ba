/*
 * Configures and launches a free training game by extending the shared training start dialog with
 * two extra pickers, tournament mode and manual letter draws, which are kept mutually exclusive.
 * When the dialog is set up, InitAdditionalLayout seeds both pickers from the choices stored on
 * the FreeTrainingPage. The click handlers then toggle the pickers, show one-time explanation
 * dialogs, and adjust the chrono options and best-score text. On OK, TryStartGame either starts at
 * once or goes through the text-to-speech dialog, and StartGame writes the picker state back to
 * the training page before the base class starts the game.
 */
using TalreLia.connection.clientserver;
using TalreLia.Code.board;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using TalreLia.tools;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeTrainingGameStartDialog : TrainingGameStartDialog
{
	/// <summary>
	/// Identifier handed to the base constructor together with the title.
	/// </summary>
	public const string DIALOG_ID = "free_training_game_start_dialog";


	/// <summary>
	/// InitializeComponent creates the named controls that the expression-bodied properties at the
	/// end of the class return, so none of those properties can be read before it runs.
	/// </summary>
	public FreeTrainingGameStartDialog(BoardPage boardPage, DrivenGame drivenGame) : base(boardPage, "Nouvelle partie",
		drivenGame, FreeTrainingGameStartDialog.DIALOG_ID)
	{
		InitializeComponent();
	}


	protected override bool IsTournamentMode => TournamentModePickerLayout.IsOverallChecked;
	protected override bool ShouldSelectLetters => ChooseLettersPickerLayout.ShouldSelectedLetters;
	/// <summary>
	/// The trial-player sentence is inserted only when SecurityTool reports an unsubscribed player.
	/// The number 10 in the custom game line is the highest letter count the text announces.
	/// </summary>
	protected override string HelpText => "Dans cet écran, choisissez les paramètres de la partie que vous allez jouer." +
		(SecurityTool.IsUnsubscribedPlayer ? "\nVous jouez actuellement les 10 parties d'essai, vous n'avez donc "
												+ "pas accès à toutes les fonctions." : "") +
		"\n" +
		"\n" +
		"//Tirages manuels// :\n" +
		"    Par défaut, //le tirage des lettres est automatique//. Si vous voulez choisir les lettres tirées à chaque coup, //cochez la case \"Tirages manuels\"//. Ce mode est très pratique pour refaire des parties, ou jouer des parties dont vous connaissez les tirages.\n" +
		"\n" +
		"//Mode tournoi// :\n" +
		"    Jouez en conditions réelles, avec une voix de synthèse pour énoncer les tirages et les coups joués.\n" +
		"\n" +
		"//Type de partie// :\n" +
		"    - //Normal// : partie habituelle\n" +
		"    - //7 sur 8// : à chaque tour, //8 lettres sont tirées//, mais vous ne pouvez //poser que 7 lettres//.\n" +
		"    - //7 et 8// : à chaque tour, //8 lettres sont tirées//, et vous pouvez poser les 8 lettres du tirage. //Une prime de 75 points est attribuée si vous posez les 8 lettres// (la prime de 50 points si vous posez 7 lettres reste active).\n" +
		"    - //Personnalisé// : choisissez vous-même combien de lettres sont tirées à chaque tour, et combien peuvent être posées (jusqu'à " + 10.ToString() + " lettres).\n" +
		"    Vous pouvez sélectionner la case //Joker// pour jouer avec un des 3 types de partie précédents en mode Joker. Chaque tirage //contient ainsi une lettre blanche//. À chaque mot posé, le joker est si possible remplacé sur le plateau par la lettre correspondante dans le sac (qui prend alors sa valeur normale), et le joker est remis dans la main.\n" +
		"\n" +
		"//Temps par tour// :\n" +
		"    Vous pouvez choisir un des 3 temps proposés, ou bien personnaliser le chronomètre en cliquant sur \"Personnalisé\".\n" +
		"\n" +
		"//Niveau de vocabulaire// :\n" +
		"    Vous pouvez choisir un des 3 niveaux de vocabulaires proposés, si vous voulez par exemple jouer avec des mots moins compliqués.";
	/// <summary>
	/// The base rule for blocking a second OK click is kept only when tournament mode is off or
	/// text-to-speech is already initialized. This mirrors the condition in TryStartGame that
	/// decides whether the game starts immediately.
	/// </summary>
	protected override bool ShouldPreventClickOkButtonAgain =>
		base.ShouldPreventClickOkButtonAgain && (!IsTournamentMode || TextToSpeechManager.IsInit);


	/// <summary>
	/// The base class sizes the common pickers, and the two pickers that only this dialog has are
	/// sized here with the same title and subtitle sizes.
	/// </summary>
	protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
	{
		base.ApplyFontSize(titleFontSize, subtitleFontSize);

		TournamentModePickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
		ChooseLettersPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
	}

	/// <summary>
	/// The size pair from the base is threaded through each UpdateButtonsSize call, and each call
	/// returns the updated pair. Both extra pickers get a third of the width minus 10; for example,
	/// an availableWidth of 310 gives (310 - 10) / 3 = 100 per button.
	/// </summary>
	protected override Pair<double, double> UpdatePickerButtonsSize(double availableWidth)
	{
		var sizes = base.UpdatePickerButtonsSize(availableWidth);

		int wrapButtonWidth = (int)((availableWidth - 10) / 3);
		int preferredButtonWidth = wrapButtonWidth;

		sizes = UpdateButtonsSize(TournamentModePickerLayout, wrapButtonWidth, sizes);
		sizes = UpdateButtonsSize(ChooseLettersPickerLayout, preferredButtonWidth, sizes);

		return sizes;
	}

	/// <summary>
	/// Construction, then Init with the board page, then AdjustSize. Init runs before AdjustSize,
	/// so the layout is sized after it is set up.
	/// </summary>
	public static BaseDialog NewInstance(BoardPage boardPage, DrivenGame drivenGame)
	{
		var result = new FreeTrainingGameStartDialog(boardPage, drivenGame);
		result.Init(boardPage);
		result.AdjustSize();

		return result;
	}

	/// <summary>
	/// The best score is shown as a percentage whatever container is passed.
	/// </summary>
	protected override string FormatBestScore<Gc>(float bestScore, Gc trainingContainer)
	{
		return TrainingPage.FormatFloatToPercent(bestScore);
	}

	/// <summary>
	/// Restores the saved choices from the FreeTrainingPage into the pickers. The picker row is 60
	/// high on phones and 70 elsewhere, and it is hidden for unsubscribed players.
	/// </summary>
	protected override void InitAdditionalLayout(IGameStartDialogPage page)
	{
		base.InitAdditionalLayout(page);

		var freeTrainingPage = (FreeTrainingPage)page;

		TrainingModeAndTiragesLayout.HeightRequest = PlatformTool.IsPhone ? 60 : 70;
		GameStartDialog.UpdateMargin(TrainingModeAndTiragesLayout);
		TrainingModeAndTiragesLayout.IsVisible = !SecurityTool.IsUnsubscribedPlayer;

		var isTournamentModeChecked = freeTrainingPage.IsDuplicateTournamentMode;
		// Manual draws are never preselected when forced game settings exist, that is, in a driven
		// game.
		var shouldSelectLetters = ForcedGameSettings == null && freeTrainingPage.ShouldSelectLetters;

		// If both options were saved as on, tournament mode is dropped, and the page's stored flag
		// is cleared as well so the conflict does not come back.
		if (isTournamentModeChecked && shouldSelectLetters)
		{
			isTournamentModeChecked = freeTrainingPage.IsDuplicateTournamentMode = false;
		}

		TournamentModePickerLayout.Init(ClickOnTournamentModeButton, isTournamentModeChecked, false);
		if (isTournamentModeChecked)
		{
			UpdateTournamentChronoOptions();
		}

		// The third argument is true exactly when settings are forced.
		ChooseLettersPickerLayout.Init(ClickOnChooseLettersButton, shouldSelectLetters, ForcedGameSettings != null);
	}

	/// <summary>
	/// This dialog must never read the online settings; AssertTool flags any call, and null is
	/// returned.
	/// </summary>
	protected override OnlineGameSettings CurrentSelectedSettings
	{
		get
		{
			AssertTool.ShouldNotBeCalled();
			return null;
		}
	}

	/// <summary>
	/// After the base update, the letters picker is refreshed with false as its first argument and
	/// the driven flag, which is set when ForcedGameSettings is present.
	/// </summary>
	protected override void UpdateLayoutDrivenGame()
	{
		base.UpdateLayoutDrivenGame();

		bool isDrivenGame = ForcedGameSettings != null;
		ChooseLettersPickerLayout.Update(false, isDrivenGame);
	}

	/// <summary>
	/// The page's letter selection, tournament flag and options menu are updated first, so they
	/// match the dialog when the base class starts the game.
	/// </summary>
	public override void StartGame<Gc, Ts>()
	{
		TrainingGameStartDialog.TrainingPage.SetSelectLetters(ShouldSelectLetters);
		TrainingGameStartDialog.TrainingPage.IsDuplicateTournamentMode = IsTournamentMode;
		TrainingGameStartDialog.TrainingPage.UpdateOptionsMenuItems();

		base.StartGame<Gc, Ts>();
	}

	/// <summary>
	/// The explanation is offered only when switching tournament mode on, because IsTournamentMode
	/// still holds the old value before OnClick, and only while the don't-show-again choice allows
	/// it.
	/// </summary>
	private void ClickOnTournamentModeButton(object sender, EventArgs e)
	{
		if (!IsTournamentMode && pages.BasePage.CanExplanationDialogBeShowed(ExplanationDialogType.DUPLICATE_TOURNAMENT_MODE_DIALOG))
		{
			string message = "Lorsque vous sélectionnez le mode tournoi, vous jouez en conditions réelles :\n" +
							 "\n" +
							 "    - une //voix de synthèse// énonce les tirages et le top sélectionné\n" +
							 "    - la fin du coup //ne peut pas être passée//\n" +
							 "    - //" + 30 + " secondes (paramétrable) sont ajoutées entre chaque coup// pour préparer sa grille";
			var dialog = SimpleAskDialog.NewInstanceDontShowAgain(BasePage, message,
				ExplanationDialogType.DUPLICATE_TOURNAMENT_MODE_DIALOG,
				"tournament_mode_explanation_dialog");
			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");

			TrainingGameStartDialog.TrainingPage.ShowDialog(dialog);
		}

		TournamentModePickerLayout.OnClick((View)sender);

		// Enforces exclusivity by resetting manual draws to automatic when tournament mode is
		// turned on.
		if (IsTournamentMode && ShouldSelectLetters)
		{
			ChooseLettersPickerLayout.SelectAutoButton();
		}

		// Turning tournament mode on forces the chrono settings; turning it off only re-enables
		// the first alarm and leaves the rest as it was.
		if (IsTournamentMode)
		{
			UpdateTournamentChronoOptions();
		}
		else
		{
			TemporaryCustomChronoOptions.IsFirstAlarmEnabled = true;
		}
	}

	/// <summary>
	/// Enables the chrono and both alarms, then sets the first alarm from the default that
	/// TimeModeHelper derives from the configured turn time. The time settings are cast to
	/// DuplicateTimeSettings.
	/// </summary>
	private void UpdateTournamentChronoOptions()
	{
		((DuplicateTimeSettings)TemporaryCustomTimeSettings).IsChronoEnabled = true;
		TemporaryCustomChronoOptions.IsFirstAlarmEnabled = true;
		TemporaryCustomChronoOptions.IsSecondAlarmEnabled = true;

		int firstAlarmDefaultTime = TimeModeHelper.GetDefaultAlarmTimeFromStart(TemporaryCustomTimeSettings.Time);
		TemporaryCustomChronoOptions.FirstAlarmTime = firstAlarmDefaultTime;
	}

	private void ClickOnChooseLettersButton(object sender, EventArgs e)
	{
		// As with tournament mode, the explanation appears only when switching manual draws on.
		if (!ShouldSelectLetters && pages.BasePage.CanExplanationDialogBeShowed(ExplanationDialogType.MANUAL_TIRAGES_DIALOG))
		{
			string message = "Lorsque vous sélectionnez les tirages manuels, vous //choisissez vous-même les lettres à chaque tour//." +
							 "\n\n" +
							 "Sinon, les tirages se font automatiquement et aléatoirement.";
			var dialog = SimpleAskDialog.NewInstanceDontShowAgain(BasePage, message,
				ExplanationDialogType.MANUAL_TIRAGES_DIALOG, "manual_tirages_explanation_dialog");

			dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");

			TrainingGameStartDialog.TrainingPage.ShowDialog(dialog);
		}

		ChooseLettersPickerLayout.OnClick((View)sender);

		// The best-score text is refreshed because manual draws replace the records with a notice.
		UpdateBestScoreText(TrainingGameStartDialog.TrainingPage);

		// Turns tournament mode off through the picker's own OnClick rather than
		// ClickOnTournamentModeButton, so that handler's chrono adjustments are not run here.
		if (ShouldSelectLetters && IsTournamentMode)
		{
			TournamentModePickerLayout.OnClick(TournamentModePickerLayout.ButtonView);
		}
	}

	/// <summary>
	/// Binds the generic base routine to TrainingContainer.
	/// </summary>
	protected override void UpdateBestScoreText(TrainingPage page)
	{
		this.UpdateBestScoreText<TrainingContainer>(page);
	}

	/// <summary>
	/// Records are looked up only for automatic draws; with manual draws a fixed notice is returned
	/// instead.
	/// </summary>
	protected override string GetBestScoreText<Tc>(GameScoreContainer gameScoreContainer, Tc trainingContainer)
	{
		if (!ShouldSelectLetters)
		{
			return base.GetBestScoreText(gameScoreContainer, trainingContainer);
		}
		else
		{
			return "Les records ne sont pas enregistrés lors des parties en tirage manuel.";
		}
	}

	/// <summary>
	/// Wraps the percentage in the same // markers the help text uses for emphasis. DrivenGame is
	/// asserted to be set first.
	/// </summary>
	protected override string GetFirstAdditionalDrivenGameBestScoreText(GameScoreContainer bestScoreItem)
	{
		AssertTool.AssertNotNull(DrivenGame);

		return $" (//{GetSpecificScoreText(bestScoreItem)}//)";
	}

	protected override string GetSpecificScoreText(GameScoreContainer scoreItem)
	{
		AssertTool.AssertNotNull(DrivenGame);

		return TrainingPage.FormatFloatToPercent(scoreItem.Percent);
	}

	/// <summary>
	/// Builds the container from the current selections. Because of the "as" cast, the result is
	/// null when Gc is not compatible with TrainingContainer.
	/// </summary>
	protected override Gc CurrentTrainingContainer<Gc, Ts>()
	{
		return new TrainingContainer(CurrentSelectedGameSettings, CurrentSelectedIsJokerGame,
			(DuplicateTimeSettings)CurrentSelectedTimeSettings, CurrentSelectedOdsNum, CurrentSelectedVocLevel) as Gc;
	}

	/// <summary>
	/// Handler wired from XAML; it delegates to the base implementation.
	/// </summary>
	private void HelpButton_OnClicked(object sender, EventArgs e)
	{
		ClickOnHelpButton();
	}

	/// <summary>
	/// Handler wired from XAML; it delegates to the base implementation.
	/// </summary>
	private void RightImageButton_OnClicked(object sender, EventArgs e)
	{
		ClickOnRightImageButton();
	}

	protected override void TryStartGame()
	{
		// A local function, so the same start path can run immediately or be passed as the
		// callback of the no-TTS dialog.
		void StartGameAction()
		{
			StartGame<TrainingContainer, DuplicateTimeSettings>();
		}

		if (!IsTournamentMode || TextToSpeechManager.IsInit)
		{
			StartGameAction();
		}
		else
		{
			TextToSpeechManager.DisplayNoTtsDialog(this, BasePage, StartGameAction);
		}
	}

	/// <summary>
	/// These properties expose the XAML-generated controls to the base class under its abstract
	/// names.
	/// </summary>
	protected override Grid MainDialogLayout => FreeTrainingGameStartDialogMainLayoutVar;
	protected override ScrollView DialogMainScrollView => FreeTrainingGameStartDialogMainScrollViewVar;
	protected override HorizontalStackLayout GameSettingsLayout => GameModeLayoutVar;
	protected override HorizontalStackLayout TimeSettingsLayout => TimeModeLayoutVar;
	protected override HorizontalStackLayout VocLevelLayout => VocLevelLayoutVar;
	protected override HorizontalStackLayout OdsAndJokerLayout => OdsAndJokerLayoutVar;
	protected override GameSettingsPickerLayout GameSettingsPickerLayout => GameModePickerLayoutVar;
	protected override TimeSettingsPickerLayout TimeSettingsPickerLayout => TimeModePickerLayoutVar;
	protected override VocLevelPickerLayout VocLevelPickerLayout => VocLevelPickerLayoutVar;
	protected override JokerGamePickerLayout JokerPickerLayout => JokerGamePickerLayoutVar;
	protected override LastOdsVersionPickerLayout LastOdsVersionPickerLayout => LastOdsVersionPickerLayoutVar;
	private HorizontalStackLayout TrainingModeAndTiragesLayout => TrainingModeAndTiragesLayoutVar;
	private ChooseLettersPickerLayout ChooseLettersPickerLayout => ChooseLettersPickerLayoutVar;
	private TournamentModePickerLayout TournamentModePickerLayout => TournamentModePickerLayoutVar;
	protected override Label DialogTitleLabel => FreeTrainingGameStartDialogTitleLabelVar;
	protected override Grid ButtonsGrid => FreeTrainingGameStartDialogButtonsGridVar;
	protected override CustomSpannableLabel BestScoreLabel => BestScoreLabelVar;
	protected override CustomSpannableLabel MessageLabel => FreeTrainingGameStartDialogMessageLabelVar;
	protected override CustomImageGridButton RightImageButton => RightImageButtonVar;
	protected override Grid TopMessageLayout => TopMessageLayoutVar;
	/// <summary>
	/// The spectate, private room and team pickers return null because this dialog has no controls
	/// for those online features.
	/// </summary>
	protected override SpectatePickerLayout SpectatePickerLayout => null;
	protected override HorizontalStackLayout PrivateRoomAndTeamLayout => null;
	protected override PrivateRoomPickerLayout PrivateRoomPickerLayout => null;
	protected override PlayInTeamPickerLayout PlayInTeamPickerLayout => null;
}

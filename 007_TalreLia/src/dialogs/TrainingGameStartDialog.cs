/*
 * Abstract start dialog for training games that adds a vocabulary-level picker and a best-score
 * label to the shared GameStartDialog. Subclasses supply the picker, its row and the best-score
 * rendering, usually by calling the generic UpdateBestScoreText<Tc>. Each settings click,
 * validation or reset override first runs the base behaviour and then calls
 * TryUpdateBestScoreText, so the label follows the current selection. Outside online mode, that
 * refresh reads the page and the driven game. A vocabulary-level click instead broadcasts the new
 * settings.
 */
using System;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using TalreLia.connection.clientserver;
using TalreLia.tools;

namespace TalreLia.dialogs;

public abstract class TrainingGameStartDialog(IGameStartDialogPage boardPage, string title, DrivenGame drivenGame, string dialogId, params OnlinePlayer[] playersToInvite) : GameStartDialog(boardPage, title, drivenGame, dialogId, playersToInvite)
{
	protected abstract void UpdateBestScoreText(TrainingPage page);
	protected abstract VocLevelPickerLayout VocLevelPickerLayout { get; }
	protected abstract HorizontalStackLayout VocLevelLayout { get; }

	/// <summary>
	/// Direct cast of the shared static page, so it throws InvalidCastException if the current
	/// dialog page is not a TrainingPage.
	/// </summary>
	protected new static TrainingPage TrainingPage => (TrainingPage)GameStartDialogPage;

	protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.MID_WIDE;

	/// <summary>
	/// The level is read live from the picker, so it reflects the last button clicked rather than a
	/// stored value.
	/// </summary>
	protected override VocLevel CurrentSelectedVocLevel => VocLevelPickerLayout.CurrentSelectedVocLevel;

	protected override void Init(BasePage? basePage = null)
	{
		base.Init(basePage);
		InitVocLevelLayout();
		// The label is shown only to subscribed players outside online mode. The font size is set
		// before the first text update because UpdateBestScoreText<Tc> reuses
		// BestScoreLabel.FontSize when building the bold text.
		if (!SecurityTool.IsUnsubscribedPlayer && !BasePage.IsInOnlineMode)
		{
			BestScoreLabel.IsVisible = true;
			BestScoreLabel.FontSize = PlatformTool.IsPhone ? 17 : 19;
			UpdateBestScoreText((TrainingPage)basePage);
		}
	}

    protected override void ApplyFontSize(double titleFontSize, double subtitleFontSize)
    {
		base.ApplyFontSize(titleFontSize, subtitleFontSize);
        VocLevelPickerLayout.ApplyFontSize(titleFontSize, subtitleFontSize);
    }

    protected override Pair<double, double> UpdatePickerButtonsSize(double contentWidth)
	{
		var result = base.UpdatePickerButtonsSize(contentWidth);
		// The width is split evenly over every VocLevel except the default value. For example,
		// with 4 such levels and a contentWidth of 402, 402 / 4 = 100.5 is truncated to 100 per
		// button.
		var vocLevelButtonsCount = VocLevelHelper.GetValuesWithout(new[] { default(VocLevel) }).Length;
		result = UpdateButtonsSize(VocLevelPickerLayout, (int)(contentWidth / vocLevelButtonsCount), result);
		return result;
	}

	private void InitVocLevelLayout()
    {
	    UpdateMargin(VocLevelLayout);
	    VocLevelLayout.HeightRequest = PlatformTool.IsPhone ? 45 : 50;
	    // Layout sizing still runs when the row is hidden, so a subclass that returns false for
	    // CanChooseVocLevel only changes visibility.
	    VocLevelLayout.IsVisible = CanChooseVocLevel;
    }

	protected virtual bool CanChooseVocLevel => true;

    protected override void InitAdditionalLayout(IGameStartDialogPage page)
	{
		base.InitAdditionalLayout(page);

		// Forced settings win over the level stored on the page. Online, locking depends on
		// AreOnlineModeSettingsLocked. Offline, any forced settings lock the picker.
		var vocLevel = ForcedGameSettings?.VocLevel ?? page.StoredVocLevel;
		var forceSettings = BasePage.IsInOnlineMode ? AreOnlineModeSettingsLocked : ForcedGameSettings != null;
		VocLevelPickerLayout.Init(ClickOnVocLevelPicker, vocLevel, forceSettings);
		UpdateMargin(VocLevelLayout);
	}

	protected override void UpdateLayoutDrivenGame(OverallGameSettings? currentForcedGameSettings)
	{
		base.UpdateLayoutDrivenGame(currentForcedGameSettings);

        var isForcedSettings = currentForcedGameSettings != null;
        var forceSettings = BasePage.IsInOnlineMode ? AreOnlineModeSettingsLocked : isForcedSettings;
        // CurrentSelectedVocLevel is read before Update, so without forced settings the picker
        // keeps its present selection.
        var vocLevel = isForcedSettings ? currentForcedGameSettings!.VocLevel : CurrentSelectedVocLevel;
        VocLevelPickerLayout.Update(vocLevel, forceSettings);
	}
	
	protected override void ClickOnTimeSettingsPicker(object sender, EventArgs e)
	{
		base.ClickOnTimeSettingsPicker(sender, e);
		TryUpdateBestScoreText();
	}

	protected override void ShowCustomTimeSettingsDialog()
	{
		BasePage.ShowDialog(CustomDuplicateTimeSettingsDialog.NewInstance(BasePage, this, (DuplicateTimeSettings)TemporaryCustomTimeSettings, TemporaryCustomChronoOptions, IsTournamentMode));
	}

	protected virtual bool IsTournamentMode => false;

	protected override void ClickOnGameSettingsPicker(object sender, EventArgs e)
	{
		base.ClickOnGameSettingsPicker(sender, e);
		TryUpdateBestScoreText();
	}

	private void ClickOnVocLevelPicker(object sender, EventArgs e)
	{
		VocLevelPickerLayout.OnClick((View)sender);
		// A level change only broadcasts settings; it does not refresh the best-score text here.
		TryBroadcastGameSettings();
	}
	
	protected new static BattleClient? BattleClient => (BattleClient?)Client;

	protected override View GetButtonFromTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
	{
		// The `as` cast yields null when the settings are not DuplicateTimeSettings.
		return DuplicateTimeSettingsPickerLayout.GetButtonFromTimeSettings(timeSettings as DuplicateTimeSettings, chronoOptions);
	}

    public override void UpdateSelectedGameSettings(GameSettings gameSettings, bool isJokerGame, int odsNum, VocLevel vocLevel)
	{
        base.UpdateSelectedGameSettings(gameSettings, isJokerGame, odsNum, vocLevel);
		// The button is looked up from the level so the same click path as a user tap can apply
		// the selection.
		var vocLevelButton = VocLevelPickerLayout.GetButtonFromVocLevel(vocLevel);
        // forceIfLocked: a selection pushed in from outside the dialog, not a user tap.
        VocLevelPickerLayout.OnClick(vocLevelButton, true);
		TryUpdateBestScoreText();
	}
    
    protected void TryUpdateBestScoreText()
	{
        // Online, the label is left untouched.
        if (!BasePage.IsInOnlineMode)
            UpdateBestScoreText(TrainingPage);
	}

	public override void UpdateSelectedTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
	{
		base.UpdateSelectedTimeSettings(timeSettings, chronoOptions);
		TryUpdateBestScoreText();
	}

	protected override void ClickOnJokerGamePicker(object sender, EventArgs e)
	{
		base.ClickOnJokerGamePicker(sender, e);
		TryUpdateBestScoreText();
	}

	protected override void ClickOnLastOdsPicker(object sender, EventArgs e)
	{
		base.ClickOnLastOdsPicker(sender, e);
		TryUpdateBestScoreText();
	}

	public override void ValidateCustomGameSettings(int pulledLettersNumber, int maxPlayedLettersNumber, ScrabbleBonusValues scrabbleBonusValues)
	{
		base.ValidateCustomGameSettings(pulledLettersNumber, maxPlayedLettersNumber, scrabbleBonusValues);
		TryUpdateBestScoreText();
	}

	public override void ValidateCustomTimeSettings(TimeSettings timeSettings, ChronoOptions chronoOptions)
	{
		base.ValidateCustomTimeSettings(timeSettings, chronoOptions);
		TryUpdateBestScoreText();
	}

	protected override void UpdateResetUi()
	{
		base.UpdateResetUi();
		TryUpdateBestScoreText();
	}

	protected override Pair<bool, bool> ResetWithDrivenGame(string gameToReplayFilePath, bool isPathRelative)
	{
		// DrivenGame is replaced before validity is checked. The pair is (invalid, valid), so
		// exactly one entry is true, e.g. a valid game gives (false, true).
		DrivenGame = TrainingPage.LoadDrivenGameWithError(gameToReplayFilePath, isPathRelative, null);
		var invalid = !DrivenGame.IsValid;
		var valid = !invalid;
		return new Pair<bool, bool>(invalid, valid);
	}

	protected void UpdateBestScoreText<Tc>(TrainingPage page) where Tc : TrainingContainer
	{
		if (!BasePage.IsInOnlineMode)
		{
			// The container is built for the subclass's Tc with duplicate time settings and
			// supplies the precise training mode used in the lookup.
			var currentTrainingContainer = this.CurrentTrainingContainer<Tc, DuplicateTimeSettings>();
			var bestScoresContainers = page.GetBestScoresContainers(currentTrainingContainer, DrivenGame, currentTrainingContainer.PreciseTrainingMode, false);
			// The page's score bars are updated from the same pair of best-score containers before
			// the text is chosen.
			page.SetScoresBarPercentages(currentTrainingContainer, bestScoresContainers.first, bestScoresContainers.second, DrivenGame, ShouldSelectLetters);
			// Replaying a driven game compares against both containers; otherwise only the first
			// one is used.
			var bestScoreText = IsPlayingDrivenGame ? GetBestScoreTextDrivenGame(currentTrainingContainer, bestScoresContainers.first, bestScoresContainers.second) : GetBestScoreText(bestScoresContainers.first, currentTrainingContainer);
			BestScoreLabel.FormattedText = TextTool.MakeBold(bestScoreText, BestScoreLabel.FontSize);
		}
	}

	/// <summary>
	/// Assumes the base time picker is a DuplicateTimeSettingsPickerLayout; a different layout type
	/// makes this cast throw.
	/// </summary>
	private DuplicateTimeSettingsPickerLayout DuplicateTimeSettingsPickerLayout => (DuplicateTimeSettingsPickerLayout)TimeSettingsPickerLayout;
}

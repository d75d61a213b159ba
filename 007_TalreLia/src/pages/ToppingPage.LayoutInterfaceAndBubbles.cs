/*
 * Maps this page's named controls onto the layout members that its base page and the shared
 * classic/topping layout interface expect, and runs the tutorial bubbles for topping rounds. Each
 * bubble method first asks CanDisplayBubble for its step and only then calls DisplayBubble. Some
 * of them also mark the step through BoardPage.BubbleHasBeenValidated. UserWordValidatedBubble
 * turns a checked word's state into the invalid-word or valid-word bubble, and falls back to the
 * clues-list bubble when that step can no longer show. At the start of a round that is not the
 * first, the bubbles are chained so that at most one is tried with success. Delayed bubbles check
 * their conditions again after 250 ms on the UI thread.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.templates;

namespace TalreLia.pages;

public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
{
    #region IToppingAndClassicLayout
    /// <summary>
    /// The as cast gives null when the stored history is not a ToppingMovesHistory, and the ! adds
    /// no check of its own.
    /// </summary>
    public ToppingMovesHistory ToppingStoredMovesHistory => (StoredMovesHistory as ToppingMovesHistory)!;
    /// <summary>
    /// TalreLia topping scores points; classic topping counts the time.
    /// </summary>
    public bool IsTalreLiaTopping => StoredToppingMode == ToppingMode.TALRELIA;
    #endregion


    #region IClassicAndToppingLayout
    /// <summary>
    /// These getters expose the page's named controls under the interface's names, so code shared
    /// between the classic and topping layouts can fill them without knowing this page.
    /// </summary>
    public Grid LastEnteredWordValidityInfoContainer => LastEnteredWordValidityInfoContainerVar;
    public Label LastEnteredWordValidityInfoLabel => LastEnteredWordValidityInfoLabelVar;
    public Label BestEnteredWordTitleLabel => BestEnteredWordTitleLabelVar;
    public CustomImageGridButton LastEnteredWordInfoButton => LastEnteredWordInfoButtonVar;
    /// <summary>
    /// The Classic* members resolve to the Topping* controls, so classic-named logic writes into
    /// this page's topping result widgets.
    /// </summary>
    public CustomSpannableLabel ClassicScoreResultLabel => ToppingScoreResultLabelVar;
    public CustomImageGridButton ClassicScoreResultInfoButton => ToppingScoreResultInfoButtonVar;
    public CustomSpannableLabel ClassicWordResultWordLabel => ToppingWordResultWordLabelVar;
    public Label ClassicWordResultPositionLabel => ToppingWordResultPositionLabelVar;
    public Label ClassicWordResultScoreLabel => ToppingWordResultScoreLabelVar;
    public CustomImageGridButton ClassicWordResultInfoButton => ToppingWordResultInfoButtonVar;
    public Grid BestEnteredWordLayout => BestEnteredWordLayoutVar;
    public Grid BestEnteredWordLayoutContent => BestEnteredWordLayoutContentVar;
    public CustomStackLayout LastEnteredWordLayout => LastEnteredWordLayoutVar;
    #endregion

    /// <summary>
    /// These overrides give the base page the concrete containers it shows, hides and positions,
    /// such as the spectator panels, the replay buttons, the menus, the board edge numbers and the
    /// online views.
    /// </summary>
    protected override CustomStackLayout SpecLayout => SpecLayoutVar;
    protected override CustomStackLayout SpecSwitchButtons => SpecSwitchButtonsVar;
    protected override CustomStackLayout SpecPlayersLayout => SpecPlayersLayoutVar;
    protected override CustomStackLayout SpecHistoryLayout => SpecHistoryLayoutVar;
    protected override SimpleGridButton SpecPlayersSwitchButton => SpecPlayersSwitchButtonVar;
    protected override SimpleGridButton SpecHistorySwitchButton => SpecHistorySwitchButtonVar;

    /// <summary>
    /// Kept private because the only use shown here is as the anchor of the clues-list bubble.
    /// </summary>
    private CustomImageGridButton DisplayIndicesListButton => DisplayIndicesListButtonVar;
    protected override VerticalStackLayout ReplayLeftButtonsLayout => ReplayLeftButtonsLayoutVar;
    protected override CustomImageGridButton ReplayLeftButton => ReplayLeftButtonVar;
    protected override CustomImageGridButton LeaveReplayButton => LeaveReplayButtonVar;
    protected override Grid MoreMenuOverallGrid => MoreMenuOverallGridVar;
    protected override Grid MoreMenuGrid => MoreMenuGridVar;
    protected override Grid SettingsMenuOverallGrid => SettingsMenuOverallGridVar;
    protected override Grid SettingsMenuGrid => SettingsMenuGridVar;
    protected override Grid OptionsMenuOverallGrid => OptionsMenuOverallGridVar;
    protected override Grid OptionsMenuGrid => OptionsMenuGridVar;

    protected override BoxView MenuBackgroundOpacityView => MenuBackgroundOpacityViewVar;
    protected override CustomStackLayout BoardColumnsNumbersTopLayout => BoardColumnsNumbersTopLayoutVar;
    protected override CustomStackLayout BoardColumnsNumbersBottomLayout => BoardColumnsNumbersBottomLayoutVar;
    protected override CustomStackLayout BoardRowsNumbersLeftLayout => BoardRowsNumbersLeftLayoutVar;
    protected override CustomStackLayout BoardRowsNumbersRightLayout => BoardRowsNumbersRightLayoutVar;
    protected override Grid MainGridLayout => MainGridLayoutVar;
    protected override Label NotInvasiveToastLabel => NotInvasiveToastLabelVar;
    protected override Grid NotInvasiveToastContainer => NotInvasiveToastGridVar;
    protected override Grid TchatContainerGrid => TchatContainerGridVar;
    protected override CustomStackLayout OnlineMenuLayout => OnlineMenuLayoutVar;
    protected override CustomStackLayout OnlineModeLayout => OnlineModeLayoutVar;
    protected override Label LatencyLabel => LatencyLabelVar;
    protected override CustomStackLayout OnlineModeScoresLayout => OnlineModeScoresLayoutVar;

    /// <summary>
    /// IS_VALID_BUT_TOPPED has no case below, so it reaches the default branch and
    /// AssertTool.ShouldNotBeCalled. IS_TOP shows no bubble here.
    /// </summary>
    private enum UserWordState { IS_INVALID, IS_VALID, IS_VALID_BUT_TOPPED, IS_TOP }
    private void UserWordValidatedBubble(UserWordState userWordState)
    {
        switch (userWordState)
        {
            case UserWordState.IS_INVALID:
                // Any open bubble is dismissed before another is shown. When the invalid-word step
                // can no longer display, the clues-list bubble is tried instead, and that one only
                // appears in TalreLia topping.
                TryDismissBubble();
                if (CanDisplayBubble(BubbleStep.INVALID_WORD_VALIDATED))
                    TryDisplayInvalidWordBubble();
                else
                    TryDisplayDisplayCluesListBubble();
                break;
            case UserWordState.IS_VALID:
                TryDismissBubble();
                if (CanDisplayBubble(BubbleStep.VALID_WORD_VALIDATED))
                    TryDisplayValidWordBubble();
                else
                    TryDisplayDisplayCluesListBubble();
                break;
            case UserWordState.IS_TOP:
                break;
            default:
                AssertTool.ShouldNotBeCalled();
                break;
        }
    }

    #region Bubbles
    /// <summary>
    /// True while any bubble this page relies on has never been displayed; the TalreLia explanation
    /// and clues list only count when the round is a TalreLia topping, since they are never shown
    /// otherwise.
    /// </summary>
    public override bool ImportantBubblesStillToDisplay => base.ImportantBubblesStillToDisplay
        || !BoardPage.HasBubbleBeenDisplayed(BubbleStep.VALID_WORD_VALIDATED)
        || !BoardPage.HasBubbleBeenDisplayed(BubbleStep.TOPPING_ROUND_ENDED)
        || (IsTalreLiaTopping && (!BoardPage.HasBubbleBeenDisplayed(BubbleStep.TOPPING_TALRELIA_EXPLANATION) || !BoardPage.HasBubbleBeenDisplayed(BubbleStep.DISPLAY_CLUES_LIST))
        );

    /// <summary>
    /// Returns true as soon as the step may be shown, before the delayed action runs. The caller's
    /// chain therefore stops even if the later re-check hides nothing.
    /// </summary>
    private bool TryDisplayIsTopWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.TOPPING_ROUND_ENDED, forceDisplay))
        {
            // The 250 ms delay lets the round-result layout settle before it is measured as an
            // anchor.
            DelayTool.DelayUiThreadAction(250, () =>
            {
                // Checks again after the delay, because the step may have been shown or the result
                // layout hidden in the meantime. The bubble needs LastRoundResultLayout to be
                // visible.
                if (CanDisplayBubble(BubbleStep.TOPPING_ROUND_ENDED, forceDisplay) && LastRoundResultLayout.IsVisible)
                {
                    // Last! expects at least one stored move. The first sentence depends on
                    // whether that move's top word was found.
                    string bubbleMessage = (ToppingStoredMovesHistory.Last!.HasTopWordBeenFound() ? "Vous avez trouvé le top, le jeu passe donc au coup suivant." : "Vous n'avez pas trouvé le top.")
                    + " Les informations sur le coup qui vient de se terminer s'affichent ici.";
                    // In landscape the bubble sits to the left of the result layout with regular
                    // height. In portrait it is centred below with BIG height, which leaves room
                    // for the two-sentence text.
                    DisplayBubble(BubbleStep.TOPPING_ROUND_ENDED, LastRoundResultLayout,
                        ScreenTool.IsLandscape() ? BubblePosition.LEFT : BubblePosition.XCENTERED_BELOW,
                        BubbleAlignPosition.WIDE, bubbleMessage,
                        ScreenTool.IsLandscape() ? BubbleHeightType.REGULAR : BubbleHeightType.BIG
                        );
                    // Marks the step as done, so CanDisplayBubble should refuse it in later rounds
                    // unless forceDisplay is set.
                    BoardPage.BubbleHasBeenValidated(BubbleStep.TOPPING_ROUND_ENDED);
                }
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only one bubble per round start: the round-ended bubble first, then the TalreLia
    /// explanation, then the base chain, each tried only if the previous one returned false.
    /// </summary>
    protected override void TryDisplayNotFirstRoundStartBubbles()
    {
        // The flag is true when a bubble was scheduled or shown. Each later step runs only while
        // it stays false, so at most one of the three bubbles comes up per round start.
        bool stillNeedsToDisplayBubble = TryDisplayIsTopWordBubble();
        if (!stillNeedsToDisplayBubble)
            stillNeedsToDisplayBubble = TryDisplayToppingTalreLiaExplanationBubble();
        if (!stillNeedsToDisplayBubble)
            base.TryDisplayNotFirstRoundStartBubbles();
    }

    protected override bool TryDisplayToppingTalreLiaExplanationBubble(bool forceDisplay = false)
    {
        // Outside TalreLia topping this returns false, which lets
        // TryDisplayNotFirstRoundStartBubbles go on to the base chain.
        if (IsTalreLiaTopping && CanDisplayBubble(BubbleStep.TOPPING_TALRELIA_EXPLANATION, forceDisplay))
        {
            // Anchored above the user score view. In portrait it uses TALL height for the longer
            // explanation.
            DisplayBubble(BubbleStep.TOPPING_TALRELIA_EXPLANATION, UserScoreViewLayout,
                BubblePosition.ABOVE, BubbleAlignPosition.WIDE,
                "Votre score de Topping ainsi que le temps moyen par coup s'affichent ici. Cliquez dessus pour savoir comment ce score est calculé.",
                ScreenTool.IsLandscape() ? BubbleHeightType.REGULAR : BubbleHeightType.TALL);
            BoardPage.BubbleHasBeenValidated(BubbleStep.TOPPING_TALRELIA_EXPLANATION);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Points at BoardTileToDisplayBubble, the board tile linked to the rejected word. No
    /// BubbleHasBeenValidated call appears in this method.
    /// </summary>
    private void TryDisplayInvalidWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.INVALID_WORD_VALIDATED, forceDisplay))
        {
            DisplayBubble(BubbleStep.INVALID_WORD_VALIDATED,
                BoardTileToDisplayBubble, BubblePosition.ABOVE, BubbleAlignPosition.WIDE,
                "Le mot entré est invalide, il s'enlève donc du plateau. Le jeu passe au coup suivant seulement si le temps est écoulé ou si vous trouvez le top.",
                ScreenTool.IsLandscape() ? BubbleHeightType.REGULAR : BubbleHeightType.TALL);
        }
    }

    /// <summary>
    /// Works like the invalid-word bubble, with the same anchor, but uses BIG rather than TALL
    /// height in portrait because its text is shorter.
    /// </summary>
    private void TryDisplayValidWordBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.VALID_WORD_VALIDATED, forceDisplay))
        {
            DisplayBubble(BubbleStep.VALID_WORD_VALIDATED,
            BoardTileToDisplayBubble, BubblePosition.ABOVE, BubbleAlignPosition.WIDE,
            "Le mot entré n'est pas le top. Le jeu passe au coup suivant seulement si le temps est écoulé ou si vous trouvez le top.",
            ScreenTool.IsLandscape() ? BubbleHeightType.REGULAR : BubbleHeightType.BIG);
        }
    }

    /// <summary>
    /// Shown only in TalreLia topping, the one mode offering clues.
    /// </summary>
    protected override void TryDisplayDisplayCluesListBubble(bool forceDisplay = false)
    {
        // The bubble goes below the clues-list button. It is left-aligned in landscape and centred
        // in portrait.
        if (IsTalreLiaTopping && CanDisplayBubble(BubbleStep.DISPLAY_CLUES_LIST, forceDisplay))
        {
            DisplayBubble(BubbleStep.DISPLAY_CLUES_LIST,
            DisplayIndicesListButton, BubblePosition.BELOW, ScreenTool.IsLandscape() ? BubbleAlignPosition.LEFT : BubbleAlignPosition.CENTERED,
            "En mode //Topping TalreLia//, vous pouvez vous aider d'indices pour trouver le top",
            BubbleHeightType.TINY);
        }
    }

    /// <summary>
    /// No check is made before the delay. CanDisplayBubble runs only inside the delayed action, 250
    /// ms later, once ClueButtonsLayout can be measured.
    /// </summary>
    private void TryDisplayCluesBubble(bool forceDisplay = false)
    {
        DelayTool.DelayUiThreadAction(250, () =>
        {
            if (CanDisplayBubble(BubbleStep.CLUES, forceDisplay))
                DisplayBubble(BubbleStep.CLUES,
                    ClueButtonsLayout, ScreenTool.IsLandscape() ? BubblePosition.LEFT : BubblePosition.XCENTERED_BELOW,
                    BubbleAlignPosition.WIDE,
                    "Cliquez pour révéler, dans l'ordre : la //valeur//" + (PlatformTool.IsDesktop ? " (touche 'F1' du clavier)" : "")
                    + ", la //position//" + (PlatformTool.IsDesktop ? " ('F2')" : "") + ", la //direction//" + (PlatformTool.IsDesktop ? " ('F3')" : "") + " et la //longueur//" + (PlatformTool.IsDesktop ? " ('F4')" : "")
                    + " du top. Cliquez sur la flèche à gauche pour cacher la liste d'indices.",
                    ScreenTool.IsLandscape() ? BubbleHeightType.BIG : BubbleHeightType.TALL);
        });
    }
    #endregion
}

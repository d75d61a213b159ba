/*
 * Builds the end-of-game summary dialogs, routes keyboard and main-button input through the
 * training state machine, reveals clues for the current move, and picks the storer or save task
 * that fits the session kind. Each summary is assembled from the stored move history and from the
 * previous best-score container. It then grades the gap to that record: by score percent in
 * TalreLia mode and by average time in classic mode. The main button dispatches on
 * TrainingManager.State. In a tournament session, the first IDLE click of a game can wait for the
 * server, and TournamentGameStartServerAdvised or TournamentGameStartServerNotAdvised re-enables
 * the button afterwards. StartNewGame clears the score and the clue UI before delegating to the
 * base. BeginGame copies the container's mode and penalty into preferences before the base call
 * runs.
 */
using CommunityToolkit.Maui.Alerts;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.save;
using TalreLia.security;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;


namespace TalreLia.pages;

public partial class ToppingPage : IToppingAndClassicLayout
{
    /// <summary>
    /// Builds the TalreLia summary text in a fixed order: an optional "topped" banner, then the
    /// score with its percent, the average time per move, the tops line, the scrabbles line and,
    /// only in TalreLia topping, the jokers line. It appends a comparison with the previous record
    /// only when no driven game is playing or the driven game is valid. The text ends in
    /// ShowEndGameDialog either way.
    /// </summary>
    private void ShowEndGameTalreLiaToppingDialog() 
    {
        string content = "";
        if (HasToppedGame())
        {
            content += "//Bravo, vous avez topé la partie !//\n\n";
        }

        content += "Score de Topping : //" + FormatFloatScoreWithoutPts(UserAverageToppingScore) + " / " + MaxAverageScore + " pts// (" + GetScorePercent(UserAverageToppingScore, MaxAverageScore) + ")\n";
        content += "Vous avez fait une moyenne de //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "// par coup.\n";
        content += GetFoundTopsNumberString() + "\n";
        content += GetFoundScrabblesNumberString();
        content += IsTalreLiaTopping ? "\n" + GetUsedJokersNumberString() : "";

        // first holds the previous best container, or null when there is none. A null value
        // becomes 0 for bestPercent here and the -1 sentinel for bestScore further down.
        Pair<GameScoreContainer, GameScoreContainer> bestScores = ToppingImpl.GetBestScoresContainers(GetCurrentTrainingContainer(), DrivenGame, PreciseTrainingMode);
        float bestPercent = bestScores.first?.Percent ?? 0f;
        // The percent is on a 0–100 scale. For example, an average of 35 against a maximum of 50
        // gives 70.
        float userPercent = UserAverageToppingScore / MaxAverageScore * 100;

        if (!IsPlayingDrivenGame() || DrivenGame.IsValid)
        {
            string endLastPart = "\n\n";
            // These are exact float comparisons. Only a result of exactly 100 or exactly 0 takes
            // one of these two messages, and both skip the record comparison.
            bool isPerfectGame = userPercent == 100;
            if (isPerfectGame)
            {
                endLastPart += "Ce n'est pas possible, vous devez être un robot !";
            }
            else if (userPercent == 0)
            {
                endLastPart += "0 pts, c'est pas mal... mais vous pouvez faire mieux ! ;)";
            }
            else
            {
                string drivenGameModeSuffixText = IsPlayingDrivenGame() ? " sur cette partie" : "";
                float bestScore = bestScores.first?.SpecificScore ?? -1f;
                // A bestScore of -1 means no earlier record exists, so the else branch announces a
                // new record.
                if (bestScore != -1f)
                {
                    // When the previous best is already 100 percent, this branch assigns
                    // endLastPart instead of appending to it. That is why it repeats the "\n\n"
                    // prefix itself.
                    if (bestPercent == 100)
                    {
                        endLastPart = "\n\nImpossible de faire mieux que votre précédent record de 500 pts !";
                    }
                    else
                    {
                        // diff only measures the size of the gap in percent points. The
                        // comparisons below decide its direction, and the thresholds of 10, 5, 2
                        // and 1 choose the wording.
                        float diff = Math.Abs(bestPercent - userPercent);
                        string formattedScore = FormatFloatScore(bestScore);
                        // Trace: best 72, user 80 gives diff 8. That is above 5 but not above 10,
                        // so the "largement battu" message is appended.
                        if (userPercent > bestPercent)
                        {
                            if (diff > 10)
                            {
                                endLastPart += "Félicitations, vous avez explosé votre précédent record" + drivenGameModeSuffixText + " qui était de " + formattedScore + " !";
                            }
                            else if (diff > 5)
                            {
                                endLastPart += "Bravo, vous avez largement battu votre record" + drivenGameModeSuffixText + " qui était de " + formattedScore + " !";
                            }
                            else if (diff > 2)
                            {
                                endLastPart += "Bravo, vous avez battu votre record" + drivenGameModeSuffixText + " qui était de " + formattedScore + " !";
                            }
                            else if (diff > 1)
                            {
                                endLastPart += "Bravo, vous avez amélioré de peu votre record" + drivenGameModeSuffixText + " qui était de " + formattedScore + " !";
                            }
                            else
                            {
                                endLastPart += "Vous avez battu d'un chouïa votre record" + drivenGameModeSuffixText + " qui était de " + formattedScore + " !";
                            }
                        }
                        else if (userPercent < bestPercent)
                        {
                            // This branch covers a lower score. For example, best 80 and user 78.5
                            // give diff 1.5, which falls in the "passé à rien" band (above 1, at
                            // most 2).
                            if (diff > 10)
                            {
                                endLastPart += "Aïe, vous n'étiez pas en forme sur ce coup-là, votre record de " + formattedScore + drivenGameModeSuffixText + " reste loin.\nVous ferez mieux la prochaine fois !";
                            }
                            else if (diff > 5)
                            {
                                endLastPart += "Dommage, vous n'étiez pas très loin de votre record de " + formattedScore + drivenGameModeSuffixText + " !";
                            }
                            else if (diff > 2)
                            {
                                endLastPart += "Pas mal, vous étiez tout près de votre record de " + formattedScore + drivenGameModeSuffixText + " !";
                            }
                            else if (diff > 1)
                            {
                                endLastPart += "Vous êtes passé à rien de battre votre record de " + formattedScore + drivenGameModeSuffixText + " !\nLa prochaine partie, c'est la bonne !";
                            }
                            else
                            {
                                endLastPart += "Quelques points de plus et vous battiez votre record de " + formattedScore + drivenGameModeSuffixText + ", dommage !\nLa prochaine fois, c'est la bonne !";
                            }
                        }
                        else
                        {
                            // Reached only when both percents are exactly equal as floats.
                            endLastPart += "Incroyable, vous avez égalisé votre record" + drivenGameModeSuffixText + " ! C'est sûr, vous allez le battre la prochaine fois !";
                        }
                    }
                }
                else
                {
                    endLastPart += "Nouveau record établi" + drivenGameModeSuffixText + " !";
                }
            }
            content += endLastPart;
        }
        ShowEndGameDialog(content);
    }
    
    /// <summary>
    /// Builds the classic summary, where a lower average time is better. It shows the average and
    /// total time, tops and scrabbles, and no jokers line. The whole record section is skipped in a
    /// tournament session, and also when a driven game is playing but is not valid.
    /// </summary>
    private void ShowEndGameClassicToppingDialog() 
    {
        string content = "";
        if (HasToppedGame())
        {
            content += "//Bravo, vous avez topé la partie !//\n\n";
        }

        content += "Temps moyen par coup : //" + TimeTool.FormatMsToSecondsAndDs(UserAverageTimeMs) + "//\n";
        content += GetTotalTimeText(UserTotalTimeMs) + "\n";
        content += GetFoundTopsNumberString() + "\n";
        content += GetFoundScrabblesNumberString();

        Pair<GameScoreContainer, GameScoreContainer> bestScores = ToppingImpl.GetBestScoresContainers(GetCurrentTrainingContainer(), DrivenGame, PreciseTrainingMode);
        // In classic mode, SpecificScore is read as a time in milliseconds, with -1 as the
        // sentinel when there is no previous container. The next lines turn both the best and the
        // user's average into seconds.
        float bestScoreValue = bestScores.first?.SpecificScore ?? -1;
        float bestTime = bestScoreValue / 1000;
        float userTime = UserAverageTimeMs / 1000;
        if (!IsTournamentSession)
        {
            if (!IsPlayingDrivenGame() || DrivenGame.IsValid)
            {
                string endLastPart = "\n\n";
                // This is the average, in seconds, that the code treats as "no word found": the
                // stored time setting plus the not-found penalty. For example, a 60 s setting and
                // a 10 s penalty give 70.
                float usingPenaltyNotFoundTopResult = GetTimeSecondsFromStoredTimeSettings() + StoredTopNotFoundPenaltySec;
                // An average below one second counts as a perfect game and bypasses the record
                // comparison.
                bool isPerfectGame = userTime < 1;
                if (isPerfectGame)
                {
                    endLastPart += "Ce n'est pas possible, vous devez être un robot !";
                }
                else if (userTime == usingPenaltyNotFoundTopResult)
                {
                    endLastPart += "Vous n'avez trouvé aucun mot, vous pouvez faire mieux ! ;)";
                }
                else
                {
                    string drivenGameModeSuffixText = IsPlayingDrivenGame() ? " sur cette partie" : "";
                    // A stored best equal to the penalty average (converted to ms) is handled like
                    // no record at all. Either case falls to "Nouveau record établi".
                    if (bestScoreValue != -1 && bestScoreValue != usingPenaltyNotFoundTopResult * 1000)
                    {
                        // For a driven game, the container's own DrivenGameScore text is shown.
                        // Otherwise the stored milliseconds are formatted.
                        string bestScoreText = IsPlayingDrivenGame() ? bestScores.first.DrivenGameScore : TimeTool.FormatMsToSecondsAndDs(bestScoreValue, true);
                        if (bestScoreValue < 1)
                        {
                            endLastPart += "Dur de faire mieux que votre précédent record de //" + bestScoreText + drivenGameModeSuffixText + "// !";
                        }
                        else
                        {
                            // diff is in seconds, and a smaller userTime means the record was
                            // beaten. Trace: best 12.0 s, user 8.5 s gives diff 3.5, which lands
                            // in the "battu votre record" band (above 2, at most 5).
                            float diff = Math.Abs(bestTime - userTime);
                            if (userTime < bestTime)
                            {
                                if (diff > 10)
                                {
                                    endLastPart += "Félicitations, vous avez explosé votre précédent record" + drivenGameModeSuffixText + " qui était de " + bestScoreText + " !";
                                }
                                else if (diff > 5)
                                {
                                    endLastPart += "Bravo, vous avez largement battu votre record" + drivenGameModeSuffixText + " qui était de " + bestScoreText + " !";
                                }
                                else if (diff > 2)
                                {
                                    endLastPart += "Bravo, vous avez battu votre record" + drivenGameModeSuffixText + " qui était de " + bestScoreText + " !";
                                }
                                else if (diff > 1)
                                {
                                    endLastPart += "Bravo, vous avez amélioré de peu votre record" + drivenGameModeSuffixText + " qui était de " + bestScoreText + " !";
                                }
                                else
                                {
                                    endLastPart += "Vous avez battu d'un chouïa votre record" + drivenGameModeSuffixText + " qui était de " + bestScoreText + " !";
                                }
                            }
                            else if (userTime > bestTime)
                            {
                                if (diff > 10)
                                {
                                    endLastPart += "Aïe, vous n'étiez pas en forme sur ce coup-là, votre record de " + bestScoreText + drivenGameModeSuffixText + " reste loin.\nVous ferez mieux la prochaine fois !";
                                }
                                else if (diff > 5)
                                {
                                    endLastPart += "Dommage, vous n'étiez pas très loin de votre record de " + bestScoreText + drivenGameModeSuffixText + " !";
                                }
                                else if (diff > 2)
                                {
                                    endLastPart += "Pas mal, vous étiez tout près de votre record de " + bestScoreText + drivenGameModeSuffixText + " !";
                                }
                                else if (diff > 1)
                                {
                                    endLastPart += "Vous êtes passé à rien de battre votre record de " + bestScoreText + drivenGameModeSuffixText + " !\nLa prochaine partie, c'est la bonne !";
                                }
                                else
                                {
                                    endLastPart += "Un chouïa de rapidité en plus et vous battiez votre record de " + bestScoreText + drivenGameModeSuffixText + ", dommage !\nLa prochaine fois, c'est la bonne !";
                                }
                            }
                            else
                            {
                                endLastPart += "Incroyable, vous avez égalisé votre record" + drivenGameModeSuffixText + " ! C'est sûr, vous allez le battre la prochaine fois !";
                            }
                        }
                    }
                    else
                    {
                        endLastPart += "Nouveau record établi" + drivenGameModeSuffixText + " !";
                    }
                }
                content += endLastPart;
            }
        }
        ShowEndGameDialog(content);
    }
    
    /// <summary>
    /// Picks minutes:seconds once the total rounds to 60 whole seconds or more. For example, 59 600
    /// ms rounds to 60 and uses min:sec, while 59 400 ms rounds to 59 and keeps seconds and tenths.
    /// </summary>
    public static string GetTotalTimeText(int totalTimeMs)
    {
        return "Temps total : //" +  (Math.Round(totalTimeMs / 1000d)  >= 60 ? TimeTool.FormatMsToMinSec(totalTimeMs) : TimeTool.FormatMsToSecondsAndDs(totalTimeMs)) + "//";
    }

    protected override void UpdateBestWordsList(int userWordIndex, bool displayList)
    {
        // The list view's visibility is set from displayList before the base refresh runs.
        BestWordsListView.IsVisible = displayList;
        base.UpdateBestWordsList(userWordIndex, displayList);
    }

    protected override bool CanDisplayShowHideListButton()
    {
        // The show/hide list button can appear only during a replay, and only when
        // CanShowDisplayListButtonInReplay also allows it.
        return CanShowDisplayListButtonInReplay && IsInReplay;
    }

    /// <summary>
    /// Returns false as soon as a move has no user word, or a user word worth fewer points than
    /// that move's best word. Ties count as topped. An empty history returns true.
    /// </summary>
    private bool HasToppedGame()
    {
        foreach (ToppingStoredMoveResult stored in StoredMovesHistory)
        {
            if (stored.UserWord == null || stored.UserWord.Points < stored.BestWord.Points)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Produces "used X jokers out of N", where N is the move count times the number of clue types.
    /// When the game was topped with fewer than three jokers, a bonus text replaces the percentage.
    /// For example, 10 moves with 4 clue types make 40, and 6 jokers then show 15.0%.
    /// </summary>
    private string GetUsedJokersNumberString()
    {
        int totalJokersNumberUsed = GetUsedTotalJokersUsedNumberText(ToppingStoredMovesHistory);
        if (totalJokersNumberUsed == -1)
        {
            return null;
        }
        // bonusSuffix stays null when the game was not topped or when three or more jokers were
        // used. The ?? further on then falls back to the usage percent.
        string bonusSuffix = HasToppedGame() ? getJokersBonusText(totalJokersNumberUsed) : null;
        bool multiple = totalJokersNumberUsed > 1;
        return "Vous avez utilisé //" + totalJokersNumberUsed + "// joker" + (multiple ? "s" : "") + " sur " + (StoredMovesHistory.Count * ClueTypeHelper.AllValues.Count) + " (" + ( (bonusSuffix ?? FormatFloatToPercent((totalJokersNumberUsed / (float) (StoredMovesHistory.Count * ClueTypeHelper.AllValues.Count)) * 100, 1))) + ").";
    }

    /// <summary>
    /// Adds up the revealed clues of every stored move, so each revealed clue counts as one joker.
    /// A move with a null clue list adds nothing, and an empty history gives 0.
    /// </summary>
    public int GetUsedTotalJokersUsedNumberText(MovesHistory<ToppingStoredMoveResult> storedMoveResults)
    {
        int totalJokersNumberUsed = 0;
        foreach (ToppingStoredMoveResult stored in storedMoveResults)
        {
            if (stored.RevealedClues != null)
            {
                totalJokersNumberUsed += stored.RevealedClues.Count;
            }
        }
        return totalJokersNumberUsed;
    }

    /// <summary>
    /// Maps the joker count to a bonus: 0 jokers give 20, 1 gives 10 and 2 gives 5, each formatted
    /// with FormatScore and wrapped in the // emphasis marks. A count of 3 or more returns null.
    /// </summary>
    private string getJokersBonusText(int totalJokersNumberUsed)
    {
        string txt = null;

        if (totalJokersNumberUsed < 3)
        {
            txt = "vous gagnez un bonus de //";
            switch (totalJokersNumberUsed)
            {
                case 0:
                    txt += FormatScore(20);
                    break;
                case 1:
                    txt += FormatScore(10);
                    break;
                case 2:
                    txt += FormatScore(5);
                    break;
                default:
                    // Can't happen
                    AssertTool.ShouldNotBeCalled();
                    break;
            }

            txt += "//";
        }

        return txt;
    }

    /// <summary>
    /// IsEndingRound is set before the results are requested. The string passed to TryShowResults
    /// tags which path asked for them.
    /// </summary>
    protected override void TimeEndReached()
    {
        IsEndingRound = true;
        TryShowResults(">TimeEndReached");
    }

    /// <summary>
    /// Keys from F1 to F4 map to the points, position, direction and length clues. A key is
    /// reported as handled even when CanDisplayClue is false, so the key is consumed without any
    /// effect.
    /// </summary>
    public override bool KeyPressed(KeyPressedType key, bool isShiftKeyPressed, bool isCtrlKeyPressed)
    {
        bool alreadyDoneAction = base.KeyPressed(key, isShiftKeyPressed, isCtrlKeyPressed);
        if (!alreadyDoneAction)
        {
            switch (key)
            {
                case KeyPressedType.F1:
                    if (CanDisplayClue)
                    {
                        TryRevealClue(ClueType.POINTS);
                    }
                    alreadyDoneAction = true;
                    break;
                case KeyPressedType.F2:
                    if (CanDisplayClue)
                    {
                        TryRevealClue(ClueType.POSITION);
                    }
                    alreadyDoneAction = true;
                    break;
                case KeyPressedType.F3:
                    if (CanDisplayClue)
                    {
                        TryRevealClue(ClueType.DIRECTION);
                    }
                    alreadyDoneAction = true;
                    break;
                case KeyPressedType.F4:
                    if (CanDisplayClue)
                    {
                        TryRevealClue(ClueType.LENGTH);
                    }
                    alreadyDoneAction = true;
                    break;
            }
        }
        return alreadyDoneAction;
    }

    /// <summary>
    /// Enter falls back to the main button only when the base did not use it, the game is not
    /// paused and no menu is open.
    /// </summary>
    protected override bool EnterKeyPressed(bool isCtrlKeyPressed)
    {
        bool enterHandled = base.EnterKeyPressed(isCtrlKeyPressed);
        if (!enterHandled && !IsGameInPause && !IsSomeMenuDisplayed)
        {
            TryClickOnMainButton(isCtrlKeyPressed);
            enterHandled = true;
        }

        return enterHandled;
    }

    protected override Color MainLayoutBackgroundColor => TalreLia.utils.Colors.overallBoardBackgroundColor;

    /// <summary>
    /// Refreshes the word-result layouts and closes the clue buttons view before the base places
    /// the letter.
    /// </summary>
    protected override void AddLetter(int handLettersTileIndex, char letter, bool isJoker, bool actuallyAddLetter = true)
    {
        HandleAddLettersWordsLayouts(this);
        SwitchClueButtonsView(false);
        base.AddLetter(handLettersTileIndex, letter, isJoker, actuallyAddLetter);
    }

    public override void DropLetterOnBoard(char letterToDrop, bool joker, Square boardSquare)
    {
        HandleAddLettersWordsLayouts(this);
        base.DropLetterOnBoard(letterToDrop, joker, boardSquare);
    }

    /// <summary>
    /// Static and based on the interface, so it works for any IToppingAndClassicLayout. The layout
    /// itself decides the visibility of its last-result and best-word panels.
    /// </summary>
    public static void HandleAddLettersWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout, bool isFirstRound = false)
    {
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastRoundResultLayout, toppingAndClassicLayout.AddLetterLastRoundResultLayoutVisibility(isFirstRound));
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.BestEnteredWordLayout, toppingAndClassicLayout.AddLetterBestEnteredWordLayoutVisibility(isFirstRound));
    }

    /// <summary>
    /// While online and spectating or waiting for a new game, the best-word layout is made
    /// INVISIBLE rather than GONE.
    /// </summary>
    public LayoutTool.VisibilityType AddLetterBestEnteredWordLayoutVisibility(bool isFirstRound)
    {
        bool isOccupied = IsInOnlineMode && Client.IsSpectatingOrWaitingForNewGame;
        return isOccupied ? LayoutTool.VisibilityType.INVISIBLE : LayoutTool.VisibilityType.VISIBLE;
    }

    protected override NewWord HandleWordToAddToBestWordsList(NewWord word, int wordIndex, bool isSelectedWord, bool isTopWord)
    {
        // Any word other than the selected one is flagged as temporary before it goes into the
        // best-words list.
        word.IsTemporary = !isSelectedWord;
        return word;
    }

    /// <summary>
    /// The score UI is refreshed after the base has updated the maximum, so it uses the new value.
    /// </summary>
    protected override void UpdateMaxScoreUi()
    {
        base.UpdateMaxScoreUi();
        UpdateScoreUi();
    }

    /// <summary>
    /// ShouldShowRightHideListButton chooses which of the two hide-list buttons to show. The other
    /// one is always hidden.
    /// </summary>
    protected override void UpdateHideListButtonState()
    {
        bool showRight = ShouldShowRightHideListButton;
        GetHideListButtonToDisplay(showRight).IsVisible = CanDisplayShowHideListButton();
        GetHideListButtonToHide(showRight).IsVisible = false;
    }

    /// <summary>
    /// Acts only when the base did not handle the click. It dispatches on the training state. In
    /// GAME_ENDED, a plain Enter does nothing: a mouse click or Ctrl+Enter is needed to restart or
    /// continue a tournament. The method returns the base's result, not whether this switch acted.
    /// </summary>
    protected override bool ClickOnMainButton(bool fromEnterKey, bool isCtrlKeyPressed = false)
    {
        bool handled = base.ClickOnMainButton(fromEnterKey, isCtrlKeyPressed);
        if (!handled)
        {
            switch (TrainingManager.State)
            {
                case board.State.IDLE:
                    if (IsTournamentSession && TournamentDataHandler.ShouldAdviseServerNewGameStarted && Board.MovesNumber == 0)
                    {
                        // Warn the server that the game is just started
                        EnableMainButton(false);
                        // The main button stays disabled until the server answers through
                        // TournamentGameStartServerAdvised or TournamentGameStartServerNotAdvised.
                        // Both re-enable it, and only the first goes on to GoToNextStep.
                        AdviseTournamentGameStartedTask task = new AdviseTournamentGameStartedTask(TournamentDataHandler.TournamentPublicId, TournamentDataHandler.CurrentPlayedSessionGameNum, TournamentDataHandler.CurrentPlayer);
                        task.DoInBackgroundAsync();
                    }
                    else
                    {
                        GoToNextStep();
                    }
                    break;
                case board.State.TOURNAMENT_BETWEEN_ROUNDS:
                    AssertTool.ShouldNotBeCalled();
                    break;
                case board.State.WORD_VALIDATED:
                    GoToNextStep();
                    break;
                case board.State.SEARCHING_FOR_WORD:
                    ClickOnMainButtonWhileSearchingWord(fromEnterKey, isCtrlKeyPressed);
                    break;
                case board.State.GAME_ENDED:
                    if (!fromEnterKey || isCtrlKeyPressed)
                    {
                        if (IsTournamentSession)
                        {
                            TournamentSessionGameEndedMainButtonClicked();
                        }
                        else
                        {
                            ClickOnRestartGameButton();
                        }
                    }
                    break;
                default:
                    AssertTool.NotImplemented();
                    break;
            }
        }

        return handled;
    }

    /// <summary>
    /// Rounds are numbered from 1 in history order, and each stored move becomes one result entry.
    /// </summary>
    protected override Dictionary<int, TournamentGameRoundResultJson> TournamentGameRoundResultJsons
    {
        get
        {
            Dictionary<int, TournamentGameRoundResultJson> toReturn = new Dictionary<int, TournamentGameRoundResultJson>();
            int roundNum = 1;
            foreach (ToppingStoredMoveResult stored in StoredMovesHistory)
            {
                TournamentGameRoundResultJson roundResult = new TournamentGameRoundResultJson(stored);
                toReturn.Add(roundNum, roundResult);
                roundNum++;
            }

            return toReturn;
        }
    }

    public override void TournamentGameStartServerAdvised()
    {
        EnableMainButton(true);
        GoToNextStep();
    }

    /// <summary>
    /// On failure, the button is re-enabled but the state does not advance, so the game stays IDLE
    /// and the error is shown in a dialog.
    /// </summary>
    public override void TournamentGameStartServerNotAdvised(string errorMessage)
    {
        EnableMainButton(true);
        ShowDialog(BaseOkDialog.NewInstance(this, "Problème lors de l'envoi au serveur de l'annonce de démarrage de la partie.\n" + errorMessage, "tournament_game_start_error_dialog"));
    }

    /// <summary>
    /// Round numbers are 1-based and become 0-based history indexes. Passing the same round number
    /// twice makes Dictionary.Add throw.
    /// </summary>
    public override Dictionary<int, TournamentGameRoundResultJson> GetTournamentGameRoundResultsJson(params int[] roundNums)
    {
        Dictionary<int, TournamentGameRoundResultJson> toReturn = new Dictionary<int, TournamentGameRoundResultJson>();
        foreach (int roundNum in roundNums)
        {
            ToppingStoredMoveResult stored = ToppingStoredMovesHistory.Get(roundNum - 1);
            toReturn.Add(roundNum, new TournamentGameRoundResultJson(stored));
        }

        return toReturn;
    }

    /// <summary>
    /// This is the positive action of the skip/finish-round dialog. It ends the round through the
    /// same results path as the timer.
    /// </summary>
    private void ForceEndRound()
    {
        IsEndingRound = true;
        TryShowResults(">ForceEndRound");
    }

    /// <summary>
    /// When no word is being formed, the click either warns during a letter drop, asks to skip or
    /// finish the round (only on a click or Ctrl+Enter when skipping is allowed), or warns that the
    /// move cannot be abandoned. When a word exists, an unassigned blank tile blocks validation.
    /// Any exception is logged and swallowed.
    /// </summary>
    private void ClickOnMainButtonWhileSearchingWord(bool fromEnterKey, bool isCtrlKeyPressed)
    {
        try
        {
            if (TrainingManager.CurrentWord == null)
            {
                bool ctrlLeftClick = !fromEnterKey || isCtrlKeyPressed;
                if (TrainingManager.IsDroppingLetters)
                {
                    ShowToast("Impossible de valider le mot entré", PlatformTool.IsDesktop, true, false);
                }
                else if (IsRoundSkipAuthorized && ctrlLeftClick)
                {
                    string message;
                    string buttonText;
                    UserWordsListSource userWordsListAdapter = GetUserWordsListAdapter();
                    AssertTool.AssertNotNull(userWordsListAdapter);
                    // Outside TalreLia mode, or with no saved word, the dialog offers to skip the
                    // round. Otherwise ending the round validates the saved word at index 0, which
                    // is taken as the best.
                    if (userWordsListAdapter.IsSolutionsListEmpty || !IsTalreLiaTopping)
                    {
                        message = (IsTalreLiaTopping ? "Vous n'avez proposé aucun mot. " : "") + "Voulez-vous passer le tour ?";
                        buttonText = "Passer le tour";
                    }
                    else
                    {
                        // The saved word at index 0 supplies the points shown, with "pts" for more
                        // than one point.
                        int bestWordPoints = userWordsListAdapter.Solutions.Get(0).Points;
                        message = "Voulez-vous finir le tour en validant votre meilleur mot enregistré ? (//" + bestWordPoints + " pt" + (bestWordPoints > 1 ? "s" : "") + "//)";
                        buttonText = "Finir le tour";
                    }
                    BaseAskDialog skipRoundDialog = SimpleAskDialog.NewInstance(this, message, "ask_topping_end_round_dialog");
                    skipRoundDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
                    // Cancel closes the dialog with no action. The positive button calls
                    // ForceEndRound.
                    skipRoundDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, buttonText, ForceEndRound);
                    ShowDialog(skipRoundDialog);
                }
                else 
                {
                    if (ctrlLeftClick)
                    {
                        ShowToast("Vous ne pouvez pas abandonner le coup", PlatformTool.IsDesktop, true, false);
                    }
                }
            }
            else
            {
                if (TrainingManager.IsSomeJokerTileNotSet(Board))
                {
                    DisplaySpecifyJokerToast();
                }
                else
                {
                    TryShowResults(">ClickOnMainButtonWhileSearchingWord");
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log("ClickOnMainButtonWhileSearchingWord error: " + e);
        }
    }

    /// <summary>
    /// On desktop, a toast names the game settings and their letter limit. Other platforms keep the
    /// base message.
    /// </summary>
    protected override void ShowTooManyLettersInsertedMessage(GameSettings gameSettings)
    {
        if (PlatformTool.IsDesktop)
        {
            ShowToast("Mots de plus de " + gameSettings.MaxPlayedLettersNumber + " lettres interdits en partie " + gameSettings.GetDisplayName(), true, true, false);
        }
        else
        {
            base.ShowTooManyLettersInsertedMessage(gameSettings);
        }
    }

    /// <summary>
    /// While a word is being searched, an item change only refreshes the current word's score
    /// display.
    /// </summary>
    protected override void ItemChangedSearchingWord(bool fromUser)
    {
        UpdateCurrentWordScoreUi();
    }

    /// <summary>
    /// Rejects a clue that is already revealed. A new clue is revealed only once the best words for
    /// the move exist; before that, a toast asks the user to retry.
    /// </summary>
    public void TryRevealClue(ClueType clueType)
    {
        if (RevealedClues.Contains(clueType))
        {
            ShowToast("Cet indice a déjà été révélé");
        }
        else if (BestWordsForCurrentMove != null)
        {
            RevealClue(clueType);
            ValidateClueBubble();
        }
        else
        {
            ShowToast("Les solutions n'ont pas encore été calculées, réessayez dans un instant", !ScreenTool.IsTinyScreen(), false, false);
        }
    }

    /// <summary>
    /// Takes the first best word as the reference for the clue. The clue is added to RevealedClues
    /// before the clue buttons are updated, so they receive a set that already contains it.
    /// </summary>
    private void RevealClue(ClueType clueType)
    {
        AssertTool.AssertNotNull(BestWordsForCurrentMove);
        NewWord bestWord = BestWordsForCurrentMove.Get(0);
        AssertTool.AssertNotNull(bestWord);
        RevealedClues.Add(clueType);
        ArrowAndCluesTopView.Invalidate();
        ClueButtonsLayout.RevealClue(clueType, bestWord, RevealedClues);
    }

    /// <summary>
    /// When the base accepts the right-button action, the validate-word bubble is dismissed and the
    /// results are shown.
    /// </summary>
    public override bool ClickOnUserWordsListRightButton()
    {
        if (base.ClickOnUserWordsListRightButton())
        {
            TryDismissValidateWordBubble();
            TryShowResults(">ClickOnUserWordsListRightButton");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the topping score, the control buttons, the word layouts and all clue state before
    /// the base starts the game.
    /// </summary>
    protected override void StartNewGame(bool closeMenu, DrivenGame drivenGame, StartNewGameActionType startNewGameActionType = StartNewGameActionType.SHOW_START_DIALOG)
    {
        if (IsTournamentSession)
        {
            Logger.Log("Starting new game (CurrentPlayedGameNum = " + TournamentDataHandler.CurrentPlayedSessionGameNum + ")");
        }

        ToppingScore = 0;

        HandleToppingControlButtonsLayoutVisibility(false);
        HandleStartNewGameWordsLayouts(this);
        SwitchBestWordLayoutStyle(this, false);
        HideClues();
        ResetClues();
        ClueButtonsLayout.ResetClueButtons();
        base.StartNewGame(closeMenu, drivenGame, startNewGameActionType);
    }

    /// <summary>
    /// All three word panels are set to GONE, so they take no space at the start of a game.
    /// </summary>
    public static void HandleStartNewGameWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
    {
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastRoundResultLayout, LayoutTool.VisibilityType.GONE);
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.BestEnteredWordLayout, LayoutTool.VisibilityType.GONE);
        LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastEnteredWordLayout, LayoutTool.VisibilityType.GONE);
    }
    
    public override void UpdateValidateButtonState()
    {
        base.UpdateValidateButtonState();
        // The main button is disabled while online and spectating or waiting, and also once the
        // word is validated.
        bool enableMainButton = (!IsInOnlineMode || !Client.IsSpectatingOrWaitingForNewGame) && TrainingManager.State != board.State.WORD_VALIDATED;
        EnableMainButton(enableMainButton);
    }
    
    public override void RemoveStoredGame()
    {
        // The storer follows a fixed precedence: tournament first, then offline normal games, then
        // online battle. ExecuteSaveGameTask uses the same order.
        IToppingGameStorer storer = IsTournamentSession ? new ToppingTournamentGameStorer() : !IsInOnlineMode ? new ToppingGameStorer() : new BattleGameStorer();
        storer.RemoveStoredGame();
    }

    /// <summary>
    /// Restores only the topping score. All other state comes from elsewhere.
    /// </summary>
    public void LoadGame(float toppingScore)
    {
        ToppingScore = toppingScore;
    }

    public override void BeginGame(DrivenGame drivenGame, IGameContainer gameContainer = null, bool quietly = false)
    {
        // A non-null container must be a ToppingContainer, or the cast throws. Its mode and
        // penalty are written to preferences and ToppingModePerf before base.BeginGame runs.
        if (gameContainer != null)
        {
            ToppingContainer container = (ToppingContainer) gameContainer;
            PreferencesHelper.StoreStringInPrefs(ToppingModeKey, ToppingModeHelper.GetKey(container.ToppingMode));
            PreferencesHelper.StoreIntInPrefs(TopNotFoundPenaltySecKey, container.PenaltySec);
            ToppingModePerf = container.ToppingMode;
        }
        base.BeginGame(drivenGame, gameContainer, quietly);
        InitTournamentTimeInfoLabel();
        InitScoreTimeLayout(ScreenTool.IsTinyScreen());
        HandleToppingControlButtonsLayoutVisibility(true);
        // The clues list button only exists in TalreLia mode.
        DisplayIndicesListButton.IsVisible = IsTalreLiaTopping;
    }

    protected override bool ShouldDisplayScoreViewLayout()
    {
        return IsTalreLiaTopping;
    }
    
    /// <summary>
    /// A full pause (onlyTime false) in TalreLia mode also closes the clue buttons view and
    /// disables the clues list button.
    /// </summary>
    protected override void PauseGame(bool onlyTime)
    {
        base.PauseGame(onlyTime);
        if (!onlyTime)
        {
            if (IsTalreLiaTopping)
            {
                SwitchClueButtonsView(false);
                EnableDisplayCluesListButton(false);
            }
        }
    }

    private void EnableDisplayCluesListButton(bool enable)
    {
        DisplayIndicesListButton.IsButtonEnabled = enable;
    }
    
    /// <summary>
    /// Resuming re-enables the clues list button. The clue buttons view stays closed until it is
    /// opened again.
    /// </summary>
    protected override void ResumeGame(bool onlyTime)
    {
        base.ResumeGame(onlyTime);

        if (!onlyTime)
        {
            if (IsTalreLiaTopping)
            {
                EnableDisplayCluesListButton(true);
            }
        }
    }
    
    /// <summary>
    /// Chooses the save task with the same precedence as RemoveStoredGame. It runs the task inline
    /// when executeSynchronously is set, and in the background otherwise.
    /// </summary>
    protected override void ExecuteSaveGameTask(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex, bool isRoundEnd)
    {
        ISaveGameTask task = IsTournamentSession ? new SaveToppingTournamentGameTask(this, whatToStore, isRoundEnd) : !IsInOnlineMode ? new SaveNormalToppingGameTask(this, whatToStore, isRoundEnd) : new SaveBattleToppingGameTask(this, whatToStore, isRoundEnd);
        if (executeSynchronously)
        {
            task.Run(userWordIndex);
        }
        else
        {
            task.DoInBackgroundAsync(userWordIndex);
        }
    }

    private void ToppingWordResultInfoButton_OnClicked(object sender, EventArgs e)
    {
        // Spaces in the last move's hand letters are replaced with '?' before the word info
        // lookup.
        string hand = ToppingStoredMovesHistory.Last.HandLetters.ToString().Replace(" ", "?");
        ClickOnWordInfoButton(hand, ToppingWordResultWordLabelVar.FormattedText.ToString());
    }
    
    private void LastEnteredWordInfoButton_OnClicked(object sender, EventArgs e)
    {
        ClickOnWordInfoButton(TirageToCheck, LastEnteredWordWordLabelVar.FormattedText.ToString());
    }
    
    private void ToppingScoreResultInfoButton_OnClicked(object? sender, EventArgs e)
    {
        ShowToppingMoveResultDialog();
    }

    /// <summary>
    /// Does nothing when the history has no last move. Otherwise the score dialog offers a button
    /// that opens the scoring explanation.
    /// </summary>
    private void ShowToppingMoveResultDialog()
    {
        ToppingStoredMoveResult lastStoredMoveResult = ToppingStoredMovesHistory.Last;
        if (lastStoredMoveResult != null)
        {
            string content = GetMoveResultText(lastStoredMoveResult.UserWord, lastStoredMoveResult.BestWord, lastStoredMoveResult.RevealedClues.Count, lastStoredMoveResult.SpentTimeMs);
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceCrossToQuit(this, "Score", content, "topping_score_calculation_dialog");
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Comment est calculé le score ?", () =>
            {
                ShowToppingScoreExplanationDialog();
            });
            ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Opening the explanation also dismisses the TalreLia explanation bubble, when that is the
    /// bubble on screen.
    /// </summary>
    private void ScoreTimeView_OnClick(object sender, EventArgs e)
    {
        ShowToppingScoreExplanationDialog();
        if (IsShowingBubble(BubbleStep.TOPPING_TALRELIA_EXPLANATION))
        {
            TryDismissBubble();
        }
    }
}

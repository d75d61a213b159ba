/*
 * Scores a topping round, in which the player tries to match the best score available for the
 * current rack, then shows the round result, records the move and either moves on or ends the
 * game. ComputeToppingPointsAndValidateWord compares the user's word with the first entry of
 * BestWordsForCurrentMove and builds a score from a percentage plus top and time bonuses. It
 * reports online events through BattleClient, then passes control to TryToValidateWord for the
 * result display and to FinalizeRound, which adds the score, stores a ToppingStoredMoveResult,
 * clears the clues and saves. SavingDone then sends a tournament round result, advances to the
 * next round offline, or waits for the server online. At game end, a per-move joker bonus is added
 * only when every stored move found the top.
 */
using Color = Microsoft.Maui.Graphics.Color;
using Colors = Microsoft.Maui.Graphics.Colors;
using TalreLia.board;
using TalreLia.battle;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.uiutils;
using TalreLia.uiutils.spectate;
using TalreLia.utils;
using TalreLia.utils.bubble;
using SkiaSharp;
using static TalreLia.tools.LayoutTool;
using Button = Microsoft.Maui.Controls.Button;
using Label = Microsoft.Maui.Controls.Label;
using View = Microsoft.Maui.Controls.View;
using Microsoft.Maui.Controls;
using TalreLia.pages;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.save;
using System.Net.Http.Headers;

namespace TalreLia.pages
{
    public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
    {
        /// <summary>
        /// Returns the round score, or -1 when the move has no best word. Example: the top is found
        /// with no clue in 30000 ms, giving 100 + 200 + (180 - 30) = 450. A 36-point word against a
        /// 48-point top at round end gives 75. A non-top word entered mid-round gives 0, and the
        /// round is not finalized.
        /// </summary>
        private float ComputeToppingPointsAndValidateWord(string stackTrace, bool isEndingRound, NewWord userWord, int spentTimeMs)
        {
            // Entry 0 of the solutions list is the reference for every points comparison below.
            NewWord bestWord = BestWordsForCurrentMove.Get(0);
            if (bestWord != null)
            {
                float timeBonus = 0;
                int topBonus = 0;
                float wordPercentScore = 0;
                // ClueNumberUsed is captured once, so the top bonus, the time bonus and the stored
                // result all use the same clue count.
                int clueNumbersUsed = ClueNumberUsed;

                // The first-round position optimisation runs before the points comparison, so the
                // comparison sees the word after that attempt.
                TryOptimizeFirstRoundUserWordPosition(userWord, true);
                if (!IsFirstRound)
                {
                    // After the first round, the word takes the points and joker indices of the
                    // first returned candidate. This needs the returned list to be non-empty,
                    // because newWords[0] throws on an empty list.
                    List<NewWord> newWords = TryOptimizeWordJokerPosition(userWord, false, true);
                    userWord.Points = newWords[0].Points;
                    userWord.JokerIndices = newWords[0].JokerIndices;
                }

                // The match is by points only, so any word that equals the top score counts as the
                // top, whatever its letters or position.
                if (userWord.Points == bestWord.Points)
                {
                    Logger.Log("Top word found: " + userWord.ToDebugString());
                    if (IsInOnlineMode)
                    {
                        BattleClient.PlayerFoundTop(bestWord, spentTimeMs);
                    }
                    wordPercentScore = 100;
                    // The top bonus loses 40 per clue used. For example, 2 clues give 200 - 80 =
                    // 120.
                    topBonus = GetTopBonus(clueNumbersUsed);
                    // The time bonus is earned only when no clue was used.
                    if (clueNumbersUsed == 0)
                    {
                        timeBonus = GetTimeBonus(spentTimeMs);
                    }
                    else
                    {
                        timeBonus = 0;
                    }
                }
                else
                {
                    // When the round is ending and the word is not the top, the player gets the
                    // word's share of the top score with no bonus.
                    if (isEndingRound)
                    {
                        NewWord bestWordNotTemporary = GetUserWordsListAdapter()?.GetBestWordNotTemporary();
                        // If the submitted word ties the best non-temporary word already listed,
                        // the stored BattleBestWordFoundTimeMs is reported instead of the current
                        // elapsed time, so the time sent is the moment that score was first
                        // reached.
                        int foundTimeMs = bestWordNotTemporary != null && userWord.Points == bestWordNotTemporary.Points ? BattleBestWordFoundTimeMs : spentTimeMs;
                        TrySendPlayerDidntFindTopMessage(userWord, foundTimeMs);
                        // Example: 36 points against a top of 48 gives 3600 / 48 = 75.
                        wordPercentScore = (userWord.Points * 100f) / bestWord.Points;
                        topBonus = 0;
                        timeBonus = 0;
                    }
                    else if (IsInOnlineMode)
                    {
                        // Mid-round online, a non-top word is reported only when it beats the
                        // player's best non-temporary word. This branch leaves the score at 0.
                        UserWordsListSource adapter = GetUserWordsListAdapter();
                        if (adapter != null)
                        {
                            NewWord currentBestWord = adapter.GetBestWordNotTemporary();
                            // The comparison is strict, so a word that only ties the current best
                            // keeps the earlier recorded time.
                            if (currentBestWord == null || userWord.Points > currentBestWord.Points)
                            {
                                BattleBestWordFoundTimeMs = spentTimeMs;
                                BattleClient.TrySendSpecBestWord(OnlineWord.BuildFromWord(userWord), spentTimeMs);
                            }
                        }
                    }
                }

                // A vertical first-round word is stored and validated in its horizontal form.
                if (IsFirstRound && userWord.Direction == DirectionHelper.Direction.VERTICAL)
                {
                    userWord = userWord.ConvertedToHorizontal;
                }
                int bestWordIndex = TryToValidateWord(isEndingRound, bestWord, userWord, topBonus, timeBonus, clueNumbersUsed, spentTimeMs);

                float score = topBonus + timeBonus + wordPercentScore;
                // A mid-round miss scores 0 and skips finalization, so the player can keep trying.
                // An ending round is always finalized, even with a score of 0.
                if (isEndingRound || score > 0)
                {
                    AddToppingScore(score);

                    // The penalty applies only when the top was missed, and then only in a
                    // tournament session or when the stored penalty setting is on.
                    bool hasPenalty = topBonus == 0 && (IsTournamentSession || IsStoredTopNotFoundPenaltyEnabled);
                    int penatlyValueSec = hasPenalty ? StoredTopNotFoundPenaltySec : 0;
                    // The stored time is the real elapsed time when the top was found. Otherwise
                    // it is the full stored round time in milliseconds, for example 180 s becomes
                    // 180000.
                    FinalizeRound(stackTrace + ">ComputeToppingPointsAndValidateWord", bestWordIndex, userWord, topBonus > 0 ? spentTimeMs : GetTimeSecondsFromStoredTimeSettings() * 1000,
                                    hasPenalty, penatlyValueSec);
                }
                return score;
            }
            return -1;
        }

        /// <summary>
        /// Sends the missed-top message only in online mode and does nothing offline.
        /// </summary>
        private void TrySendPlayerDidntFindTopMessage(NewWord word, int foundTimeMs)
        {
            if (IsInOnlineMode)
            {
                BattleClient.TrySendPlayerDidntFindTop(word, foundTimeMs);
            }
        }

        /// <summary>
        /// Adds to the running ToppingScore total, which includes the round scores and the end-game
        /// joker bonus.
        /// </summary>
        private void AddToppingScore(float points)
        {
            ToppingScore += points;
        }

        /// <summary>
        /// Online, the label names who found the top for the given move, and it stays blank for an
        /// ending round. Offline, it shows the player's own score breakdown. Both cases then go
        /// through the static overload.
        /// </summary>
        private void UpdateLastRoundResult(int movesNumber, int topBonus, NewWord userWord, NewWord topWord, int clueNumbersRevealed, float timeBonus, int topFoundTime, bool endingRound = false)
        {
            string labelText = IsInOnlineMode ? (endingRound ? "" : GetLastBattleWordScoreResultText(movesNumber)) :
                GetLastWordScoreResultText(topBonus, userWord, topWord, clueNumbersRevealed, timeBonus, topFoundTime);
            UpdateLastRoundResult(this, labelText, topWord);
        }

        /// <summary>
        /// Static so that any IToppingAndClassicLayout can be updated. The best-entered-word panel
        /// is always hidden, and the top word labels are filled from topWord, or cleared with the
        /// info button hidden when topWord is null.
        /// </summary>
        public static void UpdateLastRoundResult(IToppingAndClassicLayout toppingAndClassicLayout, string message, NewWord topWord, bool showLastRoundResult = true)
        {
            LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastRoundResultLayout, showLastRoundResult ? VisibilityType.VISIBLE : VisibilityType.GONE);
            LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.BestEnteredWordLayout, VisibilityType.GONE);
            toppingAndClassicLayout.ClassicScoreResultLabel.FormattedText = message.MakeBold(toppingAndClassicLayout.ClassicScoreResultLabel.FontSize);
            if (toppingAndClassicLayout.ClassicScoreResultInfoButton != null)
            {
                // The button is optional in the layout, hence the null check. It appears only in
                // TalreLia topping mode.
                toppingAndClassicLayout.ClassicScoreResultInfoButton.IsVisible = toppingAndClassicLayout.IsTalreLiaTopping;
            }

            if (topWord != null)
            {
                toppingAndClassicLayout.ClassicWordResultWordLabel.FormattedText = TextTool.GetJokerColoredWord(topWord, true, ToppingResultInfoFontSize);
                toppingAndClassicLayout.ClassicWordResultPositionLabel.Text = topWord.StartingSquare.ToString();
                toppingAndClassicLayout.ClassicWordResultScoreLabel.Text = FormatScore(topWord.Points);
                toppingAndClassicLayout.ClassicWordResultInfoButton.IsVisible = toppingAndClassicLayout.ShouldShowWordInfoIcon;
            }
            else
            {
                toppingAndClassicLayout.ClassicWordResultWordLabel.FormattedText = "";
                toppingAndClassicLayout.ClassicWordResultPositionLabel.Text = "";
                toppingAndClassicLayout.ClassicWordResultScoreLabel.Text = "";
                toppingAndClassicLayout.ClassicWordResultInfoButton.IsVisible = false;
            }
        }

        /// <summary>
        /// Builds the offline result line. TalreLia mode shows points earned, and classic mode
        /// shows the retained time and the points gap to the top.
        /// </summary>
        private string GetLastWordScoreResultText(int topBonus, IWord userWord, IWord topWord, int clueNumbersRevealed, float timeBonus, int topFoundTime)
        {
            string message;
            if (IsTalreLiaTopping)
            {
                if (topBonus > 0)
                {
                    // The total follows the same formula as the round score. Example: no clue and
                    // 30 s gives 100 + 150 + 200 = 450.
                    message = $"//{FormatFloatScore(100 + (clueNumbersRevealed == 0 ? timeBonus : 0) + topBonus)}// " +
                                $"gagnés (" +
                                $"trouvé en //{TimeTool.FormatMsToSecondsAndDs(topFoundTime)}//)";
                }
                else
                {
                    // A null user word counts as 0 points, so the percentage is 0. Otherwise, for
                    // example, 36 out of 48 gives 75.
                    float percent = ((userWord != null ? userWord.Points * 100f : 0) / topWord.Points);
                    // The singular form is used when the value is 1 or less.
                    message = $"//{FormatFloatScore(percent)}// gagn{(percent > 1 ? "és" : "é")} " +
                                $"(top à {FormatScore(topWord.Points)})";
                }
            }
            else
            {
                if (topBonus > 0)
                {
                    message = $"Top trouvé en //{TimeTool.FormatMsToSecondsAndDs(topFoundTime)}//";
                }
                else
                {
                    // The retained time is the stored round time plus StoredTopNotFoundPenaltySec,
                    // in milliseconds. For example, 180 s and 20 s give 200000.
                    int storedTimeMs = (GetTimeSecondsFromStoredTimeSettings() + StoredTopNotFoundPenaltySec) * 1000;
                    string timeText = TimeTool.FormatMsToSecondsAndDs(storedTimeMs);
                    // The negative is the user's points minus the top. For example, 36 - 48 = -12,
                    // and with no word it is minus the full top score.
                    message = $@"Tps retenu : //{timeText}//{(IsStoredTopNotFoundPenaltyEnabled ? $" (pénalité de {StoredTopNotFoundPenaltySec}\u00A0s)" : "")}"
                        + $"  |  Négatif : //{(userWord != null ? userWord.Points : 0) - topWord.Points}//";
                }
            }
            return message;
        }

        /// <summary>
        /// The layout shows while no round result is displayed. It is INVISIBLE rather than VISIBLE
        /// online while spectating or waiting for a new game, and GONE once the result layout is
        /// visible.
        /// </summary>
        public VisibilityType StartUserPlayBestEnteredWordLayoutVisibility
        {
            get
            {
                if (!LastRoundResultLayout.IsVisible)
                {
                    if (!IsInOnlineMode || !Client.IsSpectatingOrWaitingForNewGame)
                    {
                        return VisibilityType.VISIBLE;
                    }
                    else
                    {
                        return VisibilityType.INVISIBLE;
                    }
                }
                return VisibilityType.GONE;
            }
        }

        /// <summary>
        /// Returns an empty string when the server has no result for the move. If nobody found the
        /// top, the text names no player plus the paid non-finders. Otherwise it names the first id
        /// in BestPlayerIds and adds the time.
        /// </summary>
        public string GetLastBattleWordScoreResultText(int roundNum)
        {
            string labelText;
            BattleRoundResult result = BattleClient.RoundsResults.ContainsKey(roundNum) ? BattleClient.RoundsResults[roundNum] : null;
            if (result != null)
            {
                string notTopersPlayers = !result.HasTopBeenFound ? GetNotTopersButRemuneratedPlayers(roundNum) : "";
                string playerName = !result.HasTopBeenFound ? "aucun joueur" + notTopersPlayers :
                                    Client.GetOnlinePlayerFromId(result.BestPlayerIds[0]).CompleteName;
                string timeText = !result.HasTopBeenFound ? "" : $" en {TimeTool.FormatMsToSecondsAndDs(result.TimeMs)}";
                labelText = $"Trouvé par {playerName}{timeText}";
            }
            else
            {
                labelText = "";
            }
            return labelText;
        }

        /// <summary>
        /// Does nothing while the temporary word sits in the words list. In spectate UI the panel
        /// is GONE. Otherwise the labels are filled and the validity is reset to valid by passing
        /// no message.
        /// </summary>
        private static void UpdateLastEnteredWordLayout(IToppingAndClassicLayout toppingAndClassicLayout, NewWord word)
        {
            if (!toppingAndClassicLayout.IsTemporaryWordInWordsList)
            {
                bool isSpectateUi = IsInOnlineMode && Client.IsSpectatingOrWaitingForNewGame;
                LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastEnteredWordLayout, isSpectateUi ? VisibilityType.GONE : VisibilityType.VISIBLE);
                if (!isSpectateUi)
                {
                    toppingAndClassicLayout.LastEnteredWordWordLabel.FormattedText = TextTool.GetJokerColoredWord(word, false, ToppingResultInfoFontSize, true);
                    toppingAndClassicLayout.LastEnteredWordPositionLabel.Text = word.StartingSquare.ToString();
                    toppingAndClassicLayout.LastEnteredWordScoreLabel.Text = FormatScore(word.Points);
                    toppingAndClassicLayout.LastEnteredWordInfoButton.IsVisible = toppingAndClassicLayout.ShouldShowWordInfoIcon;
                    UpdateLastEnteredWordLayoutValidity(toppingAndClassicLayout);
                }
            }
        }

        /// <summary>
        /// Follows the same visibility rules as UpdateLastEnteredWordLayout but empties every label
        /// and hides the info button.
        /// </summary>
        private static void ResetLastEnteredWordLayout(IToppingAndClassicLayout toppingAndClassicLayout)
        {
            if (!toppingAndClassicLayout.IsTemporaryWordInWordsList)
            {
                bool isSpectateUi = IsInOnlineMode && Client.IsSpectatingOrWaitingForNewGame;
                LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastEnteredWordLayout, isSpectateUi ? VisibilityType.GONE : VisibilityType.VISIBLE);
                if (!isSpectateUi)
                {
                    toppingAndClassicLayout.LastEnteredWordWordLabel.FormattedText = "";
                    toppingAndClassicLayout.LastEnteredWordPositionLabel.Text = "";
                    toppingAndClassicLayout.LastEnteredWordScoreLabel.Text = "";
                    toppingAndClassicLayout.LastEnteredWordInfoButton.IsVisible = false;
                    UpdateLastEnteredWordLayoutValidity(toppingAndClassicLayout);
                }
            }
        }

        /// <summary>
        /// A null message means the word is valid. An invalid word turns the score red, forces "0
        /// pt" over any score shown and reveals the message container.
        /// </summary>
        private static void UpdateLastEnteredWordLayoutValidity(IToppingAndClassicLayout toppingAndClassicLayout, string invalidityMessage = null)
        {
            if (!toppingAndClassicLayout.IsTemporaryWordInWordsList)
            {
                bool isValid = invalidityMessage == null;
                toppingAndClassicLayout.LastEnteredWordScoreLabel.TextColor = isValid ? Colors.Black : TalreLia.utils.Colors.wordIsNotValidTextColor;
                if (!isValid)
                {
                    toppingAndClassicLayout.LastEnteredWordScoreLabel.Text = "0 pt";
                }
                toppingAndClassicLayout.LastEnteredWordValidityInfoContainer.IsVisible = !isValid;
                toppingAndClassicLayout.LastEnteredWordValidityInfoLabel.Text = invalidityMessage;
            }
        }

        /// <summary>
        /// Closes the round in a fixed order: add the score, take back the tiles, record the move,
        /// end-of-words display, end-game check, reset the clues, then save. Online, the save step
        /// calls SavingDone directly.
        /// </summary>
        private void FinalizeRound(string stackTrace, int userWordIndex, NewWord userWordToStore, int spentTimeMs,
                                    bool hasPenalty, int penaltyValueSec, List<string> invalidWords = null, NewWord invalidUserWord = null)
        {
            // A null stored word adds no points.
            if (userWordToStore != null)
            {
                AddScore(userWordToStore.Points);
            }
            TouchableHandTileView.CancelCurrentWordInsertionAction();
            TouchableBoardTileView.CancelCurrentWordInsertionAction();
            // The updated squares are copied before the letters are taken back, so WordsFoundEnd
            // receives the round's squares as they were at this point.
            ISet<Square> newSquares = new HashSet<Square>(TrainingManager.UpdatedSquares);
            ClickOnTakeBackAllLettersButton(null, TalreLia.board.TrainingManager.UpdateWordType.NONE, false);
            GoToNextStep(-1);
            HideHandControlButtonsKeepingSpace();
            NewWord bestWord = BestWordsForCurrentMove.Get(0);
            // The history records one overtime penalty when hasPenalty is set. The invalid user
            // word is kept only when at least one invalid word is listed.
            AddNewMoveToHistory(BaseHandLetters, OldHandLetters, AreAllLettersRejected, bestWord, userWordToStore, BestWordsForCurrentMove, spentTimeMs, AbsoluteRoundStartTime,
                                    DateTime.Now, GetPenaltiesNumberDetail(0, hasPenalty ? 1 : 0, 0, 0), GetPenaltiesTimeSecDetail(0, penaltyValueSec, 0, 0), invalidWords,
                                    invalidWords != null && invalidWords.Any() ? invalidUserWord : null);
            TryUpdateCurrentRoadMapDialog();
            WordsFoundEnd(BestWordsForCurrentMove, 0, userWordIndex, newSquares);

            if (StoredIsJokerGame)
            {
                HandleLostJokerMessage(BestWordsForCurrentMove.Get(0));
            }

            // The end-game check runs before the save step, so SavingDone reads IsGameEnded after
            // this check.
            CheckEndGame(stackTrace + ">FinalizeRound", true);
            UpdateButtonsState();
            // The flag is cleared before the next round can start.
            IsEndingRound = false;
            ResetClues();
            ClueButtonsLayout.ResetClueButtons();
            NotInvasiveToastContainer.IsVisible = false;
            if (IsInOnlineMode)
            {
                SavingDone(true);
            }
            else
            {
                // Offline, every value kind is saved along with the user word index.
                SaveGame(WhatToStoreHelper.AllValues, false, userWordIndex, true);
            }
        }

        /// <summary>
        /// Sets row 1 of the grid that holds the toast container to Auto to fit its content, or to
        /// Star to share the remaining space. The parent must be a Grid with at least two rows, or
        /// the cast or the index throws.
        /// </summary>
        private void ExpandBestWordsListView(bool expand)
        {
            ((Grid)NotInvasiveToastContainer.Parent).RowDefinitions[1].Height = expand ? GridLength.Auto : GridLength.Star;
        }

        /// <summary>
        /// Both dictionaries use the same four penalty labels as keys. In this file only the
        /// overtime slot is given a non-zero value.
        /// </summary>
        private static Dictionary<string, int> GetPenaltiesTimeSecDetail(int abandonPenaltySec, int overtimePenaltySec, int helpPenaltySec, int zeroPenaltySec)
        {
            return new Dictionary<string, int>
            {
                { PenaltyType.ABANDON.GetLabel(), abandonPenaltySec },
                { PenaltyType.OVERTIME.GetLabel(), overtimePenaltySec },
                { PenaltyType.HELP.GetLabel(), helpPenaltySec },
                { PenaltyType.ZERO.GetLabel(), zeroPenaltySec },
            };
        }

        private static Dictionary<string, int> GetPenaltiesNumberDetail(int abandonPenaltyNumber, int overtimePenaltyNumber, int helpPenaltyNumber, int zeroPenaltyNumber)
        {
            return new Dictionary<string, int>
            {
                { PenaltyType.ABANDON.GetLabel(), abandonPenaltyNumber },
                { PenaltyType.OVERTIME.GetLabel(), overtimePenaltyNumber },
                { PenaltyType.HELP.GetLabel(), helpPenaltyNumber },
                { PenaltyType.ZERO.GetLabel(), zeroPenaltyNumber },
            };
        }

        /// <summary>
        /// Clears the revealed clues and redraws the view that shows them.
        /// </summary>
        private void ResetClues()
        {
            RevealedClues.Clear();
            ArrowAndCluesTopView.Invalidate();
        }

        private void AddNewMoveToHistory(HandLetters baseHandLetters, HandLetters oldHandLetters, bool allLettersRejected,
                                        NewWord bestWord, NewWord userWord, SolutionsList solutionsList, int spentTimeMs, DateTime roundStartTime,
                                        DateTime roundEndTime, Dictionary<string, int> penaltiesNumberDetail, 
                                        Dictionary<string, int> penaltiesTimeSecDetail, List<string> invalidWords = null, NewWord invalidUserWord = null)
        {
            // RevealedClues is copied into a new list so the later ResetClues call does not empty
            // the stored move. The solutions are stored as a cropped clone.
            ToppingStoredMoveResult moveResult = new(baseHandLetters, oldHandLetters, allLettersRejected, bestWord, userWord,
                new List<ClueType>(RevealedClues), SolutionsList.CloneCroppedList(solutionsList), spentTimeMs,
                roundStartTime, roundEndTime, penaltiesNumberDetail, penaltiesTimeSecDetail, invalidWords, invalidUserWord);

            ToppingStoredMovesHistory.Add(moveResult);
        }

        /// <summary>
        /// SwitchClueButtonsView(false) makes the hand buttons visible again, so the second call is
        /// needed to hide them as well.
        /// </summary>
        private void HideHandControlButtonsKeepingSpace()
        {
            SwitchClueButtonsView(false);
            SetHandLettersControlButtonsVisible(false);
        }

        /// <summary>
        /// Clue buttons and hand control buttons are shown as alternatives: showing one set hides
        /// the other.
        /// </summary>
        private void SwitchClueButtonsView(bool showClues)
        {
            ClueButtonsLayout.IsVisible = showClues;
            SetHandLettersControlButtonsVisible(!showClues);
        }

        /// <summary>
        /// Opens the clue list, marks the display-clues tutorial step as done and then tries the
        /// next clue bubble.
        /// </summary>
        private void DisplayCluesButton_OnClicked(object sender, EventArgs e)
        {
            SwitchClueButtonsView(true);
            TryDismissBubble();
            BoardPage.BubbleHasBeenValidated(BubbleStep.DISPLAY_CLUES_LIST);
            TryDisplayCluesBubble();
        }

        /// <summary>
        /// Returns to the hand buttons and completes the clues bubble step only if that bubble is
        /// showing.
        /// </summary>
        public void HideClues()
        {
            SwitchClueButtonsView(false);
            ValidateClueBubble();
        }

        private void ValidateClueBubble()
        {
            if (IsShowingBubble(BubbleStep.CLUES))
            {
                BoardPage.BubbleHasBeenValidated(BubbleStep.CLUES);
                TryDismissBubble();
            }
        }

        /// <summary>
        /// Gives 180 minus the elapsed seconds, with a floor of 0. For example, 45500 ms gives
        /// 134.5, and anything over 180 s gives 0.
        /// </summary>
        private static float GetTimeBonus(int spentTimeMs)
        {
            return Math.Max((180 - (spentTimeMs / 1000f)), 0);
        }

        /// <summary>
        /// 0 clues give 200, 2 give 120 and 5 give 0.
        /// </summary>
        private static int GetTopBonus(int usedJokersNumber)
        {
            return 200 - (usedJokersNumber * 40);
        }

        /// <summary>
        /// Returns the word's index in the solutions list, or -1 when it is absent. That index is
        /// converted to a 1-based rank of its score, so rank 1 means it shares the best score.
        /// </summary>
        private int TryToValidateWord(bool isEndingRound, NewWord topWord, NewWord userWord, int topBonus, float timeBonus, int clueNumbersUsed, int spentTimeMs)
        {
            int bestWordIndex = BestWordsForCurrentMove.IndexOf(userWord);
            int bestMoveWordIndex = bestWordIndex > -1 ? GetBestScoreIndex(BestWordsForCurrentMove, bestWordIndex) + 1 : -1;

            // The result is shown for an ending round, for a word ranked 1, or for an unlisted
            // word that still earned a top bonus. Other words get a "not the top" toast outside
            // tournaments.
            if (isEndingRound || bestMoveWordIndex == 1 || (bestWordIndex == -1 && topBonus != 0))
            {
                UpdateLastRoundResult(Board.MovesNumber, topBonus, userWord, topWord, clueNumbersUsed, timeBonus, spentTimeMs, isEndingRound);
            }
            else if (!IsTournamentSession)
            {
                ShowToast("Ce n'est pas le top", !ScreenTool.IsTinyScreen());
            }

            return bestWordIndex;
        }

        /// <summary>
        /// The words list for this page is built with the topping-specific source.
        /// </summary>
        protected override UserWordsListSource CreateUserWordsListAdapter(SolutionsList wordsList, bool hasTemporaryUserWord)
        {
            return ToppingUserWordsListSource.NewInstance(wordsList, hasTemporaryUserWord);
        }

        /// <summary>
        /// The last-entered-word panel is reset before the base cancellation runs.
        /// </summary>
        protected override void CancelCurrentWordInsertion()
        {
            TryResetLastEnteredWordLayout();
            base.CancelCurrentWordInsertion();
        }

        /// <summary>
        /// Whichever word-validated bubble is showing, both the valid and invalid steps are marked
        /// validated together, then the clues-list bubble is offered. The round-ended bubble
        /// instead leads to the explanation bubble.
        /// </summary>
        protected override void StartTileSelected(bool fromClick)
        {
            base.StartTileSelected(fromClick);
            if (IsShowingBubble(BubbleStep.INVALID_WORD_VALIDATED))
            {
                TryDismissBubble();
                BoardPage.BubbleHasBeenValidated(BubbleStep.INVALID_WORD_VALIDATED);
                BoardPage.BubbleHasBeenValidated(BubbleStep.VALID_WORD_VALIDATED);
                TryDisplayDisplayCluesListBubble();
            }
            else if (IsShowingBubble(BubbleStep.VALID_WORD_VALIDATED))
            {
                TryDismissBubble();
                BoardPage.BubbleHasBeenValidated(BubbleStep.VALID_WORD_VALIDATED);
                BoardPage.BubbleHasBeenValidated(BubbleStep.INVALID_WORD_VALIDATED);
                TryDisplayDisplayCluesListBubble();
            }
            else if (IsShowingBubble(BubbleStep.TOPPING_ROUND_ENDED))
            {
                TryDismissBubble();
                TryDisplayToppingTalreLiaExplanationBubble();
            }
        }

        /// <summary>
        /// Resets the panel only when a word is currently being built.
        /// </summary>
        protected override void TryResetLastEnteredWordLayout()
        {
            if (TrainingManager.CurrentWord != null)
            {
                ResetLastEnteredWordLayout(this);
            }
        }

        /// <summary>
        /// With a temporary word in the list, the base UI handles the score. Otherwise the
        /// last-entered-word panel shows the word. A null word after taking back or dropping a
        /// letter clears the panel unless prevented, and a drop also shows the malformed-word
        /// toast.
        /// </summary>
        protected override void UpdateCurrentWordScoreUi(NewWord userWord, bool takingBackLetter, bool droppingLetter,
                                                            bool preventLastEnteredWordReset)
        {
            if (IsTemporaryWordInWordsList)
            {
                base.UpdateCurrentWordScoreUi(userWord, takingBackLetter, droppingLetter, preventLastEnteredWordReset);
            }
            else
            {
                if (userWord != null)
                {
                    UpdateLastEnteredWordLayout(this, userWord);
                    BoardPage.TryHideMalformedWordToast();
                }
                else if (takingBackLetter || droppingLetter)
                {
                    if (!preventLastEnteredWordReset)
                    {
                        ResetLastEnteredWordLayout(this);
                    }
                    if (droppingLetter)
                    {
                        TryShowMalformedWordToast();
                    }
                }
            }
        }

        protected override void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent, TrainingContainer trainingContainer, bool shouldSelectLetters)
        {
            // Best-score percentages are shown only in the TalreLia topping mode; classic mode
            // shows 0.
            bool isTalreLiaTopping = ((ToppingContainer)trainingContainer).ToppingMode == ToppingMode.TALRELIA;
            SetScoreViewBestScorePercent(isTalreLiaTopping ? bestScorePercent : 0, isTalreLiaTopping ? secondaryScorePercent : 0);
        }

        /// <summary>
        /// The "validate without word" image is used only when no word is being built and a words
        /// list exists.
        /// </summary>
        protected override string GetSearchingForWordValidateButtonImage()
        {
            return TrainingManager.CurrentWord == null && GetUserWordsListAdapter() != null ? "validate_without_word_button_background" : "validate_button_background";
        }

        /// <summary>
        /// Builds a multi-line breakdown with the same formulas as the round score. Example: no
        /// clue and 30000 ms gives 100 + 200 + 150 = 450. A top found with clues shows no time
        /// bonus, and its total leaves that bonus out.
        /// </summary>
        private static string GetMoveResultText(IWord userWord, IWord topWord, int clueNumbersRevealed, int spentTimeMs)
        {
            string message;
            if (userWord != null && userWord.Points == topWord.Points)
            {
                int topBonus = GetTopBonus(clueNumbersRevealed);
                float timeBonus = GetTimeBonus(spentTimeMs);
                message = $"Top trouvé : //100 pts//";
                message += "\n";
                message += $"Bonus joker ({clueNumbersRevealed.ToString()} utilisé{(clueNumbersRevealed > 1 ? "s" : "")}) : //{topBonus} pts//";
                message += "\n";
                if (clueNumbersRevealed == 0)
                {
                    message += $"Bonus de temps : //{FormatFloatScore(timeBonus)}// " +
                                $"(top trouvé en //{TimeTool.FormatMsToSecondsAndDs(spentTimeMs)}//)";
                }
                else
                {
                    message += $"Pas de bonus de temps (joker{(clueNumbersRevealed > 1 ? "s" : "")} utilisé" +
                                $"{(clueNumbersRevealed > 1 ? "s" : "")})";
                }
                message += "\n";
                message += $"Total : //{FormatFloatScore(100 + (clueNumbersRevealed == 0 ? timeBonus : 0) + topBonus)}//";
            }
            else
            {
                // The unit gets an "s" only when the points are above 1.
                message = $"Le top était à //{topWord.Points.ToString()} pt{(topWord.Points > 1 ? "s" : "")}// ";
                if (userWord != null)
                {
                    message += $"(vous avez trouvé //{userWord.Points.ToString()} pt{(userWord.Points > 1 ? "s" : "")}//)";
                }
                else
                {
                    message += "(vous n'avez proposé aucun mot)";
                }
                message += "\n";
                // A null user word gives 0. For example, 0/48 shows 0 and 24/48 shows 50.
                float percent = ((userWord != null ? userWord.Points * 100f : 0) / topWord.Points);
                message += $"Bonus de mot : //{FormatFloatScore(percent)}// ({(userWord != null ? userWord.Points : 0).ToString()}/{topWord.Points.ToString()}" +
                                $" = {FormatFloatToPercent(percent, 1)})";
                message += "\n";
                message += "Pas de bonus de temps ni de joker";
            }
            return message;
        }

        /// <summary>
        /// Online, the spectated players' current timers are reset before the base finish runs.
        /// </summary>
        protected override void DoBeforeFinish(bool closeApp = false)
        {
            if (IsInOnlineMode)
            {
                TryResetSpecsCurrentPenalty();
            }
            base.DoBeforeFinish(closeApp);
        }

        private void TryResetSpecsCurrentPenalty()
        {
            if (Client.IsSpectatingOrWaitingForNewGame)
            {
                ResetSpecsCurrentPenalty();
            }
        }

        private void ResetSpecsCurrentPenalty()
        {
            // Every spec layout is cast to BattleSpecPlayerLayout, so any other layout type would
            // throw InvalidCastException.
            foreach (IBaseSpecPlayerLayout layout in SpecPlayerLayouts.Values)
            {
                ((BattleSpecPlayerLayout)layout).ResetCurrentTime();
            }
        }

        protected override void UpdateEndGameUi()
        {
            base.UpdateEndGameUi();
            HandleToppingControlButtonsLayoutVisibility(false);
            SwitchBestWordLayoutStyle(this, true);
        }

        /// <summary>
        /// Hides the round controls and word panels, adds the joker bonus if earned and notifies
        /// the server online before the base end-of-game handling.
        /// </summary>
        protected override void GameEndedJustNow(string stackTrace)
        {
            SwitchClueButtonsView(false);
            HandleToppingControlButtonsLayoutVisibility(false);
            HandleGameEndedJustNowWordsLayouts(this);

            int jokersNumberUsed = 0;
            // Clues are summed only while each move found the top. The first move that missed sets
            // the total to -1 and stops the loop, which rules out the bonus.
            foreach (ToppingStoredMoveResult moveResult in StoredMovesHistory)
            {
                if (moveResult.UserWord != null && moveResult.BestWord.Points == moveResult.UserWord.Points)
                {
                    jokersNumberUsed += moveResult.RevealedClues.Count;
                }
                else
                {
                    jokersNumberUsed = -1;
                    break;
                }
            }

            // Example: every top found with 1 clue used in total earns 10 per move.
            if (jokersNumberUsed > -1)
            {
                AddEndGameJokerBonus(jokersNumberUsed);
                UpdateScoreUi();
            }
            if (IsInOnlineMode)
            {
                Client.TrySendGameEnded();
            }
            base.GameEndedJustNow(stackTrace);
        }

        public static void HandleGameEndedJustNowWordsLayouts(IToppingAndClassicLayout toppingAndClassicLayout)
        {
            LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.BestEnteredWordLayout, VisibilityType.GONE);
            LayoutTool.SetLayoutVisibility(toppingAndClassicLayout.LastEnteredWordLayout, VisibilityType.GONE);
        }

        /// <summary>
        /// 0 clues give 20, 1 gives 10, 2 gives 5 and 3 or more give 0, each multiplied by the
        /// number of moves. For example, 0 clues over 12 moves adds 240.
        /// </summary>
        private void AddEndGameJokerBonus(int jokersNumberUsed)
        {
            int jokerBonus = 0;
            switch (jokersNumberUsed)
            {
                case 0:
                    jokerBonus = 20;
                    break;
                case 1:
                    jokerBonus = 10;
                    break;
                case 2:
                    jokerBonus = 5;
                    break;
            }
            AddToppingScore(jokerBonus * Board.MovesNumber);
        }

        public override void SavingDone(bool isRoundEnd)
        {
            base.SavingDone(isRoundEnd);
            // A missing tournament handler counts as not sending results per round.
            bool shouldSendTournamentSessionResults = TournamentDataHandler?.ShouldSendResultsAtEachRound ?? false;
            if (PlatformTool.IsIos)
            {
                Logger.Log($"Saving Done : {TrainingManager.IsGameEnded}/{IsTournamentSession}/{shouldSendTournamentSessionResults}");
            }

            if (IsInOnlineMode)
            {
                Client.SetUiReadyForNextRound();
            }
            // After the game ends nothing advances but the last round's result is sent;
            // tournaments with per-round sending wait for the result to be sent; online play waits
            // for the server.
            if (!TrainingManager.IsGameEnded || IsTournamentSession & shouldSendTournamentSessionResults)
            {
                // Per-round tournament sending happens even after the game has ended. Otherwise
                // only offline play moves to the next step here.
                if (IsTournamentSession & shouldSendTournamentSessionResults)
                {
                    SendTournamentRoundResult();
                }
                else if (!IsInOnlineMode)
                {
                    if (PlatformTool.IsIos)
                    {
                        Logger.Log("GoToNextStep called");
                    }
                    GoToNextStep(-1);
                }
            }
        }

        public override void ClickOnGameEndedLabel()
        {
            // Tournament and online games open the road map, and offline games open the end dialog
            // for their topping mode.
            if (IsTournamentSession || IsInOnlineMode)
            {
                TryShowRoadMapDialog();
            }
            else if (IsTalreLiaTopping)
            {
                ShowEndGameTalreLiaToppingDialog();
            }
            else
            {
                ShowEndGameClassicToppingDialog();
            }
        }

        /// <summary>
        /// The tournament time info appears only while the timer is visible and the normal chrono
        /// is not used.
        /// </summary>
        protected override void SetTimerViewVisible(bool isVisible)
        {
            base.SetTimerViewVisible(isVisible);
            TournamentToppingTimeInfoLayoutVar.IsVisible = isVisible && !ShowNormalChrono;
        }
    }
}

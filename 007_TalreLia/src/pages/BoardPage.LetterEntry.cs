/*
 * Handles how letters get onto and off the board page: typed keys, keyboard shortcuts, board
 * clicks and taps, tiles dragged onto the board, hand sort and shuffle buttons, pause and resume,
 * and picking a word from the words list. Each handler first checks page state such as dialogs,
 * menus, pause, replay, chat entry and online mode. It then passes the change to TrainingManager,
 * which updates Board and sometimes the hand. Afterwards it refreshes the affected squares, the
 * hand, the buttons and the score display. HandLetters is the hand as it is now and
 * BaseHandLetters is the hand the round started from, and several steps depend on changing the
 * hand before asking the manager about it.
 */
using System.Collections;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.pagesimpl;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Microsoft.Maui.Controls;
using Layout = Microsoft.Maui.Controls.Layout;

namespace TalreLia.pages;

public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
  /// <summary>
  /// Has two paths. When simplified entry is off and the current square already holds a letter, the
  /// typed key must match that letter: a match advances through AddLetter without using a hand
  /// tile, a mismatch shows a toast, and the method returns in both cases. Otherwise a hand tile or
  /// joker is placed on the current square.
  /// </summary>
  private void TryAddKeyPressedLetter(char enteredLetter, bool isShiftKeyPressed)
  {
    // Stays true unless the occupied-square branch ran. That branch already handled the key, so
    // the early return below skips the hand path.
    var messageAlreadyShown = true;

    if (!IsSimplifiedEntryEnabled && TrainingManager.CurrentSquare is { IsValid: true })
    {
      var boardLetter = Board.GetBoardLetter(TrainingManager.CurrentSquare!);

      if (!boardLetter.IsEmpty)
      {
        messageAlreadyShown = false;

        if (enteredLetter.Equals(boardLetter.Letter))
        {
          // Index -1 and actuallyAddLetter false tell AddLetter that no hand tile is removed,
          // because the letter already lies on the board.
          AddLetter(-1, enteredLetter, false, false);
        }
        else
        {
          ShowToast("Mauvaise lettre entrée", PlatformTool.IsDesktop, true);
        }
      }
    }

    if (!messageAlreadyShown)
    {
      return;
    }

    // All hand positions holding the typed letter. The list is empty when the hand has none.
    var enteredLetterTiles = HandLetters.IndicesOf(enteredLetter);

    if (TrainingManager.CurrentSquare is { IsValid: true })
    {
      if (enteredLetterTiles.Count > 0 || HandLetters.ContainsJoker())
      {
        // The joker is used when no matching tile exists, or when Shift is held and a joker is
        // present. For a hand of A, B and a joker: typing C uses the joker, typing A uses the A
        // tile, and Shift+A uses the joker.
        var actuallyUseJoker = enteredLetterTiles.Count == 0 || (HandLetters.ContainsJoker() && isShiftKeyPressed);
        // The joker tile is found as the first space character in the hand. The first branch is
        // only reached when ContainsJoker returned true.
        var handLettersTileIndex = actuallyUseJoker ? HandLetters.IndicesOf(' ')[0] : enteredLetterTiles[0];
        AddLetter(handLettersTileIndex, enteredLetter, actuallyUseJoker);
      }
      else
      {
        ShowToast($"La main ne contient pas de {enteredLetter} ou de joker", !ScreenTool.IsTinyScreen());
      }
    }
    else
    {
      ShowToast("Impossible d'ajouter la lettre à la suite", !ScreenTool.IsTinyScreen());
    }
  }

  /// <summary>
  /// The hand tile is removed before the manager is called, so AreStillLettersInHand already sees
  /// the smaller hand. The current square is redrawn. If the manager moved the current square, the
  /// new one is redrawn as well.
  /// </summary>
  protected virtual void AddLetter(int handLettersTileIndex, char letter, bool isJoker, bool actuallyAddLetter = true)
  {
    if (actuallyAddLetter && handLettersTileIndex != -1)
    {
      HandLetters.RemoveAt(handLettersTileIndex);
    }

    // The square as it was before the add is recorded first, because the manager may move
    // CurrentSquare. The check at the end shows that it can.
    ISet<Square> squaresToUpdate = new HashSet<Square>();
    squaresToUpdate.Add(new Square(TrainingManager.CurrentSquare!));

    // Compares the starting hand with the current hand after any removal above. The result tells
    // the manager whether a tile is still left to place.
    var stillLettersInHand =
      TrainingManager.AreStillLettersInHand(BaseHandLetters, HandLetters);

    TrainingManager.AddLetter(this, Board, handLettersTileIndex, stillLettersInHand, letter, isJoker,
      StoredGameSettings, StoredOdsNum, actuallyAddLetter, board.TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, ShouldOptimizeFirstRoundScore);

    if (TrainingManager.DoesCurrentSquareNeedToBeUpdated(this, Board, stillLettersInHand))
    {
      squaresToUpdate.Add(new Square(TrainingManager.CurrentSquare!));
    }

    UiUpdateAfterLetterAdd(squaresToUpdate, false);

    // The contiguous-letters hint is only offered on mobile, where dragging across letters is the
    // alternative to adding letters one by one.
    if (PlatformTool.IsMobile)
    {
      TryShowInsertContiguousLettersDialogHint();
    }
  }

  /// <summary>
  /// Erases the board score when there is no word, or when no round is running and the game is not
  /// between rounds. Otherwise it draws the points at the word's last square, oriented by its
  /// direction.
  /// </summary>
  protected void UpdateWordBoardScore()
  {
    var currentWord = TrainingManager.CurrentWord;

    if (currentWord is null || (!TrainingManager.IsRoundRunning && !TrainingManager.IsBetweenTwoRounds))
    {
      WordScoreTopView.EraseScore();
      return;
    }

    WordScoreTopView.DrawScore(currentWord.LastSquare.LineIndex, currentWord.LastSquare.ColIndex, currentWord.Direction, currentWord.Points);
  }

  /// <summary>
  /// Same drawing as UpdateWordBoardScore, but for a word passed in by the caller instead of the
  /// manager's current word. Null erases the score.
  /// </summary>
  private void UpdateSpecWordBoardScore(IWord? specWord)
  {
    if (specWord is null)
    {
      WordScoreTopView.EraseScore();
      return;
    }

    WordScoreTopView.DrawScore(specWord.LastSquare.LineIndex, specWord.LastSquare.ColIndex, specWord.Direction, specWord.Points);
  }

  /// <summary>
  /// The flag is reset before the dialog opens, so a later letter add does not trigger it again
  /// until more contiguous letters are inserted.
  /// </summary>
  private void TryShowInsertContiguousLettersDialogHint()
  {
    if (CanExplanationDialogBeShowed(ExplanationDialogType.INSERT_CONTIGUOUS_LETTERS_DIALOG)
        && TrainingManager.HaveContiguousLettersBeenInserted)
    {
      TrainingManager.ResetContiguousLetters();

      var insertContiguousLettersDialog = SimpleAskDialog.NewInstanceDontShowAgain(this,
        "Vous pouvez //insérer plusieurs lettres contiguës d'un seul coup// au lieu de les ajouter une par une."
        + "\n\nPour cela, appuyez sur la première lettre, puis //déplacez votre doigt vers la droite tout en restant appuyé// jusqu'à la dernière lettre du mot.",
        ExplanationDialogType.INSERT_CONTIGUOUS_LETTERS_DIALOG, "insert_contiguous_letters_explanation_dialog");
      insertContiguousLettersDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK");
      ShowDialog(insertContiguousLettersDialog);
    }
  }

  /// <summary>
  /// Drag and drop onto the board is allowed only on desktop.
  /// </summary>
  public static bool CanDropLetterOnBoard()
  {
    return PlatformTool.IsDesktop;
  }

  /// <summary>
  /// Passing false dismisses the insert-word bubble without marking it validated. The manager
  /// returns the squares to redraw, and droppingLetter true is passed on to the score update.
  /// </summary>
  public virtual void DropLetterOnBoard(char letterToDrop, bool joker, Square boardSquare)
  {
    TryDismissInsertWordBubble(false);

    var squaresToUpdate = TrainingManager.DropLetter(this, Board, boardSquare, letterToDrop, joker, StoredGameSettings, StoredOdsNum, ShouldOptimizeFirstRoundScore);
    UiUpdateAfterLetterAdd(squaresToUpdate, true);
  }

  /// <summary>
  /// Takes the tile out of the hand and redraws the hand. The board is not touched here.
  /// </summary>
  public void PickLetterFromHand(int handTileIndex)
  {
    HandLetters.RemoveAt(handTileIndex);
    UpdateHandUi();
  }

  /// <summary>
  /// Shows the help while the stored counter is 3 or less. The counter defaults to 0, so the help
  /// appears when nothing has been stored yet.
  /// </summary>
  public void DisplayTileDroppedOnBoardDialog()
  {
    if (PreferencesHelper.GetIntFromPrefs(
          "GAME_WITH_CONSEQUENT_SCORE_NUMBER_KEY", 0) <= 3)
    {
      ShowDialog(InsertWordHelpDialog.NewInstance());
    }
  }

  /// <summary>
  /// The word typed so far is passed to the dialog only when it has two or more letters. A missing
  /// word or a single letter passes null.
  /// </summary>
  public void ChooseJokerLetterFromDrag(Square boardSquare)
  {
    var enteredWord = TrainingManager.CurrentWord?.Word;
    ShowDialog(ChooseJokerLetterDialog.NewInstance(this, boardSquare,
      enteredWord is null || enteredWord.Length == 1 ? null : enteredWord));
  }

  /// <summary>
  /// Refreshes the page in a set order: message, buttons, score, board, then hand. A bubble follows
  /// only when a word exists and either no bubble is showing or the ALERTS bubble is the one shown.
  /// </summary>
  protected virtual void UiUpdateAfterLetterAdd(IEnumerable<Square> squaresToUpdate, bool droppingLetter)
  {
    TryShow8LettersInvalidMessage();
    UpdateHandLettersControlButtons();
    UpdateValidateButtonState();
    UpdateCurrentWordScoreUi(false, droppingLetter);
    UpdateBoardUi(squaresToUpdate);
    UpdateHandUi();

		if (TrainingManager.CurrentWord is not null &&
				(!IsShowingSomeBubble || IsShowingBubble(BubbleStep.ALERTS)))
		{
			TryDisplayBubbleAfterLetterAdd();
		}
  }

  /// <summary>
  /// Returns false without acting when a dialog, pause, disabled button or chat entry blocks the
  /// action. KeyPressed uses the result as its handled flag.
  /// </summary>
  public bool TryClickOnSortLettersButton()
  {
    if (IsDialogDisplayed || IsGameInPause || !SortLettersButton.IsButtonEnabled || IsEnteringTchatMessage)
    {
      return false;
    }

    ClickOnSortLettersButton();
    return true;
  }

  /// <summary>
  /// Lets the base page handle the key first, and only keys it ignored reach the switch. F6, F7, F9
  /// and Ctrl+N open or close dialogs but still return false. Left and Right in replay change
  /// rounds and also return false. Otherwise the arrows move the selected start square.
  /// </summary>
  public override bool KeyPressed(KeyPressedType key, bool isShiftKeyPressed, bool isCtrlKeyPressed)
  {
    var keyProcessed = base.KeyPressed(key, isShiftKeyPressed, isCtrlKeyPressed);

    if (!keyProcessed)
    {
      switch (key)
      {
        case KeyPressedType.CTRL_A:
          // Ctrl+A sorts the hand unless a menu is open.
          keyProcessed = !IsSomeMenuDisplayed && TryClickOnSortLettersButton();
          break;
        case KeyPressedType.CTRL_E:
          if (IsDialogDisplayed || IsGameInPause || IsSomeMenuDisplayed || !ShuffleLettersButton.IsButtonEnabled || IsEnteringTchatMessage)
          {
            break;
          }

          ClickOnShuffleLettersButton();
          keyProcessed = true;
          break;
        // Backspace only acts while a word is being entered with both a current square and a
        // current word.
        case KeyPressedType.BACKSPACE:
          if (IsGameInPause || IsSomeMenuDisplayed || !TrainingManager.IsEnteringWord
              || TrainingManager.CurrentSquare is null || TrainingManager.CurrentWord is null || IsEnteringTchatMessage)
          {
            break;
          }

          // Ctrl+Backspace takes back all letters from the start square. Backspace alone removes
          // only the last letter.
          if (isCtrlKeyPressed)
          {
            ClickOnTakeBackAllLettersButton(TrainingManager.StartSquare, board.TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
          }
          else
          {
            TakeBackLetter();
          }

          keyProcessed = true;
          break;
        case KeyPressedType.SPACE:
          if (IsGameInPause || IsSomeMenuDisplayed || IsEnteringTchatMessage)
          {
            break;
          }

          SpaceKeyPressed();
          keyProcessed = true;
          break;
        case KeyPressedType.F6:
          if (IsDialogDisplayed)
          {
            break;
          }

          ShowReliquateDialog();
          break;
		    case KeyPressedType.F7:
			    // The word-check dialog is blocked in tournament sessions and in online mode.
			    if (IsDialogDisplayed || IsTournamentSession || IsInOnlineMode)
			    { 
            break;
          }

			    ShowCheckWordDialog();
			    break;
		    case KeyPressedType.F9:
          // F9 toggles the road map. When any dialog is displayed, it tries to hide the road map
          // instead of opening it.
          if (IsDialogDisplayed)
          {
            TryHideRoadMapDialog();
            break;
          }

			    TryShowRoadMapDialog();
			    break;
        case KeyPressedType.CTRL_N:
          if (IsTournamentSession || IsInOnlineMode || IsDialogDisplayed || SecurityTool.IsUnsubscribedPlayer)
          {
            break;
          }

          StartNewGame(true, null, StartNewGameActionType.SHOW_START_DIALOG);
          break;
        case KeyPressedType.LEFT_ARROW:
          if (!IsDialogDisplayed && !IsSomeMenuDisplayed && IsInReplay && !IsEnteringTchatMessage)
          {
            TryGoToPreviousReplayRound();
            break;
          }

          // Outside replay, Left and Right fall through to moving the selected start square.
          keyProcessed = TryMoveSelectedStartSquare(key);
          break;
        case KeyPressedType.RIGHT_ARROW:
          if (!IsDialogDisplayed && !IsSomeMenuDisplayed && IsInReplay && !IsEnteringTchatMessage)
          {
            TryGoToNextReplayRound();
            break;
          }

          keyProcessed = TryMoveSelectedStartSquare(key);
          break;
        case KeyPressedType.UP_ARROW:
        case KeyPressedType.DOWN_ARROW:
          keyProcessed = TryMoveSelectedStartSquare(key);
          break;
      }
    }

    return keyProcessed;
  }

  /// <summary>
  /// Returns false when input is blocked, so the key stays unhandled. With no start square yet, it
  /// selects the centre square (7, 7) horizontally. Otherwise it moves one step in the arrow's
  /// direction, keeping the current word direction.
  /// </summary>
  private bool TryMoveSelectedStartSquare(KeyPressedType key)
  {
    if (IsDialogDisplayed || IsGameInPause || IsSomeMenuDisplayed || IsInReplay
        || IsEnteringTchatMessage || !CanManuallyAddWord)
    {
      return false;
    }

    var startSquareMove = TrainingManager.StartSquare;
    // The direction of the existing start square is kept. HORIZONTAL is only the fallback used
    // when there is no start square.
    var startDirection = startSquareMove?.Direction ?? DirectionHelper.Direction.HORIZONTAL;

    if (startSquareMove is null)
    {
      BoardCaseClicked(new SquareMove(7, 7, startDirection), BoardTileFingerAction.VALID, false);
      return true;
    }

    var lineIndexToAdd = 0;
    var colIndexToAdd = 0;

    switch (key)
    {
      case KeyPressedType.LEFT_ARROW:
        colIndexToAdd = -1;
        break;
      case KeyPressedType.RIGHT_ARROW:
        colIndexToAdd = 1;
        break;
      case KeyPressedType.UP_ARROW:
        lineIndexToAdd = -1;
        break;
      case KeyPressedType.DOWN_ARROW:
        lineIndexToAdd = 1;
        break;
    }

    var lineIndex = startSquareMove.LineIndex + lineIndexToAdd;
    var colIndex = startSquareMove.ColIndex + colIndexToAdd;
    var nextSquareMove = new SquareMove(lineIndex, colIndex, startDirection);

    // In simplified entry, squares holding fixed letters (present and not user-added) are skipped.
    // For example, from (7, 3) pressing Right with fixed letters on (7, 4) and (7, 5) lands on (7,
    // 6).
    while (nextSquareMove.IsValid && IsSimplifiedEntryEnabled
                                  && (!Board.GetBoardLetter(nextSquareMove).IsEmpty && !Board.GetBoardLetter(nextSquareMove).IsUserAdded))
    {
      nextSquareMove.LineIndex += lineIndexToAdd;
      nextSquareMove.ColIndex += colIndexToAdd;
    }

    // A move off the board still counts as handled, but the selection stays where it was.
    if (!nextSquareMove.IsValid)
    {
      return true;
    }

    BoardCaseClicked(nextSquareMove, BoardTileFingerAction.VALID, false);

    return true;
  }

	public virtual void TryShowRoadMapDialog(string? playerId = null)
	{
		ShowDialog(CreateRoadMapDialogInstance(playerId));
	}

	/// <summary>
	/// Closes the road map dialog only when one is currently shown.
	/// </summary>
	protected virtual void TryHideRoadMapDialog()
	{
		CurrentRoadMapDialog?.Dismiss(null);
	}

  private void ShowReliquateDialog()
  {
    ShowDialog(ReliquateDialog.NewInstance());
  }

  /// <summary>
  /// Writes the chosen joker letter onto the board square. The manager then recomputes the word
  /// from the dropped letters, so the score shown matches the new letter. Only that square is
  /// redrawn.
  /// </summary>
  public void UpdateBoardJokerLetter(Square boardSquare, char letter)
  {
    Board.GetBoardLetter(boardSquare).Letter = letter;
    TrainingManager.UpdateFromCurrentDroppedLetters(this, Board, StoredGameSettings, StoredOdsNum, ShouldOptimizeFirstRoundScore);
    UpdateCurrentWordScoreUi();
    UpdateBoardUi(boardSquare);
  }

  /// <summary>
  /// Space clicks the orthogonal square of the start square, which switches the entry direction at
  /// the same start position.
  /// </summary>
  private void SpaceKeyPressed()
  {
    if (TrainingManager.IsEnteringWord && TrainingManager.StartSquare is not null)
    {
      BoardCaseClicked(TrainingManager.StartSquare.OrthogonalSquare, BoardTileFingerAction.VALID, false);
    }
  }

  /// <summary>
  /// VALID starts a new word at the first usable square from the clicked one, after the online
  /// checks. DIDNT_MOVE on desktop becomes a tap. On mobile it cancels the word being entered, or
  /// shows a swipe hint when there is none. Any other action only redraws the current square and
  /// the buttons.
  /// </summary>
  public void BoardCaseClicked(SquareMove clickedSquare, BoardTileFingerAction boardTileFingerAction, bool fromClick)
  {
    if (boardTileFingerAction == BoardTileFingerAction.VALID)
    {
      if (TryEnterOnlineModeWord())
      {
        var insertionSquare = GetWordInsertionTile(clickedSquare);

        if (insertionSquare is null)
        {
          ShowToast("Vous ne pouvez pas insérer un mot ici", PlatformTool.IsDesktop, true);
        }
        else
        {
          TryReplaceBestWordsListWithUserWordsList();
          TryResetLastEnteredWordLayout();
          StartTileSelected(fromClick);
          // Clears the letters of any previous word before the new one begins. The returned
          // squares are redrawn below with the hand and buttons.
          var letterConsumedSquares = TakeBackAllLetters(insertionSquare, board.TrainingManager.UpdateWordType.SPEC_SEND_UPDATE);
          UpdateCurrentWordScoreUi();
          TryResetBestWordsSelectedIndex();
          UpdateHandUi();
          UpdateBoardUi(letterConsumedSquares);
          UpdateHandLettersControlButtons();
          UpdateValidateButtonState();
        }
      }
    }
    else if (boardTileFingerAction == BoardTileFingerAction.DIDNT_MOVE)
    {
      if (PlatformTool.IsDesktop)
      {
        if (TryEnterOnlineModeWord())
        {
          BoardCaseTapped(clickedSquare, fromClick);
        }
      }
      else if (!TryCancelCurrentWordInsertion())
      {
        ShowToast("Déplacez votre doigt vers la droite ou vers le bas pour rentrer un mot", false);
      }
    }
    else
    {
      if (TrainingManager.CurrentSquare is { IsValid: true })
      {
        UpdateBoardUi(TrainingManager.CurrentSquare!);
      }

      UpdateHandLettersControlButtons();
    }
  }

  /// <summary>
  /// Clears the selection while a round is running, and also between rounds in duplicate tournament
  /// mode when the user words list is the one shown.
  /// </summary>
  private void TryResetBestWordsSelectedIndex()
  {
    if (TrainingManager.IsRoundRunning || (IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds && GetAdapter() is UserWordsListSource))
    {
      UpdateBestWordsSelectedIndex(-1);
      BestWordsListView.SelectedItem = null;
    }
  }

  /// <summary>
  /// Always true outside online mode. Online, a non-null CanEnterWord text is the reason entry is
  /// refused. Spectators and players waiting for a new game get a fallback reason. Any reason is
  /// shown as a toast and makes the method return false.
  /// </summary>
  public virtual bool TryEnterOnlineModeWord()
  {
    if (IsInOnlineMode)
    {
      var canEnterWordText = Client.CanEnterWord;

      if (canEnterWordText is null && Client.IsSpectatingOrWaitingForNewGame)
      {
        canEnterWordText = "Vous ne pouvez pas entrer de mot en tant que spectateur";
      }

      if (canEnterWordText is not null)
      {
        ShowToast(canEnterWordText, false);
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Cancels only when a current square exists or letters are being dropped. The return value tells
  /// the caller whether something was cancelled.
  /// </summary>
  protected bool TryCancelCurrentWordInsertion()
  {
    var searchingWord = false;

    if ((TrainingManager.CurrentSquare is not null || TrainingManager.IsDroppingLetters))
    {
      CancelCurrentWordInsertion();
      searchingWord = true;
    }

    return searchingWord;
  }

  /// <summary>
  /// The take-back-all bubble is marked validated when it is showing, because cancelling the word
  /// counts as doing that step.
  /// </summary>
  protected virtual void CancelCurrentWordInsertion()
  {
    if (IsShowingBubble(BubbleStep.TAKE_BACK_ALL_LETTERS))
    {
      BubbleHasBeenValidated(BubbleStep.TAKE_BACK_ALL_LETTERS);
    }

    RemoveCurrentWordFromBoardAndList();
  }

  /// <summary>
  /// Takes back all letters with no start square and then refreshes the score and validate button.
  /// preventLastEnteredWordReset is passed through unchanged.
  /// </summary>
  protected void RemoveCurrentWordFromBoardAndList(bool preventLastEnteredWordReset = false)
  {
    ClickOnTakeBackAllLettersButton(null, board.TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, preventLastEnteredWordReset);
    UpdateCurrentWordScoreUi();
    UpdateValidateButtonState();
  }

  /// <summary>
  /// Tapping the square that is already the current insertion square switches to its orthogonal
  /// square, which flips the word direction. The tap is then handled as a VALID click on that
  /// square.
  /// </summary>
  private void BoardCaseTapped(SquareMove clickedSquare, bool fromClick = false)
  {
    var startSquare = GetWordInsertionTile(clickedSquare);

    if (startSquare is null)
    {
      ShowToast("Vous ne pouvez pas insérer un mot ici", PlatformTool.IsDesktop, true);
    }
    else if (startSquare.Equals(TrainingManager.CurrentSquare))
    {
      clickedSquare = clickedSquare.OrthogonalSquare;
    }

    BoardCaseClicked(clickedSquare, BoardTileFingerAction.VALID, fromClick);
  }

  protected virtual void StartTileSelected(bool fromClick)
  {
    TryDismissInsertWordBubble(fromClick);
  }

  /// <summary>
  /// true also marks the INSERT_WORD bubble as validated. false only dismisses it, as done when a
  /// letter is dragged onto the board.
  /// </summary>
  private void TryDismissInsertWordBubble(bool validateBubble)
  {
    if (IsShowingBubble(BubbleStep.INSERT_WORD))
    {
      TryDismissBubble();
      if (validateBubble)
      {
        BubbleHasBeenValidated(BubbleStep.INSERT_WORD);
      }
    }
  }

  /// <summary>
  /// The step is marked validated even when its bubble is not showing, so the bubble is not offered
  /// later.
  /// </summary>
  protected void TryDismissValidateWordBubble()
  {
    if (IsShowingBubble(BubbleStep.VALIDATE_WORD))
    {
      TryDismissBubble();
    }

    BubbleHasBeenValidated(BubbleStep.VALIDATE_WORD);
  }

  /// <summary>
  /// As with the validate-word bubble, the step is recorded as validated whether or not its bubble
  /// was showing.
  /// </summary>
  protected void TryDismissGoToNextRoundBubble()
  {
    if (IsShowingBubble(BubbleStep.GO_TO_NEXT_ROUND))
    {
      TryDismissBubble();
    }

    BubbleHasBeenValidated(BubbleStep.GO_TO_NEXT_ROUND);
  }

  protected virtual void TryResetLastEnteredWordLayout()
  {
  }

  /// <summary>
  /// Works on a copy so the caller's square is left unchanged. In simplified entry it walks forward
  /// over fixed letters. With simplified entry off, the loop never advances and the square is
  /// returned as it is. Running off the board returns null.
  /// </summary>
  private SquareMove? GetWordInsertionTile(SquareMove square)
  {
    var newSquare = new SquareMove(square);

    while (newSquare.IsValid && (!Board.GetBoardLetter(newSquare).IsEmpty && (IsSimplifiedEntryEnabled && !Board.GetBoardLetter(newSquare).IsUserAdded)))
    {
      newSquare.GoNext();
    }

    if (!newSquare.IsValid)
    {
      return null;
    }

    return newSquare;
  }

  /// <summary>
  /// A temporary word always sits at index 0. Clicking another row removes it first and shifts the
  /// index down: with the temporary word and three entries, clicking row 2 selects row 1 of the new
  /// list. Then the selected word replaces the current one on the board, and its letters leave the
  /// hand.
  /// </summary>
  protected void OnItemClickSearchingWord(int itemClickedIndex, bool fromUser)
  {
    var adapter = UserWordsListSource;

    if (adapter is not null)
    {
      if (adapter.HasTemporaryWord && itemClickedIndex != 0)
	    {
	    	adapter = RemoveWordAt(0, false);
	    	--itemClickedIndex;
	    }

	    // Does nothing when the row is already selected or the index is out of range after the
	    // shift.
	    if (adapter.SelectedItemIndex != itemClickedIndex && itemClickedIndex < adapter.Count)
	    {
        // NONE clears the old word without sending the update that InitFromWord sends just after.
        var letterConsumedSquares = TakeBackAllLetters(null, board.TrainingManager.UpdateWordType.NONE);
		    var newWord = adapter.GetNewWordAt(itemClickedIndex);
		    AssertTool.AssertNotNull(newWord);
		    var letters = TrainingManager.InitFromWord(this, Board, -1, newWord, HandLetters
			    , StoredGameSettings, StoredOdsNum, board.TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, ShouldOptimizeFirstRoundScore);
        TryShow8LettersInvalidMessage();
        // The squares that were cleared and the squares the new word filled are redrawn together.
        letterConsumedSquares = letterConsumedSquares.Concat(TrainingManager.UpdatedSquares);

        // Removes the letters returned by InitFromWord from the hand, so the hand matches the word
        // now on the board.
        HandLetters.RemoveLetters(letters);

        UpdateBoardUi(letterConsumedSquares);
        UpdateHandUi();
        UpdateBestWordsSelectedIndex(itemClickedIndex);
        UpdateWordBoardScore();
        UpdateHandLettersControlButtons();
        UpdateValidateButtonState();
        ItemChangedSearchingWord(fromUser);
	    }
    }
  }

  /// <summary>
  /// Shows the too-many-letters message when the current word has more letters than the game
  /// settings allow.
  /// </summary>
  private void TryShow8LettersInvalidMessage()
  {
    if (TrainingManager.CurrentWord is not null && board.TrainingManager.IsLettersNumberInvalid(StoredGameSettings.MaxPlayedLettersNumber, TrainingManager.CurrentWord))
    {
      ShowTooManyLettersInsertedMessage(StoredGameSettings);
    }
  }

  protected virtual void ShowTooManyLettersInsertedMessage(GameSettings gameSettings)
  {
	  DisplayOkDialog($"Les mots de plus de {gameSettings.MaxPlayedLettersNumber} lettres ne sont pas valides en partie {gameSettings.GetDisplayName(false, false)}.", "more_than_x_letters_words_not_valid_dialog");
  }

  /// <summary>
  /// All three hand buttons start disabled.
  /// </summary>
  private void InitHandLetterButtonState()
  {
    EnableTakeBackLastLetterButton(false);
    EnableSortLettersButton(false);
    EnableShuffleLettersButton(false);
  }

  /// <summary>
  /// In replay, the value comes from the replay. While a round runs, it is the starting hand of the
  /// round. Otherwise it is the last hand known to the board implementation, and it is null when
  /// that is missing.
  /// </summary>
  public string? TirageToCheck
  {
    get
    {
      if (IsInReplay)
      {
        return GetReplayTirageToCheck();
      }
      
      var tirage = TrainingManager.IsRoundRunning ? BaseHandLetters : TrainingImplLastHandLetters;
      return tirage?.HandLettersStringQuestionMark;
    }
  }

  private HandLetters? TrainingImplLastHandLetters =>
    BoardImpl.GetLastHandLetters;

  /// <summary>
  /// Casts the page's implementation to IBoard. The cast throws InvalidCastException if the
  /// implementation is not an IBoard.
  /// </summary>
  private IBoard BoardImpl => (IBoard)GetImpl;

  /// <summary>
  /// Storing true under this dialog's key records that the tirage explanation has been dealt with.
  /// </summary>
  protected virtual void ClickAlternativeOnCheckWordButton()
  {
    PreferencesHelper.StoreBooleanInPrefs(ExplanationDialogHelper.GetKey(ExplanationDialogType.INSERT_TIRAGE_IN_CHECK_WORD_DIALOG), true);
  }

	public void ClickOnReliquateBagButton()
	{
		ShowReliquateDialog();
	}

  /// <summary>
  /// Sorting only happens during a round. The manager's base hand is then resynced so it keeps the
  /// new order.
  /// </summary>
  public void ClickOnSortLettersButton()
  {
    if (TrainingManager.IsRoundRunning)
    {
      HandLetters.SortAlphabetically();
      TryUpdateTrainingManagerHandLetters();
      UpdateHandUi();
    }
  }

  /// <summary>
  /// Shuffling follows the same rule as sorting: only during a round, then the manager's base hand
  /// is resynced.
  /// </summary>
  public void ClickOnShuffleLettersButton()
  {
    if (TrainingManager.IsRoundRunning)
    {
      HandLetters.Shuffle();
      TryUpdateTrainingManagerHandLetters();
      UpdateHandUi();
    }
  }

  /// <summary>
  /// The base hand is left as it is while letters are being dropped.
  /// </summary>
  private void TryUpdateTrainingManagerHandLetters()
  {
    if (!TrainingManager.IsDroppingLetters)
    {
      TrainingManager.UpdateBaseHandLetters(HandLetters);
    }
  }

  protected void DisplaySpecifyJokerToast()
  {
    ShowToast("Cliquez sur le(s) joker(s) pour spécifier leur lettre", PlatformTool.IsDesktop, true);
  }

	/// <summary>
	/// onlyTime true resumes the clock without touching the interface. The start times are moved
	/// forward by the length of the pause, so it is not counted.
	/// </summary>
	protected virtual void ResumeGame(bool onlyTime)
  {
    IsGameInPause = false;

    if (!onlyTime)
    {
      BoardPauseLayout.IsVisible = false;
		  // Reduces to: outside duplicate tournament mode, when round skipping is allowed, or when
		  // a word is being entered.
		  var enableMainActionButton = !IsDuplicateTournamentMode || (TrainingManager.State == State.WORD_VALIDATED && IsBetweenRoundsTimerRunning
        && IsDuplicateModeRoundSkipAuthorized) || IsDuplicateModeRoundSkipAuthorized || TrainingManager.CurrentWord is not null;
      EnableMainActionButton(enableMainActionButton);
      UpdateHandLettersControlButtons();
      CloseMenuLayout();
      UpdateHandUi();
    }

    // For a pause from 10 000 ms to 13 000 ms, both RoundStartTimeMs and OnlineGameStartTime
    // advance by 3 000.
    var currentTime = TimeUtils.CurrentTickTimeMillis();
    RoundStartTimeMs += currentTime - RoundStartPauseTimeMs;
    OnlineGameStartTime += currentTime - RoundStartPauseTimeMs;
  }

  /// <summary>
  /// Records when the pause began, which ResumeGame needs to shift the timers. onlyTime true skips
  /// hiding the buttons and showing the pause layout.
  /// </summary>
  protected virtual void PauseGame(bool onlyTime)
  {
    IsGameInPause = true;
    RoundStartPauseTimeMs = TimeUtils.CurrentTickTimeMillis();

    if (!onlyTime)
    {
      BoardPauseLayout.IsVisible = true;
      EnableMainActionButton(false);
      EnableSortLettersButton(false);
      EnableShuffleLettersButton(false);
      EnableTakeBackLastLetterButton(false);
      UpdateHandUi();
    }
  }

  /// <summary>
  /// Returns false with a toast when the game is paused, when the current word still has an unset
  /// joker, or when letters were dropped without forming a word.
  /// </summary>
  public virtual bool ClickOnUserWordsListRightButton()
  {
	  if (IsGameInPause)
    {
      ShowToast("La partie est en pause", false);
      return false;
    }

    if (TrainingManager.CurrentWord is not null)
    {
      if (TrainingManager.IsSomeJokerTileNotSet(Board))
      {
        DisplaySpecifyJokerToast();
        return false;
      }
    }
    else if (TrainingManager.IsDroppingLetters)
    {
      TryShowMalformedWordToast();
      return false;
    }

    return true;
  }

  /// <summary>
  /// Returns true only in IDLE online mode, after the start dialog is shown. The other known states
  /// dismiss their bubble and return false. Any unknown state triggers an assertion.
  /// </summary>
  protected virtual bool ClickOnMainButton(bool fromEnterKey, bool isCtrlKeyPressed = false)
  {
    var boardActionConsumed = false;
	RemoveFocus();

    switch (TrainingManager.State)
    {
      case State.IDLE:
        if (IsInOnlineMode)
        {
          AssertTool.AssertIsTrue(!Client.IsGameInProgress);
          ShowOnlineModeStartDialog();
          boardActionConsumed = true;
        }
        break;
      case State.SEARCHING_FOR_WORD:
        TryDismissValidateWordBubble();
        break;
      case State.WORD_VALIDATED:
        TryDismissGoToNextRoundBubble();
        break;
      case State.TOURNAMENT_BETWEEN_ROUNDS:
        break;
      case State.GAME_ENDED:
        break;
      default:
        AssertTool.ShouldNotBeCalled();
        break;
    }

    return boardActionConsumed;
  }

  /// <summary>
  /// The plural ending is added when there is more than one word, and the last word is joined with
  /// " et ". For example, AB, CD and EF give "Mots invalides : AB, CD et EF". bold wraps each word
  /// in double slashes.
  /// </summary>
  protected static string GetInvalidWordsText(IReadOnlyList<string> invalidWords, bool bold = false)
  {
    var onlyOneWord = invalidWords.Count > 1;
    var invalidWordsText = $"Mot{(onlyOneWord ? "s" : "")} invalide{(onlyOneWord ? "s" : "")} : ";

    for (var i = 0; i < invalidWords.Count; i++)
    {
      if (i != 0)
      {
        if (i == invalidWords.Count - 1)
        {
          invalidWordsText += " et ";
        }
        else
        {
          invalidWordsText += ", ";
        }
      }

      invalidWordsText += (bold ? "//" : "") + $"{invalidWords[i]}" + (bold ? "//" : "");
    }

    return invalidWordsText;
  }

  /// <summary>
  /// With no square, the last letter is taken back from the word. With a square, the dropped letter
  /// there is removed and returned to the hand only when updateHand is true. The BACKSPACE bubble
  /// is validated afterwards when it is showing.
  /// </summary>
  public void TakeBackLetter(Square? boardSquareToTakeBack = null, bool updateHand = true)
  {
    var removingAll = boardSquareToTakeBack is null;
    TryResetBestWordsSelectedIndex();

    var letterConsumedSquares = removingAll
      ? TrainingManager.TakeBackLastLetter(this, Board, BaseHandLetters, HandLetters, StoredGameSettings, StoredOdsNum, ShouldOptimizeFirstRoundScore)
      : TrainingManager.RemoveDroppedLetter(this, Board, updateHand ? HandLetters : null, boardSquareToTakeBack!, StoredGameSettings, StoredOdsNum, ShouldOptimizeFirstRoundScore);

    // The save-word bubble is dismissed when no word remains.
    if (TrainingManager.CurrentWord is null && IsShowingBubble(BubbleStep.SAVE_WORD))
    {
      TryDismissBubble();
    }

    UpdateValidateButtonState();
    UpdateHandUi();
    UpdateBoardUi(letterConsumedSquares);
    UpdateHandLettersControlButtons();
    // droppingLetter is true when a specific dropped square was removed.
    UpdateCurrentWordScoreUi(true, !removingAll);

    if (IsShowingBubble(BubbleStep.BACKSPACE))
    {
      BubbleHasBeenValidated(BubbleStep.BACKSPACE);
      TryDismissBubble();

      // After a plain last-letter take-back, the take-back-all bubble is offered as the next step.
      if (removingAll)
      {
        TryDisplayTakeBackAllLettersBubble(false);
      }
    }
  }

  /// <summary>
  /// Refreshes the words list entry for the manager's current word and then the score drawn on the
  /// board.
  /// </summary>
  protected void UpdateCurrentWordScoreUi(bool takingBackLetter = false, bool droppingLetter = false, bool preventLastEnteredWordReset = false)
  {
    var userWord = TrainingManager.CurrentWord;
    UpdateCurrentWordScoreUi(userWord, takingBackLetter, droppingLetter, preventLastEnteredWordReset);
    UpdateWordBoardScore();
  }

  /// <summary>
  /// The word being entered is kept as a temporary entry at index 0. It is updated in place when
  /// present. Otherwise it is inserted into the solutions at 0 and the list source is rebuilt. When
  /// there is no word, the temporary entry is removed. Nothing happens without a user words list.
  /// </summary>
  protected virtual void UpdateCurrentWordScoreUi(NewWord? userWord, bool takingBackLetter, bool droppingLetter,
    bool preventLastEnteredWordReset)
  {
    var userWordsListAdapter = GetUserWordsListAdapter();

    if (userWordsListAdapter is not null)
    {
      if (userWord is not null)
      {
        if (userWordsListAdapter.HasTemporaryWord)
	      {
		      userWordsListAdapter.UpdateTemporaryUserWord(userWord);
	      }
	      else
	      {
		      SolutionsList solutions = GetAdapter()!.Solutions;
		      solutions.Add(0, userWord, 0);
		      userWordsListAdapter = CreateUserWordsListAdapter(solutions, true);
		      SetItemsSource(userWordsListAdapter);
	      }
      }
      else if (userWordsListAdapter.HasTemporaryWord)
      {
	      RemoveWordAt(0, false);
      }

      TryHideMalformedWordToast();
    }
  }

  protected virtual void TryReplaceBestWordsListWithUserWordsList()
  {
  }

  /// <summary>
  /// Hides the current toast only when it is the malformed-word message, so other toasts stay
  /// visible.
  /// </summary>
  protected static void TryHideMalformedWordToast()
  {
    if (CurrentToast is not null && CurrentToast.Message.Equals(MALFORMED_WORD_TOAST_MESSAGE))
    {
      HideToast();
    }
  }

  protected void TryShowMalformedWordToast()
  {
    ShowToast(MALFORMED_WORD_TOAST_MESSAGE, !ScreenTool.IsTinyScreen());
  }
}

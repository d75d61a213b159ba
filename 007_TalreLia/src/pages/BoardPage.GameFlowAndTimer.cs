/*
 * Drives a board game's lifecycle on this page: confirming and starting a new game, loading a
 * stored one, moving the round state forward, and running the round timers. TryStartNewGame asks
 * for confirmation, then either asks the online client for a new game or starts one locally.
 * BeginGame stores any settings from the start dialog, resets the TrainingManager and the hand
 * layout. GoToNextStep advances the TrainingManager and, from its new State, starts or stops user
 * play. StartUserPlay fills the hand, then StartPlayAfterHandFilled prepares the round and starts
 * a dispatcher timer whose ticks compare the clock against the round end and call TimeEndReached
 * once time runs out. Between rounds, a separate loop reschedules itself every 20 ms until its
 * cancellation token source is cancelled or the pause ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.drivengame;
using TalreLia.save;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.tools;

namespace TalreLia.pages;

public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    // STARTING NEW GAME ////

    protected virtual void TryStartNewGame(DrivenGame? drivenGame = null)
    {
        // The + binds tighter than the outer ?:, so " une nouvelle" is appended only in the
        // non-replay branch: a replay gives "rejouer cette", an online new game gives "proposer
        // une nouvelle", and an offline one gives "commencer une nouvelle".
        string title = drivenGame != null ? "rejouer cette" : (IsInOnlineMode ? "proposer" : "commencer") + " une nouvelle";
        // The spectator warning is added only online, while the current game is still running and
        // this client is not the last active player.
        string? onlineSuffix = IsInOnlineMode && (!TrainingManager.IsGameEnded && !Client.IsLastActivePlayer) ? "\nVous serez en mode spectateur en attendant la prochaine partie." : null;

        BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, @$"Voulez-vous vraiment {title} partie ?{(onlineSuffix ?? "")}", "ask_sure_to_start_new_or_replay_game_dialog", true);
        dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "OK", () =>
        {
            // Online, the page only asks the client for a new game and closes the menu. Offline,
            // the new game starts at once through the start dialog, with the driven game passed on
            // for replays.
            if (IsInOnlineMode)
            {
                RequestStartNewOnlineGame();
                CloseMenuLayout();
            }
            else
            {
                StartNewGame(true, drivenGame, StartNewGameActionType.SHOW_START_DIALOG);
            }
        });
        dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", null);
        ShowDialog(dialog);
    }

    protected virtual void RequestStartNewOnlineGame()
    {
        Client.RequestStartNewGame();
    }

    protected void ResetBoard()
    {
        Board = new Board();
    }

    /// <summary>
    /// The letter count is read once, so clearing and rebuilding use the same number even if the
    /// stored value changes in between.
    /// </summary>
    protected void ResetHandLettersLayout()
    {
        // Cleaning everything
        int lettersNumber = StoredPulledLettersNumber;
        ClearHandLetters(lettersNumber);

        // Rebuilding again
        CreateHandLettersLayout(lettersNumber);
        // The pause overlay and the game-ended label are sized from the hand layout, so they are
        // refreshed after it is rebuilt.
        UpdatePauseUi();
        UpdateGameEndedTextView();
    }

    protected override void CreateHandLettersLayout(int? lettersNumber = null)
    {
        base.CreateHandLettersLayout(lettersNumber);
        if (PlatformTool.IsDesktop)
        {
            // On desktop, a right panel that has become too narrow is given a width equal to the
            // default screen width in dp minus the minimum panel width, rounded. For example, 1280
            // dp minus 400 gives 880.
            if (RightPanelResizeView != null && LayoutTool.IsRightPanelTooNarrow())
            {
                int width = (int) Math.Round(ScreenTool.PxToDp(ScreenTool.GetDefaultResolutionPx().Width) - LayoutTool.MinRightPanelWidth());
                StopResizeRightPanel(width);
            }
        }
    }

    public static double GetHandTileWidth()
    {
        return LayoutTool.GetHandTileWidth();
    }

    protected override double GetOverallHandLettersLayoutWidthRequest()
    {
        // With letters placed above the board, the hand row matches the board container's side.
        // Otherwise it takes the width available to the controls.
        if (!TrainingPage.AreLettersAboveBoard)
        {
            return LayoutTool.GetControlsAvailableWidth();
        }
        return LayoutTool.GetContainerBoardSide();
    }


    protected override void OnConfigurationChanged()
    {
        base.OnConfigurationChanged();
        
        // A configuration change closes any open menu and shows the current bubble again. Online,
        // the scores layout is also rebuilt.
        CloseMenuLayout();
        TryDisplayBubbleAgain();
        if (IsInOnlineMode)
        {
            UpdateOnlineModeScoresLayout();
        }
    }


    // UI METHODS ////

    public void OnBoardRightClick()
    {
        // Right clicks are ignored while a dialog is open. They cancel the word being inserted
        // only while a round is running or between two rounds.
        if (IsDialogDisplayed)
        {
            return;
        }
        if (TrainingManager.IsRoundRunning || TrainingManager.IsBetweenTwoRounds)
        {
            TryCancelCurrentWordInsertion();
        }
    }

    public override void UpdateLayout()
    {
        // The base layout is updated first, and the page-specific parts are refreshed after it.
        base.UpdateLayout();
        UpdateGameEndedTextView();
        UpdateMainLayoutOrientation();
        UpdateBoardLayout(true);
        UpdatePauseUi();
        UpdateAlphanumericLayout();
        UpdateControlButtons();
        UpdateSeparators();
        UpdateHideListButtonState();
    }

    private void UpdateGameEndedTextView()
    {
        // The label's font size scales with the hand container's height, and the label is shown
        // only when the game has ended and no replay is playing.
        double height = LayoutTool.GetHandLettersContainerHeight();
        GameEndedLabel.FontSize = height * GameEndedLabelFontSizeScale;
        GameEndedLabelContainer.HeightRequest = height;
        SetGameEndedTextViewVisible(TrainingManager.IsGameEnded && !IsInReplay);
    }

    protected void UpdatePauseUi()
    {
        BoardPauseLayout?.UpdateUi();
    }

    public void ChangeChosenWord(int wordIndex)
    {
        ChangeChosenWord(wordIndex, null, true);
    }

    /// <summary>
    /// Restores the hand to the one before the last move when updateHand is set, then takes the
    /// last move's word off the board. It then puts the chosen word (the given one, or the list
    /// item at wordIndex) back on. AddWord receives the set of squares freed by the removal, and
    /// that same set drives the board refresh. If no word is chosen, the last word stays removed
    /// and nothing is redrawn. quietly skips the board, hand and list refresh.
    /// </summary>
    protected void ChangeChosenWord(int wordIndex, NewWord? newWord, bool updateHand, bool quietly = false)
    {
        if (updateHand)
        {
            InitCurrentAndBaseHandLetters(Board.PreviousHand!);
        }
        ISet<Square> squares = Board.RemoveWord(Board.WordsHistory.LastMove, StoredOdsNum);
        NewWord? chosenWord = newWord ?? GetNewSelectedWord(wordIndex);
        if (chosenWord != null)
        {
            Dictionary<char, int> newHandLetters = Board.AddWord(chosenWord, HandLetters.NewHandTable, true, squares, true, StoredOdsNum);
            if (updateHand)
            {
                // AddWord returns a letter table for the hand, which is turned back into a
                // HandLetters sized to the maximum letter count.
                InitCurrentAndBaseHandLetters(HandLetters.HandSparseArrayToHandLetters(newHandLetters, HandLetters.MaxLettersNumber));
            }
            if (!quietly)
            {
                UpdateBoardUi(squares);
                UpdateHandUi();
                UpdateBestWordsSelectedIndex(wordIndex);
            }
        }
    }

    protected virtual NewWord? GetNewSelectedWord(int wordIndex)
    {
        // The choice is recorded in the words history before it is returned, so the history and
        // the board stay in step.
        NewWord? chosenWord = GetAdapter()!.GetNewWordAt(wordIndex);
        Board.WordsHistory.ChooseWord(chosenWord);
        return chosenWord;
    }

    public void UpdateBoardUi(Square currentSquare)
    {
        ISet<Square> squares = new HashSet<Square>();
        // A single square is wrapped in a new Square and sent through the set-based refresh.
        squares.Add(new Square(currentSquare));
        UpdateBoardUi(squares);
    }

    public void UpdateBoardUi() // all
    {
        // Casting null to IEnumerable selects the overload below, where null means redraw every
        // square.
        UpdateBoardUi((IEnumerable)null!);
    }

    protected void UpdateBoardUi(IEnumerable squaresToUpdate)
    {
        // The tile side is computed once and reused for every cell redrawn in this call.
        double boardTileSide = LayoutTool.GetBoardTileSide();
        if (squaresToUpdate == null) // update all board
        {
            // A full refresh walks the 15 × 15 grid, 225 cells, passing each one the square being
            // typed and any forced color.
            for (var lin = 0; lin < 15; lin++)
            {
                for (var col = 0; col < 15; col++)
                {
                    BoardLettersGrid.Update(this, lin, col, boardTileSide, GetDisplayedUserWordCurrentSquare(), GetForcedSquareTileColor(lin, col));
                }
            }
        }
        else
        {
            foreach (Square squareModel in squaresToUpdate)
            {
                // Squares marked invalid are skipped, so a partial set may hold placeholder
                // squares without error.
                if (squareModel.IsValid)
                {
                    BoardLettersGrid.Update(this, squareModel.LineIndex, squareModel.ColIndex, boardTileSide, GetDisplayedUserWordCurrentSquare(), GetForcedSquareTileColor(squareModel.LineIndex, squareModel.ColIndex));
                }
            }
        }
    }

    public static Microsoft.Maui.Graphics.Color? GetForcedSquareTileColor(int lineIndex, int colIndex)
    {
        // Offline, null leaves the tile's own color. Online, the client supplies a per-square
        // color.
        if (!IsInOnlineMode) return null;
        
        return Client.GetSquareTileColor(lineIndex, colIndex);
    }

    private void UpdateBestWordsSelectedIndex(int newIndex)
    {
        GetAdapter()!.SelectedItemIndex = newIndex;
    }

    protected virtual void ClearWordsList()
    {
        // Clearing is done by binding a new source built from an empty solutions list.
        var values = BestWordsListSource.NewInstance(new SolutionsList());
        SetItemsSource(values);
    }


    // HAND ////

    public void TryGenerateNewHand(HandLetters handLetters, Action<HandLetters> newHandAction, bool quietly = false)
    {
        // A hand that already holds the configured number of letters is left unchanged, and a
        // toast explains why.
        int nextLettersNumber = StoredPulledLettersNumber;
        if (handLetters.LettersNumber == nextLettersNumber)
        {
            ShowToast($"Il y a déjà {nextLettersNumber} lettres dans la main", false, false, false);
            return;
        }

        var lettersPullMode = LettersPullMode;
        // The hand is checked against the pull-mode rules for the current move count. If it fails,
        // the player chooses between discarding every letter and redrawing under the same mode, or
        // topping up the hand under NO_RULE, which skips the check.
        if (!handLetters.CanHandBeValid(Board.MovesNumber, lettersPullMode, nextLettersNumber))
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceCrossToQuit(this, "Main invalide", "La main ne respecte pas les règles du Duplicate.\n\nVoulez-vous rejeter toutes les lettres et les tirer à nouveau, ou voulez-vous seulement compléter la main ? Dans ce dernier cas, la règle du Duplicate ne sera pas appliquée.", "invalid_duplicate_hand_dialog", true);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Rejeter tout", () =>
            {
                handLetters.Clear();
                GenerateNewHand(lettersPullMode, handLetters, newHandAction, quietly);
            });
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Compléter la main", () =>
            {
                GenerateNewHand(LettersPullMode.NO_RULE, handLetters, newHandAction, quietly);
            });
            ShowDialog(dialog);
        }
        else
        {
            GenerateNewHand(lettersPullMode, handLetters, newHandAction, quietly);
        }
    }

    protected void SetTopTimeBarMaxMs(int ms)
    {
        TopTimeBarView.TotalTimeMs = ms;
    }

    protected void ShowTopTimeBarView(bool show)
    {
        TopTimeBarView.Show = show;
    }


    // INITIALIZING APP AT LOADING ////

    public virtual bool LoadGame(IGameStorage gameStorage)
    {
        // Builds the board from whichever parts were saved. There are four cases: letters with a
        // last move, letters only, last move only, or neither. The last move is rebuilt from its
        // saved hand and move result. The saved hand is re-read from its string with the current
        // letter count, or a default hand is created. Any exception clears the saved game, resets
        // the board and hand, and makes the method return false. It returns true only when nothing
        // threw.
        try
        {
            HistoryMove? lastHistoryMove = null;
            if (gameStorage.HasLastHistoryMoveData)
            {
                lastHistoryMove = new HistoryMove(gameStorage.LastHistoryMoveHandLetters, gameStorage.BuildMoveResult());
            }
            if (gameStorage.BoardLetters != null && lastHistoryMove != null)
            {
                Board = new Board(gameStorage.BoardLetters, lastHistoryMove, gameStorage.MovesNumber, StoredOdsNum);
            }
            else if (gameStorage.BoardLetters != null)
            {
                Board = new Board(gameStorage.BoardLetters, StoredOdsNum);
            }
            else if (lastHistoryMove != null)
            {
                Board = new Board(lastHistoryMove, gameStorage.MovesNumber);
            }
            else
            {
                Board = new Board();
            }
            // Parsing the saved hand's string with StoredPulledLettersNumber sizes the hand to the
            // current setting rather than the saved one.
            InitCurrentAndBaseHandLetters(gameStorage.HandLetters != null ? new HandLetters(gameStorage.HandLetters.ToString(), StoredPulledLettersNumber) : CreateDefaultHandLetters());
            return true;
        }
        catch (Exception e)
        {
            Logger.Log("Loading game error: " + e);
            ShowToast("Problème lors du chargement de la partie", false, false, false);
            RemoveStoredGame();
            ResetBoard();
            InitCurrentAndBaseHandLetters(CreateDefaultHandLetters());
        }
        return false;
    }

    protected void InitCurrentAndBaseHandLetters(HandLetters handLetters)
    {
        // The current hand and the base hand are two separate instances built from the same
        // source, so moving tiles in one does not reassign the other.
        HandLetters = new HandLetters(handLetters);
        BaseHandLetters = new HandLetters(handLetters);
    }

    // Training ////

    public SquareMove? GetDisplayedUserWordCurrentSquare()
    {
        // A square is reported only while a word is being entered and the current square is set
        // and valid. Otherwise null tells the grid to draw no typing marker.
        if (TrainingManager.IsEnteringWord && TrainingManager.CurrentSquare != null && TrainingManager.CurrentSquare.IsValid)
        {
            return TrainingManager.CurrentSquare;
        }
        return null;
    }
    
    public void DrawArrow(int lineIndex, int colIndex, DirectionHelper.Direction direction)
    {
        ArrowAndCluesTopView.DrawArrow(lineIndex, colIndex, direction);
    }

    public void CancelArrow()
    {
        ArrowAndCluesTopView.CancelArrow();
    }

    public void ClickOnItemRightButton(int position)
    {
        // Item buttons react only while right clicks on the list are enabled, and focus is removed
        // afterwards.
        if (IsListViewRightItemClickEnabled)
        {
            GetAdapter()!.ClickOnItemRightButton(position);
            RemoveFocus();
        }
    }

    public virtual void ClickOnWordInfoButton(string baseTirage, string word)
    {
        DisplayWordInfo(baseTirage, word);
    }

    protected virtual void UpdateMaxScoreUi()
    {
        UpdateMenuScoreUi();
    }

    protected virtual void UpdateMenuScoreUi()
    {
    }

    protected override IToast CreateToast(string message, bool notInvasive, bool isImportant, bool isVeryLong)
    {
        // Invasive toasts go to the base implementation. The others reuse this page's dedicated
        // container and label.
        if (notInvasive == false)
        {
            return base.CreateToast(message, false, isImportant, isVeryLong);
        }
        NotInvasiveToast toast = new NotInvasiveToast(NotInvasiveToastContainer, NotInvasiveToastLabel, message, isImportant, isVeryLong);
        return toast;
    }

    // EVENTS ////

    protected override void EscapeKeyPressed()
    {
        // Escape is handled by the first branch that matches, in this priority order: leave a
        // replay, unfocus the chat, cancel the word being typed, go back in a menu, then quit the
        // game. Every branch except the last requires that no dialog is open. The word cancel also
        // needs the game to be unpaused and, online, the player not to be spectating or waiting.
        if (!IsDialogDisplayed && !IsSomeMenuDisplayed && IsInReplay)
        {
            TryQuitReplay();
        }
        else if (!IsDialogDisplayed && !IsSomeMenuDisplayed && IsEnteringTchatMessage)
        {
            UnfocusTchat();
        }
        else if(!IsGameInPause && !IsDialogDisplayed && !IsSomeMenuDisplayed && TrainingManager.IsEnteringWord)
        {
            if (!IsInOnlineMode || !Client.IsSpectatingOrWaitingForNewGame)
            {
                TryCancelCurrentWordInsertion();
            }
        }
        else if (!IsDialogDisplayed && IsSomeMenuDisplayed)
        {
            GoBackInMenu();
        }
        else if (CanQuitGame)
        {
            base.EscapeKeyPressed();
        }
    }

    protected void UpdateMoreMenuItemsLayout()
    {
        UpdateMoreMenuItems();
        // The menu items are always recomputed, but their buttons are laid out only while the
        // more-menu is shown.
        if (IsMoreMenuDisplayed)
        {
            UpdateMoreMenuButtonsLayout();
        }
    }

    protected void SetTimerViewTextColor(Microsoft.Maui.Graphics.Color color)
    {
        TimerView.TextColor = color;
    }

    private void SetTimerViewText(string text)
    {
        TimerView.Text = text;
    }

    protected virtual void SetTimerViewVisible(bool isVisible)
    {
        TimerView.IsVisible = isVisible;
    }

    // ROUND ////

    /// <summary>
    /// The game begins through the form a page that lets the player choose the first hand
    /// (Classic) overrides, so that a start from the dialog reaches it too.
    /// </summary>
    public virtual void BeginGame(DrivenGame? drivenGame, IGameContainer? gameContainer = null, bool quietly = false)
    {
        // Calls the full overload with no pre-chosen hand.
        BeginGame(drivenGame, gameContainer, quietly, null);
    }

    /// <summary>
    /// A game container is present only when the game starts from the start dialog. Its settings,
    /// joker flag and dictionary number are written to preferences and to the cached fields before
    /// the TrainingManager is reset, so the new round setup sees them. The base hand is then
    /// recreated empty at the new letter count.
    /// </summary>
    public virtual void BeginGame(DrivenGame? drivenGame, IGameContainer? gameContainer, bool quietly, HandLetters? chosenHandLetters)
    {
        // If game hasn't been started through start dialog, it hasn't a reference game container
        if (gameContainer != null)
        {
            // IsJokerGame must be set, because .Value is read from it two lines below.
            AssertTool.AssertNotNull(gameContainer.IsJokerGame);
            
            // Overriding game settings
            StoreGameSettingsInPrefs(gameContainer.GameSettings!);
            PreferencesHelper.StoreBooleanInPrefs(IsJokerGameKey, gameContainer.IsJokerGame!.Value);
            PreferencesHelper.StoreIntInPrefs(OdsNumKey, gameContainer.OdsNum);
            StoredOdsNumPerf = gameContainer.OdsNum;
            BaseHandLetters = new HandLetters(gameContainer.GameSettings!.PulledLettersNumber);

            // Note: chrono settings are NOT overridden here. They were reinitialized at the start of the session, and provided with the first game. Replayed and proposed new games keep the same chrono.
            // Because of WARNING messages display, duplicate games and reliquate use local chrono settings instead
        }

        InitTrainingManager();
        // The top bar's full length is set from the maximum round time before the layouts are
        // rebuilt.
        SetTopTimeBarMaxMs(GetMaxPossibleTimeMs());
        
        ResetHandLettersLayout();
        UpdateTimerLayout();
        UpdateWindowTitle();
    }

    protected void BeginOnlineGame(bool quietly)
    {
        // Quiet starts and spectators skip the handshake. Otherwise, a game already in progress is
        // logged and left alone. If not, readiness is sent and a waiting dialog opens, seeded with
        // whether everyone is ready yet.
        if (!quietly && !Client.IsSpectating)
        {
            if (Client.IsGameInProgress)
            {
                Logger.Log($"{Client.OnlineMode} ERROR | Game is started yet");
                return;
            }

            Client.SendReadyToStartGame();

            var dialog = WaitForOnlinePlayersProgressDialog.NewInstance(this, Client.IsEveryoneReadyToStart(false));
            ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Each setting is written both to preferences and to its in-memory field, so the two agree for
    /// the rest of the session.
    /// </summary>
    private void StoreGameSettingsInPrefs(GameSettings gameSettings)
    {
        PreferencesHelper.StoreIntInPrefs(PulledLettersNumberKey, gameSettings.PulledLettersNumber);
        PreferencesHelper.StoreIntInPrefs(MaxPlayedLettersNumberKey, gameSettings.MaxPlayedLettersNumber);
        PreferencesHelper.StoreStringInPrefs(ScrabbleBonusValuesKey, gameSettings.ScrabbleBonusValues.ToString());
        
        StoredPulledLettersNumberPerf = gameSettings.PulledLettersNumber;
        StoredMaxPlayedLettersNumberPerf = gameSettings.MaxPlayedLettersNumber;
        StoredScrabbleBonusDictionaryPerf = gameSettings.ScrabbleBonusValues;
    }

    /// <summary>
    /// Whether the state was IDLE is recorded before advancing, because the tournament case depends
    /// on where it came from. A fromTimeMs other than -1 tells the TrainingManager the round
    /// resumes from a given time.
    /// </summary>
    protected void GoToNextStep(int fromTimeMs = -1)
    {
        var wasIdle = TrainingManager.State == State.IDLE;
        if (PlatformTool.IsIos)
        {
            Logger.Log($"GoToNextStep start: {GetRoundDebugState(fromTimeMs)}");
        }
        TrainingManager.GoToNextStep(this, fromTimeMs != -1);
        if (PlatformTool.IsIos)
        {
            Logger.Log($"GoToNextStep state updated: was_idle={wasIdle} / {GetRoundDebugState(fromTimeMs)}");
        }
        // After advancing, the state cannot be IDLE. Searching for a word starts play. Tournament
        // between rounds also starts play, and first dismisses the bubble when coming from idle. A
        // validated word stops play. A finished game needs nothing here, but the buttons are
        // refreshed in every case.
        switch (TrainingManager.State)
        {
            case State.IDLE:
                AssertTool.ShouldNotBeCalled();
                break;
            case State.SEARCHING_FOR_WORD:
                StartUserPlay(fromTimeMs);
                break;
            case State.TOURNAMENT_BETWEEN_ROUNDS:
                if (wasIdle)
                {
                    TryDismissBubble();
                }
                StartUserPlay(fromTimeMs);
                break;
            case State.WORD_VALIDATED:
                StopUserPlay();
                break;
            case State.GAME_ENDED:
                break;
        }
        UpdateButtonsState();
        if (PlatformTool.IsIos)
        {
            Logger.Log($"GoToNextStep end: {GetRoundDebugState(fromTimeMs)}");
        }
    }

    /// <summary>
    /// Exceptions are caught so that building this debug text can never break the flow that logs
    /// it.
    /// </summary>
    private string GetRoundDebugState(int fromTimeMs = -1)
    {
        try
        {
            return $"state={TrainingManager.State} / moves={Board?.MovesNumber} / fromTimeMs={fromTimeMs} / tournament={IsTournamentSession} / duplicateTournament={IsDuplicateTournamentMode} / online={IsInOnlineMode} / timer={Timer != null} / pause={IsGameInPause} / chrono={StoredTimeSettings?.IsChronoEnabled}";
        }
        catch (Exception e)
        {
            return $"GetRoundDebugState error: {e.Message}";
        }
    }

    public virtual void BeginGameFromStartDialog(DrivenGame? drivenGame, IGameContainer gameContainer, ChronoOptions chronoOptions, bool quietly = false)
    {
        // Starting a new game, possibly with a new setting
        StoreChronoOptionsInPrefs(chronoOptions);
        BeginGame(drivenGame, gameContainer, quietly);
    }

    protected virtual void StartUserPlay(int fromTimeMs = -1)
    {
        if (PlatformTool.IsIos)
        {
            Logger.Log($"StartUserPlay start: {GetRoundDebugState(fromTimeMs)}");
        }
        UpdateCheckWordButtonImage();
        if (IsInOnlineMode)
        {
            UpdateOnlineModeScoresLayout();
        }

        // The return value reports whether an online word is already in progress, in which case
        // the hand is kept rather than refilled.
        bool isOnlineWordInProgress = StartUserPlayStart();
        // In duplicate tournament mode, an existing user words list is kept. In every other case,
        // the list is emptied.
        if (!IsDuplicateTournamentMode || GetUserWordsListAdapter() == null)
        {
            ClearWordsList();
        }
        if (IsDuplicateTournamentMode)
        {
            UpdateHideListButtonState();
        }

        var squaresToUpdate = new HashSet<Square>();
        // Letter flags are reset on the board, and the squares that change, together with the
        // dropped squares, are gathered for one redraw.
        Board.ResetLettersFlags(squaresToUpdate, TrainingManager.DroppedSquares);

        if (!isOnlineWordInProgress)
        {
            // Filling the hand may finish later, so the rest of the round start runs in the
            // callback. fromTimeMs tells FillHand whether this is a resumed round.
            FillHand(null, () => { StartPlayAfterHandFilled(squaresToUpdate, fromTimeMs); }, false, fromTimeMs != -1);
        }
        else
        {
            StartPlayAfterHandFilled(squaresToUpdate, fromTimeMs);
        }
        if (PlatformTool.IsIos)
        {
            Logger.Log($"StartUserPlay end: {GetRoundDebugState(fromTimeMs)}");
        }
    }

    protected virtual void StartPlayAfterHandFilled(IEnumerable<Square> squaresToUpdate, int fromTimeMs)
    {
        if (PlatformTool.IsIos)
        {
            Logger.Log($"StartPlayAfterHandFilled start: {GetRoundDebugState(fromTimeMs)}");
        }

        // Filling tmp map for board updating
        ISet<Square> squaresToUpdateTotal = new HashSet<Square>(squaresToUpdate);

        TrainingManager.PreviouslySelectedSquareState state = GetInitTrainingManagerState();
        // InitAtRoundStart returns squares that may be playable crosswise. They are added to the
        // squares already gathered, so one redraw covers both.
        ISet<Square> mayBePlayableCrosswiseSquares = TrainingManager.InitAtRoundStart(this, Board, BaseHandLetters, StoredMaxPlayedLettersNumber, StoredGameSettings!, StoredOdsNum, ShouldOptimizeFirstRoundScore, state);

        squaresToUpdateTotal.UnionWith(mayBePlayableCrosswiseSquares);

        CurrentReliquateDialog?.OnConfigurationChanged();

        if (IsDuplicateTournamentMode)
        {
            TrainingManager.SetRoundRunningState();
        }
        if (!IsDuplicateTournamentMode || GetUserWordsListAdapter() == null)
        {
            ClearWordsList(); // Words list creation after InitAtRoundStart, which give the 'mayBePlayableCrosswiseSquares'.
        }
        UpdateBoardUi(squaresToUpdateTotal);
        UpdateCurrentWordScoreUi(false, false, false);
        UpdateRoundStartTimeMs(fromTimeMs);
        
        // The accumulated pause time is reset to 0 at each round start.
        RoundStartPauseTimeMs = 0;
        // A game without a chrono (Classic's delayed games) has no time settings.
        if (StoredTimeSettings?.IsChronoEnabled == true)
        {
            ResetAlertsAtRoundStart();
            StartTimer();
            SetTimerViewVisible(true);
            SetTopTimeBarMaxMs(GetMaxPossibleTimeMs());
            ShowTopTimeBarView(true);
        }

        UpdateHideListButtonState();
        UpdateButtonsState();
        SetHandLettersControlButtonsVisible(true);
        UpdateHandLettersControlButtons();
        UpdateMoreMenuItemsLayout();
        UpdateAboveHandReliquate();
        UpdateCheckWordButtonImage();
        StartUserPlayEnd();
        TryDismissBubble();
        if (PlatformTool.IsDesktop)
        {
            TryDisplayInsertWordBubble(false);
        }
        // The bubbles meant for later rounds are tried only once at least one round has been
        // played.
        if (RoundsNumber >= 1)
        {
            TryDisplayNotFirstRoundStartBubbles();
        }
        if (PlatformTool.IsIos)
        {
            Logger.Log($"StartPlayAfterHandFilled end: {GetRoundDebugState(fromTimeMs)}");
        }
    }

    protected void InitTrainingManager()
    {
        TrainingManager.Init(true, BaseHandLetters, null, StoredMaxPlayedLettersNumber, TrainingManager.UpdateWordType.NONE, GetInitTrainingManagerState());
    }

    private TrainingManager.PreviouslySelectedSquareState GetInitTrainingManagerState()
    {
        // Only the first round of a game that is not Classic uses FIRST_ROUND. Every other case
        // uses UPDATE.
        if (IsFirstRound && !Connector.IsClassic)
        {
            return TrainingManager.PreviouslySelectedSquareState.FIRST_ROUND;
        }
        return TrainingManager.PreviouslySelectedSquareState.UPDATE;
    }

    protected void UpdateRoundStartTimeMs(int fromTimeMs = -1)
    {
        RoundStartTimeMs = ComputeRoundStartTimeMs(fromTimeMs);
    }

    protected void AddScore(int points)
    {
        UserScore += points;
    }

    protected void RemoveScore(int points)
    {
        UserScore -= points;
    }

    protected virtual void UpdateReplayTopLeftAndRightValues()
    {
    }

    protected virtual void TryDisplayNotFirstRoundStartBubbles()
    {
        // Order is important
        if (IsShowingSomeBubble)
        {
            return;
        }
        if (!WordInsertionBubblesHaveBeenShowed())
        {
            return;
        }
        if (TryDisplayCheckWordBubble(false))
        {
            return;
        }
        TryDisplayMenuBubble(false);
    }

    private bool WordInsertionBubblesHaveBeenShowed() // Bubbles after first word insertion display
    {
        // True once none of the insertion, backspace or take-back-all bubbles can still be
        // displayed.
        return !CanDisplayWordInsertionBubble(false)
               && !CanDisplayBubble(BubbleStep.BACKSPACE, false)
               && !CanDisplayBubble(BubbleStep.TAKE_BACK_ALL_LETTERS, false);
    }

    protected virtual void StartUserPlayEnd()
    {}

    // TIME & TIMER ////
    private IDispatcherTimer? Timer { get; set; } = null;

    protected virtual void StartTimer()
    {
        // Any existing timer is stopped and unhooked first, so two tick handlers never run at
        // once.
        if (Timer != null)
        {
            Logger.Log($"StartTimer called while timer already exists: {GetRoundDebugState()}");
            StopDispatcherTimer();
        }
        Timer = Application.Current!.Dispatcher.CreateTimer();
        // 33 ms gives about 30 ticks per second, enough for a smooth top bar.
        Timer!.Interval = TimeSpan.FromMilliseconds(33); // 30 FPS
        Timer.Tick += OnTimerTick;
        Timer.Start();
        if (PlatformTool.IsIos)
        {
            Logger.Log($"StartTimer done: {GetRoundDebugState()}");
        }
    }

    private void OnTimerTick(object? sender, EventArgs e)
    {
        try
        {
            // While paused, UpdateTime is not called, so the display stays frozen. When it reports
            // the end, the timer is stopped before TimeEndReached so no further tick can fire the
            // end twice. Otherwise, online mode may end the round on its own and only the timer is
            // stopped.
            if (!IsGameInPause && UpdateTime(ComputeEndRoundTimeMs, GetMaxPossibleTimeMs(), true))
            {
                if (PlatformTool.IsIos)
                {
                    Logger.Log($"OnTimerTick time end: {GetRoundDebugState()}");
                }
                StopDispatcherTimer();
                TimeEndReached();
            }
            else if (TryEndOnlineModeRound()) // In case time is infinite in online training --> stop round manually for local user
            {
                StopDispatcherTimer();
            }
        }
        catch (Exception ex)
        {
            // An exception is logged and the timer stopped, so a failing tick is not repeated
            // every 33 ms.
            Logger.LogCrash($"BoardPage.OnTimerTick: {GetRoundDebugState()}", ex);
            StopDispatcherTimer();
        }
    }

    protected void StopDispatcherTimer()
    {
        // Stops, unhooks and forgets the timer. A second call does nothing because Timer is then
        // null.
        if (Timer != null)
        {
            Timer.Stop();
            Timer.Tick -= OnTimerTick;
            Timer = null;
        }
    }

    protected void StartBetweenRoundsTimer(int timeBetweenRoundsMs = -1)
    {
        // A non-negative argument is the duration in ms. -1 falls back to the stored setting in
        // seconds, so 10 becomes 10000 ms.
        BetweenRoundsTimerDurationMs = timeBetweenRoundsMs > -1 ? timeBetweenRoundsMs : StoredTimeBetweenRounds * 1000;
        TimeBetweenRoundsCancellationTokenSource = new CancellationTokenSource();
        UpdateButtonsState();
        UpdateBetweenRoundsTimeRecurrently();
    }

    private void UpdateBetweenRoundsTimeRecurrently()
    {
        // Each pass schedules the next check 20 ms later on the UI thread. Once cancellation is
        // requested, the token source is disposed and the duration cleared instead.
        if (!TimeBetweenRoundsCancellationTokenSource!.IsCancellationRequested)
        {
            DelayTool.DelayUiThreadAction(20, UpdateBetweenRoundsTimeDelayedAction);
        }
        else
        {
            ResetTimeBetweenRoundsCancellationToken();
        }
    }

    private void UpdateBetweenRoundsTimeDelayedAction()
    {
        if (TimeBetweenRoundsCancellationTokenSource != null && !TimeBetweenRoundsCancellationTokenSource.IsCancellationRequested)
        {
            // The end is measured from the round start. For example, a start of 50000 ms with a
            // duration of 10000 ms ends at 60000. While paused, the loop keeps rescheduling
            // without updating the time. When the end is reached, the token is cleared before the
            // next step runs.
            long betweenRoundsEndRoundTimeMs = RoundStartTimeMs + BetweenRoundsTimerDurationMs;
            if (!IsGameInPause && UpdateTime(betweenRoundsEndRoundTimeMs, BetweenRoundsTimerDurationMs, true))
            {
                ResetTimeBetweenRoundsCancellationToken();
                BetweenRoundsTimeEndReached();
            }
            else
            {
                UpdateBetweenRoundsTimeRecurrently();
            }
        }
    }

    /// <summary>
    /// By default the between-rounds end simply advances the round state.
    /// </summary>
    protected virtual void BetweenRoundsTimeEndReached()
    {
        GoToNextStep();
    }

    protected virtual bool TryEndOnlineModeRound()
    {
        return false;
    }

    /// <summary>
    /// By default running out of time simply advances the round state.
    /// </summary>
    protected virtual void TimeEndReached()
    {
        GoToNextStep();
    }

    private void ResetTimeBetweenRoundsCancellationToken()
    {
        TimeBetweenRoundsCancellationTokenSource?.Dispose();
        TimeBetweenRoundsCancellationTokenSource = null;
        BetweenRoundsTimerDurationMs = 0;
    }

    private bool UpdateTime(long roundEndTime, int totalTimeMs, bool updateGradient)
    {
        // timeToEnd is the real time left, and margin adds one second to it for display and
        // alerts. For example, an end of 60000 and a current time of 55500 give timeToEnd 4500 and
        // a displayed 5500, and a negative margin displays as 0.
        long currentTime = TimeUtils.CurrentTickTimeMillis();
        long timeToEnd = roundEndTime - currentTime;
        long margin = timeToEnd + 1000; // 1000 ms = 1 second more to insert the word (tile was just added ... to let time for user, 'computing' the word placement)
        string displayTime = TimeUtils.GetDisplayTimeFromMs(Math.Max(0, margin));
        SetTimerViewText(displayTime);
        SetTimerViewTextColor(GetTimerViewTextColor(margin));
        UpdateLiveTimeInfo(currentTime - RoundStartTimeMs, false);
        TryUpdateTrainingBotGameTime(margin);

        if (ShouldUpdateTopTimeBar)
        {
            if (updateGradient || margin < 1000)
            {
                // The bar fills as time passes, capped at 1. With 45000 ms left of 60000, scaleX
                // is 1 − 0.75 = 0.25. Once time is over, the ratio would exceed 1 and is clamped.
                var scaleX = (float) Math.Min(1, 1 - (float) timeToEnd / (float) totalTimeMs);
                SetTopTimeBarViewScale(scaleX);
            }
        }
        // Alerts and the tournament's remaining time are skipped only in a duplicate tournament
        // after the word is validated. The seconds are truncated, so a margin of 5500 gives 5.
        if (!IsDuplicateTournamentMode || TrainingManager.State != State.WORD_VALIDATED)
        {
            HandleTimeEndAlerts(margin);
            if (IsTournamentSession)
            {
                int remainingTimeSeconds = (int) (margin / 1000d);
                BasePage.TournamentDataHandler.CurrentRemainingRoundTime = remainingTimeSeconds;
            }
        }
        // The end is reported once timeToEnd turns negative, while margin is still just under
        // 1000.
        return timeToEnd < 0;
    }

    protected bool ShouldUpdateTopTimeBar => true;

    protected virtual int GetMaxPossibleTimeMs(string? playerId = null, bool includingContestTime = false)
    {
        // The base limit is the stored time setting in seconds converted to ms, so 180 gives
        // 180000.
        return GetTimeSecondsFromStoredTimeSettings() * 1000;
    }

    protected virtual int GetTimerTotalMs()
    {
        // Same conversion as above, from the stored time settings.
        return GetTimeSecondsFromStoredTimeSettings() * 1000;
    }
}

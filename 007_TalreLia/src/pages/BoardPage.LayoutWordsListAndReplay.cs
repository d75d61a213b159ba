/*
 * Lays out the board page's control buttons, separators, board and main grid for the current
 * orientation, and routes list taps, the Enter key, pointer events, replay stepping and menu
 * opening. Most handlers read shared page state, such as MainLayout, Board, TrainingManager and
 * BestWordsListView, and branch on platform, pause, replay and tournament flags. StartNewGame
 * resets that state in one fixed sequence, then either begins the game or shows the start dialog.
 * The best-words list is rebuilt from the board's last move result through FillWordsList and
 * HandleWordToAddToBestWordsList, which subclasses can override.
 */
using CommunityToolkit.Maui.Behaviors;
using CALVINEX.Gestures;
using Grid = Microsoft.Maui.Controls.Grid;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.ToppingTournament;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Rect = Microsoft.Maui.Graphics.Rect;
using ContentView = Microsoft.Maui.Controls.ContentView;
using TalreLia.save;

namespace TalreLia.pages;

/// <summary>
/// Board page.
/// </summary>
public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    #region Updates

    /// <summary>
    /// Applies one shared height, width and margin from TrainingPage to every control button.
    /// MainButton and ChatButton are null-checked because the page may not have them.
    /// </summary>
    private void UpdateControlButtons()
    {
        ControlButtonsLayout layoutValues = TrainingPage.GetControlButtonsLayoutValues();
        int margin = layoutValues.ButtonsMargin;
        double height = layoutValues.ButtonsHeight;
        double width = layoutValues.ButtonsWidth;
        HandleRightButtonsBar(width, margin);
        if (MainButton != null)
        {
            MainButton.IsVisible = ShouldShowValidateWordButton;
            MainButton.HeightRequest = height;
            MainButton.WidthRequest = width;
            MainButton.Margin = margin;
        }
        CheckWordOrOptionsButton.HeightRequest = height;
        MoreButton.HeightRequest = height;
        CheckWordOrOptionsButton.WidthRequest = width;
        MoreButton.WidthRequest = width;
        CheckWordOrOptionsButton.Margin = margin;
        MoreButton.Margin = margin;
        if (ChatButton != null)
        {
            ChatButton.HeightRequest = height;
            ChatButton.WidthRequest = width;
            ChatButton.Margin = margin;
        }
        // Only the hide-list button on the chosen side is sized here; the button on the other side
        // keeps its current size.
        CustomImageGridButton hideListButtonToDisplay = GetHideListButtonToDisplay(layoutValues.HideListButtonToTheRight);
        int hideListButtonSide;
        int hideListButtonMargin;
        // On the right, the button matches the other control buttons. On the left it is a fixed
        // square: 40 on a tiny screen, otherwise 45, with margin 4.
        if (layoutValues.HideListButtonToTheRight)
        {
            hideListButtonSide = layoutValues.ButtonsWidth;
            hideListButtonMargin = margin;
        }
        else
        {
            hideListButtonSide = BasePage.ScreenTool.IsTinyScreen() ? 40 : 45;
            hideListButtonMargin = 4;
        }
        hideListButtonToDisplay.WidthRequest = hideListButtonSide;
        hideListButtonToDisplay.HeightRequest = hideListButtonSide;
        hideListButtonToDisplay.Margin = hideListButtonMargin;
    }

    /// <summary>
    /// Paired with GetHideListButtonToHide: for any flag value, one of the two methods returns the
    /// right button and the other returns the left one.
    /// </summary>
    protected CustomImageGridButton GetHideListButtonToDisplay(bool showRightButton)
    {
        return showRightButton ? HideWordsListRightButton : HideWordsListLeftButton;
    }

    protected CustomImageGridButton GetHideListButtonToHide(bool showRightButton)
    {
        return showRightButton ? HideWordsListLeftButton : HideWordsListRightButton;
    }

    /// <summary>
    /// The right separator is shown, 1 wide, only in landscape. The two top separators are shown
    /// only when the letters sit above the board.
    /// </summary>
    private void UpdateSeparators()
    {
        if (ScreenTool.IsLandscape())
        {
            BoardRightSeparatorView.IsVisible = true;
            BoardRightSeparatorView.WidthRequest = 1;
        }
        else
        {
            BoardRightSeparatorView.IsVisible = false;
        }
        BoardTopSeparatorView.IsVisible = TrainingPage.AreLettersAboveBoard;
        ControlsTopSeparatorView.IsVisible = TrainingPage.AreLettersAboveBoard;
    }

    /// <summary>
    /// The board container is a square whose side comes from LayoutTool. Passing updateTiles also
    /// redraws the tiles.
    /// </summary>
    protected void UpdateBoardLayout(bool updateTiles = false)
    {
        double boardSide = LayoutTool.GetBoardSide(false);
        BoardContainerGrid.WidthRequest = boardSide;
        BoardContainerGrid.HeightRequest = boardSide;
        BoardContainerGrid.VerticalOptions = LayoutOptions.Start;
        BoardContainerGrid.HorizontalOptions = LayoutOptions.Center;
        UpdateBoardBackgroundColor();
        if (updateTiles)
        {
            BoardLettersGrid.UpdateUi(true);
        }
        if (PlatformTool.IsMobile)
        {
            // Because + binds tighter than the conditional operator, the portrait margin is 16
            // when ReduceBoardSize is set and 1 otherwise; landscape always gets 0.
            float topMargin = (ScreenTool.IsLandscape() ? 0 : (ReduceBoardSize ? 15 : 0) + 1);
            BoardLayoutContainer.Margin = new Thickness(0, topMargin, 0, 0);
        }
    }

    public void UpdateBoardBackgroundColor()
    {
        BoardContainerGrid.BackgroundColor = TalreLia.utils.Colors.GetBoardBackgroundColor;
    }

    /// <summary>
    /// columnsSet records whether the grid was laid out in columns, that is in landscape, before
    /// its definitions are cleared. Children are re-placed only when the orientation actually
    /// flips; otherwise their existing row and column values still match the new definitions.
    /// </summary>
    private void UpdateMainLayoutOrientation()
    {
        bool columnsSet = MainLayout.ColumnDefinitions.Any();
        MainLayout.ColumnDefinitions.Clear();
        MainLayout.RowDefinitions.Clear();
        if (ScreenTool.IsLandscape())
        {
            double rightContainerWidth = LayoutTool.GetControlsAvailableWidth();
            // Landscape uses three columns: the board takes the remaining space, the middle column
            // sizes to its content, and the controls column has the fixed available width.
            MainLayout.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new(GridLength.Star),
                new(GridLength.Auto),
                new(rightContainerWidth)
            };
            if (!columnsSet)
            {
                List<IView> mainLayoutChildren = MainLayout.Children.ToList();
                MainLayout.Children.Clear();
                for (int i = 0; i < mainLayoutChildren.Count; i++)
                {
                    IView child = mainLayoutChildren[i];
                    // Child order decides placement: the i-th child goes into column i. For
                    // example, three children land in columns 0, 1 and 2.
                    MainLayout.Add(child, i, 0);
                }
            }
        }
        else
        {
            // Portrait stacks the content in rows: two auto-sized rows, then a row that fills the
            // remaining height.
            MainLayout.RowDefinitions = new RowDefinitionCollection
            {
                new(GridLength.Auto),
                new(GridLength.Auto),
                new(GridLength.Star),
            };
            if (columnsSet)
            {
                List<IView> mainLayoutChildren = MainLayout.Children.ToList();
                MainLayout.Children.Clear();
                for (int i = 0; i < mainLayoutChildren.Count; i++)
                {
                    IView child = mainLayoutChildren[i];
                    // Coming from landscape, the i-th child moves into row i of column 0.
                    MainLayout.Add(child, 0, i);
                }
            }
        }
    }
    #endregion

    #region List methods

    /// <summary>
    /// The concrete type of the returned source tells which list is shown; the tap handler checks
    /// it for UserWordsListSource.
    /// </summary>
    protected BestWordsListSource GetAdapter()
    {
        return BestWordsListView.ItemsSource;
    }

    /// <summary>
    /// SelectionChanged is subscribed only off mobile. On every platform the cell template comes
    /// from BestWordsListViewCell, and all platforms except Windows get a 5-unit left margin.
    /// </summary>
    protected virtual void InitBestWordsListView()
    {
        if (!PlatformTool.IsMobile)
        {
            BestWordsListView.SelectionChanged += BestWordsListView_OnSelectionChanged;
        }
        BestWordsListView.ItemTemplate = new DataTemplate(BestWordsListViewCell.GetBestWordsListViewCell);
        if (!PlatformTool.IsWindows)
        {
            BestWordsListView.Margin = new Thickness(5, 0, 0, 0);
        }
    }

    public virtual bool IsTemporaryWordInWordsList => true;

    /// <summary>
    /// Acts only when exactly one item is selected. An item that is not a
    /// BestWordListViewItemViewModel yields a null index, which the tap handler ignores.
    /// </summary>
    private void BestWordsListView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.Count == 1)
        {
            BestWordListViewItemViewModel? bestWordListViewItemViewModel = e.CurrentSelection[0] as BestWordListViewItemViewModel;
            BestWordsListView_OnItemTapped(bestWordListViewItemViewModel?.Index);
        }
    }

    /// <summary>
    /// Runs checks in order: Windows first drops keyboard focus, then a disabled click does
    /// nothing, a paused game shows a toast, and a null index does nothing. A valid index selects a
    /// stored word while a round is running, or between duplicate-tournament rounds when the
    /// user-words list is shown; in every other case it goes to OnItemClickNotSearchingWord.
    /// </summary>
    public void BestWordsListView_OnItemTapped(int? itemClickedIndex)
    {
        if (PlatformTool.IsWindows)
        {
            RemoveFocus();
        }
        if (IsListViewItemClickEnabled)
        {
            if (IsGameInPause)
            {
                ShowToast("La partie est en pause", false, false, false);
            }
            else if (itemClickedIndex != null)
            {
                if (TrainingManager.IsRoundRunning || (IsDuplicateTournamentMode && TrainingManager.IsBetweenTwoRounds && GetAdapter() is UserWordsListSource))
                {
                    TryManuallySelectStoredWord((int)itemClickedIndex, true);
                }
                else
                {
                    OnItemClickNotSearchingWord((int)itemClickedIndex);
                }
            }
        }
    }

    /// <summary>
    /// The word is selected only when TryEnterOnlineModeWord returns true; otherwise the click is
    /// dropped.
    /// </summary>
    protected void TryManuallySelectStoredWord(int itemClickedIndex, bool fromUser)
    {
        if (TryEnterOnlineModeWord())
        {
            OnItemClickSearchingWord(itemClickedIndex, fromUser);
        }
    }
    #endregion

    #region Game methods

    protected static List<char> GetStillLettersPullRoundEnded(Board board, HandLetters handLetters)
    {
        return BaseLettersPull.GetLettersPullSpecial(board, handLetters);
    }

    /// <summary>
    /// Forwards to ExecuteSaveGameTask. A userWordIndex of -1 is the default when no user word is
    /// given, and executeSynchronously picks between running the save inline or in the background.
    /// </summary>
    public void SaveGame(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex = -1, bool isRoundEnd = false)
    {
        ExecuteSaveGameTask(whatToStore, executeSynchronously, userWordIndex, isRoundEnd);
    }

    /// <summary>
    /// Returns null when there is no current driven round. The base GetCurrentDrivenGameRound
    /// always returns null, and false asks it not to log an error.
    /// </summary>
    public DrivenGameWord? GetCurrentDrivenGameSelectedWord()
    {
        return GetCurrentDrivenGameRound(false)?.TopWord;
    }

    /// <summary>
    /// After saving in a tournament session, the remaining round time is reset to -1.
    /// </summary>
    public virtual void SavingDone(bool isRoundEnd)
    {
        if (IsTournamentSession)
        {
            TournamentDataHandler.CurrentRemainingRoundTime = -1;
        }
    }
    #endregion

    #region   Tournament methods

    protected void SendTournamentRoundResult(bool displayProgressDialog = false)
    {
        // The task is started without being awaited, so this method returns at once. It receives
        // the current number of stored moves.
        new SendTournamentRoundResultTask(StoredMovesHistory.Count, displayProgressDialog).DoInBackgroundAsync();
    }
    #endregion

    #region Init methods

    /// <summary>
    /// The base handler gets first chance at the key. Chat input then takes priority over replay,
    /// and nothing else runs while a menu is open or the game is paused. The return value tells the
    /// caller whether the key was consumed.
    /// </summary>
    protected override bool EnterKeyPressed(bool isCtrlKeyPressed)
    {
        bool keyHandled = base.EnterKeyPressed(isCtrlKeyPressed);
        if (!keyHandled && !IsSomeMenuDisplayed)
        {
            if (IsEnteringTchatMessage)
            {
                SendTchatMessage();
                if (PlatformTool.IsMacOs)
                {
                    // On macOS the chat entry gets focus back 200 ms after sending, on the UI
                    // thread.
                    DelayTool.DelayUiThreadAction(200, () => TchatLayout.FocusEntry());
                }
                keyHandled = true;
            }
            else if (!IsGameInPause)
            {
                if (IsInReplay)
                {
                    MakeReplayEvolve(isCtrlKeyPressed);
                    keyHandled = true;
                }
            }
        }
        return keyHandled;
    }

    /// <summary>
    /// Click detection must be attached after the base class has built MainLayout.
    /// </summary>
    protected override void InitMainLayout()
    {
        base.InitMainLayout();
        InitPageClickDetection();
    }

    /// <summary>
    /// Off mobile, one pointer recognizer on MainLayout forwards press, move, release and exit,
    /// with positions relative to MainLayout, to the page's mouse handlers. On desktop, the X
    /// coordinate of press, move and release also drives the right-panel resize handler; exit is
    /// not forwarded to it.
    /// </summary>
    private void InitPageClickDetection()
    {
        if (!PlatformTool.IsMobile)
        {
            List<GestureRecognizer> gestures = [];
            PointerGestureRecognizer onPointerPressedGestureRecognizer = new();
            onPointerPressedGestureRecognizer.PointerPressed += (s, e) =>
            {
                Point point = e.GetPosition(MainLayout)!.Value;
                OnLeftClickDown(point.X, point.Y);
                if (PlatformTool.IsDesktop)
                {
                    RightPanelResizeHandler.OnMouseClickDown(point.X);
                }
            };
            onPointerPressedGestureRecognizer.PointerMoved += (s, e) =>
            {
                Point point = e.GetPosition(MainLayout)!.Value;
                OnMouseMove(point.X, point.Y);
                if (PlatformTool.IsDesktop)
                {
                    RightPanelResizeHandler.OnMouseMove(point.X);
                }
            };
            onPointerPressedGestureRecognizer.PointerReleased += (s, e) =>
            {
                Point point = e.GetPosition(MainLayout)!.Value;
                OnLeftClickUp(point.X, point.Y);
                if (PlatformTool.IsDesktop)
                {
                    RightPanelResizeHandler.OnMouseClickUp(point.X);
                }
            };
            onPointerPressedGestureRecognizer.PointerExited += (s, e) =>
            {
                Point point = e.GetPosition(MainLayout)!.Value;
                OnMouseLeave(point.X, point.Y);
            };
            gestures.Add(onPointerPressedGestureRecognizer);
            // Clearing first means a repeated call replaces the recognizer rather than stacking
            // duplicate handlers.
            MainLayout.GestureRecognizers.Clear();
            foreach (GestureRecognizer gesture in gestures)
            {
                MainLayout.GestureRecognizers.Add(gesture);
            }
        }
    }
    #endregion

    #region Replay methods

    /// <summary>
    /// Without Ctrl, Enter moves forward in two presses: the first press, with the list hidden,
    /// shows it, and the next press, while rounds remain, hides it and advances. With Ctrl, a
    /// visible list is hidden, and a hidden list past round 1 is shown again for the previous
    /// round. For example, at round 3 with the list hidden, Enter shows the list, and Enter again
    /// hides it and moves to round 4.
    /// </summary>
    private void MakeReplayEvolve(bool isCtrlKeyPressed)
    {
        if (!isCtrlKeyPressed)
        {
            if (IsReplayWordsListVisible)
            {
                if (ReplayRoundNumber < Board.MovesNumber)
                {
                    ClickOnHideShowListButton();
                    TryGoToNextReplayRound();
                }
            }
            else
            {
                ClickOnHideShowListButton();
            }
        }
        else
        {
            if (IsReplayWordsListVisible)
            {
                ClickOnHideShowListButton();
            }
            else if (ReplayRoundNumber > 1)
            {
                ClickOnHideShowListButton();
                TryGoToPreviousReplayRound();
            }
        }
    }

    /// <summary>
    /// Keyboard stepping obeys the same enabled state as the on-screen buttons: MainButton for
    /// forward and ReplayLeftButton for backward.
    /// </summary>
    protected virtual void TryGoToNextReplayRound()
    {
        if (MainButton != null && MainButton.IsButtonEnabled)
        {
            GoToNextReplayRound();
        }
    }

    protected virtual void TryGoToPreviousReplayRound()
    {
        if (ReplayLeftButton.IsButtonEnabled)
        {
            GoToPreviousReplayRound();
        }
    }

    /// <summary>
    /// Forward and backward stepping differ only in the first flag passed to GoToReplayRoundNumber.
    /// </summary>
    protected void GoToNextReplayRound()
    {
        GoToReplayRoundNumber(true, true, true, false);
    }

    protected void GoToPreviousReplayRound()
    {
        GoToReplayRoundNumber(false, true, true, false);
    }

    /// <summary>
    /// The main button is clicked only when no menu is open and the button is enabled.
    /// </summary>
    protected virtual void TryClickOnMainButton(bool isCtrlKeyPressed)
    {
        if (!IsSomeMenuDisplayed && MainButton.IsButtonEnabled)
        {
            ClickOnMainButton(true, isCtrlKeyPressed);
        }
    }
    #endregion

    #region New hand methods

    /// <summary>
    /// A driven game round supplies its saved hand. In that case the result is LETTERS_REJECTED
    /// when the round says so, BAG_EMPTY when no letters remain to draw for that hand, and DEFAULT
    /// otherwise. Without a driven round, a hand is generated from the stored settings, and the
    /// round vocabulary level is overridden only when generation returns a level different from the
    /// stored one. newHandAction is called in every case.
    /// </summary>
    private void GenerateNewHand(LettersPullMode lettersPullMode, HandLetters handLetters, Action<HandLetters> newHandAction, bool quietly)
    {
        HandLetters.GenerateHandResult generateHandResult;
        DrivenGameRound? drivenGameRound = GetCurrentDrivenGameRound(true);
        HandLetters newHand;
        if (drivenGameRound != null)
        {
            HandLetters lastSavedCurrentHand = new(drivenGameRound.HandLetters);
            if (drivenGameRound.LettersRejected)
            {
                generateHandResult = HandLetters.GenerateHandResult.LETTERS_REJECTED;
            }
            else
            {
                // An empty letters pull for the saved hand means the bag has run out.
                generateHandResult = BaseLettersPull.GetLettersPull(Board, lastSavedCurrentHand).Count == 0 ? HandLetters.GenerateHandResult.BAG_EMPTY : HandLetters.GenerateHandResult.DEFAULT;
            }
            newHand = lastSavedCurrentHand;
        }
        else
        {
            (generateHandResult, VocLevel vocLevel) = HandLetters.GenerateNewHand(handLetters, lettersPullMode, Board, StoredGameSettings, StoredIsJokerGame, StoredOdsNum, StoredVocLevel);
            if (StoredVocLevel != vocLevel)
            {
                RoundVocLevel = vocLevel;
            }
            newHand = new(handLetters);
        }
        // The empty-bag toast is suppressed in tournament sessions and on quiet calls; tiny
        // screens get the short variant.
        if (generateHandResult == HandLetters.GenerateHandResult.BAG_EMPTY && !BasePage.IsTournamentSession && !quietly)
        {
            ShowToast("Il n'y a plus de lettres dans le sac", !BasePage.ScreenTool.IsTinyScreen(), false, false);
        }
        SetLettersHaveBeenRejected(generateHandResult == HandLetters.GenerateHandResult.LETTERS_REJECTED);
        newHandAction(newHand);
    }

    /// <summary>
    /// These hooks do nothing and return null in the base page, so the driven-game branch of
    /// GenerateNewHand runs only when a subclass overrides them.
    /// </summary>
    protected virtual void SetLettersHaveBeenRejected(bool lettersHaveBeenRejected)
    {
    }

    protected virtual DrivenGameRound? GetCurrentDrivenGameRound(bool logError)
    {
        return null;
    }
    #endregion

    #region Top Buttons methods

    /// <summary>
    /// Searches a copy of the board, so recomputing cross-checks never changes the live board. It
    /// returns null when no move is found at the given level, and true at ADULT or above. Below
    /// ADULT it runs a second search at ADULT and compares the best scores: for example, 30 at the
    /// lower level against 30 at ADULT gives true, and 30 against 42 gives false. The comparison
    /// vocLevel &lt; ADULT relies on the enum's ordering.
    /// </summary>
    public static bool? DoesTopCorrespondsToVocLevel(HandLetters handLetters, Board board, GameSettings gameSettings, int odsNum, VocLevel vocLevel)
    {
        bool dictionaryMode = vocLevel == VocLevel.ADULT;
        Board boardCopy = new(board);
        boardCopy.UpdateAllCrossChecks(odsNum, vocLevel);
        SolutionsList bestSolutionsList = FindWordsHelper.FindBestMoves(BasePage.PlatformDependant, null, boardCopy, handLetters.NewHandTable, gameSettings, dictionaryMode, odsNum, vocLevel, -1);
        if (bestSolutionsList.Empty)
        {
            return null;
        }
        if (vocLevel < VocLevel.ADULT)
        {
            int maxPoints = bestSolutionsList.BestScore.first;
            boardCopy.UpdateAllCrossChecks(odsNum, VocLevel.ADULT);
            bestSolutionsList = FindWordsHelper.FindBestMoves(BasePage.PlatformDependant, null, boardCopy, handLetters.NewHandTable, gameSettings, true, odsNum, VocLevel.ADULT, maxPoints);
            int maxPointsVoc = bestSolutionsList.BestScore.first;
            return maxPoints >= maxPointsVoc;
        }
        else
        {
            return true;
        }
    }
    #endregion

    #region Options menu methods

    /// <summary>
    /// ShouldDisplayOptionsButton decides what this button does: open the options menu or check the
    /// word.
    /// </summary>
    protected void ClickOnCheckWordOrOptionsButton(string tirage, string word)
    {
        if (ShouldDisplayOptionsButton)
        {
            OpenOptionsMenu();
        }
        else
        {
            ClickOnCheckWordButton(tirage, word);
        }
    }

    /// <summary>
    /// When the check-word bubble is showing, it is dismissed, marked as validated and followed by
    /// the menu bubble. The word info is displayed in every case.
    /// </summary>
    private void ClickOnCheckWordButton(string tirage, string word)
    {
        if (IsShowingBubble(BubbleStep.CHECK_WORD))
        {
            TryDismissBubble();
            BubbleHasBeenValidated(BubbleStep.CHECK_WORD);
            TryDisplayMenuBubble(false);
        }
        DisplayWordInfo(tirage, word);
    }
    #endregion

    #region Menu methods

    /// <summary>
    /// The three menus open the same way: compute the height, place the menu relative to
    /// MoreButton, then show it over the dimmed background. Only this one marks the MENU bubble as
    /// validated.
    /// </summary>
    protected void OpenMoreMenu()
    {
        double menuHeight = UpdateMoreMenuButtonsLayout();
        AdjustMenuLocation(MoreMenuOverallGrid, MoreMenuGrid, MoreButton, menuHeight);
        MoreMenuOverallGrid.IsVisible = true;
        SetMenuBackgroundOpacityViewVisible(true);
        BubbleHasBeenValidated(BubbleStep.MENU);
    }

    private void OpenSettingsMenu()
    {
        double menuHeight = UpdateSettingsMenuLayout();
        AdjustMenuLocation(SettingsMenuOverallGrid, SettingsMenuGrid, MoreButton, menuHeight);
        SettingsMenuOverallGrid.IsVisible = true;
        SetMenuBackgroundOpacityViewVisible(true);
    }

    protected void OpenOptionsMenu()
    {
        double menuHeight = UpdateOptionsMenuLayout();
        AdjustMenuLocation(OptionsMenuOverallGrid, OptionsMenuGrid, MoreButton, menuHeight);
        OptionsMenuOverallGrid.IsVisible = true;
        SetMenuBackgroundOpacityViewVisible(true);
    }

    /// <summary>
    /// The outer grid positions the menu through its column 0 (left margin), column 2 (right
    /// margin) and row 0 (top margin). The menu's right edge sits 4 to the left of the button's x,
    /// and the left margin is at least 4. For example, with width 400, x 350 and a menu 200 wide,
    /// the right margin is 54 and the left 146; with a menu 380 wide, the left margin is clamped to
    /// 4 and the right becomes 16.
    /// </summary>
    private void AdjustMenuLocation(Grid menuOverallGrid, Grid menuGrid, View triggeringButton, double menuHeight)
    {
        (double x, double y) = GetAbsolutePosition(triggeringButton);
        double widthPx = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width);
        double menuGridWidth = menuGrid.Measure(double.PositiveInfinity, menuHeight).Width;
        double rightMargin = Math.Max(0, widthPx - x + 4);
        double leftMargin = Math.Max(4, widthPx - rightMargin - menuGridWidth);
        rightMargin = Math.Max(0, widthPx - leftMargin - menuGridWidth);
        double newTop;
        // The menu normally ends 4 above the button, for example y 500 and height 300 give top
        // 196. In tiny landscape it instead ends level with the button's bottom edge. The top is
        // never less than 4.
        if (ScreenTool.IsLandscape() && ScreenTool.IsTinyScreen())
        {
            newTop = Math.Max(4, y - menuHeight + triggeringButton.Height);
        }
        else
        {
            newTop = Math.Max(4, y - menuHeight - 4);
        }
        menuOverallGrid.ColumnDefinitions[0].Width = new (leftMargin);
        menuOverallGrid.ColumnDefinitions[2].Width = new (rightMargin);
        menuOverallGrid.RowDefinitions[0].Height = new (newTop);
        menuGrid.HeightRequest = menuHeight;
    }

    /// <summary>
    /// The base only changes the chosen word; overrides can also update the move history.
    /// </summary>
    protected virtual void ChangeChosenWordAndUpdateMoveHistory(int wordIndex, bool synchronousSave)
    {
        ChangeChosenWord(wordIndex);
    }

    /// <summary>
    /// Resets the game in a fixed order: it resumes a paused game, clears the stored game, board,
    /// timers and top views, replaces TrainingManager, installs a default hand and empty history,
    /// then refreshes the UI with no move. START_DIRECTLY then begins the game, SHOW_START_DIALOG
    /// shows the start dialog for drivenGame, and any other value only resets.
    /// </summary>
    protected virtual void StartNewGame(bool closeMenu, DrivenGame? drivenGame, StartNewGameActionType startNewGameActionType = StartNewGameActionType.SHOW_START_DIALOG)
    {
        if (PlatformTool.IsMacOs && TchatLayout != null)
        {
            UnfocusTchat();
        }
        UpdateReplayButtons(true);
        RemoveStoredGame();
        if (IsGameInPause)
        {
            PauseResumeGame(false);
        }
        ResetBoard();
        StopTimer();
        StopBetweenRoundsTimer();
        HighlightWordTopView.Reset();
        FlashTopView.Reset();
        TrainingManager = new();
        InitCurrentAndBaseHandLetters(CreateDefaultHandLetters());
        InitStoredMovesHistory();
        ResetHandLettersLayout();
        SetHandLettersControlButtonsVisible(false);
        UpdateValidateButtonState();
        UpdateAboveHandReliquate();
        UpdateNewMoveUi(null, -1, false);
        UpdateWordBoardScore();
        if (closeMenu)
        {
            CloseMenuLayout(null);
        }
        if (startNewGameActionType == StartNewGameActionType.START_DIRECTLY)
        {
            BeginGame();
        }
        else if (startNewGameActionType == StartNewGameActionType.SHOW_START_DIALOG)
        {
            ShowGameStartDialog(drivenGame);
        }
    }

    /// <summary>
    /// Toggles pause. Both top views are invalidated so they redraw for the new state, and the More
    /// menu items are refreshed unless only the timer is affected.
    /// </summary>
    public void PauseResumeGame(bool onlyTime)
    {
        if (IsGameInPause)
        {
            ResumeGame(onlyTime);
        }
        else
        {
            PauseGame(onlyTime);
        }
        ArrowAndCluesTopView.Invalidate();
        WordScoreTopView.Invalidate();
        if (!onlyTime)
        {
            UpdateMoreMenuItemsLayout();
        }
    }

    private void InitStoredMovesHistory()
    {
        BoardImpl.InitStoredMovesHistory();
    }

    /// <summary>
    /// Refreshes the board squares, then the words list, the max score and the hand. A null
    /// squaresToUpdate is passed through to UpdateBoardUi.
    /// </summary>
    public void UpdateNewMoveUi(IEnumerable<Square>? squaresToUpdate = null, int userWordIndex = -1, bool displayList = false)
    {
        UpdateBoardUi(squaresToUpdate);
        UpdateBestWordsList(userWordIndex, displayList);
        UpdateMaxScoreUi();
        UpdateHandUi();
    }

    /// <summary>
    /// With no last move the list is empty. FillWordsList may adjust userWordIndex, and the chosen
    /// word of the last move becomes the selected item. The hide-list button shows only when the
    /// list has entries and the page allows it.
    /// </summary>
    protected virtual void UpdateBestWordsList(int userWordIndex, bool displayList)
    {
        SolutionsList legalMoves = [];
        MoveResult? lastMoveResult = Board.WordsHistory.LastMoveResult;
        if (lastMoveResult != null)
        {
            userWordIndex = FillWordsList(lastMoveResult, legalMoves, userWordIndex, MinDisplayedWordsNumber);
        }
        BestWordsListSource itemsSource = BestWordsListSource.NewInstance(legalMoves);
        if (lastMoveResult != null)
        {
            itemsSource.SelectedItemIndex = lastMoveResult.ChosenWordIndex;
        }
        itemsSource.UserWordItemIndex = userWordIndex;
        SetItemsSource(itemsSource);
        GetHideListButtonToDisplay(ShouldShowRightHideListButton).IsVisible = !legalMoves.Empty && CanDisplayShowHideListButton();
    }

    protected void SetItemsSource(BestWordsListSource itemsSource)
    {
        BestWordsListView.ItemsSource = itemsSource;
    }

    protected virtual bool CanDisplayShowHideListButton()
    {
        return true;
    }

    /// <summary>
    /// Adds solutions in list order, each with its weight, marking the chosen and top-scoring ones.
    /// The first solution's score counts as the maximum. Adding stops 100 entries after the last
    /// maximum-score word, but never before realMinWordsNumber entries, so the user's word stays in
    /// the list. For example, with scores 50, 50, 40 and a minimum of 20, it stops at index 101
    /// (102 entries); with userWordIndex 150 it stops at index 150. Nothing is added when the
    /// move's points are negative or there are no solutions.
    /// </summary>
    protected virtual int FillWordsList(MoveResult moveResult, SolutionsList legalMoves, int userWordIndex, int minWordsNumber)
    {
        NewWord newWord = moveResult.CurrentMove!;
        AssertTool.AssertNotNull(newWord);
        if (newWord.Points >= 0)
        {
            if (!moveResult.SolutionsList.Empty)
            {
                WeightedSolution? wrappedSolution = moveResult.SolutionsList.GetWeightedSolution(0);
                AssertTool.AssertNotNull(wrappedSolution);
                int maxPoints = wrappedSolution.NewWord.Points;
                int realMinWordsNumber = Math.Max((userWordIndex + 1), minWordsNumber);
                int indexOfFirstWordWithCommonSquares = -1;
                for (int i = 0; i < moveResult.SolutionsList.Count; i++)
                {
                    WeightedSolution? wrappedSolution2 = moveResult.SolutionsList.GetWeightedSolution(i);
                    AssertTool.AssertNotNull(wrappedSolution2);
                    NewWord newWord2 = wrappedSolution2.NewWord;
                    bool isSelectedWord = i == moveResult.ChosenWordIndex;
                    bool isTopWord = newWord2.Points == maxPoints;
                    legalMoves.Add(HandleWordToAddToBestWordsList(newWord2, i, isSelectedWord, isTopWord), wrappedSolution2.Weight);
                    if (indexOfFirstWordWithCommonSquares == -1 && newWord2.Points < maxPoints)
                    {
                        // The index is set at the first lower score, to the entry just before it:
                        // the last word with the maximum score.
                        indexOfFirstWordWithCommonSquares = i - 1;
                    }
                    if (indexOfFirstWordWithCommonSquares > -1 && i >= indexOfFirstWordWithCommonSquares + 100 && i + 1 >= realMinWordsNumber)
                    {
                        break;
                    }
                }
            }
        }
        return userWordIndex;
    }

    /// <summary>
    /// The base adds each word unchanged; overrides can substitute or mark words before they enter
    /// the list.
    /// </summary>
    protected virtual NewWord HandleWordToAddToBestWordsList(NewWord word, int wordIndex, bool isSelectedWord, bool isTopWord)
    {
        return word;
    }
    #endregion
}

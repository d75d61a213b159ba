/*
 * Builds the board page's menus and keeps the hand's control buttons in step with the word being
 * entered. The options menu is rebuilt row by row from OptionsMenuItems, and its total height is
 * returned to the caller. The more-menu, settings and options item lists are chosen by platform,
 * online mode and game state, and their order is the order shown. Taking back all letters first
 * returns dropped tiles to the hand, then resets the TrainingManager, then refreshes the hand,
 * board, score and buttons in turn. Full-size, input-transparent overlay views are stacked on the
 * board grid. Adding a letter from the hand is allowed only once CanAddLetter has passed.
 */
using System.Collections.Generic;

using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Button = Microsoft.Maui.Controls.Button;
using ColumnDefinition = Microsoft.Maui.Controls.ColumnDefinition;
using Colors = TalreLia.utils.Colors;
using Grid = Microsoft.Maui.Controls.Grid;
using Image = Microsoft.Maui.Controls.Image;
using Label = Microsoft.Maui.Controls.Label;
using RowDefinition = Microsoft.Maui.Controls.RowDefinition;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

namespace TalreLia.pages
{
    public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
    {
        /// <summary>
        /// Returns the height the options menu needs: the menu's vertical padding plus one row
        /// height per item. The info button shares the row, so it adds nothing. For example, three
        /// items on a normal screen give padding + 3 × 45.
        /// </summary>
        private double UpdateOptionsMenuLayout()
        {
            // Rows are rebuilt from scratch on every call, so clearing first keeps a second call
            // from duplicating them.
            OptionsMenuButtonsLayout.Children.Clear();

            double totalHeight = BaseMenuLayout.menuPadding.VerticalThickness;
            foreach (OptionsMenuItem optionsMenuItem in OptionsMenuItems)
            {
                // The row height is 37 on a tiny landscape screen, 41 on a tiny portrait screen
                // and 45 otherwise, with a padding of 8, 10 or 12 to match.
                double menuHeight = (ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 37 : 41) : 45);
                double padding = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 8 : 10) : 12;
                totalHeight += menuHeight;
                CustomStackLayout stackLayout = new CustomStackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5.0, 0.0)
                };

                ContextualMenuButton button = new ContextualMenuButton
                {
                    HeightRequest = menuHeight,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                    Children =
                    {
                        stackLayout
                    }
                };

                // The checkbox fills the row minus padding on both sides: 45 − 2 × 12 = 21. The
                // tiny-screen pairs also give 21 (37 − 16 and 41 − 20).
                double checkboxSize = menuHeight - 2 * padding;
                CustomImage checkbox = new CustomImage
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = checkboxSize,
                    WidthRequest = checkboxSize,
                    ImageSourceName = IsOptionEnabled(optionsMenuItem) ? "checkbox_checked_background" : "checkbox_unchecked_background"
                };

                // The toggle reads the stored state, writes and applies its inverse, then swaps
                // the image. The simplified-entry step runs before the toggle on every click of
                // that item, whichever way it is switched.
                button.Clicked += (sender, args) =>
                {
                    if (optionsMenuItem == OptionsMenuItem.SIMPLIFIED_ENTRY)
                    {
                        EnablingSimplifiedEntryOption();
                    }

                    // 'enable' is the state before the click, so the image is chosen inverted: an
                    // option that was on shows the unchecked box.
                    bool enable = IsOptionEnabled(optionsMenuItem);
                    StoreOption(optionsMenuItem, !enable);
                    OptionsMenuItemHelper.EnableOption(this, optionsMenuItem, !enable);
                    checkbox.ImageSourceName = enable ? "checkbox_unchecked_background" : "checkbox_checked_background";
                };

                Label checkboxLabel = new CustomBoldLabel
                {
                    Text = OptionsMenuItemHelper.GetDisplayName(optionsMenuItem),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(5.0, 0.0, 0.0, 0.0),
                    FontSize = ScreenTool.IsTinyScreen() ? 17 : 19,
                    TextColor = Colors.defaultTextColor
                };

                stackLayout.Children.Add(checkbox);
                stackLayout.Children.Add(checkboxLabel);

                CustomStackLayout rootStackLayout = new CustomStackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5.0, 0.0)
                };

                CustomImageGridButton infoButton = new CustomImageGridButton
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = menuHeight,
                    HeightRequest = menuHeight,
                    ImagePadding = padding,
                    ImageSourceName = "information_button_background",
                    HoverColor = PlatformDependant.SecondaryColorVeryTransparent,
                    ClickColor = PlatformDependant.SecondaryColorTransparent,
                    ForceTriggerIfClickedNotDown = PlatformTool.IsMacOs
                };

                // The info button only shows the option's explanation and never changes the
                // option.
                infoButton.Clicked += (sender, args) =>
                {
                    DisplayOkDialog(OptionsMenuItemHelper.GetExplanation(optionsMenuItem), "option_menu_button_explanation_dialog");
                };

                rootStackLayout.Children.Add(button);
                rootStackLayout.Children.Add(infoButton);

                // Each row is a horizontal stack holding the toggle button (checkbox and label)
                // followed by its info button.
                OptionsMenuButtonsLayout.Children.Add(rootStackLayout);
            }

            return totalHeight;
        }

        /// <summary>
        /// When a round is running and a word is being edited, the partial word is taken back; with
        /// no current word there is nothing to undo.
        /// </summary>
        private void EnablingSimplifiedEntryOption()
        {
            if (TrainingManager.IsRoundRunning && TrainingManager.CurrentWord != null)
            {
                ClickOnTakeBackAllLettersButton(updateWordType: TrainingManager.UpdateWordType.SPEC_SEND_UPDATE);
            }
        }

        /// <summary>
        /// The order matters. TakeBackAllLetters changes the model and collects the affected
        /// squares before any UI refresh. The board is then redrawn only for those squares, after
        /// the hand, and the buttons last so they see the final state.
        /// </summary>
        protected void ClickOnTakeBackAllLettersButton(SquareMove newStartSquare = null, TrainingManager.UpdateWordType updateWordType = TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, bool preventLastEnteredWordReset = false)
        {
            IEnumerable<Square> updatedSquares = TakeBackAllLetters(newStartSquare, updateWordType);

            TryResetBestWordsSelectedIndex();

            UpdateHandUi();

            UpdateBoardUi(updatedSquares);
            UpdateCurrentWordScoreUi(true, false, preventLastEnteredWordReset);

            UpdateHandLettersControlButtons();
        }

        /// <summary>
        /// TakeBackLastLetterButton is hidden on desktop and for online spectators or players
        /// waiting. It is enabled only while a word is being edited. Sort and shuffle need a
        /// running round with no word in progress, so during a round the two groups are never
        /// enabled together.
        /// </summary>
        protected void UpdateHandLettersControlButtons()
        {
            TakeBackLastLetterButton.IsVisible = !PlatformTool.IsDesktop && (!IsInOnlineMode || !(bool)Client.IsSpectatingOrWaitingForNewGame);

            bool isEditingWord = TrainingManager.CurrentWord != null;
            EnableTakeBackLastLetterButton(isEditingWord);

            bool enableHandLettersControlButton = TrainingManager.IsRoundRunning && !isEditingWord;
            EnableSortLettersButton(enableHandLettersControlButton);
            EnableShuffleLettersButton(enableHandLettersControlButton);
        }
        /// <summary>
        /// The chained assignment keeps this page's button and the copy in
        /// TopLeftAndHandAndTopRightContainerLayout in the same enabled state.
        /// </summary>
        private void EnableShuffleLettersButton(bool enable)
        {
            ShuffleLettersButton.IsButtonEnabled
                = this.TopLeftAndHandAndTopRightContainerLayout.ShuffleLettersButton.IsButtonEnabled
                = enable;
        }

        private void EnableSortLettersButton(bool enable)
        {
            SortLettersButton.IsButtonEnabled
                = this.TopLeftAndHandAndTopRightContainerLayout.SortLettersButton.IsButtonEnabled
                = enable;
        }

        private void EnableTakeBackLastLetterButton(bool enable)
        {
            TakeBackLastLetterButton.IsButtonEnabled = enable;
        }

        /// <summary>
        /// Returns the squares whose display must change: those in TrainingManager.UpdatedSquares
        /// before the reset, plus the new start square if one is given.
        /// </summary>
        protected IEnumerable<Square> TakeBackAllLetters(SquareMove newStartSquare, TrainingManager.UpdateWordType updateWordType)
        {
            TryResetUserWordAndHand();

            // The copy is taken before Init, so the squares of the abandoned word are kept for the
            // redraw whatever Init does to the manager's state.
            ISet<Square> updatedSquares = new HashSet<Square>(TrainingManager.UpdatedSquares);
            // With a new start square the previous selection is put in the UPDATE state, and
            // without one in the IDLE state.
            TrainingManager.Init(false, HandLetters, newStartSquare, StoredMaxPlayedLettersNumber, updateWordType, newStartSquare != null ? TrainingManager.PreviouslySelectedSquareState.UPDATE : TrainingManager.PreviouslySelectedSquareState.IDLE);

            if (newStartSquare != null)
            {
                updatedSquares.Add(new Square(newStartSquare));
            }

            // Hint bubbles about taking back, backspace or saving a word no longer apply once the
            // word is gone.
            if (IsShowingBubble(BubbleStep.TAKE_BACK_ALL_LETTERS) || IsShowingBubble(BubbleStep.BACKSPACE) || IsShowingBubble(BubbleStep.SAVE_WORD))
            {
                TryDismissBubble();
            }

            return updatedSquares;
        }

        /// <summary>
        /// Only acts while letters are being dropped. Each dropped tile goes back to the hand and
        /// is cleared from the board, then the drop list is emptied and the hand redrawn.
        /// </summary>
        private void TryResetUserWordAndHand()
        {
            if (TrainingManager.IsDroppingLetters)
            {
                // The loop runs over a copy, so it does not depend on DroppedSquares, which is
                // cleared after the loop.
                List<Square> droppedSquares = new List<Square>(TrainingManager.DroppedSquares);
                foreach (Square square in droppedSquares)
                {
                    BoardLetter boardLetter = Board.GetBoardLetter(square);
                    // Emptiness is read before the put-back attempt, so the log and the removal
                    // below use the square's state as it was on entry.
                    bool isEmpty = boardLetter.IsEmpty;
                    if (!TrainingManager.TryPutBackLetterInHand(Board, HandLetters, square))
                    {
                        string boardLetterString = isEmpty ? "<empty>" : boardLetter.ToString();
                        // A failed return to the hand is only logged; the board tile is still
                        // removed below, and the loop goes on.
                        Logger.Log("TryResetUserWordAndHand: could not put back tile [square = " + square + " / boardLetter = " + boardLetterString + " / hand = " + HandLetters + " / baseHand = " + BaseHandLetters + " / droppedSquaresCount = " + droppedSquares.Count + "]");
                    }

                    if (!isEmpty)
                    {
                        Board.RemoveTile(square);
                    }
                }

                TrainingManager.DroppedSquares.Clear();
                UpdateHandUi();
            }
        }

        /// <summary>
        /// After the base hand refresh, the hand area's background and the time bar are set to
        /// reflect whether a word is being entered.
        /// </summary>
        public override void UpdateHandUi()
        {
            base.UpdateHandUi();

            bool isEnteringWord = TrainingManager.IsEnteringWord;
            TopLeftAndHandAndTopRightContainerLayout.BackgroundColor = GetEnteringWordColor(isEnteringWord);
            TopTimeBarView.IsEnteringWord = isEnteringWord;
        }

        public Color GetEnteringWordColor(bool isEnteringWord)
        {
            // Desktop always keeps the primary color. On other platforms the entering-word color
            // is used only while a word is being entered.
            return !isEnteringWord || PlatformTool.IsDesktop ? PlatformDependant.PrimaryColor : Colors.GetEnteringWordBackgroundColor;
        }

        /// <summary>
        /// The list is cleared first because UpdateMoreMenuItems(list) asserts that it starts
        /// empty.
        /// </summary>
        private void UpdateMoreMenuItems()
        {
            MoreMenuItems.Clear();
            UpdateMoreMenuItems(MoreMenuItems);
        }

        /// <summary>
        /// Returns the height of the more-menu's top block. Score row: 30 on a tiny screen, 35
        /// otherwise. Info label: 25 plus 5. Separator: 1 plus its margins, counted only if either
        /// row is shown. For example, both rows on a normal screen give 35 + 30 + 1 + margins;
        /// neither row gives 0.
        /// </summary>
        protected virtual double InitMoreMenuTopLayout()
        {
            MoreContextualMenuScoreButton.IsVisible = ShouldSetMaxScoreMenuViewVisible;
            MoreContextualMenuInfoLabel.IsVisible = ShouldSetGameInfoMenuViewVisible;

            MoreMenuScoreItemsSeparatorView.IsVisible = ShouldSetMaxScoreMenuViewVisible || ShouldSetGameInfoMenuViewVisible;

            double total = 0;

            if (ShouldSetMaxScoreMenuViewVisible || ShouldSetGameInfoMenuViewVisible)
            {
                if (ShouldSetMaxScoreMenuViewVisible)
                {
                    double menuScoreHeight = ScreenTool.IsTinyScreen() ? 30.0 : 35.0;
                    MoreContextualMenuScoreButton.HeightRequest = menuScoreHeight;
                    total += menuScoreHeight;

                    UpdateMenuScoreUi();
                }

                if (ShouldSetGameInfoMenuViewVisible)
                {
                    double menuGameInfoHeight = 25.0;
                    MoreContextualMenuInfoLabel.HeightRequest = menuGameInfoHeight;
                    total += menuGameInfoHeight + 5;

                    UpdateMenuGameInfoUi();
                }

                total += 1 + MoreMenuLayout.separatorMargin.VerticalThickness;
            }

            return total;
        }

        private void UpdateMenuGameInfoUi()
        {
            MoreContextualMenuInfoLabel.FormattedText = TextTool.MakeBoldAndItalicAndRed("&&" + "Partie " + StoredGameSettings.GetDisplayName(false, true) + "&&", MoreContextualMenuInfoLabel.FontSize);
        }

        public void ClickOnMoreMenuScoreButton()
        {
            DisplayOkDialog(MenuScoreExplanation, "menu_score_explanation_dialog");
        }

        private void InitMoreMenuItems()
        {
            MoreMenuItems = new List<Pair<MoreMenuItem, string>>();
            UpdateMoreMenuItems(MoreMenuItems);
        }

        private void UpdateMoreMenuItems(List<Pair<MoreMenuItem, string>> moreMenuItems)
        {
            // Callers must pass an empty list; InitMoreMenuItems makes a new one, and
            // UpdateMoreMenuItems() clears the existing one.
            AssertTool.AssertIsTrue(moreMenuItems.Count == 0);
            AddMoreMenuItems(moreMenuItems);
        }

        /// <summary>
        /// Items are appended in display order: reliquat, road map, subclass additions, new game,
        /// spectate switch, PDF export, quit, leave, divider, settings.
        /// </summary>
        private void AddMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
        {
            List<char> stillLetters = GetStillLetters();
            int movesNumber = Board.MovesNumber;
            // Suffix for the road map item. With 3 moves and a round running it is " (coup 4 en
            // cours)". With no round running, 1 move gives " (1 coup joué)" and 2 give " (2 coups
            // joués)". With 0 moves it stays empty.
            string movesNumCurrentObj = "";
            if (TrainingManager.IsRoundRunning)
            {
                movesNumCurrentObj = " (coup " + (movesNumber + 1) + " en cours)";
            }
            else if (movesNumber > 0)
            {
                movesNumCurrentObj = " (" + movesNumber + " coup" + (movesNumber > 1 ? "s" : "") + " joué" + (movesNumber > 1 ? "s" : "") + ")";
            }

            if (ShowReliquateMenuItem)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.RELIQUATE, "Reliquat (" + stillLetters.Count + ")"));
            }

            if (ShowRoadmapMenuItem)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.ROAD_MAP, "Feuille de route" + movesNumCurrentObj));
            }

            // Subclass hook; its items land after the road map and before the new-game entry.
            AddAdditionalMoreMenuItems(items);

            if (CanRequestStartNewGame)
            {
                // Offline the entry is always added when allowed. Online it needs a game in
                // progress with the user playing, not spectating or waiting.
                if (!IsInOnlineMode || (Client.IsGameInProgress && !(bool)Client.IsSpectatingOrWaitingForNewGame))
                {
                    items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.START_NEW_GAME, StartNewGameMenuText));
                }
            }

            if (ShouldShowSwitchToSpectateButton)
            {
                // The label names the role to switch to: a spectator sees "Passer joueur".
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.SWITCH_TO_SPECTATOR, "Passer " + ((bool)Client.IsSpectating ? "joueur" : "spectateur")));
            }

            if (CanExportGameToPdf)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.EXPORT_GAME_TO_PDF, "Exporter la partie en PDF"));
            }

            if (!IsInOnlineMode && CanQuitGame)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.QUIT_GAME, "Quitter la partie"));
            }

            if (CanLeaveGame)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.LEAVE_ROOM, "Quitter " + Connector.TheRoomString));
            }

            if (ShouldAddMenuDivider)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.DIVIDER, ""));
            }

            if (ShouldAddMenuSettings)
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.SETTINGS, "Paramètres..."));
            }
        }

        /// <summary>
        /// Online only, for a spectator or waiting user, or when no game is in progress or the
        /// current one has ended.
        /// </summary>
        protected virtual bool ShouldShowSwitchToSpectateButton => IsInOnlineMode && ((bool)Client.IsSpectatingOrWaitingForNewGame || (bool)(!Client.IsGameInProgressAndNotEnded));

        protected virtual string StartNewGameMenuText => (IsInOnlineMode ? "Proposer" : "Commencer") + " une nouvelle partie";

        protected virtual void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
        {

        }

        /// <summary>
        /// Tutorial only offline, and in a tournament only while important bubbles remain.
        /// Shortcuts on desktop, rating on mobile. Reset of high scores only for the TALRELIA app
        /// offline. The divider and options always come last.
        /// </summary>
        private void InitSettingsMenuItems()
        {
            SettingsMenuItems = new List<SettingsMenuItem>();

            if (!IsInOnlineMode)
            {
                if (!IsTournamentSession || ImportantBubblesStillToDisplay)
                {
                    SettingsMenuItems.Add(SettingsMenuItem.FOLLOW_TUTO);
                }
            }

            if (PlatformTool.IsDesktop)
            {
                SettingsMenuItems.Add(SettingsMenuItem.SHOW_SHORTCUTS);
            }

            if (PlatformTool.IsMobile)
            {
                SettingsMenuItems.Add(SettingsMenuItem.RATE_APP);
            }

            SettingsMenuItems.Add(SettingsMenuItem.CONTACT_HELP_CENTER);

            SettingsMenuItems.Add(SettingsMenuItem.ABOUT);
            if (PlatformDependant.CurrentAppType == AppType.TALRELIA && !Connector.IsInOnlineMode)
            {
                SettingsMenuItems.Add(SettingsMenuItem.RESET_HIGH_SCORES);
            }

            SettingsMenuItems.Add(SettingsMenuItem.DIVIDER);
            SettingsMenuItems.Add(SettingsMenuItem.OPTIONS);
        }

        /// <summary>
        /// The list is cleared first because the helper asserts that it is empty.
        /// </summary>
        public void UpdateOptionsMenuItems()
        {
            OptionsMenuItems.Clear();
            UpdateOptionsMenuItems(OptionsMenuItems);
        }

        private void InitOptionsMenuItems()
        {
            OptionsMenuItems = new List<OptionsMenuItem>();
            UpdateOptionsMenuItems(OptionsMenuItems);
        }

        /// <summary>
        /// Items are added to the OptionsMenuItems field. Both callers pass that same list, so the
        /// assertion checks the list being filled. The order here is the menu order, and
        /// UpdateOptionsMenuLayout turns it into rows.
        /// </summary>
        private void UpdateOptionsMenuItems(List<OptionsMenuItem> optionMenuItems)
        {
            AssertTool.AssertIsTrue(optionMenuItems.Count == 0);

            if (PlatformTool.IsDesktop)
            {
                OptionsMenuItems.Add(OptionsMenuItem.SIMPLIFIED_ENTRY);
            }

            if (CanUseSimplifiedValidation)
            {
                OptionsMenuItems.Add(OptionsMenuItem.SIMPLIFIED_VALIDATION);
            }

            if (PlatformTool.IsDesktop)
            {
                OptionsMenuItems.Add(OptionsMenuItem.RIGHT_CLICK_FOR_VERTICAL_ENTRY);
                OptionsMenuItems.Add(OptionsMenuItem.LETTERS_ABOVE_BOARD);

                TryAddAlwaysDisplayReliquateOption(OptionsMenuItems);

                OptionsMenuItems.Add(OptionsMenuItem.INCREASE_HAND_LETTERS_SIZE);
            }
            else
            {
                // Non-desktop platforms get a keep-screen-on option in place of the desktop-only
                // entry options.
                OptionsMenuItems.Add(OptionsMenuItem.KEEP_SCREEN_ON);
            }

            OptionsMenuItems.Add(OptionsMenuItem.SELECTED_WORD_HIGHLIGHT);
            OptionsMenuItems.Add(OptionsMenuItem.SMOOTH_COLORS);

            if (CouldPlayAlerts)
            {
                OptionsMenuItems.Add(OptionsMenuItem.ENABLE_ALERTS_SOUND);
            }

            if (CouldPlayVibrationAlert)
            {
                OptionsMenuItems.Add(OptionsMenuItem.ENABLE_ALERTS_VIBRATION);
            }

            OptionsMenuItems.Add(OptionsMenuItem.DISPLAY_ALPHANUMERIC);
            OptionsMenuItems.Add(OptionsMenuItem.SORT_LETTERS_ALPHABETICALLY);

            OptionsMenuItems.Add(OptionsMenuItem.DISPLAY_BONUS_CASES_TEXT);

            // Sorting the battle players only applies online in TOPPING mode.
            if (IsInOnlineMode && CurrentTrainingMode == TrainingMode.TOPPING)
            {
                OptionsMenuItems.Add(OptionsMenuItem.SORT_BATTLE_PLAYERS_BY_SCORE);
            }

            if (CanAutomaticallyPauseGame)
            {
                OptionsMenuItems.Add(OptionsMenuItem.ENABLE_AUTOMATIC_PAUSE);
            }

            // Board size reduction is offered on phones only, and full screen on Android only.
            if (PlatformTool.IsMobile)
            {
                if (PlatformTool.IsPhone)
                {
                    OptionsMenuItems.Add(OptionsMenuItem.REDUCE_BOARD_SIZE);
                }

                if (PlatformTool.IsAndroid)
                {
                    OptionsMenuItems.Add(OptionsMenuItem.FULL_SCREEN);
                }
            }

            if (PlatformTool.IsAndroid || PlatformTool.IsWindows)
            {
                OptionsMenuItems.Add(OptionsMenuItem.INCREASE_TILES_SPACE);
            }
        }

        protected void TryAddAlwaysDisplayReliquateOption(List<OptionsMenuItem> optionsMenuItems)
        {

        }

        /// <summary>
        /// Offline there are no online player lists to re-sort, so nothing happens.
        /// </summary>
        public void UpdateBattlePlayersSortUi()
        {
            if (IsInOnlineMode)
            {
                UpdateOnlineModeResultsLayout();
                TryResetSpectatePlayersLayout();
            }
        }

        /// <summary>
        /// The base rule only blocks dragging while the game is paused; subclasses may add
        /// conditions.
        /// </summary>
        public virtual bool CanDragLetter()
        {
            return !IsGameInPause;
        }

        /// <summary>
        /// Callers must check CanAddLetter first, because that check can show toasts and this
        /// method only asserts it. A joker takes the first queued letter: with a hand joker and
        /// ['E','S'], 'E' is added as a joker and ['S'] is left.
        /// </summary>
        public void TryAddLetter(int handTileIndex, CustomList<char> jokerLettersToInsert)
        {
            AssertTool.AssertIsTrue(CanAddLetter(handTileIndex));

            char letter = HandLetters.GetLetterAt(handTileIndex).Value;
            char letterToAdd = LettersHelper.IsJoker(letter) ? jokerLettersToInsert.RemoveAt(0) : letter;

            AddLetter(handTileIndex, letterToAdd, LettersHelper.IsJoker(letter), true);
        }

        /// <summary>
        /// An empty hand slot returns false silently. Otherwise there must be a valid current
        /// square. Without simplified entry, an occupied square is refused with a toast suggesting
        /// that option. A missing or invalid square gets the generic toast.
        /// </summary>
        public bool CanAddLetter(int handTileIndex)
        {
            if (HandLetters.GetLetterAt(handTileIndex).HasValue)
            {
                if (TrainingManager.CurrentSquare != null && ((Square)TrainingManager.CurrentSquare).IsValid)
                {
                    if (!IsSimplifiedEntryEnabled && !Board.GetBoardLetter((Square)TrainingManager.CurrentSquare).IsEmpty)
                    {
                        ShowToast("Activez la saisie simplifiée si vous n'utilisez pas le clavier", !ScreenTool.IsTinyScreen());
                        return false;
                    }

                    return true;
                }

                ShowToast("Impossible d'ajouter la lettre à la suite", !ScreenTool.IsTinyScreen());
            }

            return false;
        }

        private void InitDragHoverLayout()
        {
            // Input transparency lets the drag overlay cover the whole main grid while taps still
            // reach the controls beneath it.
            DragHoverLayout = new DragHoverLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            MainGrid.Children.Add(DragHoverLayout);
        }

        private void InitBoardArrowAndCluesView()
        {
            // Each board overlay fills BoardContainerGrid and is input-transparent, so it draws
            // over the board without taking taps.
            ArrowAndCluesTopView = new ArrowAndCluesTopView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            BoardContainerGrid.Children.Add(ArrowAndCluesTopView);
        }

        private void InitBoardHighlightWordView()
        {
            HighlightWordTopView = new HighlightWordTopView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            BoardContainerGrid.Children.Add(HighlightWordTopView);
        }

        private void InitBoardFlashView()
        {
            FlashTopView = new FlashTopView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            BoardContainerGrid.Children.Add(FlashTopView);
        }

        private void InitBoardWordScoreTopView()
        {
            WordScoreTopView = new WordScoreTopView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };

            BoardContainerGrid.Children.Add(WordScoreTopView);
        }

        /// <summary>
        /// The pause layout is created and added only on the first init, so later calls reuse it.
        /// It is hidden on every init, and UpdatePauseUi then sets its real state.
        /// </summary>
        private void InitPauseUi(bool isFirstInit)
        {
            if (isFirstInit)
            {
                BoardPauseLayout = new BoardPauseLayout
                {
                    IsVisible = false
                };

                BoardContainerGrid.Children.Add(BoardPauseLayout);
            }

            BoardPauseLayout.IsVisible = false;
            UpdatePauseUi();
        }

        protected void UpdateCheckWordButtonImage()
        {
            // The same button shows either options or word checking, depending on
            // ShouldDisplayOptionsButton.
            CheckWordOrOptionsButton.ImageSourceName = ShouldDisplayOptionsButton ? "options_button_background" : "check_word_button_background";
        }

        /// <summary>
        /// Options replace the check button during an active tournament round (state neither IDLE
        /// nor GAME_ENDED). They also replace it for an online player in a game in progress that
        /// has not ended.
        /// </summary>
        private bool ShouldDisplayOptionsButton => (IsTournamentSession && TrainingManager.State != State.IDLE && TrainingManager.State != State.GAME_ENDED) || (IsInOnlineMode && !Client.IsSpectatingOrWaitingForNewGame && Client.IsGameInProgress && TrainingManager.State != State.GAME_ENDED);
    }
}

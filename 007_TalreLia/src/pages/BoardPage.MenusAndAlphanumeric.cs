/*
 * Keeps part of the board page in step with game state. It removes a word from the player's
 * solution list and moves the selection to match. It picks the main button's image, and in
 * duplicate tournament mode also whether the button is enabled. It draws the 1–15 and A–O markers
 * around the board. It also builds the more, settings and options menus: InitMenusLayout puts a
 * background and a fresh layout into each menu grid. The two Update…Layout methods rebuild the
 * button rows, attach a click handler chosen by a switch on the menu item, and return the height
 * the rows need.
 */
using System;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.pages
{
    public abstract partial class BoardPage
        : HandLettersPage, IGameStartDialogPage
    {
        #region methods

        /// <summary>
        /// Removes the solution at index and returns the list source now in use. It may only run
        /// while a round is running or in duplicate tournament mode. An index at or past the end
        /// changes nothing and returns the current source. Otherwise it builds a new source and
        /// moves the old selection to match: with selection 3 and index 1 the new selection is 2,
        /// and with selection 1 and index 3 it stays 1.
        /// </summary>
        protected UserWordsListSource RemoveWordAt(int index, bool stillHasTemporaryUserWord)
        {
            AssertTool.AssertIsTrue(TrainingManager.IsRoundRunning || IsDuplicateTournamentMode);
            UserWordsListSource wordsListAdapter = UserWordsListSource;
            AssertTool.AssertNotNull(wordsListAdapter);
            // Both values are read from the old source before it is replaced, because the new
            // source starts from the shortened list and knows nothing of the old selection.
            var hadTemporaryUserWord = wordsListAdapter.HasTemporaryWord;
            var selectedItemIndex = wordsListAdapter.SelectedItemIndex;
            UserWordsListSource newAdapter;
            // The solutions list is changed in place and then handed to the new source, so the old
            // and new sources see the same shortened list.
            SolutionsList wordsList = GetAdapter().Solutions;
            if (index < wordsList.Count)
            {
                wordsList.RemoveAt(index);
                newAdapter = CreateUserWordsListAdapter(wordsList, stillHasTemporaryUserWord);
                SetItemsSource(newAdapter);
                // Removing the selected word: if a temporary word existed, the selection is just
                // cleared; otherwise every letter is taken back.
                if (selectedItemIndex == index)
                {
                    if (hadTemporaryUserWord)
                    {
                        newAdapter.SelectedItemIndex = -1;
                    }
                    else
                    {
                        // The sender is null here and the update type asks for an update to be
                        // sent. The new source's selection is not set on this path.
                        ClickOnTakeBackAllLettersButton(null, TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, false);
                    }
                }
                else if (selectedItemIndex == -1)
                {
                    newAdapter.SelectedItemIndex = -1;
                }
                else if (selectedItemIndex > index)
                {
                    newAdapter.SelectedItemIndex = selectedItemIndex - 1;
                }
                else
                {
                    newAdapter.SelectedItemIndex = selectedItemIndex;
                }
            }
            else
            {
                // Out-of-range index: nothing is removed and no new source is made, so the caller
                // gets the same instance it already had.
                newAdapter = wordsListAdapter;
            }

            return newAdapter;
        }

        /// <summary>
        /// Both accessors cast the current adapter and yield null when it is not a
        /// UserWordsListSource.
        /// </summary>
        protected UserWordsListSource? UserWordsListSource => GetAdapter() as UserWordsListSource;
        protected UserWordsListSource? GetUserWordsListAdapter() => GetAdapter() as UserWordsListSource;

        /// <summary>
        /// Picks the main button's image from TrainingManager.State. The enabled flag is only
        /// changed in duplicate tournament mode, and only in three states: word validated, between
        /// rounds and searching for a word. In every other case the button keeps its previous
        /// enabled value.
        /// </summary>
        public virtual void UpdateValidateButtonState()
        {
            var imageName = "";

            switch (TrainingManager.State)
            {
                case State.IDLE:
                    imageName = "next_step_button_background";
                    break;
                case State.WORD_VALIDATED:
                    if (IsDuplicateTournamentMode)
                    {
                        // Enabled when a current word exists, or when the between-rounds timer is
                        // running and skipping the round is allowed.
                        MainButton.IsButtonEnabled = TrainingManager.CurrentWord != null || (IsBetweenRoundsTimerRunning && IsDuplicateModeRoundSkipAuthorized);
                    }
                    // With duplicate mode, no current word, the timer running and skipping
                    // allowed, the image is the next-step one. Any other duplicate case shows the
                    // save image, and non-duplicate play always shows next-step.
                    imageName = IsDuplicateTournamentMode && TrainingManager.CurrentWord == null && IsBetweenRoundsTimerRunning && IsDuplicateModeRoundSkipAuthorized ?
                        "next_step_button_background" : 
                        IsDuplicateTournamentMode
                        ? "save_button_background"
                        : "next_step_button_background";
                    break;
                case State.TOURNAMENT_BETWEEN_ROUNDS:
                    if (IsDuplicateTournamentMode)
                    {
                        MainButton.IsButtonEnabled = TrainingManager.CurrentWord != null;
                    }
                    imageName = IsDuplicateTournamentMode ? "save_button_background" : "next_step_button_background";
                    break;
                case State.GAME_ENDED:
                    imageName = GetGameEndedFindButtonImage;
                    break;
                case State.SEARCHING_FOR_WORD:
                    imageName = GetSearchingForWordValidateButtonImage();
                    if (IsDuplicateTournamentMode)
                    {
                        // While searching, duplicate mode lets the button be pressed either to
                        // skip the round, if that is allowed, or to submit a current word.
                        MainButton.IsButtonEnabled = IsDuplicateModeRoundSkipAuthorized || TrainingManager.CurrentWord != null;
                    }
                    break;
                default:
                    // An unexpected state trips the assertion. imageName is then still the empty
                    // string and is assigned as it is.
                    AssertTool.ShouldNotBeCalled();
                    break;
            }

            // The image is only assigned when the button exists; the enable branches above read
            // MainButton without this check.
            if (MainButton != null)
            {
                MainButton.ImageSourceName = imageName;
            }
        }

        private void InitNotInvasiveToast()
        {
            // 17 on tiny screens and 19 otherwise, the same sizes the menu labels use.
            var fontSize = ScreenTool.IsTinyScreen() ? 17 : 19;
            NotInvasiveToastLabel.FontSize = fontSize;
        }

        /// <summary>
        /// Shows or hides the marker strips around the board and sizes the board to make room for
        /// them. The top and left strips always go together; the bottom and right strips are added
        /// only when ShouldDisplayRightAndBottomAlphanum is set. Example: thickness 20 and board
        /// side 300 give 340×340 with all four strips, or 320×320 with only top and left.
        /// </summary>
        private void UpdateAlphanumericLayout()
        {
            if (ShouldDisplayAlphanumeric)
            {
                BoardColumnsNumbersTopLayout.IsVisible = true;
                BoardColumnsNumbersBottomLayout.IsVisible = ShouldDisplayRightAndBottomAlphanum;
                BoardRowsNumbersLeftLayout.IsVisible = true;
                BoardRowsNumbersRightLayout.IsVisible = ShouldDisplayRightAndBottomAlphanum;

                var alphanumericThickness = LayoutTool.GetAlphanumericLayoutThickness();
                var boardSide = LayoutTool.GetBoardSide(false);
                var width = boardSide + alphanumericThickness + (ShouldDisplayRightAndBottomAlphanum ? alphanumericThickness : 0);
                var height = boardSide + alphanumericThickness + (ShouldDisplayRightAndBottomAlphanum ? alphanumericThickness : 0);
                BoardLayout.WidthRequest = width;
                BoardLayout.HeightRequest = height;

                BoardColumnsNumbersTopLayout.HeightRequest = alphanumericThickness;
                BoardColumnsNumbersBottomLayout.HeightRequest = alphanumericThickness;
                BoardRowsNumbersLeftLayout.WidthRequest = alphanumericThickness;
                BoardRowsNumbersRightLayout.WidthRequest = alphanumericThickness;
                BoardColumnsNumbersTopLayout.MinimumHeightRequest = alphanumericThickness;
                BoardColumnsNumbersBottomLayout.MinimumHeightRequest = alphanumericThickness;
                BoardRowsNumbersLeftLayout.MinimumWidthRequest = alphanumericThickness;
                BoardRowsNumbersRightLayout.MinimumWidthRequest = alphanumericThickness;
                // The side strips are as tall as the board alone, so they line up with the tiles
                // and not with the corners.
                BoardRowsNumbersLeftLayout.HeightRequest = boardSide;
                BoardRowsNumbersRightLayout.HeightRequest = boardSide;

                // The top strip is indented by the left strip's width, and on the right by the
                // right strip's width when that strip is shown, so its labels sit over the board
                // columns. The bottom strip pads both sides equally because it only shows when the
                // right strip does.
                BoardColumnsNumbersTopLayout.Padding = new Thickness(alphanumericThickness, 0, ShouldDisplayRightAndBottomAlphanum ? alphanumericThickness : 0, 0);
                BoardColumnsNumbersBottomLayout.Padding = new Thickness(alphanumericThickness, 0);

                // Cleared first because this method can run again; without it each call would add
                // another 15 labels to each strip.
                BoardColumnsNumbersTopLayout.Children.Clear();
                BoardColumnsNumbersBottomLayout.Children.Clear();
                BoardRowsNumbersLeftLayout.Children.Clear();
                BoardRowsNumbersRightLayout.Children.Clear();

                var colRowLength = LayoutTool.GetBoardTileSide();
                // Text is three quarters of the strip thickness, for example 15 for a strip 20
                // wide.
                var fontSize = alphanumericThickness * 0.75;
                // A fixed 15 marks per side: i from 0 to 14 gives numbers 1 to 15 and letters 'A'
                // to 'O'.
                for (var i = 0; i < 15; i++)
                {
                    AddRowAndColAlphanumericMark(i, fontSize, colRowLength, alphanumericThickness);
                }
                // Measurements are invalidated after all the new size requests and children are in
                // place, so the next layout pass uses them.
                InvalidateAlphanumericLayoutMeasure();
            }
            else
            {
                BoardColumnsNumbersTopLayout.IsVisible = false;
                BoardColumnsNumbersBottomLayout.IsVisible = false;
                BoardRowsNumbersLeftLayout.IsVisible = false;
                BoardRowsNumbersRightLayout.IsVisible = false;

                // In MAUI a request of -1 means no request, so the board goes back to its
                // automatic size.
                BoardLayout.WidthRequest = -1;
                BoardLayout.HeightRequest = -1;
            }
        }

        /// <summary>
        /// Invalidates the four strips first and then the board and its container, so a size change
        /// in a strip carries up to the parents.
        /// </summary>
        private void InvalidateAlphanumericLayoutMeasure()
        {
            BoardColumnsNumbersTopLayout.InvalidateMeasure();
            BoardColumnsNumbersBottomLayout.InvalidateMeasure();
            BoardRowsNumbersLeftLayout.InvalidateMeasure();
            BoardRowsNumbersRightLayout.InvalidateMeasure();
            BoardLayout.InvalidateMeasure();
            BoardLayoutContainer.InvalidateMeasure();
        }

        /// <summary>
        /// Adds one mark of each kind for a single index: the number index+1 to the top and bottom
        /// strips and the letter 'A'+index to the left and right strips. Four separate labels are
        /// made because a view can sit in only one layout.
        /// </summary>
        private void AddRowAndColAlphanumericMark(int columnIndex, double fontSize, double colRowLength, double alphanumericThickness)
        {
            var numberLabelLeft = new CustomBoldLabel
            {
                Text = (columnIndex + 1).ToString(),
                FontSize = fontSize,
                TextColor = Colors.defaultTextColor
            };
            var numberLabelRight = new CustomBoldLabel
            {
                Text = (columnIndex + 1).ToString(),
                FontSize = fontSize,
                TextColor = Colors.defaultTextColor
            };
            var letterLabelTop = new CustomBoldLabel
            {
                Text = ((char)('A' + columnIndex)).ToString(),
                FontSize = fontSize,
                TextColor = Colors.defaultTextColor
            };
            var letterLabelBottom = new CustomBoldLabel
            {
                Text = ((char)('A' + columnIndex)).ToString(),
                FontSize = fontSize,
                TextColor = Colors.defaultTextColor
            };

            numberLabelLeft.VerticalTextAlignment = TextAlignment.Center;
            numberLabelLeft.HorizontalTextAlignment = TextAlignment.Center;
            numberLabelRight.VerticalTextAlignment = TextAlignment.Center;
            numberLabelRight.HorizontalTextAlignment = TextAlignment.Center;
            letterLabelTop.VerticalTextAlignment = TextAlignment.Center;
            letterLabelTop.HorizontalTextAlignment = TextAlignment.Center;
            letterLabelBottom.VerticalTextAlignment = TextAlignment.Center;
            letterLabelBottom.HorizontalTextAlignment = TextAlignment.Center;

            View numberLabelLeftView = numberLabelLeft;
            View numberLabelRightView = numberLabelRight;
            View letterLabelTopView = letterLabelTop;
            View letterLabelBottomView = letterLabelBottom;

            // Number labels are one tile wide and one strip high, so they run along the horizontal
            // strips. Letter labels below are the reverse: one strip wide and one tile high.
            numberLabelLeftView.HorizontalOptions = LayoutOptions.CenterAndExpand;
            numberLabelLeftView.VerticalOptions = LayoutOptions.Center;
            numberLabelLeftView.WidthRequest = colRowLength;
            numberLabelLeftView.HeightRequest = alphanumericThickness;

            numberLabelRightView.HorizontalOptions = LayoutOptions.CenterAndExpand;
            numberLabelRightView.VerticalOptions = LayoutOptions.Center;
            numberLabelRightView.WidthRequest = colRowLength;
            numberLabelRightView.HeightRequest = alphanumericThickness;

            letterLabelTopView.HorizontalOptions = LayoutOptions.Center;
            letterLabelTopView.VerticalOptions = LayoutOptions.CenterAndExpand;
            letterLabelTopView.WidthRequest = alphanumericThickness;
            letterLabelTopView.HeightRequest = colRowLength;

            letterLabelBottomView.HorizontalOptions = LayoutOptions.Center;
            letterLabelBottomView.VerticalOptions = LayoutOptions.CenterAndExpand;
            letterLabelBottomView.WidthRequest = alphanumericThickness;
            letterLabelBottomView.HeightRequest = colRowLength;

            // The top and bottom strips get numbers and the left and right strips get letters,
            // whatever the variable names suggest.
            BoardColumnsNumbersTopLayout.Children.Add(numberLabelLeftView);
            BoardColumnsNumbersBottomLayout.Children.Add(numberLabelRightView);
            BoardRowsNumbersLeftLayout.Children.Add(letterLabelTopView);
            BoardRowsNumbersRightLayout.Children.Add(letterLabelBottomView);
        }

        #endregion

        /// <summary>
        /// Rebuilds the three menus from scratch and hides them. The base setup runs first. Each
        /// grid is cleared so that repeated calls do not stack copies. The background is added
        /// before the menu layout, so the layout is drawn on top of it in the grid.
        /// </summary>
        protected override void InitMenusLayout()
        {
            base.InitMenusLayout();

            MoreMenuGrid.Children.Clear();
            SettingsMenuGrid.Children.Clear();
            OptionsMenuGrid.Children.Clear();

            MoreMenuOverallGrid.IsVisible = false;
            SettingsMenuOverallGrid.IsVisible = false;
            OptionsMenuOverallGrid.IsVisible = false;

            MoreMenuGrid.Children.Add((View)CreateMenuBackgroundView());
            SettingsMenuGrid.Children.Add((View)CreateMenuBackgroundView());
            OptionsMenuGrid.Children.Add((View)CreateMenuBackgroundView());

            // Fresh layout instances replace any earlier ones, so the properties point at the
            // views that are now in the grids.
            MoreMenuLayout = new MoreMenuLayout();
            SettingsMenuLayout = new SettingsMenuLayout();
            OptionsMenuLayout = new OptionsMenuLayout();

            MoreMenuGrid.Children.Add(MoreMenuLayout);
            SettingsMenuGrid.Children.Add(SettingsMenuLayout);
            OptionsMenuGrid.Children.Add(OptionsMenuLayout);
        }

        /// <summary>
        /// Maps a more-menu item to its click handler; subclasses can override the mapping. Quit
        /// game and leave room share the same handler, TryToQuit(false). An unknown item trips the
        /// assertion and returns null, and adding a null handler to an event in C# leaves the event
        /// unchanged.
        /// </summary>
        protected virtual EventHandler GetMoreMenuButtonClickEvent(MoreMenuItem moreMenuItem)
        {
            switch (moreMenuItem)
            {
                case MoreMenuItem.RELIQUATE:
                    return (sender, args) => ShowReliquateDialog();
                case MoreMenuItem.ROAD_MAP:
                    return (sender, args) => TryShowRoadMapDialog();
                case MoreMenuItem.SETTINGS:
                    return SettingsButton_OnClicked;
                case MoreMenuItem.START_NEW_GAME:
                    return (sender, args) => TryStartNewGame();
                case MoreMenuItem.SWITCH_TO_SPECTATOR:
                    // Asks the client to switch to spectating, then closes the menu. Client is
                    // dereferenced only when the button is clicked.
                    return (sender, args) =>
                    {
                        Client!.TrySwitchSpectate(true);
                        CloseMenuLayout();
                    };
                case MoreMenuItem.QUIT_GAME:
                case MoreMenuItem.LEAVE_ROOM:
                    return (sender, args) => TryToQuit(false);
                case MoreMenuItem.EXPORT_GAME_TO_PDF:
                    return (sender, args) => TryToExportGameToPdf();
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// Maps a settings-menu item to its click handler. The options item reuses the method that
        /// closes the current menu and then opens the options menu. The divider gets a handler that
        /// does nothing, and an unknown item returns null after the assertion.
        /// </summary>
        private EventHandler GetSettingsMenuButtonClickEvent(SettingsMenuItem settingsMenuItem)
        {
            switch (settingsMenuItem)
            {
                case SettingsMenuItem.FOLLOW_TUTO:
                    return (sender, args) => TryQuitTutoOrDoTutoAgain();
                case SettingsMenuItem.SHOW_SHORTCUTS:
                    return (sender, args) => ShowShortcutsDialog();
                case SettingsMenuItem.RATE_APP:
                    return (sender, args) => PlatformDependant!.OpenStorePage();
                case SettingsMenuItem.CONTACT_HELP_CENTER:
                    // Shows an OK dialog explaining how to contact support by e-mail. The key
                    // string passed with it differs from the keys used by the other dialogs.
                    return (sender, args) =>
                    {
                        var dialog = BaseOkDialog.NewInstance(this, "Si vous rencontrez un problème avec TalreLia, vous pouvez envoyer un e-mail à //contact@support.example//.", "send_email_to_renneto_explanation_dialog", true);
                        ShowDialog(dialog);
                    };
                case SettingsMenuItem.ABOUT:
                    return (sender, args) => ShowAboutDialog();
                case SettingsMenuItem.RESET_HIGH_SCORES:
                    return (sender, args) => ShowResetHighScoresDialog();
                case SettingsMenuItem.DIVIDER:
                    return (sender, args) => { };
                case SettingsMenuItem.OPTIONS:
                    return OptionsButton_OnClicked;
                default:
                    AssertTool.ShouldNotBeCalled();
                    return null;
            }
        }

        /// <summary>
        /// Asks for confirmation before deleting the best scores for the current training mode. The
        /// back button only carries a label. The delete button resets the scores and then closes
        /// the menu.
        /// </summary>
        private void ShowResetHighScoresDialog()
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, "Réinitialiser vos scores", "Voulez-vous supprimer vos meilleurs scores en " + TrainingModeHelper.GetDisplayName(CurrentTrainingMode) + " ?", "ask_reset_high_scores_dialog", true);
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Retour");
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Supprimer", () => {
                ResetHighScores(CurrentTrainingMode);
                CloseMenuLayout();
            });
            ShowDialog(dialog);
        }

        /// <summary>
        /// Deletes the stored results for the given mode and then shows a confirmation. The mode
        /// name in the message comes from CurrentTrainingMode, not from the parameter.
        /// </summary>
        private void ResetHighScores(TrainingMode trainingMode)
        {
            GameResultsHelper.DeleteGameResults(trainingMode);
            ShowDialog(BaseOkDialog.NewInstance(this, "Vos meilleurs score en " + TrainingModeHelper.GetDisplayName(CurrentTrainingMode) + " ont été réinitialisés.", "reset_high_scores_dialog", true));
        }

        /// <summary>
        /// Hands OpenSettingsMenu to CloseMenuLayout instead of calling it directly, so the switch
        /// from one menu to another goes through the close path.
        /// </summary>
        private void SettingsButton_OnClicked(object? sender, EventArgs eventArgs)
        {
            CloseMenuLayout(OpenSettingsMenu);
        }

        private void OptionsButton_OnClicked(object? sender, EventArgs eventArgs)
        {
            CloseMenuLayout(OpenOptionsMenu);
        }

        /// <summary>
        /// Makes a menu background in the menu colour that fills its grid cell. It is static and is
        /// called once for each of the three menus.
        /// </summary>
        private static IMenuBackgroundView CreateMenuBackgroundView()
        {
            MenuBackgroundView view = new MenuBackgroundView(Colors.menuBackgroundColor, true);
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            view.VerticalOptions = LayoutOptions.FillAndExpand;
            return view;
        }

        /// <summary>
        /// Rebuilds the more-menu buttons and returns their total height: vertical menu padding,
        /// plus the height of the top section, plus 1 for each divider, plus the row size for each
        /// button. With padding P, a top section T, three buttons and one divider on a normal
        /// screen, that is P + T + 3×45 + 1.
        /// </summary>
        private double UpdateMoreMenuButtonsLayout()
        {
            UpdateMoreMenuItems();
            double requestHeight = BaseMenuLayout.menuPadding.VerticalThickness;

            requestHeight += InitMoreMenuTopLayout();

            MoreMenuButtonsLayout.Children.Clear();
            foreach (Pair<MoreMenuItem, string> itemData in MoreMenuItems)
            {
                View dialogButton;
                if (itemData.first == MoreMenuItem.DIVIDER)
                {
                    dialogButton = new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.Black
                    };
                    ++requestHeight;
                }
                else
                {
                    // The row size and icon margins depend on screen class. Normal: row 45, left
                    // icon 45−24=21, right icon 21. Tiny landscape: 37, 21 and 17. Tiny portrait:
                    // 41, 21 and 19.
                    double size = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 37 : 41) : 45;
                    double marginSize = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 8 : 10) : 12;
                    double rightMargin = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 10 : 11) : 12;
                    requestHeight += size;
                    var horizontalStackLayout = new CustomStackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(5, 0)
                    };
                    var buttonLayout = new ContextualMenuButton
                    {
                        HeightRequest = size,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                        Children = { horizontalStackLayout }
                    };
                    // Each rebuilt button gets its own handler. The old buttons and their handlers
                    // leave the layout when it is cleared above.
                    buttonLayout.Clicked += GetMoreMenuButtonClickEvent(itemData.first);

                    double leftImageSize = size - 2 * marginSize;
                    var leftImage = new CustomImage
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = leftImageSize,
                        WidthRequest = leftImageSize,
                        ImageSourceName = MoreMenuItemsHelper.GetLeftIconImageSourceName(itemData.first)
                    };

                    var label = new CustomBoldLabel
                    {
                        Text = itemData.second,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Margin = new Thickness(5, 0, 8, 0),
                        FontSize = ScreenTool.IsTinyScreen() ? 17 : 19,
                        TextColor = Colors.defaultTextColor
                    };

                    horizontalStackLayout.Children.Add(leftImage);
                    horizontalStackLayout.Children.Add(label);

                    // A null right-image name means the row has no trailing icon; the label's
                    // FillAndExpand then takes the spare width.
                    var rightImageName = MoreMenuItemsHelper.GetRightImageSourceName(itemData.first);
                    if (rightImageName != null)
                    {
                        double rightImageSize = size - 2 * rightMargin;
                        var rightImage = new CustomImage
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HeightRequest = rightImageSize,
                            WidthRequest = rightImageSize,
                            Margin = new Thickness(0, 0, 10, 0),
                            ImageSourceName = rightImageName
                        };
                        horizontalStackLayout.Children.Add(rightImage);
                    }

                    dialogButton = buttonLayout;
                }

                MoreMenuButtonsLayout.Children.Add(dialogButton);
            }

            return requestHeight;
        }

        /// <summary>
        /// Same construction as the more menu, but without a top section. The items come from
        /// InitSettingsMenuItems, and each label's text comes from the helper with this page passed
        /// in. The returned height is padding plus 1 per divider plus the row size per button.
        /// </summary>
        private double UpdateSettingsMenuLayout()
        {
            InitSettingsMenuItems();
            SettingsMenuButtonsLayout.Children.Clear();
            double requestHeight = BaseMenuLayout.menuPadding.VerticalThickness;

            foreach (SettingsMenuItem menuItem in SettingsMenuItems)
            {
                View dialogButton;
                if (menuItem == SettingsMenuItem.DIVIDER)
                {
                    dialogButton = new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.Black
                    };
                    ++requestHeight;
                }
                else
                {
                    double size = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 37 : 41) : 45;
                    double marginSize = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 8 : 10) : 12;
                    double rightMargin = ScreenTool.IsTinyScreen() ? (ScreenTool.IsLandscape() ? 10 : 11) : 12;
                    requestHeight += size;
                    var horizontalStackLayout = new CustomStackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(5, 0)
                    };
                    var buttonLayout = new ContextualMenuButton
                    {
                        HeightRequest = size,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                        Children = { horizontalStackLayout }
                    };
                    // Dividers never reach this line, so the divider's empty handler in
                    // GetSettingsMenuButtonClickEvent is never attached here.
                    buttonLayout.Clicked += GetSettingsMenuButtonClickEvent(menuItem);

                    double leftImageSize = size - 2 * marginSize;
                    var leftImage = new CustomImage
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = leftImageSize,
                        WidthRequest = leftImageSize,
                        ImageSourceName = SettingsMenuItemsHelper.GetLeftIconImageSourceName(menuItem)
                    };

                    var label = new CustomBoldLabel
                    {
                        Text = SettingsMenuItemsHelper.GetDisplayName(this, menuItem),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Margin = new Thickness(5, 0, 8, 0),
                        FontSize = ScreenTool.IsTinyScreen() ? 17 : 19,
                        TextColor = Colors.defaultTextColor
                    };

                    horizontalStackLayout.Children.Add(leftImage);
                    horizontalStackLayout.Children.Add(label);

                    var rightImageName = SettingsMenuItemsHelper.GetRightImageSourceName(menuItem);
                    if (rightImageName != null)
                    {
                        double rightImageSize = size - 2 * rightMargin;
                        var rightImage = new CustomImage
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HeightRequest = rightImageSize,
                            WidthRequest = rightImageSize,
                            Margin = new Thickness(0, 0, 10, 0),
                            ImageSourceName = rightImageName
                        };
                        horizontalStackLayout.Children.Add(rightImage);
                    }

                    dialogButton = buttonLayout;
                }

                SettingsMenuButtonsLayout.Children.Add(dialogButton);
            }

            return requestHeight;
        }
    }
}

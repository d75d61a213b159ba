/*
 * Drives the tutorial bubbles, the online chat panel and mouse or touch input for the board page.
 * A bubble is placed in dp around an anchor view, inserted into MainGridLayout as CurrentBubble,
 * and recorded in BubbleContainer, which the IsShowing checks read. The chat part links a stored
 * "expanded" preference, the room state and the entry's focus to TchatLayout. A click down
 * hit-tests the hand and the board and starts a touch on TouchableHandTileView or
 * TouchableBoardTileView. Later move, up and leave events are passed to those views in hand or
 * board coordinates, so a press must come before the rest of that touch.
 */
using System;
using System.Collections.Generic;
using TalreLia.board;
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using TalreLia.connection.clientserver;
using TalreLia.uiutils.tilelayout;
using static TalreLia.tools.ColorTool;

namespace TalreLia.pages;

/// <summary>
/// All pages with a board, for training and substitution games, for local and online games.
/// </summary>
public abstract partial class BoardPage : HandLettersPage, IGameStartDialogPage
{
    /// <summary>
    /// Fixed once when the type loads: true only on desktop platforms.
    /// </summary>
    public static readonly bool ShouldHighlightTopQuietly = PlatformTool.IsDesktop;

    /// <summary>
    /// Chooses how a new game starts: straight away or through the start dialog.
    /// </summary>
    protected enum StartNewGameActionType
    {
        START_DIRECTLY, SHOW_START_DIALOG
    }

    //--- Bubble managements

    private void InitBubble(View anchorView, BubblePosition position, BubbleAlignPosition alignPosition, String text, BubbleHeightType bubbleHeightType)
    {
        // Works out the bubble's margins in dp from the anchor's absolute position, the side
        // (above or below) and the alignment, then builds the BubbleLayout and inserts it. The
        // anchor's position is read as it is at call time, so the anchor must already be laid out.
        var (absoluteX, absoluteY) = GetAbsolutePosition(anchorView);
        var x = (double)absoluteX;
        var y = (double)absoluteY;
        double left = 0;
        double top = 0;
        var height = BubbleHeightTypeHelper.GetHeight(bubbleHeightType);
        
        switch (position)
        {
            case BubblePosition.ABOVE:
                // The bubble's bottom edge ends 5 units above the anchor. Example: anchor y=400
                // and height 120 give top=275.
                top = y - height - 5;
                break;
            case BubblePosition.BELOW:
                // The bubble starts 5 units below the anchor's bottom edge.
                top = y + anchorView.Height + 5;
                break;
            // Any other position only triggers the assertion, and top stays 0.
            default:
                AssertTool.ShouldNotBeCalled();
                break;
        }

        // The screen size is turned from px into dp so that it matches the units of the anchor
        // position and the margins.
        var defaultScreenResolutionPx = ScreenTool.GetDefaultResolutionPx();
        var sizeInDp = new TalreLia.utils.Size(ScreenTool.PxToDp(defaultScreenResolutionPx.Width), ScreenTool.PxToDp(defaultScreenResolutionPx.Height));

        // The arrow's x offset is measured from the bubble's own left edge. It stays NaN until an
        // alignment case sets it.
        double arrowX = Double.NaN;
        // Despite its name, this value is used as the bubble's width: the right margin below is
        // the screen width minus (left + right).
        double right;
        switch (alignPosition)
        {
            // The bubble starts at the anchor's left edge and stretches to 5 units from the
            // screen's right edge. The arrow sits at the anchor's centre.
            case BubbleAlignPosition.LEFT:
                left = x;
                right = sizeInDp.Width - left - 5;
                arrowX = anchorView.Width * 0.5;
                break;
            // The bubble spans the screen with a 5-unit gap on each side. The arrow points at the
            // anchor's centre, relative to left=5.
            case BubbleAlignPosition.WIDE:
                left = 5;
                right = sizeInDp.Width - 10;
                arrowX = x + anchorView.Width * 0.5 - left;
                break;
            // The bubble runs from 5 units off the screen's left edge to the anchor's right edge.
            // Example: screen width 400, anchor x=300, width 60 give anchorRight=360, width 355,
            // left 5, arrowX 325 and a right margin of 40.
            case BubbleAlignPosition.RIGHT:
                double anchorRight = x + anchorView.Width;
                right = anchorRight - 5;
                left = anchorRight - right;
                arrowX = x + anchorView.Width * 0.5 - left;
                break;
            default:
                // Setting right to 0 keeps the variable definitely assigned, so the fall-through
                // case still compiles after the assertion.
                right = 0;
                AssertTool.ShouldNotBeCalled();
                break;
        }


        CurrentBubble = new BubbleLayout(text, arrowX, position);
        // Inserted at index 1, so it goes after the grid's first child and before every other
        // existing child in draw order.
        MainGridLayout.Children.Insert(1, CurrentBubble);

        // The margins pin the box on every side. The bottom margin is screen height − (top +
        // height), which gives the bubble exactly the height chosen by its height type.
        CurrentBubble.Margin = new Thickness(left, top, sizeInDp.Width - (left + right), sizeInDp.Height - (top + height));
    }

    /// <summary>
    /// Skipping the tutorial stores the explanation preference and marks the current bubble type as
    /// validated through BubbleStepHelper.
    /// </summary>
    private void CancelTuto()
    {
        DoOrCancelTutoPrefsUpdate();
        BubbleStepHelper.SetHasBeenValidated(CurrentBubbleType);
    }

    /// <summary>
    /// When the explanation preference is not set yet, shows a dialog offering to start or skip the
    /// tutorial. Otherwise goes straight to the first bubble.
    /// </summary>
    protected void TryShowBubblesExplanationDialog()
    {
        if (NeedsToShowTutoStartDialog)
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(this, 
                "Tutoriel", 
                "Des //bulles violettes// vont apparaître pour vous aider à jouer avec TalreLia, dans le mode " + GetCurrentTutoModeStr + "."
                + "\n\n" 
                + "//Cliquez dessus// ou //effectuez l'action qu'elles indiquent// pour les faire disparaître.",
                "tutorial_start_explanation_dialog", false);
            // Skipping needs a second confirmation. Only the confirm dialog's "Passer le tutoriel"
            // button cancels the tutorial and closes the first dialog.
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Passer le tutoriel", () =>
            {
                BaseAskDialog dialogAsk = SimpleAskDialog.NewInstance(this, 
                    "Voulez-vous vraiment passer le //tutoriel du " + GetCurrentTutoModeStr + "// ?"
                            + "\nIl est fortement conseillé de le suivre si c'est la première fois que vous jouez dans ce mode.",
                    "ask_skip_tutorial_dialog", true);
                dialogAsk.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Passer le tutoriel", () =>
                {
                    CancelTuto();
                    dialog.Dismiss();
                });
                // "Retour" is given no action of its own, so the first dialog stays open behind
                // the confirmation.
                dialogAsk.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Retour");
                ShowDialog(dialogAsk);
            });
            // Starting closes the dialog and stores the preference so the dialog is not shown
            // again, then shows the first bubble.
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Commencer", () =>
            {
                dialog.Dismiss();
                DoOrCancelTutoPrefsUpdate();
                TryShowFirstBubble();
            });
            ShowDialog(dialog);
        }
        else
        {
            TryShowFirstBubble();
        }
    }

    /// <summary>
    /// Reads the boolean stored under GetBubbleExplanationKey, which DoOrCancelTutoPrefsUpdate sets
    /// to true.
    /// </summary>
    private bool NeedsToShowTutoStartDialog => !PreferencesHelper.GetBooleanFromPrefs(GetBubbleExplanationKey);

    /// <summary>
    /// Virtual so that subclasses can store more or other preferences when the tutorial is started
    /// or skipped.
    /// </summary>
    protected virtual void DoOrCancelTutoPrefsUpdate()
    {
        PreferencesHelper.StoreBooleanInPrefs(GetBubbleExplanationKey, true);
    }

    /// <summary>
    /// Deletes the key read by NeedsToShowTutoStartDialog so the tutorial flow can be run again.
    /// </summary>
    protected virtual void DoTutoAgainPrefsUpdate()
    {
        PreferencesHelper.RemoveKeys(GetBubbleExplanationKey);
    }

    /// <summary>
    /// Gives the mode name used inside the tutorial dialog texts. For CLASSIC_TOPPING the label
    /// depends on whether a tournament handler exists and reports an online game.
    /// </summary>
    private string GetCurrentTutoModeStr
    {
        get
        {
            switch (CurrentBubbleType)
            {
                case BubbleType.FREE_TRAINING:
                    return "Partie d'entraînement";
                case BubbleType.TALRELIA_TOPPING:
                    return "Topping TalreLia";
                case BubbleType.CLASSIC_TOPPING:
                    return TournamentDataHandler != null && TournamentDataHandler.IsOnlineGame ? "Partie en ligne" : "Topping Classique";
                case BubbleType.CLASSIC:
                    return "Classique";
                default:
                    AssertTool.ShouldNotBeCalled();
                    return "";
            }
        }
    }

    /// <summary>
    /// Never shown during a tournament session. Returns whether the bubble was shown so the caller
    /// can react. In portrait it uses a taller bubble than in landscape.
    /// </summary>
    private bool TryDisplayCheckWordBubble(bool forceDisplay = false)
    {
        if (!IsTournamentSession && CanDisplayBubble(BubbleStep.CHECK_WORD, forceDisplay))
        {
            DisplayBubble(BubbleStep.CHECK_WORD, CheckWordOrOptionsButton, BubblePosition.ABOVE, BubbleAlignPosition.RIGHT,
                "Vous pouvez vérifier si un mot est valide, voir sa définition et ses anagrammes en cliquant ici",
                ScreenTool.IsLandscape() ? BubbleHeightType.SHORT : BubbleHeightType.TALL);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Like the check-word bubble but anchored on MoreButton, with no result and no tournament
    /// check.
    /// </summary>
    private void TryDisplayMenuBubble(bool forceDisplay = false)
    {
        if (CanDisplayBubble(BubbleStep.MENU, forceDisplay))
        {
            DisplayBubble(BubbleStep.MENU, MoreButton, BubblePosition.ABOVE, BubbleAlignPosition.RIGHT, MenuBubbleText,
                    ScreenTool.IsLandscape() ? BubbleHeightType.SHORT : BubbleHeightType.MEDIUM);
        }
    }

    /// <summary>
    /// Unsubscribed players and tournament sessions get the text that leaves out starting a new
    /// game.
    /// </summary>
    private static string MenuBubbleText
    {
        get
        {
            if (SecurityTool.IsUnsubscribedPlayer || IsTournamentSession)
            {
                return "Le menu permet de voir le reliquat, la feuille de route, d'accéder aux paramètres, etc.";
            }

            return "Le menu permet de voir le reliquat et la feuille de route, de commencer une nouvelle partie et d'accéder aux paramètres";
        }
    }

    /// <summary>
    /// Unpacks a stored BubbleStepInfoContainer so a recorded bubble can be shown again with the
    /// same settings.
    /// </summary>
    private void DisplayBubble(BubbleStepInfoContainer bubbleStepInfoContainer)
    {
        DisplayBubble(bubbleStepInfoContainer.BubbleStep, bubbleStepInfoContainer.Anchor, bubbleStepInfoContainer.Position,
            bubbleStepInfoContainer.AlignPosition, bubbleStepInfoContainer.Text, bubbleStepInfoContainer.BubbleHeightType);
    }

    /// <summary>
    /// The new bubble is built and inserted first. Only then, if a container is already recorded,
    /// is TryDismissBubble called. At that point BubbleContainer still holds the previous step, and
    /// it is replaced only afterwards.
    /// </summary>
    protected void DisplayBubble(BubbleStep bubbleStep, View anchor, BubblePosition position, BubbleAlignPosition alignPosition, string text, BubbleHeightType bubbleHeightType = BubbleHeightType.NORMAL)
    {
        InitBubble(anchor, position, alignPosition, text, bubbleHeightType);
        var bubbleStepInfoContainer = new BubbleStepInfoContainer(bubbleStep, anchor, position, alignPosition, text, bubbleHeightType);
        if (BubbleContainer != null)
        {
            //behaviour when displaying a bubble while another is displayed ==> just dismiss the current
            TryDismissBubble();
        }

        BubbleContainer = bubbleStepInfoContainer;
    }

    protected View? BoardTileToDisplayBubble => BoardLettersGrid.BoardTileToDisplayBubble;

    /// <summary>
    /// True only when some bubble is recorded and its step equals the given one.
    /// </summary>
    protected bool IsShowingBubble(BubbleStep bubbleStep) => IsShowingSomeBubble && BubbleContainer.BubbleStep == bubbleStep;

    protected bool IsShowingSomeBubble => BubbleContainer != null;

    //--- Pause management

    protected BoardPauseLayout BoardPauseLayout { get; private set; }

    //--- Tchat

    protected bool UnreadTchatMessage { get; set; }
    
    protected TchatLayout TchatLayout { get; set; }

    /// <summary>
    /// The chat counts as expanded only in online mode, while the client is in a room and the
    /// stored preference is true.
    /// </summary>
    public static bool IsTchatExpanded => (IsInOnlineMode && Client.IsInRoom && StoredIsChatExpanded);

    private static bool StoredIsChatExpanded
    {
        // When nothing is stored, the preference defaults to true on desktop and false elsewhere.
        get => PreferencesHelper.GetBooleanFromPrefs("is_chat_expanded_key", PlatformTool.IsDesktop);
        set => PreferencesHelper.StoreBooleanInPrefs("is_chat_expanded_key", value);
    }

    /// <summary>
    /// False when TchatLayout has not been set.
    /// </summary>
    protected bool IsEnteringTchatMessage => TchatLayout?.IsEntryFocused == true;

    /// <summary>
    /// Unfocusing is platform-specific. Windows only clears the page focus, macOS clears the page
    /// focus and also unfocuses the entry, and other platforms only unfocus the entry.
    /// </summary>
    private void UnfocusTchat()
    {
        if (PlatformTool.IsWindows)
        {
            RemoveFocus();
        }
        else if (PlatformTool.IsMacOs)
        {
            RemoveFocus();
            TchatLayout.UnfocusEntry();
            TchatLayout.ForceUnfocus();
        }
        else
        {
            TchatLayout.UnfocusEntry();
        }
    }

    /// <summary>
    /// Null or empty text is never sent. The entry is cleared only after a broadcast has been
    /// attempted.
    /// </summary>
    public void SendTchatMessage()
    {
        var tchatMessage = TchatMessageToSend;
        if (!string.IsNullOrEmpty(tchatMessage))
        {
            Client.TryBroadcastTchatMessage(tchatMessage);
            ClearTchatMessageToSend();
        }
    }

    private string TchatMessageToSend => TchatLayout.TchatMessageToSend;

    private void ClearTchatMessageToSend()
    {
        TchatLayout.ClearTchatMessageToSend();
    }

    public void ResetTchat()
    {
        TchatLayout.ClearMessages();
    }

    /// <summary>
    /// The chat content is refreshed only online, but its visibility is always recomputed.
    /// </summary>
    private void TryUpdateTchatLayout()
    {
        if (IsInOnlineMode)
        {
            TchatLayout.Refresh();
        }
        UpdateTchatVisibility();
    }

    /// <summary>
    /// TchatContainerGrid is null in this class, so this does nothing unless a subclass supplies
    /// the grid.
    /// </summary>
    protected virtual void UpdateTchatVisibility()
    {
        if (TchatContainerGrid != null)
        {
            TchatContainerGrid.IsVisible = IsTchatExpanded;
        }
    }

    //--- Top Views

    protected IArrowAndCluesTopView ArrowAndCluesTopView { get; private set; }

    protected IHighlightWordTopView HighlightWordTopView { get; private set; }

    protected IFlashTopView FlashTopView { get; private set; }

    private IWordScoreTopView WordScoreTopView { get; set; }


    //--- Menus and options

    protected MoreMenuLayout MoreMenuLayout { get; set; }
    private SettingsMenuLayout SettingsMenuLayout { get; set; }
    private OptionsMenuLayout OptionsMenuLayout { get; set; }
    
    /// <summary>
    /// These menu shortcuts return null until the matching menu layout has been set.
    /// </summary>
    private CustomStackLayout MoreMenuButtonsLayout => MoreMenuLayout?.MenuButtonsLayout;
    
    private CustomStackLayout SettingsMenuButtonsLayout => SettingsMenuLayout?.MenuButtonsLayout;

    private CustomStackLayout OptionsMenuButtonsLayout => OptionsMenuLayout?.MenuButtonsLayout;

    protected CustomLabel MoreContextualMenuInfoLabel => MoreMenuLayout?.MoreContextualMenuInfoLabel;
    
    private ContextualMenuButton MoreContextualMenuScoreButton => MoreMenuLayout?.MoreContextualMenuScoreButton;

    private BoxView MoreMenuScoreItemsSeparatorView => MoreMenuLayout?.MoreMenuScoreItemsSeparatorView;

    //--- Timers
    
    protected ITopTimeView TopTimeBarView { get; set; }

    protected ITimerView TimerView { get; set; }

    //-- Board ended statuses

    private Label GameEndedLabel => TopLeftAndHandAndTopRightContainerLayout.GameEndedLabel;
    
    //--- Partial game commons

    protected override GridButton HandReliquateLayout { get; set; }

    protected override CustomRegularLabel HandReliquateLabel { get; set; }

    protected override Grid AboveOrBelowHandLayout { get; set; }

    protected override View OverallHandReliquateLayout { get; set; }

    private View RoomMasterButtonsLayout { get; set; }

    /// <summary>
    /// Null in this class. Pages with an online menu override it.
    /// </summary>
    protected virtual CustomStackLayout OnlineMenuLayout => null;

    private CustomRegularLabel ChooseTeamLabel { get; set; }

    private ISimpleLabelButton ChooseBlueTeamButton { get; set; }

    private ISimpleLabelButton ChooseRedTeamButton { get; set; }

    private CustomStackLayout ChooseTeamLayout { get; set; }

    //--- Hand and board tile touch

    protected virtual Grid TchatContainerGrid => null;

    public TouchableHandTileView TouchableHandTileView { get; set; }

    public TouchableBoardTileView TouchableBoardTileView { get; set; }

    /// <summary>
    /// The arrow is cancelled only when the board touch view reports that a finger action was in
    /// fact cancelled.
    /// </summary>
    public void TryCancelFingerAction()
    {
        var actionHasBeenCancelled = TouchableBoardTileView.TryCancelFingerAction();
        if (actionHasBeenCancelled)
        {
            CancelArrow();
        }
    }

    /// <summary>
    /// The coordinates are relative to the board. Returns true when a board touch has started, so
    /// the caller knows the click was used. Clicks during a pause or outside a round, or between
    /// rounds, are ignored.
    /// </summary>
    public bool OnBoardClickDown(double xInBoard, double yInBoard, bool isRightClick)
    {
        // Invalid click Down in pause
        if (IsGameInPause)
        {
            return false;
        }

        if (TrainingManager.IsRoundRunning || TrainingManager.IsBetweenTwoRounds)
        {
            var clickedBoardTileView = (BoardTileForegroundLayout) BoardLettersGrid.GetTileAtCoords(xInBoard, yInBoard);
            // && binds tighter than ||, so a tile is accepted in three cases: on touch platforms
            // (CanSelectWordStartTileWithMove), when it is not a user-added letter while nothing
            // is being dragged, or on a right click.
            if (clickedBoardTileView != null &&
                (CanSelectWordStartTileWithMove || !Board.GetBoardLetter(clickedBoardTileView.LineIndex, clickedBoardTileView.ColIndex).IsUserAdded
                    && !DragHoverLayout.IsDragging || isRightClick))
            {
                TouchableBoardTileView.InitTouch(clickedBoardTileView, (float) xInBoard, (float)yInBoard);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Touch platforms can pick any tile as a word start. Desktop relies on the checks below.
    /// </summary>
    private static bool CanSelectWordStartTileWithMove => !PlatformTool.IsDesktop;

    /// <summary>
    /// Always false here. Setting it is only valid in subclasses that override it.
    /// </summary>
    public virtual bool IsDuplicateTournamentMode
    {
        get => false;
        set => AssertTool.ShouldNotBeCalled();
    }
    
    /// <summary>
    /// Page coordinates are hit-tested against the hand first, then against the board on desktop
    /// only. This runs after chat unfocusing, which happens even while paused.
    /// </summary>
    public override void OnLeftClickDown(double x, double y)
    {
        base.OnLeftClickDown(x, y);

        TryUnfocusTchat(x, y);

        // Invalid click Down in pause
        if (IsGameInPause)
        {
            return;
        }

        if (TrainingManager.IsRoundRunning || TrainingManager.IsBetweenTwoRounds)
        {
            var absoluteHandPos = new SKPoint((float) HandXPosition, (float) HandYPosition);
            var absoluteBoardPos = GetAbsoluteBoardPosition();
            var handWidth = HandWidth;
            if (x >= absoluteHandPos.X && x < absoluteHandPos.X + handWidth && y >= absoluteHandPos.Y && 
                         y < absoluteHandPos.Y + HandHeight)
            {
                var maxNumberOfLetters = StoredPulledLettersNumber;
                var handXPos = (x - absoluteHandPos.X);
                // The slot comes from the share of the hand width. Example: width 350, 7 letters,
                // x offset 120 give 120*7/350=2.4, kept between 0 and 6 by MinMax and cast to slot
                // 2.
                var tileIndex = (int)MathTool.MinMax(0, handXPos * maxNumberOfLetters / handWidth, maxNumberOfLetters - 1);
                // Only an occupied hand slot starts a touch.
                if (tileIndex <= maxNumberOfLetters && HandLetters.GetLetterAt(tileIndex) != null)
                {
                    var clickedTileView = (HighlightableHandTileLayout) HandLettersLayout.Children[tileIndex];
                    // The touch point is made relative to the touched tile by subtracting that
                    // slot's left offset.
                    var handTouchXPos = handXPos - tileIndex * LayoutTool.GetHandTileWidth();
                    var handTouchYPos = y - absoluteHandPos.Y;
                    TouchableHandTileView.InitTouch(clickedTileView, (float) handTouchXPos, (float) handTouchYPos); 
                }
            }
            else if (PlatformTool.IsDesktop && x >= absoluteBoardPos.X && x < absoluteBoardPos.X + LayoutTool.GetBoardSide() &&  y >= absoluteBoardPos.Y &&
                      y < absoluteBoardPos.Y + LayoutTool.GetBoardSide())
            {
                // A desktop press on the board starts a drag only on a user-added letter. The
                // offset inside the tile comes from the tile's row and column positions.
                var boardXPos = (x - absoluteBoardPos.X);
                var boardYPos = y - absoluteBoardPos.Y;
                var clickedTileView = (BoardTileForegroundLayout) BoardLettersGrid.GetTileAtCoords(boardXPos, boardYPos);
                var boardTouchXPos = boardXPos - LayoutTool.GetTilePositionInBoard(LayoutTool.GetBoardTileSide(), clickedTileView.ColIndex);
                var boardTouchYPos = boardYPos - LayoutTool.GetTilePositionInBoard(LayoutTool.GetBoardTileSide(), clickedTileView.LineIndex);
                if (Board.GetBoardLetter(clickedTileView.LineIndex, clickedTileView.ColIndex).IsUserAdded)
                {
                    TouchableBoardTileView.InitTouchForDrag(clickedTileView, boardTouchXPos, boardTouchYPos);
                }
            }
        }
    }

    /// <summary>
    /// A right click here only handles chat focus on top of the base behaviour.
    /// </summary>
    public override void OnRightClickDown(double x, double y)
    {
        base.OnRightClickDown(x, y);
        TryUnfocusTchat(x, y);
    }

    private void TryUnfocusTchat(double x, double y)
    {
        if (IsEnteringTchatMessage && IsOutsideTchatEntry(x, y))
        {
            UnfocusTchat();
        }
    }

    /// <summary>
    /// The bounds checks are strict, so a click exactly on the entry's edge counts as inside.
    /// </summary>
    public override bool IsOutsideTchatEntry(double x, double y)
    {
        var tchatEntryAbsolutePos = GetAbsolutePosition(TchatLayout.Entry);
        return x < tchatEntryAbsolutePos.X || x > tchatEntryAbsolutePos.X + TchatLayout.Entry.Width 
                                        || y < tchatEntryAbsolutePos.Y || y > tchatEntryAbsolutePos.Y + TchatLayout.Entry.Height; 
    }

    /// <summary>
    /// Once loaded, the board UI is refreshed and the info button is updated if an adapter exists.
    /// </summary>
    public override void PageIsLoaded()
    {
        base.PageIsLoaded();
        UpdateBoardUi();
        GetAdapter()?.UpdateInfoButton();
    }
    
    /// <summary>
    /// The release always goes to the hand touch view in hand coordinates, and to the board touch
    /// view on desktop only.
    /// </summary>
    public override void OnLeftClickUp(double x, double y)
    {
        base.OnLeftClickUp(x, y);

        TouchableHandTileView.OnTouchHandReferential((float) x - HandXPosition, (float) y - HandYPosition, TouchableTileView.TouchAction.UP);

        if (PlatformTool.IsDesktop)
        {
            var absoluteBoardPos = GetAbsoluteBoardPosition();
            TouchableBoardTileView.OnTouchBoardReferential((float) x - absoluteBoardPos.X, (float) y - absoluteBoardPos.Y, TouchableTileView.TouchAction.UP);
        }
    }

    /// <summary>
    /// When the pointer leaves the page, the touches in progress are sent a CANCEL rather than an
    /// UP.
    /// </summary>
    public override void OnMouseLeave(double x, double y)
    {
        base.OnMouseLeave(x, y);

        TouchableHandTileView.OnTouchHandReferential((float) x - HandXPosition, (float) y - HandYPosition, TouchableTileView.TouchAction.CANCEL);

        if (PlatformTool.IsDesktop)
        {
            var absoluteBoardPos = GetAbsoluteBoardPosition();
            TouchableBoardTileView.OnTouchBoardReferential((float)x - absoluteBoardPos.X, (float)y - absoluteBoardPos.Y, TouchableTileView.TouchAction.CANCEL);
        }
    }
    
    /// <summary>
    /// Moves are passed on the same way as releases, keeping any drag that is in progress under the
    /// pointer.
    /// </summary>
    public override void OnMouseMove(double x, double y)
    {
        base.OnMouseMove(x, y);

        TouchableHandTileView.OnTouchHandReferential((float) x - HandXPosition, (float) y - HandYPosition, TouchableTileView.TouchAction.MOVE);

        if (PlatformTool.IsDesktop)
        {
            var absoluteBoardPos = GetAbsoluteBoardPosition();
            TouchableBoardTileView.OnTouchBoardReferential((float) x - absoluteBoardPos.X, (float) y - absoluteBoardPos.Y, TouchableTileView.TouchAction.MOVE);
        }
    }

    /// <summary>
    /// Only sets the page background color.
    /// </summary>
    protected void InitializeComponent()
    {
        BackgroundColor = TalreLia.utils.Colors.appBackgroundColor;
    }
    
    /// <summary>
    /// Sorts online players by CompleteName with an ordinal, case-sensitive comparison. Null
    /// players fail the assertions.
    /// </summary>
    public class OnlinePlayerSortComparer : IComparer<OnlinePlayer>
    {
        public int Compare(OnlinePlayer player1, OnlinePlayer player2)
        {
            AssertTool.AssertNotNull(player1);
            AssertTool.AssertNotNull(player2);
            return string.Compare(player1.CompleteName,player2.CompleteName, StringComparison.Ordinal);
        }
    }
}

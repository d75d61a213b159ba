/*
 * Runs the training page, where a player builds words on a board and compares them with a robot's
 * best solutions. It handles the hand and action buttons and starts or cancels the word search
 * through FindWordsCommand. Each round is settled in WordsFoundEnd and AddEndRoundNewWord, which
 * rebuild the score containers and the best-words list. It also lays out the score bar and manages
 * start, end, abandon and replay flows, including online games whose results go through a socket.
 * Most handlers share TrainingGame, BestWordsForCurrentMove, IsSearchingWord and ReplayMode, and
 * several refuse to act while a search runs or a letter is being dragged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TalreLia.board;
using TalreLia.clue;
using TalreLia.dictionary;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.save;
using TalreLia.uiutils;
using TalreLia.userfriend;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.utils.taskUtils;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Sentry;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using TalreLia.Code.board;
using TalreLia.Code.robot.AbstractRobot;
using AbsoluteLayout = Microsoft.Maui.Controls.AbsoluteLayout;
using TalreLia.Code.userfriend;
using TrainingAbstractRobot = TalreLia.Code.robot.AbstractRobot.TrainingAbstractRobot;
using FontAttributes = Microsoft.Maui.Controls.FontAttributes;
using Font = Microsoft.Maui.Graphics.Font;
using SKRect = SkiaSharp.SKRect;
using SolutionsList = TalreLia.board.SolutionsList;
using Path = System.IO.Path;
using TalreLia.Code.board.training;
using TalreLia.Code.clue;
using TalreLia.adapter;
using TalreLia.tracking;
using static TalreLia.board.TrainingManager.UpdateWordType;
#nullable enable
namespace TalreLia.pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class TrainingPage : BoardPage
{
    /// <summary>
    /// Builds the XAML controls (TrainingBoardLayout, the score labels, the replay buttons) that
    /// every other member of the page reads.
    /// </summary>
    protected TrainingPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// One-shot flag read by TryShowResults: it is cleared before the end dialog opens, so one
    /// request shows the dialog only once.
    /// </summary>
    private bool ShowResultsWhenWordsRetrieved { set; get; }

    /// <summary>
    /// Initialized with null-forgiveness, so it must be assigned before UpdateScoreTextUi reads its
    /// RobotScoreType.
    /// </summary>
    protected TalreLia.drivengame.DrivenGame DrivenGame { set; get; } = null!;

    /// <summary>
    /// Non-null means the solutions for the current move are already known. The check-word route,
    /// take-back, and the words-list click all branch on it. WordsFoundEnd clears it and
    /// AddEndRoundNewWord may fill it again, so it can be non-null when a round ends.
    /// </summary>
    protected SolutionsList? BestWordsForCurrentMove { set; get; } = null!;

    private string? StoredEndGameRelativeFilePath { set; get; } = null;

    /// <summary>
    /// Starts as a random hand in Init, is replaced by the stored hand of the round reached when
    /// replay steps backwards, and is read when asking to resume an in-progress battle.
    /// </summary>
    protected HandLetters OldHandLetters { set; get; } = null!;

    /// <summary>
    /// Set only in the fallback branch of WordsFoundEnd, to the best score or to -1 when there is
    /// no best-score container.
    /// </summary>
    public int MaxScore { get; protected set; }
    
    /// <summary>
    /// Gate flag: TryLoadInProgressBattleGame and StartNewBattleRoundQuietly do nothing unless it
    /// is true.
    /// </summary>
    protected bool LoadingInProgressBattleGame { set; get; }

    /// <summary>
    /// Routes a press through the normal click while a search runs, while results already exist, or
    /// during replay; there that click cancels or resumes the search. Otherwise it takes the direct
    /// route, which computes all words at once without a task.
    /// </summary>
    protected override void ClickAlternativeOnCheckWordButton()
    {
        if (IsSearchingWord || BestWordsForCurrentMove != null || ReplayMode)
        {
            CheckWordButton_OnClicked(this, null);
        }
        else
        {
            CheckWordButton_OnAlternativeClicked(this, null);
        }
    }

    /// <summary>
    /// Bound to the board in Init, which must therefore set Board before calling
    /// TextToSpeechManager.Init.
    /// </summary>
    private TextToSpeechManager TextToSpeechManager { set; get; } = new TextToSpeechManager();
    protected CancellationTokenSource TextToSpeechCancellationTokenSource { get; private set; } = null!;
    /// <summary>
    /// -1 means no value has been read yet; InitPerfVars loads it from Preferences with -1 as the
    /// default for a missing key.
    /// </summary>
    private int StoredRoundTimePerf { set; get; } = -1;


    /// <summary>
    /// When true, AddEndRoundNewWord skips TryPractiseANewWord at the end of a round.
    /// </summary>
    public bool AreAllLettersRejected { set; get; }

    public override void Init(bool isFirstInit)
    {
        
        // base must be called first
        base.Init(isFirstInit);
        
        // Board must point at the training board before the text-to-speech manager and the hand
        // layouts are bound to it.
        Board = TrainingBoardLayout.TrainingBoard;
        TextToSpeechManager.Init(Board);
        // A fresh TrainingManager is created for each call here and elsewhere; the random hand
        // becomes the starting OldHandLetters.
        OldHandLetters = new TrainingManager(this).GetRandomHandLetters();
        
        SetHandLayouts(TrainingBoardLayout.OverallHandLayout, TrainingBoardLayout.HandLayout,
            TrainingBoardLayout.DisplayedHandLayout);
    }

    protected override void InitPerfVars()
    {
        // Reads the stored value under the property's own name; -1 comes back when no preference
        // was saved.
        StoredRoundTimePerf = Preferences.Get(nameof(StoredRoundTimePerf), -1);
    }

    protected void HideWordsListButton_OnClicked(object? sender, EventArgs e)
    {
        IsWordsListExpandedOnClicked(false);
    }

    /// <summary>
    /// Sorts the hand letters with an animation.
    /// </summary>
    protected void SortLettersButton_OnClicked(object? sender, EventArgs e)
    {
        // Ignored while a search runs, while a letter is held, or while the next hand is being
        // started. The pattern {IsReadyToPlay: false} only matches a non-null DrivenGame, so a
        // null DrivenGame does not block the sort.
        if (IsSearchingWord || DrivenGame is {IsReadyToPlay: false} || SelectedMovableLetter is not null ||
            StartNextHandGameInProgress)
            return;

        var reliquateHandLetters = new TrainingManager(this).GetHandLetters();
        // Same reorder call as the shuffle handler but without the extra true argument.
        var newGeneratedHandLetters = TrainingManager.ReorderHandLetters(reliquateHandLetters);

        // Checked after the reorder is computed; with no hand, nothing on screen changes.
        if (HandLetters == null) return;

        // Resets the hand first; then HandLettersChanged gets the current hand as both old and new
        // value, plus the reordered letters.
        ResetHand(true);
        
        // Passed to HandLettersChanged as its end action, so letter drawing stops when the change
        // finishes.
        var endAction = () =>
        { 
            StopLettersDrawing();
        };
        HandLettersChanged(HandLetters, HandLetters, newGeneratedHandLetters, false, true, endAction);
    }

    protected void ShuffleLettersButton_OnClicked(object? sender, EventArgs e)
    {
        if (IsSearchingWord || DrivenGame is {IsReadyToPlay: false} || SelectedMovableLetter is not null ||
            StartNextHandGameInProgress)
            return;

        // Identical to the sort handler except that ReorderHandLetters receives true.
        var reliquateHandLetters = new TrainingManager(this).GetHandLetters();
        var newGeneratedHandLetters = TrainingManager.ReorderHandLetters(reliquateHandLetters, true);
        if (HandLetters == null) return;
        
        ResetHand(true);
        
        var endAction = () =>
        { 
            StopLettersDrawing();
        };
        HandLettersChanged(HandLetters, HandLetters, newGeneratedHandLetters, false, true, endAction);
    }

    protected void TakeBackLastLetterButton_OnClicked(object? sender, EventArgs e)
    {
        // && binds tighter than ||, so the animation test only counts while IsAnimating is true.
        // It looks at the last board child running the LetterValidationC animation. The handler
        // also refuses when results are known, no letter is on the board, or a solution square is
        // highlighted.
        if (IsSearchingWord || SelectedMovableLetter is not null || BestWordsForCurrentMove is not null ||
            NoLettersHaveBeenSentToBoard() || SolutionsView?.SelectedHighlightedSquare is not null ||
            IsAnimating && (BoardLayout.Children.LastOrDefault() as VisualElement)?.AnimationIsRunning(nameof(LetterValidationC)) == true)
            return;

        // The last child of BoardLayout is the letter removed; if it carries no validation,
        // TryRemoveLetterValidation receives it anyway.
        TryRemoveLetterValidation(BoardLayout.Children.LastOrDefault());
    }

    protected void MoreButton_OnClicked(object? sender, EventArgs e)
    {
        // Acts as a toggle: an open menu, or any press during replay, closes it with the reversed
        // animation arguments and stops here.
        if (IsMenuVisible() || ReplayMode)
        {
            HideShowMoreMenu(0, 90, 50, 50, true);
            return;
        }

        // Before opening, dialogs and bubbles are cleared and the waiting and turn-time state is
        // reset, so the menu opens over a clean page.
        MainDialogUtils.Clear();

        this.HideShowBubbleLetter1();
        
        BubbleUtils.ClearKeepAlive();

        WaitingForOpponentWords = false;
        AreWordsDisplayed = false;
        TurnTimeCompensationMs = 0;

        IsWordsListExpandedOnClicked(false, false);

        // Opens the menu; the first two arguments are the reverse of the closing call above.
        HideShowMoreMenu(90, 0, 50, 50, false);
    }

    protected void MainButton_OnClicked(object? sender, EventArgs e)
    {
        // With the menu open, the main button does nothing.
        if(IsMenuVisible()) return;
        
        // Priority chain, first match wins: all letters placed and no search leads to the check
        // click; a button in check-word role leads to the direct route; a displayed next hand is
        // put back when no letter is held; outside replay the next hand is requested.
        if (AreAllLetterAdded() && !IsSearchingWord)
        {
            CheckWordButton_OnClicked(this, null);
        }
        else if (IsReplaceButtonCheckWord())
        {
            //check word button when replay is not in progress
            CheckWordButton_OnAlternativeClicked(this, null);
        }
        else if (NextHandIsDisplayed)
        {
            if (SelectedMovableLetter is null)
                ResetOverallHandPositionAndVisibility();
        }
        else if (!ReplayMode)
        {
            NextHandRequest();
        }
    }

    protected void CheckWordButton_OnClicked(object? sender, EventArgs? e)
    {
        // Captured once, because both the searching branch and the resume branch below use the
        // same task.
        var currentSearchingWordTask = FindWordsCommand.CurrentTask;
        // Three states. If searching, a running search is cancelled and the round closes with no
        // word. If a command already holds a task, that task is begun again. Otherwise a new
        // search task is created and run.
        if (IsSearchingWord)
        {
            // Only an unfinished, non-faulted task is cancelled; a completed or faulted one leaves
            // the UI unchanged, but the method still returns.
            if (currentSearchingWordTask is {IsCompleted: false, Status: not TaskStatus.Faulted})
            {
                TryCancelFindWordsTask();

                CheckWordButton.SetText(GameTranslation.TrainingRobotStopSearching());
                //If the word search is still running, cancel it
                NewWordSquare selectedSquare = SpecChooseOnBoardAWordLocationWhenManyPossible.SelectedSquare!;
                WordsListView.Children.Clear();
                selectedSquare.DisplayAllWordPossibility();
                //display '...All words', if any, while no word has been found
                SpecChooseOnBoardAWordLocationWhenManyPossible.UpdateEveryButtonText(selectedSquare);
                // Closes the round as if the search found nothing, which records a fake word when
                // needed and finishes or settles the round.
                NoWordCanBeFound();

                SetChooseOnBoardAWordLocationWhenManyPossibleVisibility(true, true);

                EnableBoardAndHandActionButtons(true);
            }

            return;
        }

        if (currentSearchingWordTask != null)
        {
            currentSearchingWordTask.Begin();
            return;
        }

        // The completion callback turns the button back into the check-word button once FindWords
        // ends.
        var task = NewFindWordTask(CancellationToken.None, FindWords, () => SwitchToCheckWordButton(true));

        // The command keeps the current button text so ResetFindWordsCommand and the cancel path
        // can restore labels later.
        FindWordsCommand = new FindWordsCommand(task, CheckWordButton.Text);

        EnableBoardAndHandActionButtons(true);
        
        FindWordsCommand.Execute(null);
    }
    
    protected void CheckWordButton_OnAlternativeClicked(object? sender, EventArgs? e)
    {
        // Drops any command whose task is not running, so a stale task cannot be resumed by a
        // later check click.
        FindWordsCommand = FindWordsCommand.RemoveAnyNonRunningCommand();
        
        IsSearchingWord = false;
        // Computes the solutions synchronously with no current validation and no toast, then
        // confirms the selection from them.
        BestWordsForCurrentMove = TrainingManager.GetAllPossibleWords(currentWordValidationC: null, showToast: false);

        ConfirmWordSelection();
    }

    protected void ClickOutsideMenu(object sender, EventArgs e)
    {
        // Uses the same arguments as the opening call in MoreButton_OnClicked.
        HideShowMoreMenu(90, 0, 50, 50, false);
    }

    protected override void TryAskAdjournGame()
    {
        MainDialogUtils.Clear();
        
        HideShowMoreMenu();

        // The message is built from parts. A playable game gets the main text, a space, then a
        // variant that depends on whether a word location was already chosen. Otherwise the
        // robot-searching text is used alone.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var text = new System.Text.StringBuilder();
            if (IsGamePlayable())
            {
                text.Append(GameTranslation.TrainingMoreAdjournTextDialog());

                text.Append(" ");

                if (FirstFindWordsLocationRect == null)
                {
                    text.Append(GameTranslation.TrainingMoreAdjournTextDialog1());
                }
                else
                {
                    text.Append(GameTranslation.TrainingMoreAdjournTextDialog2());
                }
            }
            else
            {
                text.Append(GameTranslation.TrainingMoreAdjournRobotSearchingTextDialog());
            }

            // A declined alert leaves the game as it is.
            if (!await Alert(GameTranslation.TrainingMoreAdjournTextDialogTitle(), text.ToString()))
            {
                return;
            }

            // The sound plays, and the navigation back runs between the TryDoBefore and TryDoAfter
            // steps.
            TryDoAfter(TryDoBefore(() => { TryPlaySoundAndWaitIfNeededBeforeFinish(NavigateToPreviousPage); }));
        });
    }

    protected override void TryAbandonGame()
    {
        MainDialogUtils.Clear();
        HideShowMoreMenu();
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var text = new System.Text.StringBuilder();
            // Built first because the same action is handed to Alert and also invoked after a
            // confirmed answer.
            var positiveAction = async () =>
            {
                // A game counts as a quick test only offline, within one minute of StoredTime, and
                // with stored score and word index both 0. The -2 defaults make missing keys fail
                // the test.
                var showTestDlg = !TrainingGame.Online && DateTime.Now.Subtract(Preferences.Get(nameof(StoredTime), DateTime.MinValue)) < TimeSpan.FromMinutes(1) && Preferences.Get(StoredScore, -2) == 0 && Preferences.Get(StoredWordIndex, -2) == 0;

                // Confirming the test dialog only closes the menu; the game is neither abandoned
                // nor given up.
                if (showTestDlg && await Alert(GameTranslation.TrainingMoreAbandonTitleIfTestDialog(), GameTranslation.TrainingMoreAbandonTextIfTestDialog()))
                {
                    HideShowMoreMenu();
                    return; //game is a test, do nothing
                }

                var canGiveUpGame = IsGamePlayableWithUserAction();

                // Picks TryGiveUpKo when the user can still act in the game and TryAbandonKo
                // otherwise, as the finishing step after the sound.
                TryDoAfter(TryDoBefore(() => { TryPlaySoundAndWaitIfNeededBeforeFinish(NavigateToPreviousPage, canGiveUpGame ? TryGiveUpKo : TryAbandonKo); }));
            };

            if (IsGamePlayable())
            {
                text.Append(GameTranslation.TrainingMoreAbandonTextDialog());

                text.Append(" ");

                if (FirstFindWordsLocationRect == null)
                {
                    text.Append(GameTranslation.TrainingMoreAbandonTextDialog1());
                }
                else
                {
                    text.Append(GameTranslation.TrainingMoreAbandonTextDialog2());
                }
            }
            else
            {
                text.Append(GameTranslation.TrainingMoreAbandonRobotSearchingTextDialog());
            }

            // The yes button says give up only for an online game that has not ended; otherwise it
            // says abandon.
            var yesText = TrainingGame.Online && !OnlineGameEnded ? GameTranslation.TrainingMoreGiveup() : GameTranslation.TrainingMoreAbandonAlert();
            if (!await Alert(GameTranslation.TrainingMoreAbandonTitleDialog(), text.ToString(), yesText, positiveAction))
            {
                return;
            }

            positiveAction.Invoke();
        });
    }

    protected override void TryAskCancelGame()
    {
        MainDialogUtils.Clear();

        HideShowMoreMenu();

        // Same message pattern as adjourning, built with string concatenation and passed to
        // AskCancelGame.
        if (IsGamePlayable())
        {
            string m = GameTranslation.TrainingMoreCancelTextDialog();

            m += " ";

            if (FirstFindWordsLocationRect == null)
            {
                m += GameTranslation.TrainingMoreCancelTextDialog1();
            }
            else
            {
                m += GameTranslation.TrainingMoreCancelTextDialog2();
            }

            AskCancelGame(m);
        }
        else
        {
            AskCancelGame(GameTranslation.TrainingMoreCancelRobotSearchingTextDialog());
        }
    }

    protected override void ShowShortcutsDialog()
    {
        var trainingShortcutsDialog = new TrainingShortcutsDialog();
        trainingShortcutsDialog.Init();
        trainingShortcutsDialog.Build(this);
    }

    protected override void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items)
    {
        // Offline games get Clue, Cancel (only while playable) and Replay. Every game then gets
        // Abandon and Statistics, so an online menu has exactly two entries here. The list order
        // is the menu order.
        if (!TrainingGame.Online)
        {
            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.Clue, GameTranslation.TrainingMoreClue()));

            if (IsGamePlayable())
            {
                items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.Cancel, GameTranslation.TrainingMoreCancel()));
            }

            items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.Replay, GameTranslation.TrainingMoreReplay()));
        }

        // Labelled give up for an online game still running, abandon otherwise.
        items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.Abandon, TrainingGame.Online && !OnlineGameEnded ? GameTranslation.TrainingMoreGiveup() : GameTranslation.TrainingMoreAbandon()));
        items.Add(new Pair<MoreMenuItem, string>(MoreMenuItem.Statistics, GameTranslation.TrainingMoreStatistics()));
    }

    private void InitScoreBarLayout()
    {
        // Rebuilds the opponent label from scratch, so calling this twice never stacks two labels.
        ScoreBarAbsoluteLayout.Children.Clear();

        var opponentText = new Label();

        var text = SetText(opponentText, GameTranslation.TrainingScoreYou());
        // Measures the translated text at size 10 in Roboto-Regular; for example a 107 width gives
        // a 110-wide label and a 90 width gives 100.
        var width = ScreenUtils.GetTextWidth(text.CutOffText, text.Text, 10, "Roboto-Regular");
        width = width >= 105 ? 110 : 100;
        // X and Y are proportions of the bar (73% across, centred vertically) because of
        // PositionProportional, while width and height stay absolute.
        AbsoluteLayout.SetLayoutBounds(opponentText,
            new Rect(0.73, 0.50, width, 20));
        AbsoluteLayout.SetLayoutFlags(opponentText, AbsoluteLayoutFlags.PositionProportional);
        ScoreBarAbsoluteLayout.Children.Add(opponentText);
        // Kept so UpdateScoreLayout and UpdateScoreTextUi can rescale and relabel the same label
        // later.
        ScoreViewOpponentText = opponentText;

        ScoreYouValueLabel.FontSize = 9;

        ScoreRobotValueLabel.Text = "0";

        ScoreRobotValueLabel.FontSize = 9;

        ScoreYouLabel.FontSize = 9;

        // Starts the bar with a 0 best-score percentage; SetScoreViewBestScorePercent forwards
        // only its first argument to the bar view.
        SetScoreViewBestScorePercent(0, 0);
    }

    private void InitScoreLayout(bool isTinyScreen)
    {
        // An unmeasured layout reports -1, so 253 stands in as the base width. Every offset below
        // is a fraction of 253 and scales with the bar. For w = 506, ll is 506 - 120 = 386
        // normally and 506 - 76 = 430 on a tiny screen.
        var w = ScoreBarAbsoluteLayout.Width == -1 ? 253 : ScoreBarAbsoluteLayout.Width;
        
        var ll = isTinyScreen ? w - w*38/253 : w - w*60/253;
        
        // 16*1/23 and 16*7/23 are integer divisions giving 0 and 4, so the user score sits at Y 16
        // on tiny screens and Y 12 otherwise.
        ScoreYouValueLabel.Layout(new Rect(new Point(ll,isTinyScreen ? 16 - 16*1/23 : 16 - (16*7/23)), new Size(30, 30)) );
        
        // On tiny screens the robot value sits w*26/253 plus 3 above the bar bottom (29 at base
        // width); otherwise 8 above the vertical middle.
        ScoreRobotValueLabel.Layout(new Rect(new Point(ll,
            isTinyScreen
                ? ScoreBarAbsoluteLayout.Height - 3 - ((w*26/253))
                : (ScoreBarAbsoluteLayout.Height/2) - 8), new Size(30, 30)));

        var font =
            new Font(FontManager.GetInstance().GetRegularFont());

        // A three-character score keeps its font and moves left by w*20/253 (20 at base width) to
        // fit. Shorter scores keep the position and get a font of w*17/253 on tiny screens or
        // w*21/253 otherwise.
        if (ScoreYouValueLabel.Text.Length == 3)
        {
            ScoreYouValueLabel.Layout(new Rect(new Point(ll - w*20/253,isTinyScreen ? 16 - 16*1/23 : 16 - (16*7/23)), new Size(30, 30)) );
        }
        else
        {
            ScoreYouValueLabel.Font = font.WithSize(isTinyScreen ? w*17/253 : w*21/253);
        }

        if (ScoreRobotValueLabel.Text.Length == 3)
        {
            ScoreRobotValueLabel.Layout(new Rect(new Point(ll - w*21/253,
                isTinyScreen
                    ? ScoreBarAbsoluteLayout.Height - 3 - ((w*26/253))
                    : (ScoreBarAbsoluteLayout.Height/2) - 8), new Size(30, 30)));
        }
        else
        {
            ScoreRobotValueLabel.Font = font.WithSize(isTinyScreen ? w*17/253 : w*21/253);
        }

        // A user score of -1 hides the value. The robot and opponent values hide when their
        // container holds a total score, and show when no container exists.
        ScoreYouValueLabel.IsVisible = TrainingGame.UserScore != -1;
        ScoreRobotValueLabel.IsVisible = TrainingGame.BestScoreContainer is null || !TrainingGame.BestScoreContainer.IsTotalScore;
        ScoreOpponentValueLabel.IsVisible = TrainingGame.SecondaryScoreContainer is null || !TrainingGame.SecondaryScoreContainer.IsTotalScore;

        if(DogWalking!=null)
        {           
            DogWalking.Layout(new Rect(new Point(w*105/253,isTinyScreen?ScoreBarAbsoluteLayout.Height-3:ScoreBarAbsoluteLayout.Height/2-5),new Size(16,16)));
            // The walking image shows only when the robot value is hidden and the user value is
            // shown.
            DogWalking.IsVisible = !ScoreRobotValueLabel.IsVisible && ScoreYouValueLabel.IsVisible;
            DogWalking.Source = "dog_walking.png";
        
            CatAutoWalking.Layout(new Rect(new Point(w*40/253,isTinyScreen?ScoreBarAbsoluteLayout.Height-3:ScoreBarAbsoluteLayout.Height/2-5),new Size(20,20)));
            CatAutoWalking.IsVisible = false;
        }

        // On tiny screens the label is w/253 wide (1 at base width) before it is rotated below;
        // otherwise 65/253 of the bar.
        ScoreYouLabel.Layout(new Rect(new Point(isTinyScreen ? w*20/253 : w*26/253, 6),  new Size(w * (isTinyScreen ? 1: 65) / 253, 22)));

        //Rotate 90 the texts for Porttrait mode
        if (isTinyScreen)
        {
            ScoreYouValueLabel.Rotation = 90;
            ScoreRobotValueLabel.Rotation = 90;
            ScoreYouLabel.Rotation = 90;
        }
    }

    protected void UpdateScoreLayout()
    {
        // -1 means not yet measured, so 253 by 80 stand in as the base size.
        var w = ScoreBarAbsoluteLayout.Width == -1 ? 253 : ScoreBarAbsoluteLayout.Width;
        var h = ScoreBarAbsoluteLayout.Height == -1 ? 80 : ScoreBarAbsoluteLayout.Height;
        
        var rectYou = AbsoluteLayout.GetLayoutBounds(ScoreYouValueLabel);
        // Rescales each label's stored bounds: X becomes X * w / width and Y becomes Y * h /
        // height, while the size stays the same.
        AbsoluteLayout.SetLayoutBounds(ScoreYouValueLabel, new Rect(rectYou.X * w / rectYou.Width, rectYou.Y * h / rectYou.Height, rectYou.Width, rectYou.Height));
        var rectRobot = AbsoluteLayout.GetLayoutBounds(ScoreRobotValueLabel);
        AbsoluteLayout.SetLayoutBounds(ScoreRobotValueLabel, new Rect(rectRobot.X * w / rectRobot.Width, rectRobot.Y * h / rectRobot.Height, rectRobot.Width, rectRobot.Height));

        var font =
            new Font(FontManager.GetInstance().GetRegularFont());

        // Both score values use a font of w*27/253, which is 27 at the base width.
        ScoreYouValueLabel.Font = font.WithSize(w * 27 / 253);
        ScoreRobotValueLabel.Font = font.WithSize(w * 27 / 253);

        var rect = AbsoluteLayout.GetLayoutBounds(ScoreOpponentText);
        AbsoluteLayout.SetLayoutBounds(ScoreOpponentText,
            new Rect(rect.X * w / rect.Width, rect.Y * h / rect.Height, rect.Width, rect.Height));

        // Rebinds ScoreOpponentText as a Label; any other element type ends the method here,
        // skipping the rest of the layout and UpdateScoreUi.
        if (ScoreOpponentText is not Label l) return;

        // The opponent text is cut to a width of w*15/133 (about 28.5 at base width 253) and the
        // label takes the measured width of the cut text.
        var text = UiUtils.CutText(ScoreViewOpponentTextCut, ScoreViewOpponentTextValue, w * 15 / 133, 20, out var textWidth);
        l.Text = text;
        l.WidthRequest = textWidth;

        ScoreYouLabel.Font =new Font(FontManager.GetInstance().GetRegularFont()).WithSize(w * 11 / 133);

        // On tiny screens the board stops taking input and the hand is placed 20 left of the
        // controls overlay, just under the score bar. Other screens restore board input.
        if (Screen.IsTinyScreen)
        {
            TrainingBoardLayout.TrainingBoard.InputTransparent=true;
            TrainingBoardLayout.OverallHandLayout.Layout(
                new Rect(
                    new Point(ScreenUtils.ScreenWidth - ControlsOverlayLayout.Width - 20, ScoreBarAbsoluteLayout.Y + ScoreBarAbsoluteLayout.Height - 10),
                    new Size(TrainingBoardLayout.OverallHandLayout.WidthRequest, TrainingBoardLayout.OverallHandLayout.HeightRequest)));
        }
        else
        {
            TrainingBoardLayout.TrainingBoard.InputTransparent=false;
        }

        //  Initialize the score Layout
        InitScoreLayout(Screen.IsPortraitMode && Screen.IsTinyScreen);

        // Runs after InitScoreLayout, so the score texts are applied to labels that already have
        // their final position and font.
        UpdateScoreUi();
    }

    private void UpdateScoreBar()
    {
        // -1 marks a game without user score; neither the container nor the UI is touched.
        if (TrainingGame.UserScore == -1)
        {
            return;
        }

        var cm = new TrainingModeSearcherAbstractRobot(this);
        // The new container keeps the user score, the robot's best score (0 when no words came
        // back), the round, the total-score flag, and both word indices of the previous container.
        // A missing previous container gives false and -1.
        if (cm.GetBestWordsFirstWord(null, out var words, out _))
            TrainingGame.BestScoreContainer =
                new GameScoreContainer(TrainingGame.UserScore, words == null ? 0 : words.WordAbstractScore.Score,
                    TrainingGame.RoundNumber, -1,
                    words == null ? null : words.WordAbstractScore.Words[0], TrainingGame.BestScoreContainer != null && TrainingGame.BestScoreContainer.IsTotalScore, TrainingGame.BestScoreContainer?.UserWordIndex ?? -1,
                    TrainingGame.BestScoreContainer?.SecondaryUserWordIndex ?? -1);

        // When the statistics update reports true, the method stops before UpdateScoreUi.
        if (TrainingGame.StartedTrainingGames!=null && TrainingGame.StartedTrainingGames.UpdateTrainingModeStatistics(GetTrainingContainer()))
        {
            return;
        }

        UpdateScoreUi();
    }

    private void UpdateScoreTextUi()
    {
        if (TrainingGame.UserScore == -1)
        {
            return;
        }

        GameScoreContainer usedFoil;

        GameScoreContainer value;

        // In best-search mode the robot label and BestScoreContainer are used; otherwise the
        // actual-robot label and SecondaryScoreContainer. A missing container becomes an all-zero
        // one for the current round.
        if (DrivenGame.RobotScoreType == RobotScoreType.ROBOT_ONLY_SEARCH_BEST)
        {
            ScoreViewOpponentText.Text = GameTranslation.TrainingScoreRobot();
            value = TrainingGame.BestScoreContainer ??
                    new GameScoreContainer(0, 0, TrainingGame.RoundNumber, -1, null);
        }
        else
        {
            ScoreViewOpponentText.Text = GameTranslation.TrainingScoreRobotActual();
            value = TrainingGame.SecondaryScoreContainer ??
                    new GameScoreContainer(0, 0, TrainingGame.RoundNumber, -1, null);
        }

        usedFoil = value;

        ScoreYouValueLabel.Text = TrainingGame.UserScore.ToString();

        // Three cases: no best container shows "0"; a non-total container shows the best score; a
        // total shows value and best, for example 40 and 55 give "40 / 55".
        ScoreRobotValueLabel.Text = TrainingGame.BestScoreContainer == null ? "0" :
            usedFoil is {IsTotalScore: false}
                ? TrainingGame.BestScoreContainer.Score.ToString()
                : value.Score + " / " + TrainingGame.BestScoreContainer.Score;
        SetOnlineNotification();
    }

    protected override void StartOnlineGameCountDown(int countdownCurrentTimeMs)
    {
        // Shows the score values before the base countdown starts, so scores are visible during
        // the countdown.
        ScoreValuesLayout.IsVisible = true;
        UpdateRestartLayout();
        base.StartOnlineGameCountDown(countdownCurrentTimeMs);
    }
    
    protected override void StartOnlineGame()
    {
        // Marks the play button as already used and refreshes both layouts.
        ScoreValuesLayout.IsVisible = true;

        HasPlayOrRandomButtonBeenClicked = true;

        UpdateLayout();
        UpdateRestartLayout();
    }

    /// <summary>
    /// Empty: nothing is shown when the online-mode start dialog is requested.
    /// </summary>
    protected override void ShowOnlineModeStartDialog()
    {
    }

    protected void ShowWaitNewGameProgressDialog(string title = "Génération de partie", string message = "Veuillez patienter pendant que le serveur génère une nouvelle partie...", bool canCancel = true)
    {
        // Forwards the default title and message to the shared wait dialog helper.
        ShowWaitNewGameProgressDialogUtil(title, message, canCancel);
    }

    //Callbacks

    protected override void ShowGameStartDialog(DrivenGame drivenGame)
    {
        // Hints, time alerts and the timer stop first, then time compensation resets, so no timer
        // event fires while a start or end dialog is open.
        if (Hint.IsVisible)
        {
            DisableHint();
        }

        DisableTimeAlerts();
        TrainingGame.Timer?.Stop();

        DisplayTimeLayout();

        ResetTurnTimeCompensationMs();

        // Finished-and-not-ended-online or lost games take the end path. Every other game goes to
        // the start dialog.
        if (drivenGame.HasFinished && !OnlineGameEnded || drivenGame.IsLost)
        {
            // A lost game sends a draw result and reads the saved-game check again after that
            // send, then deletes the saved game. The dialog then shows save-or-delete text or
            // already-ended text depending on keepGame.
            var keepGame = drivenGame.HasFinished && SaveFile.MainDbHelper.CheckIfSavedTrainingGameStillExistsAtSpecIndex(drivenGame.DateTimeStarted, drivenGame.TrainingId);

            if (drivenGame.IsLost)
            {
                SendDefeatOrVictory(Victory.Victory.DRAW, false);

                keepGame = SaveFile.MainDbHelper.CheckIfSavedTrainingGameStillExistsAtSpecIndex(drivenGame.DateTimeStarted, drivenGame.TrainingId);

                SaveFile.MainDbHelper.DeleteTrainingGameAtSpecIndex(drivenGame.DateTimeStarted, drivenGame.TrainingId);
            }

            StoreGameResults(drivenGame, TrainingMode);

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Whatever the answer, the page navigates back and closes the menu. Save then goes
                // through the Save menu item; delete removes the stored game.
                var answer = await MainDialogUtils.Alert(this,
                    GameTranslation.TrainingAlreadyEndedDialogTitle(),
                    keepGame ? GameTranslation.TrainingGameSaveDialogText() : GameTranslation.TrainingAlreadyEndedDialogText(), GameTranslation.TrainingGameSaveDialogSave(),
                    GameTranslation.TrainingGameSaveDialogDelete(), false);
                NavigateToPreviousPage();
                HideShowMoreMenu();
                if (answer)
                {
                    var item = MoreMenuItem.Save;
                    MoreMenuItemSelected(item);
                    return;
                }

                SaveFile.MainDbHelper.DeleteTrainingGameAtSpecIndex(drivenGame.DateTimeStarted, drivenGame.TrainingId);
            });
        }
        else
        {
            //dialog
            DismissMainActionDialogs();

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // An online game that still holds the placeholder game id or asks for
                // regeneration, before online mode starts, is rebuilt first. The finished build
                // closes the wait dialog and calls ShowGameStartDialog again with the new
                // DrivenGame.
                if (
                    TrainingGame.Online && (drivenGame.Id == DrivenPlayGenerationService.DrivenGame0Id || OnlineGameGenerateNewGame)
                    && !OnlineGameModeStarted)
                {
                    DisableOnModeRecreateNewGameLayout();
                
                    ShowWaitNewGameProgressDialog();

                    var task = NewGetBuiltDrivenGameTask(() =>
                    {
                        DismissWaitNewGameProgressDialog();

                        ShowGameStartDialog(TrainingGame.DrivenGame);
                    }, CancellationToken.None);

                    task.Execute(null);

                    return;
                }

                // The recorded intent supplies the dialog texts, the chosen DrivenGame and the
                // not-started and replay flags.
                var intent = TraceUtils.RecordAction(drivenGame);
                var text = intent.Text;
                var title = intent.Title;
                var confirmText = intent.ConfirmText;

                // A game not yet started keeps its timer stopped while the dialog is open and
                // restarts it on cancel.
                if (intent.IsNotStarted)
                {
                    TrainingGame.Timer!.Stop();
                }

                if (await MainDialogUtils.Alert(this, title, text, confirmText, GameTranslation.DialogButtonCancel()))
                {
                    // Online games clear the regeneration flag unless online mode already started,
                    // save it to Preferences, and start the intent's game directly.
                    if (TrainingGame.Online)
                    {
                        if (!OnlineGameModeStarted)
                            OnlineGameGenerateNewGame = false;

                        Preferences.Set(nameof(OnlineGameGenerateNewGame), OnlineGameGenerateNewGame);

                        StartNewGame(false, intent.DrivenGame);
                        return;
                    }

                    // Offline games begin with a fresh container built from the current chrono and
                    // duplicate settings; a replay intent then enters replay mode.
                    BeginGameFromStartDialog(intent.DrivenGame,
                        new TrainingGameContainer(TrainingGame.ChronoOptions, TrainingGame.DuplicateTimeSettings),
                        TrainingGame.ChronoOptions);

                    if (intent.IsReplay)
                    {
                        StartReplay();
                    }
                }
                else
                {
                    if (intent.IsNotStarted)
                    {
                        TrainingGame.Timer!.Start();

                        var trainingText = ComputeTimeText(intent.ChronoOptions, true);
                        DisplayTime(true, trainingText);
                    }

                    // Cancelling an offline game sends the user back when no round was started,
                    // the game is lost, or a fake word was scored.
                    if (!TrainingGame.Online && (!TrainingGame.IsFirstRoundStarted || drivenGame.IsLost || TrainingGame.Games.FakeWordScore>0))
                    {
                        NavigateToPreviousPage();
                    }
                }
            });
        }

        // Runs after both branches above.
        DismissGameStartDialog();

        OnlineGameGenerateNewGame = false;
    }

    protected override void GameEndedJustNow(string stackTrace)
    {
        //restarted from previous menu
        if (TrainingGame.Online && GameEnded && LocalTrainingGames != null)
        {
            // An online game that has ended is reported as soon as local games exist.
            OnGameEnded(stackTrace);
        }

        TrainingGame.Timer!.Stop();

        // Remembers the flag before setting it. The test below is true only when GameEnded was
        // already true, so an online game that had already ended is reported through OnGameEnded
        // again.
        var oldGameEnded = TrainingGame.GameEnded;

        TrainingGame.GameEnded = true;

        SetScoreViewBestScoreToWinnerAtEnd();

        if (TrainingGame.Online && oldGameEnded == TrainingGame.GameEnded)
        {
            OnGameEnded(stackTrace);
        }

        UpdateRestartLayout();
    }

    protected override void InitOverallHandLayoutPosition()
    {
        // Portrait: X is the overlay width, doubled when the layout orientation cannot change, and
        // Y centres the hand a third down the board. Landscape: X is the overlay width plus 20 and
        // Y centres the hand a quarter above the board bottom.
        OverallHandPuzzleLayoutPosition =
            SupportPortraitMode() ?
                new Point(ControlsOverlayLayout.Width + (SupportLayoutOrientation() ? 0 : ControlsOverlayLayout.Width),
                    Board.Y + Board.Height / 3 - BoardLayout.Padding.Left + 10 -
                    OverallHandLayout.HeightRequest / 2)
                :
                new Point(ControlsOverlayLayout.Width + 20,
                    Board.Y + Board.Height - (Board.Height / 4 - BoardLayout.Padding.Bottom) +
                    (BoardLayout.Height - BoardLayout.WidthRequest) / 2 - OverallHandLayout.HeightRequest / 2)
            ;

        SetDisplayedHandLayoutHeight();
    }

    public override void UpdateOverallHandLayoutPosition(bool areLettersAboveBoard)
    {
        // A zero overlay width means layout has not run yet, so the call is posted again and
        // retried until it has a width.
        if (ControlsOverlayLayout.Width == 0)
        {
            MainThread.BeginInvokeOnMainThread(() => UpdateOverallHandLayoutPosition(areLettersAboveBoard));
            return;
        }
        
        // A Fill orientation places the hand on the right; any other places it on the left.
        if (Orientation == LayoutOptions.Fill)
        {
            SetOverallHandLayoutIsLeft(false);
            return;
        }

        SetOverallHandLayoutIsLeft(true);
    }

    protected void TryLoadInProgressBattleGame(DrivenGame drivenGame)
    {
        if(!this.LoadingInProgressBattleGame)
        {
            return;
        }

        LoadInProgressBattleGame(drivenGame);
    }

    private void LoadInProgressBattleGame(DrivenGame drivenGame)
    {
        // Hides the board while the battle state is restored.
        Board.IsVisible = false;

        // Computes the solutions of the saved position. When the first solution is a real word, it
        // is removed from the record of the robot named in the game, and the solutions are then
        // cleared.
        BestWordsForCurrentMove = TrainingManager.GetAllPossibleWords();

        if (BestWordsForCurrentMove != null && !BestWordsForCurrentMove.WordAbstractScore.IsWordFake)
        {
            TrainingGame.UserWords.BattleRobots.FirstOrDefault(b => b.RobotName == drivenGame.RobotPlayed).RemoveWord(BestWordsForCurrentMove.WordAbstractScore.Words[0]);
        }
        
        BestWordsForCurrentMove = null;
        
        // Asks the player to continue, with the letters of the stored hand.
        AlertAskToContinueInProgressBattleMatch(OldHandLetters.AlphaChars, drivenGame);
    }

    protected void StartNewBattleRoundQuietly()
    {
        if(!this.LoadingInProgressBattleGame)
        {
            return;
        }

        // An empty rectangle set means no word was placed, so common and end-of-round state reset
        // before the round-start reset.
        if(TrainingGame.UserWordRectangles.IsEmpty)
        {
            new TrainingManager(this).ResetCommon();

            ResetAfterRoundDone();
        }

        new TrainingManager(this).ResetAtRoundStart();

        // RobotWord is asserted non-null for the score even though the letter count tolerates
        // null.
        StartNextHandGame(false, true, TrainingGame.DrivenGame.RobotWord?.LetterCount, TrainingGame.DrivenGame.RobotWord!.WordAbstractScore.Score);
    }

    private void TryDisplayBattleRetrievingGameError()
    {
        // Online games show their end scores first. A lost game only shows a toast and stays on
        // the page; any other error shows a toast and navigates back.
        if (TrainingGame.Online)
        {
            DisplayEndGameScores();
        }

        if (TrainingGame.DrivenGame.IsLost)
        {
            MessagesToastUtils.ShowToast(this, GameTranslation.ServerNoConfrontationGame());
        }
        else
        {
            MessagesToastUtils.ShowToast(this, GameTranslation.ServerGameStartingError());

            NavigateToPreviousPage();
        }

        // On tiny screens the robot name hides, and scores show only when portrait is supported
        // and the screen is in landscape.
        if (Screen.IsTinyScreen)
        {
            RobotName.IsVisible = false;
            ScoreValuesLayout.IsVisible = SupportPortraitMode() && !IsPortraitMode;
        }

        EnableActionButtons(false);

        // Marks a restart, clears the game before resetting it from round one, then empties the
        // board and reports the failed round.
        TrainingGame.RestartTrainingGame = true;

        new TrainingManager(this).ClearBeforeRestart();

        new TrainingManager(this).ResetFromFirstRoundStart();

        ResetBoard();

        SendRoundResultFailed("can start new battle because finished");
    }

    private void StoreGameResult(string stackTrace)
    {
        // Only first rank counts as a win; any other rank is stored as a loss.
        StoreGameResult(stackTrace, TrainingGame.Victory.GetVictoriesRank() == 1 ? GameResult.WIN : GameResult.LOSE);
    }

    private void StoreGameResult(string stackTrace, GameResult gameResult)
    {
        if (TrainingGame.Online)
        {
            // The server is told once. The reply marks the game finished locally. An accepted
            // reply updates the container and either shows scores (game still running) or fetches
            // the rating change of a win. A rejected reply copies the server's ended flag and
            // stores the text files.
            if (!TrainingGame.OnlineGameContainer.LocalKnowsThatIsFinishedAlready)
            {
                SocketUtils.AskForGameGivingUpPoints((int) gameResult, new SocketResponseHandler(this,
                    response =>
                    {
                        TrainingGame.OnlineGameContainer.LocalKnowsThatIsFinishedAlready = true;

                        if (response.Result)
                        {
                            TrainingGame.OnlineGameContainer.UpdateWithServerResult(response);
                            OnlineGameContainer.ServerGameEnded = true;

                            if (!TrainingGame.OnlineGameContainer.GameEnded)
                            {
                                OnlineGameService.Instance.DisplayNotificationScores(TrainingGame.OnlineGameContainer);
                                SetScoreViewMaxScore(TrainingGame.MaxScore);
                            }
                            else if (gameResult == GameResult.WIN)
                            {
                                OnlineGameService.Instance.GetPlayerRatingVariation((ratingVariation) =>
                                {
                                    HandleUpdateAfterOnlineGameWon(ratingVariation.last_game_delta);
                                });
                            }
                        }
                        else
                        {
                            OnlineGameContainer.ServerGameEnded = response.FromServerGameEnded;

                            MessagesToastUtils.ShowReceiveInvalidServerResultToast(this);

                            TryStoreGameTextFiles();
                        }
                    }, (ex, serverResult, serverCode) =>
                    {
                        TrainingGame.OnlineGameContainer.LocalKnowsThatIsFinishedAlready = false;
                        OnlineGameContainer.ServerGameEnded = false;

                        MessagesToastUtils.ShowSocketFinishGameErrorToast(this, serverCode);

                        TryStoreGameTextFiles();
                    }));
            }
            else if (TrainingGame.OnlineGameContainer.FinishedJustNow)
            {
                OnlineGameService.Instance.AskForReceivedResult((response) =>
                {
                    TrainingGame.OnlineGameContainer.UpdateWithServerResult(response);

                    if (TrainingGame.OnlineGameContainer.GameEnded)
                    {
                        OnlineGameContainer.ServerGameEnded = true;
                        HandleRetrievedAfterHasFinished();
                    }
                    else
                    {
                        OnlineGameContainer.ServerGameEnded = response.FromServerGameEnded;
                        SetScoreViewMaxScore(TrainingGame.MaxScore);
                        MessagesToastUtils.ShowReceiveInvalidServerResultToast(this);
                    }
                }, (exception, response, serverCode) =>
                {
                    OnlineGameContainer.ServerGameEnded = false;
                    MessagesToastUtils.ShowSocketFinishGameErrorToast(this, serverCode);
                }, true);
            }
        }
        else
        {
            // Offline results go straight into the local database and statistics.
            StoreGameResults(TrainingGame.DrivenGame, TrainingMode);
        }

        // Runs on every path with the stack trace; the online callbacks also store text files,
        // there without a stack trace.
        TryStoreGameTextFiles(stackTrace);
    }

    public static void StoreGameResults(IGameResults? gameResults, TrainingMode trainingMode)
    {
        // A null result stores nothing. Otherwise the game is inserted from its Save and Progress
        // data before the statistics update.
        if (gameResults is null)
            return;

        SaveFile.MainDbHelper.InsertGame(new StoredGame(gameResults.Save, gameResults.Progress));

        StatisticsManager.GetInstance().UpdateStatisticsOnGameEnded(gameResults, trainingMode);
    }

    protected void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent)
    {
        ScoreBarView.SetBestScorePercentage(bestScorePercent);
    }

    private void TryStoreGameTextFiles()
    {
        // Same as the overload with an empty stack trace.
        TryStoreGameTextFiles("");
    }

    protected override void OnItemClickNotSearchingWord(int itemClickedIndex)
    {
        // Clicks do nothing once the move's solutions are known.
        if (BestWordsForCurrentMove is not null)
            return;

        // A displayed word button other than the no-word entry becomes the only selection. The
        // board then shows where it fits and the check button turns into a select-word button.
        if (AreWordsDisplayed
            && WordsListView.Children[itemClickedIndex] is Button fw
            && fw.Text != GameTranslation.TrainingRobotNoWordFound())
        {
            UnSelectAllOtherButtonWord(itemClickedIndex);

            DisplayWordFeasabilityBySharingPossibleHideListAndSelectBoard(Selected, IsPortraitMode);

            ShowHideReplayFreeOverallHandLayout();
            CheckWordButton.SetText(GameTranslation.TrainingRobotSelectWord());

            IsCheckWordButtonShown = false;

            return;
        }

        //Are we after the round ? = the user has surely clicked on the 'New round' button'
        var m = SetText(StartRoundButton,
            GameTranslation.TrainingRobotNextHand());

        EnableStartNewHandButton(false);
        //embiggen the font to tell the user they cannot start a new round yet
        StartRoundButton.FontSize = ScreenUtils.ConvertDpToPixels(30);
        StartRoundButton.BackgroundColor = MainColors.PrimaryBase;
    }

    /// <summary>
    /// Holds the current search task. It starts with no task and no text, and is replaced rather
    /// than mutated when reset.
    /// </summary>
    private FindWordsCommand FindWordsCommand { set; get; } = new FindWordsCommand(null, null);

    /// <summary>
    /// FirstFindWordsLocationRect must be set. The board element found for 'V' must be a
    /// TemporaryLetterV, or the cast throws InvalidCastException; its regular font is used to
    /// convert the rect into squares.
    /// </summary>
    private void FindWords(bool loadingInProgressBattleGame = false)
    {
        var trainingSearcher = new TrainingSearcher(this, loadingInProgressBattleGame);
        var searchWordCommand = trainingSearcher.FindWords(Square.BoardToSquareRect(FirstFindWordsLocationRect!, ((TemporaryLetterV) Board.FindVisualElement('V')).RegularFont));
    }

    private void CancelAndResetFindWordsCommand()
    {
        // Cancels before replacing, because the new command no longer holds the old task and could
        // not cancel it.
        TryCancelFindWordsTask();

        ResetFindWordsCommand();
    }

    public void TryCancelFindWordsTask()
    {
        // Only an existing task is cancelled; the command itself stays in place.
        var runAsyncContainer = FindWordsCommand.CurrentTask;
        if (runAsyncContainer is not null)
        {
            runAsyncContainer.Cancel();
        }
    }

    public void ResetFindWordsCommand()
    {
        // Keeps the current button label so later cancel paths can restore it.
        FindWordsCommand = new FindWordsCommand(null, CheckWordButton.Text);
    }

    public void NoWordCanBeFound()
    {
        // Records a fake word when needed. Unless this is round 50 with a first-round word, the
        // round then simply finishes.
        TrainingGame.Games.SetFakeWordIfNecessary();
        if (TrainingGame.RoundNumber != 50 || FirstRoundUserWord == null)
        {
            FinishRoundOfMaybeLimitedRightSquare();

            return;
        }

        // In round 50 the first-round word is saved with SPEC_SEND_UPDATE when index 49 holds no
        // real stored word, and SPEC_UPDATE otherwise. The round then ends with no solutions.
        SaveCurrentUserWord(
            TrainingGame.UserWords.GetRealStoredUserWordAt(TrainingGame.RoundNumber - 1) == null
                ? SPEC_SEND_UPDATE
                : SPEC_UPDATE,
            FirstRoundUserWord);

        WordsFoundEnd(null, 0, 0, null);
    }

    public void WordsFound(SolutionsList bestWords, int chosenWordIndex)
    {
        // Cancels and resets the command first, so a later check click starts a new search.
        CancelAndResetFindWordsCommand();

        NewWord enteredUserWord = TrainingManager.ChosenWord!;

        // The robot has used its turn when solutions exist, this is not the last round, and a fake
        // word scored. Then the user word is not added and index 0 goes to WordsFoundEnd instead
        // of the temporary index.
        bool robotHasUsedHisTurn = bestWords is not null &&
                                   TrainingGame.RoundNumber != TrainingGame.RoundsCount &&
                                   TrainingGame.Games.FakeWordScore > 0;
        if (!robotHasUsedHisTurn)
        {
            TrainingGame.UserWords.AddWord(enteredUserWord);
        }

        WordsFoundEnd(bestWords, chosenWordIndex,
            robotHasUsedHisTurn ? 0 : TrainingGame.UserWords.TemporaryWordIndex, null);
    }

    protected void TryShowResults(string stackTrace)
    {
        // The flag is cleared before the dialog opens, so one request shows the end dialog once.
        if (ShowResultsWhenWordsRetrieved)
        {
            ShowResultsWhenWordsRetrieved = false;
            ShowEndGameDialog(stackTrace);
        }
    }

    private void ShowFindWordsProgressDialog()
    {
        MainDialogUtils.Clear();

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Declining the cancel question resumes through DoAfterFindWordsProgressDialogDismiss.
            // Accepting it cancels the search and closes the round as if no word was found, like
            // the searching branch of CheckWordButton_OnClicked.
            if (!await MainDialogUtils.Alert(this,
                    GameTranslation.TrainingRobotSearchWordTitleDialog(),
                    GameTranslation.TrainingRobotSearchingTextDialog(),
                    GameTranslation.TrainingRobotCancelSearchTextDialogYes(),
                    GameTranslation.TrainingRobotCancelSearchTextDialogNo()))
            {
                DoAfterFindWordsProgressDialogDismiss();
            }
            else
            {
                TryCancelFindWordsTask();

                NewWordSquare selectedSquare = SpecChooseOnBoardAWordLocationWhenManyPossible.SelectedSquare!;
                selectedSquare.DisplayAllWordPossibility();
                SpecChooseOnBoardAWordLocationWhenManyPossible.UpdateEveryButtonText(selectedSquare);
                NoWordCanBeFound();

                SetChooseOnBoardAWordLocationWhenManyPossibleVisibility(true, true);

                EnableBoardAndHandActionButtons(true);
            }
        });
    }

    protected void WordsFoundEnd(SolutionsList? bestWords, int chosenWordIndex, int userWordIndex, ISet<Square> squaresToUpdate)
    {
        // When the first rectangle's last square is not the empty square, an all-words entry is
        // added to the location chooser.
        if (!TrainingGame.UserWordRectangles.IsEmpty &&
            TrainingGame.UserWordRectangles.First().Value.Keys.LastOrDefault() != Square.EmptySquare)
        {
            SpecChooseOnBoardAWordLocationWhenManyPossible.TryAddAllWordsPossibility();
        }

        // While the list controller still searches, nothing is settled yet.
        if (WordsListView.Controller != null && WordsListView.Controller.IsSearching())
        {
            return;
        }

        MainThread.BeginInvokeOnMainThread(() => ShowHideLetterByLetter(true, null, squaresToUpdate));

        // Cleared here so AddEndRoundNewWord recomputes the solutions when it needs them.
        BestWordsForCurrentMove = null;

        AddEndRoundNewWord(bestWords, false, userWordIndex, squaresToUpdate);

        // A null solutions list gives a count of 0, so no found words are added to the list.
        var words = bestWords?.WordAbstractScore.Words;

        for (var i = 0; i < (words?.Count ?? 0); i++)
        {
            AddOneFoundWordInWordsList(words!, i);
        }

        ShowHideReplayFreeOverallHandLayout();

        //      when the best words list appears, put it on top of the user words list at first
        if (WordsListView.MinimumHeightRequest == -1)
        {
            // Only the first call stores the list's height as its minimum; -1 means no minimum was
            // set yet.
            WordsListView.MinimumHeightRequest = WordsListView.Height;
        }
        UpdateIsWordsListExpandedOrVisible(false);

        int bestWordIndex = -1;

        if (!TrainingGame.Online)
        {
            StoredUserWord? userWord;

            var storedContainer = TrainingGame.MainStoredUserWordContainer;

            // Offline, every stored user word is matched against real solutions only, since fake
            // solutions give -1. Words that should send a result and have not been sent are sent
            // now. bestWordIndex keeps only the last match and is recomputed for the chosen word
            // below.
            for (var i = 0; i < TrainingGame.UserWords.Count; i++)
            {
                userWord = storedContainer.GetStoredUserWordAt(i);

                var word = userWord == null || bestWords is not {WordAbstractScore.IsWordFake: false}
                    ? default
                    : bestWords.FindWord(userWord);

                bestWordIndex = word.a == null ? -1 : bestWords.WordAbstractScore.Words.IndexOf(word.a);

                if (userWord == null || !userWord.ShouldSendRoundResult() || userWord.SentResultStatus != user_word.SendResultStatus.NOT_SENT)
                {
                    continue;
                }

                SendOneRoundResult(userWord, false);
            }
            
            // A negative index means the last user word; for example -1 with three words becomes
            // 2.
            userWordIndex = userWordIndex >= 0 ? userWordIndex : TrainingGame.UserWords.Count - 1;
            
            userWord = storedContainer.GetStoredUserWordAt(userWordIndex);

            var chosenWord = userWord == null || bestWords is not{WordAbstractScore.IsWordFake: false} ? default : bestWords.FindWord(userWord);

            bestWordIndex = chosenWord.a == null ? -1 : bestWords.WordAbstractScore.Words.IndexOf(chosenWord.a);
            // -1 falls back to the best container's word index, or -1 when there is no container.
            var chosenWordIndexPos = chosenWordIndex == -1 ? TrainingGame.BestScoreContainer?.BestWordIndex ?? -1 : chosenWordIndex;
            // A valid word gets the computed maximum score. The secondary container holds the
            // secondary maximum, and its score is the best score when the secondary perspective
            // uses random words.
            if (userWord?.IsValid == true && TrainingGame.BestScoreContainer != null)
            {
                SetScoreViewMaxScore(
                    UiUtils.GetMaxScoresJust(TrainingGame.DrivenGame, TrainingGame.UserWords, TrainingGame.UserScore,
                        TrainingGame.BestScoreContainer.IsTotalScore, TrainingGame.RoundNumber, bestWordIndex,
                        out var secondaryMaxScore, ref chosenWordIndexPos, bestWords, TrainingGame.BestScoreContainer.FakeWordScore));
                TrainingGame.SecondaryScoreContainer = new GameScoreContainer(secondaryMaxScore,
                    TrainingGame.IsSecondaryPerspectiveRandomWordsScore ? TrainingGame.BestScoreContainer.Score : secondaryMaxScore,
                    TrainingGame.RoundNumber, bestWordIndex,
                    bestWordIndex >= 0 ? bestWords.WordAbstractScore.Words[bestWordIndex] : null);
            }
            else
            {
                // Without a valid word, the maximum is the best score or -1, and the secondary
                // container is built from it the same way.
                MaxScore = TrainingGame.BestScoreContainer?.Score ?? -1;
                TrainingGame.SecondaryScoreContainer = new GameScoreContainer(MaxScore, TrainingGame.IsSecondaryPerspectiveRandomWordsScore ? TrainingGame.BestScoreContainer?.Score ?? -1 : MaxScore, TrainingGame.RoundNumber, bestWordIndex, bestWordIndex >= 0 ? bestWords.WordAbstractScore.Words[bestWordIndex] : null);
            }
        }
        else if (TrainingGame.OnlineGameContainer.GameEnded)
        {
            const bool oldShowFeasibility = false;
            bool shouldShowFeasibilityPref = false;

            // The feasibility setting falls back to false when the database column cannot be read.
            if (!SaveFile.MainDbHelper.GetColumnBoolean(nameof(shouldShowFeasibilityPref), ref shouldShowFeasibilityPref))
            {
                shouldShowFeasibilityPref = oldShowFeasibility;
            }

            var storedContainer = TrainingGame.MainStoredUserWordContainer;
            for (var i = 0; i < TrainingGame.UserWords.Count; i++)
            {
                var userWord = storedContainer.GetStoredUserWordAt(i);

                var word = userWord == null || bestWords is not {WordAbstractScore.IsWordFake: false}
                    ? default
                    : bestWords.FindWord(userWord);

                // Each stored word is sent with its real-solution index, if the online container
                // needs it.
                bestWordIndex = word.a == null ? -1 : bestWords.WordAbstractScore.Words.IndexOf(word.a);

                ((OnlineGameContainer) TrainingGame.GameContainer!).SendStoredUserWordIfNeeded(userWord, bestWordIndex, shouldShowFeasibilityPref);
            }
        }

        EnableBoardAndHandActionButtons(true);
        CheckWordButton.SetText(GameTranslation.TrainingRobotCheck());
        CheckWordButton.SetImage(CheckButtonImagePath);

        // Only non-joker placement is optimized at this point.
        TryOptimizeFirstRoundUserWordPosition(TrainingGame.UserWords.FirstOrDefault(), false);

        //  Offer the use to check if the entered words exists or paint it in red if it doesn't

        if (words?.Count > 1)
        {
            // With several solutions on a real, unvalidated board: a valid last user word selects
            // the first list entry. Otherwise, a word not marked invalid by the server with a
            // found index selects that entry.
            var baseBoardRoundNumberContainer = TrainingGame.BoardLettersList[TrainingGame.RoundNumber - 1];
            if (baseBoardRoundNumberContainer is {IsBoardFake: false, Validate: false})
            {
                var word = TrainingGame.UserWords[TrainingGame.UserWords.Count - 1];

                if (word.IsValid == true)
                {
                    //There is only one possibility
                    SelectAWordInTheMatchingWordsList(0, TrainingGame.UserWords.Count - 1);
                    ShowHideLetterByLetter(false, null, null);
                }
                else if (word.IsValidatedInServer != false && bestWordIndex != -1)
                {
                    //We don't know if the entered word is valid, but we have the answer of the server or the dictionary in offline mode
                    SelectAWordInTheMatchingWordsList(bestWordIndex, chosenWordIndex);
                    ShowHideLetterByLetter(false, null, null);
                }
            }
        }

        //      put the jokers back on letters
        if (SpecChooseOnBoardAWordLocationWhenManyPossible.Visibility == Visibility.Gone)
            MainThread.BeginInvokeOnMainThread(() => { TryInsertWordJokerBack(); });

        // Turns the check button back on after the jokers are scheduled for reinsertion.
        SwitchCheckButtonOnWithCheckForCheckWord(true);

        TrainingGame.IsFirstRoundStarted = true;

        TryDisplayNextRoundBubble();
        
        // After round 10 a toast says whether one or many words were possible; it reads
        // BestWordsForCurrentMove as AddEndRoundNewWord left it.
        if(TrainingGame.RoundNumber>10)
            MessagesToastUtils.ShowToast(this, BestWordsForCurrentMove==null ? GameTranslation.TrainingRobotShowWordsPossibleOne() : GameTranslation.TrainingRobotShowWordsPossibleMany(BestWordsForCurrentMove.WordAbstractScore.Words.Count), false, null, 2);
    }

    protected void TryOptimizeFirstRoundUserWordPosition(NewWord? enteredUserWord, bool canOptimizeJokerPosition)
    {
        // With help turned off, the first-round word is never repositioned.
        if (!SaveFile.MainDbHelper.IsHelpEnabled())
        {
            return;
        }

        var commonManager = new TrainingManager(this);

        canOptimizeJokerPosition = canOptimizeJokerPosition && commonManager.CanChangePositionOfOptimizedJoker;

        // Stops when the entered word is null, or a joker word with no unknown. It also stops when
        // no solutions are known or the first-round locations cannot change.
        if (enteredUserWord is not {IsJoker: false} && (enteredUserWord == null || !FirstRoundWordHasUnknown(enteredUserWord)) || BestWordsForCurrentMove == null || !commonManager.CanChangeFirstRoundWordLocations)
        {
            return;
        }

        // A null or joker entry continues only when joker optimization is allowed.
        if (!canOptimizeJokerPosition && enteredUserWord is not {IsJoker: false})
        {
            return;
        }

        var bestWord = BestWordsForCurrentMove.WordAbstractScore.Words[0];

        // Joker optimization applies only when the first solution contains an unknown.
        if (canOptimizeJokerPosition && FirstRoundWordHasUnknown(BestWordsForCurrentMove.WordAbstractScore.Words[0]))
        {
            // A non-joker entry is paired with its own stored word; a joker entry is looked up
            // among the solutions.
            var tuple = enteredUserWord is {IsJoker: false} ? Pair<FoundWord, StoredUserWord>.Create(enteredUserWord, enteredUserWord.UserWord) : BestWordsForCurrentMove.FindWord(enteredUserWord);

            // When several solutions share that location, the solutions are scanned for a new
            // first. For a null or joker entry, a solution qualifies only when its score matches
            // the score of the group holding the entered word; otherwise the first solution
            // qualifies. The first qualifier moves to index 0 and becomes bestWord.
            if (BestWordsForCurrentMove.GetCountWithTheSameLocation(tuple.b) > 1)
            {
                foreach (var word in BestWordsForCurrentMove.WordAbstractScore.Words)
                {
                    var sameWords = BestWordsForCurrentMove.FindAllWordsThatHaveTheSameLocations(word);
                    var currentScore = sameWords.FirstOrDefault(ww => ww.WordAbstractScore.Words.Contains(tuple.a)).WordAbstractScore.Score;

                    if(enteredUserWord is not { IsJoker: false } && currentScore != word.WordAbstractScore.Score)
                    {
                        continue;
                    }

                    bestWord = word;
                    BestWordsForCurrentMove!.WordAbstractScore.Words.Remove(word);
                    BestWordsForCurrentMove!.WordAbstractScore.Words.Insert(0, word);
                    break;
                }
            }

            // If the stored word cannot be found again among the solutions, the pair is looked up
            // again by its word.
            var couldFindBestWord = tuple.b != null && BestWordsForCurrentMove.FindWord(tuple.b).b != null;

            if (!couldFindBestWord)
            {
                tuple = BestWordsForCurrentMove.FindWord(tuple.a);
            }

            if (tuple.b != null)
            {
                // Words with several unknowns are left as they are. In the others, the first
                // character that tests as joker or blank after subtracting 32 is kept at its
                // position, other unknowns are stripped from both sides, and the hand-based word
                // is set to the result.
                foreach (var word in tuple.b.Words)
                {
                    if(word.AreUnknownsMultiple())
                    {
                        continue;
                    }

                    for (var i = 0; i < word.ConstructedWord.Length; i++)
                    {
                        if(NewWord.IsLetterJokerOrBlank(word.ConstructedWord[i] - 32))
                        {
                            var unknownAdded = word.ConstructedWord[i];
                            word.ConstructedWord = word.ConstructedWord[..i].RemoveAllUnknown() + unknownAdded + word.ConstructedWord.Substring(i + 1).RemoveAllUnknown();
                            word.WordBaseOnHand = word.ConstructedWord;
                            break;
                        }
                    }
                }
            }
        }

        // A best word with several unknowns is dropped, and the length must equal the first-round
        // maximum, or nothing is placed.
        bestWord = bestWord != null && bestWord.AreUnknownsMultiple() ? null : bestWord;

        if (bestWord == null || bestWord.ConstructedMaxWord.Length != commonManager.GetFirstRoundWordMaxLength())
        {
            return;
        }

        var letterCount = 0;

        // Walks the squares in rectangle order, skipping word characters that are not joker, blank
        // or unknown. For example, if only the second and fourth characters qualify, the first
        // NewWordSquare gets the second and the next gets the fourth. A later square ends the
        // method.
        foreach (var columnSquares in TrainingGame.UserWordRectangles.Values)
        {
            foreach (var square in columnSquares.Values)
            {
                while (letterCount < bestWord.ConstructedMaxWord.Length && !NewWord.IsLetterJokerOrBlankOrUnknown(bestWord.ConstructedMaxWord[letterCount]))
                {
                    ++letterCount;
                }

                if (letterCount >= bestWord.ConstructedMaxWord.Length)
                {
                    return;
                }

                char c = bestWord.ConstructedMaxWord[letterCount];

                if (square is NewWordSquare newWordSquare)
                {
                    // The unknown marker clears the square's text; any other joker or blank
                    // character is written as text. Squares of other types do not use a character.
                    newWordSquare.TextC = NewWordScoreableSquare.UnknownChar == c ? null : c.ToString();

                    ++letterCount;
                }
            }
        }
    }

    protected override void SetLettersHaveBeenRejected(bool lettersHaveBeenRejected)
    {
        // The base records the rejection before the timer hints are disabled.
        base.SetLettersHaveBeenRejected(lettersHaveBeenRejected);

        TimerButton.DisableHints();
    }

    protected override void StartNewGame(bool closeMenu, DrivenGame drivenGame, StartNewGameActionType startNewGameActionType = StartNewGameActionType.SHOW_START_DIALOG)
    {
        // The menu closes, scores hide on tiny screens and the timer stops before the game state
        // is reset and begun.
        HideShowMoreMenu(0, 0, 50, 50, closeMenu);
        if (Screen.IsTinyScreen)
        {
            ScoreValuesLayout.IsVisible = false;
        }

        TrainingGame.Timer!.Stop();

        ResetDrivenGameProperties(drivenGame);

        ResetBoardView();

        BeginGame();

        // The score bar updates after BeginGame, so it reads the new game's state.
        UpdateScoreBar();

        TryLoadInProgressBattleGame(drivenGame);

        // Offline replay stops unless the new game was started as a replay.
        if (!TrainingGame.Online && startNewGameActionType != StartNewGameActionType.IS_REPLAY)
            CancelReplay();

        if (Screen.IsTinyScreen)
        {
            // On tiny screens the robot name shows only offline, and scores show when portrait is
            // supported and the screen is in landscape.
            RobotName.IsVisible = !TrainingGame.Online;
            ScoreValuesLayout.IsVisible = SupportPortraitMode() && !IsPortraitMode;
        }
    }

    protected void AddEndRoundNewWord(SolutionsList? bestWords, bool makeChecks, int userWordIndex, ISet<Square> squaresToUpdate, bool quietly = false)
    {
        // Two modes. Without checks the round is settled and the best word is recorded. With
        // checks the word possibilities are hidden and new letters fill the hand.
        if (!makeChecks)
        {
            EnableStartNewHandButton(false);

            // Solutions are computed only when none were passed.
            bestWords ??= TrainingManager.GetAllPossibleWords();

            if (bestWords != null)
            {
                // No solution words with every letter used adds an end-of-round entry whose text
                // is the score itself.
                if (bestWords.WordAbstractScore.Words.Count <= 0 && !bestWords.WordAbstractScore.IsNotEveryLetterHasBeenUsed)
                {
                    TrainingGame.UserWords.AddEndRoundNewWord(bestWords.WordAbstractScore.Score, bestWords.WordAbstractScore.Score.ToString());

                    if (BestWordsForCurrentMove == null)
                        BestWordsForCurrentMove = TrainingManager.GetAllPossibleWords(showToast: false);
                    SetScoreViewBestScoreNotNormalized();
                }
                else
                {
                    List<NewWord> words;

                    var multipleWords = bestWords.WordAbstractScore.Words.Count > 1;

                    // words is assigned only when the earlier tests pass: userWordIndex must point
                    // at the last user word and the solutions must hold it with at least one word.
                    // That word then replaces it, and is marked validated when there were several
                    // solutions.
                    if (userWordIndex != -1 && TrainingGame.UserWords.Count > 0 && userWordIndex == TrainingGame.UserWords.Count - 1 && (words = bestWords.FindWord(TrainingGame.UserWords.Last()).a?.Words)?.Count > 0)
                    {
                        var newWord = words[0];

                        TrainingGame.UserWords.SetWordAt(userWordIndex, newWord);

                        if (multipleWords)
                        {
                            TrainingGame.UserWords.Last().Validate = true;
                        }
                    }
                    else
                    {
                        // Otherwise the first solution is appended as the round's end word, and
                        // the results are computed if still missing.
                        TrainingGame.UserWords.AddEndRoundNewWord(bestWords.WordAbstractScore.Score, bestWords.WordAbstractScore.Words[0]);

                        if (BestWordsForCurrentMove == null)
                            BestWordsForCurrentMove = TrainingManager.GetAllPossibleWords(showToast: false);
                    }
                }
            }
            else
            {
                SetScoreViewBestScoreNotNormalized();
            }

            ((TrainingBoardLayout) BoardLayout).UpdateBestSquares();

            var sz = AreWordValidationPictosShownOrAlwaysOn();

            TemporaryLetterV temporaryLetterV;

            // Validated letters add their square to squaresToUpdate when a set was passed. When
            // the validation pictos are not shown, each letter is made clickable with its stored
            // word in lower case.
            foreach (var child in BoardLayout.Children)
            {
                if (child is TemporaryLetterV letterV)
                {
                    temporaryLetterV = letterV;
                    if (temporaryLetterV.Validate == true)
                    {
                        squaresToUpdate?.Add(temporaryLetterV.CurrentSquare!);
                    }
                    if (!sz)
                    {
                        EnableClickOnLetter(temporaryLetterV, temporaryLetterV.Word!.CorrespondingStoredWords[temporaryLetterV.CurrentInWordRank!.Value].Word.ToLower(), false);
                    }
                }
            }

            if (!AreAllLettersRejected)
            {
                TryPractiseANewWord();
            }

            HighlightRoundEndWord();
        }
        else
        {
            HideWordPossibilityAndAddNewLetters(out var newLetters);

            JustValitedUserWord = null;
            TrainingGame.IsFirstRoundStarted = true;

            FillHand(newLetters, null, quietly);
        }

        // Reset in both modes.
        SwitchLayoutOrientationGestureRecognizer!.CinqmilliardmilliardsAndPlus = false;
    }

    protected virtual void UpdateIsWordsListExpandedOrVisible(bool expandList)
    {
        // -1 width means layout has not run, so the call is posted again until the bar has a
        // width.
        if (ScoreBarAbsoluteLayout.Width == -1)
        {
            MainThread.BeginInvokeOnMainThread(() => UpdateIsWordsListExpandedOrVisible(expandList));
            return;
        }
        
        MainThread.BeginInvokeOnMainThread(() =>
        {
            UpdateBestWordListHeight(expandList,  
                WordsListView.Children.Count, 
                IsWordsListExpanded, 
                out var minHeight, 
                out var moreHeight, 
                out var yPos);

            // An unchanged title position means nothing needs relaying.
            if (yPos == BestWordsTitleValueLabel.Y)
                return;
            
            // With extra height the best list grows by it, its title is laid out with width
            // yPos*5, and the words list shows only when expanding. Without it the best list gets
            // fixed sizes (100 requested, 120 laid out) and the words list hides.
            if (moreHeight != 0)
            {
                BestWordsTitleValueLabel.Layout(new Rect(new Point(0, yPos), new Size(yPos * 5, 20)));
                BestWordsListView.HeightRequest = minHeight + moreHeight;
                BestWordsListView.Layout(new Rect(new Point(0, BestWordsTitleValueLabel.Y + BestWordsTitleValueLabel.Height), new Size(ScoreBarAbsoluteLayout.Width, moreHeight)));

                WordsListView.IsVisible = expandList;
            }
            else
            {
                BestWordsListView.HeightRequest = 100;
                BestWordsListView.WidthRequest = ScoreBarAbsoluteLayout.Width;
                BestWordsTitleValueLabel.Layout(new Rect(new Point(0, yPos), new Size(yPos * 5, 20)));
                BestWordsListView.Layout(new Rect(new Point(0, BestWordsTitleValueLabel.Y + BestWordsTitleValueLabel.Height), new Size(ScoreBarAbsoluteLayout.Width, 120)));

                WordsListView.IsVisible = false;
            }

            // Row count is capped by squares per column. The row height is 45 plus padding when
            // both column counts agree, else 35 on short screens or 45. For example 8 words, 5 per
            // column and a short screen give 5*35 = 175.
            WordsListView.HeightRequest = Math.Min(WordsListView.Children.Count, FindAWordScrollView.GetSquaresPerColumn()) * (FindAWordScrollView.GetSquaresPerColumn() == FindAWordScrollView.GetSquaresPerColumnHiddenWordsListView() ? 45 + FindAWordScrollView.Padding.Top + FindAWordScrollView.Padding.Bottom : (Screen.IsSmallHeightScreen ? 35 : 45));
        });
    }

    protected override void HandleRightButtonsBar(double width, int buttonMargin)
    {
        // The wide button gets the bar width minus buttonMargin+89 dp in pixels.
        var largerButtonWidth = (int) (width - ScreenUtils.ConvertDpToPixels(buttonMargin + 89));
        var r = TrainingBoardLayout.StartRoundButton;

        // The arrow points one way when expanded (90) and the other when collapsed (270).
        HideShowWordsListButtonImage.Rotation = IsWordsListExpanded ? 90 : 270;

        var backgroundColor = Colors.White;

        HideShowWordsListButton.BackgroundColor = backgroundColor;

        r.BackgroundColor = MainColors.PrimaryBase;

        MoreButton.BackgroundColor = MainColors.PrimaryBase;
        
        if (ReplayMode)
        {
            UpdateReplayMainButtonImage();

            UpdateReplayButtonLayout(null, TrainingGame.RoundNumber);
        }
        else
        {
            SetNextHandButtonText();

            r.WidthRequest = largerButtonWidth;
        }
        
        // Text colour comes from a per-button table keyed by the button itself.
        r.TextColor = UiUtils.WriteIcons[r];
    }

    protected override void ClickOnHideShowListButton()
    {
        IsWordsListExpandedOnClicked(false, false);
    }

    protected void ReplayLeftButton_OnClicked(object? sender, EventArgs e)
    {
            // Blocked while a letter is held, laid out relative to the hand, or animated.
            if (SelectedMovableLetter is not null || LayoutRelativeToHand is not null || overallHandAnimator is not null)
                return;
        
            // Steps one round back before the buttons are updated.
            GoToReplayRoundNumber(false, true, false, false);

            UpdateReplayLeftButtonLayout(TrainingGame.RoundNumber, TrainingGame.RoundNumber - 1);
            UpdateReplayMiddleButtonImage();

            var mainButton = ReplayMiddleButton;

            // Reaching round 1 resets the board, sets the round to 0 and shows the play icon. If
            // the animation action runs while the round is still 0, GoToReplayRoundNumber
            // decrements to -1, leaves replay and sets the round back to 1.
            if (TrainingGame.RoundNumber == 1)
            {
                TrainingBoardLayout.TrainingBoard.ResetBoardAtRoundStart();

                TrainingGame.RoundNumber=0;
                UpdateReplayButtonLayout(null, TrainingGame.RoundNumber);
                
                mainButton.SetIcon(new MainColors().PrimaryIconColor, MaterialDesignIcons.PlayIcon);

                SetReplayButtonPressAnimation(() =>
                {
                    GoToReplayRoundNumber(false, true, true, false);
                
                    UpdateReplayLeftButtonLayout(TrainingGame.RoundNumber, TrainingGame.RoundNumber - 1);
                    UpdateReplayButtonLayout(null, TrainingGame.RoundNumber);
                    
                    UpdateReplayMiddleButtonImage();
                });
                
                return;
            }

            SetReplayButtonPressAnimation(() =>
            {
                GoToReplayRoundNumber(false, true, true, false);
                
                UpdateReplayLeftButtonLayout(TrainingGame.RoundNumber, TrainingGame.RoundNumber - 1);
                
                UpdateReplayMiddleButtonImage();
            });
            UpdateReplayButtonLayout(null, TrainingGame.RoundNumber);
    }
    
    protected virtual void StartReplay()
    {
        ReplayMode = true;
        

        // The quit button takes the remaining width. For example 300 - 60 - 2*10 - 1 - 2*30 = 159
        // when the bar is 300, the next-hand layout 60, the padding 10 and the left button 30.
        QuitReplayButton.WidthRequest = ScoreBarAbsoluteLayout.WidthRequest - NextHandOrReplayButtonLayout.WidthRequest - (ScoreBarAbsoluteLayout.Padding.Left * 2) - 1 - ReplayLeftButton.WidthRequest - ReplayLeftButton.WidthRequest;

        ReplayLeftButton.IsVisible = true;

        MoreButton.SetImage(MaterialDesignIcons.DotsHorizontalIcon);
        MoreButton.TextColor = UiUtils.WriteIcons[QuitReplayButton];

        QuitReplayButton.IsVisible = true;
        
        // The round count is the number of user words, or RoundsCount when none exist. The back
        // button is visible only when there is more than one round.
        var round = TrainingGame.UserWords.Count > 0 ? TrainingGame.UserWords.Count : TrainingGame.RoundsCount;
        
        ReplayLeftButton.SetVisibility(round > 1);

        InitReplay();
    }

    protected virtual void InitReplay()
    {
        QuitReplayButton.SetText(GameTranslation.TrainingReplayQuit());
    }

    protected override void UpdateReplayLayout()
    {
        if (Screen.IsPortraitMode)
        {
            QuitReplayButton.TextColor = UiUtils.WriteIcons[QuitReplayButton];
        }
        
        TopLeftAndRightValuesLayout.IsVisible = true;
        UpdateTopLeftAndRightValues();
    }

    protected override void UpdateReplayButtons(bool forceHide = false)
    {
        // forceHide hides every replay button and relays out the hand buttons.
        if (forceHide)
        {
            ReplayLeftButton.SetVisibility(false);
            
            ReplayMiddleButton.IsVisible = false;
            
            ReplayBoardButton.IsVisible = false;

            UpdateHandButtonsLayout();

            return;
        }

        // The middle button hides while a letter is held.
        ReplayMiddleButton.IsVisible = SelectedMovableLetter is null;        
        
        ReplayBoardButton.IsVisible = true;

        // Sizes follow the screen width; for example 900 gives 20 for the left button and about
        // 25.7 for the middle one.
        ReplayLeftButton.WidthRequest = ReplayLeftButton.HeightRequest = UiUtils.ScreenWidth/45;
        ReplayMiddleButton.WidthRequest = ReplayMiddleButton.HeightRequest = UiUtils.ScreenWidth/35;

        ReplayLeftButton.BackgroundColor = MainColors.White;
        ReplayMiddleButton.BackgroundColor = MainColors.PrimaryDark;

        var mainButton = ReplayMiddleButton;

        UpdateReplayButtonLayout(mainButton, TrainingGame.RoundNumber);
    }

    private void UpdateReplayMainButtonImage()
    {
        if (ReplayMiddleButton != null)
        {
            // Close while replay is at the token during saving, pause while the replay token is
            // visible, play otherwise.
            var icon = ReplayAtTokenWhileSavingGame ? MaterialDesignIcons.CloseIcon :
                BoardLayout.ReplayTokenView.IsVisible ? MaterialDesignIcons.PauseIcon : MaterialDesignIcons.PlayIcon;

            var foreColor = UiUtils.AcceptableColor;

            ReplayMiddleButton.SetIcon(foreColor, icon);
        }
    }

    private void EnableReplayLeftButton(bool enable)
    {
        if (enable)
            ReplayLeftButton.BackgroundColor = MainColors.White;
        else
            ReplayLeftButton.BackgroundColor = MainColors.White;

        ReplayLeftButton.IsEnabled = enable;
    }

    protected void UpdateTopLeftAndRightValues()
    {
        UpdateTopValues();

        UpdateLeftAndRightReplayValues(TrainingGame.RoundNumber, false);
    }

    protected override void UpdateReplayTopLeftAndRightValues()
    {
        UpdateTopLeftAndRightValues();
    }
    
    private void ReplayInsertBestWordOnBoard(StoredMoveResult storedMoveResult, ISet<Square> squaresToUpdate)
    {
        // Only a validation word that covers at least two board squares is inserted. Otherwise the
        // round resets to its start.
        if (storedMoveResult.GetValidationWord(BestScoreWordIndexAt(storedMoveResult, TrainingGame.RoundNumber - 1)) is {WordBaseOnBoard.Length: >= 2} adaptedWord)
        {
            // The stored word is built from the hand-based value and the dictionary lookup of the
            // board word. The first user word is then marked validated.
            TrainingGame.UserWords.Add(new StoredUserWord(adaptedWord.WordBaseOnHandValue, NewWord.FindWordInWordJsonStr(adaptedWord.WordBaseOnBoard, DictionaryManager.GetInstance().DictionaryContainer.GetDictionaryNoPrefixList())));
            TrainingGame.UserWords.First().Validate = true;
            
            var board = (TrainingBoardLayout) BoardLayout;

            var firstSquareWithLetter = storedMoveResult.BestFirstSquareWithLetter;
            
            // Unknown squares are described relative to the best first square, defaulting to (0,
            // 0) when none is stored.
            board.InsertWordOnBoard(adaptedWord.WordBaseOnBoard, string.Join("", adaptedWord.DescribeUnknownSquaresInBoard(firstSquareWithLetter?.Y ?? 0, firstSquareWithLetter?.X ?? 0)), ReplayMode, 31,
                Array.Empty<char>(), squaresToUpdate, true);
        }
        else
        {
            new TrainingManager(this).ResetAtRoundStart();
        }
    }

    private void UpdateHideListReplayButtonImage()
    {
        HideShowWordsListButtonImage.Rotation = IsWordsListExpanded ? 90 : 270;
    }

    protected override void GoToReplayRoundNumber(bool goToNextRound, bool updateChosenWord, bool updateUi, bool isLeavingReplay)
    {
        // Forward steps stop at round 50 or above, leaving replay for the last round unless
        // already leaving.
        if (goToNextRound)
        {
            if (TrainingGame.RoundNumber >= 50)
            {
                if (!isLeavingReplay)
                    QuitReplay(true);
                return;
            }

            GoToNextRound(false, updateChosenWord, null, updateUi, isLeavingReplay);
        }
        else
        {
            // Backward steps decrement first. Reaching 0 or below leaves replay, unless already
            // leaving, and clamps the round to 1. For example stepping back from round 1 leaves
            // replay and stays at 1.
            TrainingGame.RoundNumber--;

            if (TrainingGame.RoundNumber <= 0)
            {
                if (!isLeavingReplay)
                {
                    DismissLeftDialog();
                    QuitReplay(false);
                }
                
                TrainingGame.RoundNumber = 1;
                return;
            }

            PushWordAbove = false;
            var index = TrainingGame.RoundNumber - 1;
            // The round's hand type chooses whether the first or the second stored move result
            // supplies the hand letters.
            IsLeftOrRightLayout = TrainingGame.HandLettersList[index] is NormalHandLetters;

            var first = OnlineGameContainer.GetStoredMoveResultAt(true, index);
            var second = OnlineGameContainer.GetStoredMoveResultAt(false, index);
            HandLetters handLetters;

            handLetters = IsLeftOrRightLayout ? first.HandLetters : second.HandLetters;
            
            RemoveExtraMovedLettersFromUnusedHandLetters();

            OldHandLetters = handLetters;
            
            UpdateLeftAndRightReplayValues(TrainingGame.RoundNumber, false);
            UpdateUserWordLayout(TrainingGame.RoundNumber, updateChosenWord, !isLeavingReplay, updateUi);
            UpdateReplayTopScoreValues(TrainingGame.RoundNumber);
        }
    }

    protected override void DoBeforeFinish(bool closeApp = false)
    {
        if (TrainingGame.Online)
        {
            // Online, reconnection is skipped after leaving the game unless the app closes. A game
            // the server has not been told about, with stored words, is given up first.
            OnlineGameService.Instance.SkipConnectAfterGoBackFromGame = !closeApp;

            if (!OnlineGameContainer.LocalKnowsThatIsFinishedAlready && TrainingGame.MainStoredUserWordContainer.GetSize() > 0)
            {
                TryGiveUpKo();
            }
        }

        base.DoBeforeFinish(closeApp);
    }

    protected override void EnableMainActionButton(bool enable)
    {
        // Enables only the middle replay button, while EnableMainButton also enables the left one.
        ReplayMiddleButton.IsEnabled = enable;
    }

    public void EnableMainButton(bool enable)
    {
        ReplayMiddleButton.IsEnabled = enable;
        
        EnableReplayLeftButton(enable);
    }

    protected void LeaveReplayButton_OnClicked(object? sender, EventArgs e)
    {
        DismissLeftDialog();
        QuitReplay(false);
    }

    protected override void QuitReplay(bool goToLastRound)
    {
        // The question count resets before the page leaves replay mode.
        OnlineGameAskQuestionQueryTimes = 0;

        ReplayMode = false;
        
        this.TryLoadInProgressBattleGame(TrainingGame.DrivenGame);
        
        ResetReplayButton();
        RetrieveLetters();

        UpdateQuitReplayUi();
        
        // ReplayMode is already false here, so the direction equals goToLastRound. Passing
        // isLeavingReplay as true stops GoToReplayRoundNumber from calling QuitReplay again.
        GoToReplayRoundNumber(ReplayMode || goToLastRound, true, true, true);

        UpdateUserWordLayout();
        UpdateTopLeftAndRightValues();  

        // Replay is cancelled after the user word layout and the values are updated.
        CancelReplay();

        TryDisplayBubbleAgain(TimeAndHideWordsListBubbleContainer);
    }

    protected override void UpdateQuitReplayUi()
    {
        ReplayLeftButton.IsVisible = false;

        QuitReplayButton.IsVisible = false;

        StatisticsGameBaseTableHandler.GetDbHelper().EnableVisibilitySave();
        
        UpdateLayout();
    }
    
    protected void ReplayUpdateLastMoveResult(StoredMoveResult storedMoveResult, int boardsRoundNumber)
    {
        // A stored user word is inserted on the board and appended; no user word removes the last
        // one, stepping the words back a round.
        var userWord = storedMoveResult.GetStoredUserWord();

        if (userWord != null)
        {
            var board = (TrainingBoardLayout) BoardLayout;

            var firstSquareWithLetter = storedMoveResult.BestFirstSquareWithLetter;
                
            board.InsertWordOnBoard(userWord.WordBaseOnBoard, string.Join("", userWord.DescribeUnknownSquaresInBoard(firstSquareWithLetter?.Y ?? 0, firstSquareWithLetter?.X ?? 0)), ReplayMode, 31,
                Array.Empty<char>(),
                null, true);
            

            TrainingGame.UserWords.Add(userWord);
        }
        else
        {
            TrainingGame.UserWords.RemoveLast();
        }
    }

    public override async void StartNextRoundReceived(int fromTimeMs = -1, bool isServerWaitingForUsToBeReady = false)
    {
        // The ready message is awaited before the base handles the new round, then the menu scores
        // refresh.
        await SendReadyForNextRound();
        base.StartNextRoundReceived(fromTimeMs, isServerWaitingForUsToBeReady);
        UpdateMenuScoreUi();
    }

    public override void GameEndedReceived()
    {
        base.GameEndedReceived();
        UpdateMenuScoreUi();
    }

    protected override void UpdateOnlineModeResultsLayout()
    {
        base.UpdateOnlineModeResultsLayout();
    }

    protected virtual void UpdateTournamentTimeInfo(bool includeDecS = false)
    {
        // No label means nothing is shown. A round time of 0 hides the label; otherwise the time
        // text goes to the timer button.
        if (BestRoundTimeValueLabel is null)
            return;
        
        if (TrainingGame.OnlineRoundTimeMs == 0)
        {
            BestRoundTimeValueLabel.IsVisible = false;
            return;
        }
        
        var roundTimeTxt = UiUtils.GetChronoTxt(TrainingGame.OnlineRoundTimeMs, includeDecS);

        TimerButton.SetTextOnRigthBottomLayout(roundTimeTxt);
    }

    protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer)
    {
        // Acts only when the main bubbles were already shown and the given ones were not. It
        // copies the list location first.
        if (TimeAndHideWordsListBubbleContainer.BubblesAlreadyDisplayed && !bubbleContainer.BubblesAlreadyDisplayed)
        {
            bubbleContainer.WordsListViewLocation = TimeAndHideWordsListBubbleContainer.WordsListViewLocation;

            // More than three words with a scrolling or scrolled list get an intermediate dialogue
            // whose callback shows the replay or words-list bubble. The dialogue is kept alive on
            // the first element without a scorable element.
            if (WordsListView.Children is {Count: > 3} && (FindAWordScrollView.IsScrollingY() || FindAWordScrollView.Scrolled))
            {
                TimeAndHideWordsListBubbleContainer.Clue = null;

                HideShowWordsListButton.InputTransparent = false;

                var dialogue = new Dialogue(this, () => MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (ReplayMode)
                    {
                        TryDisplayReplayUserWordRelativeBubble(TimeAndHideWordsListBubbleContainer.GetReplayContainer());
                    }
                    else
                    {
                        TryDisplayTimeAndHideWordsListBubble(TimeAndHideWordsListBubbleContainer);
                    }
                }), ReplayMode ? GameTranslation.TrainingReplayMagnifierPartial() : GameTranslation.TrainingWordsListPartial());

                dialogue.ShowClue();

                TrainingGame.FirstOrDefault(t => t.ScorableElement == null)?.AddBubbleKeepAlive(dialogue, true);
            }
            else
            {
                if (ReplayMode)
                {
                    TryDisplayReplayUserWordRelativeBubble(bubbleContainer.GetReplayContainer());
                }
                else
                {
                    TryDisplayTimeAndHideWordsListBubble(bubbleContainer);
                }
            }
        }

        // Outside replay, the check button gets its back icon: a correct-location hint when no
        // first-round rect exists, or a found-words hint before the first round starts.
        if (ReplayMode) return;

        if (TrainingGame.FirstRoundWordStartRect == null)
        {
            ReplaceActionButtonIcon(TrainingBoardLayout.CheckWordButton, BackActionButtonPath, GameTranslation.TrainingCheckOptionCorrectLocation());
        }
        else if (!TrainingGame.IsFirstRoundStarted)
        {
            ReplaceActionButtonIcon(TrainingBoardLayout.CheckWordButton, BackActionButtonPath, GameTranslation.TrainingCheckOptionFoundWords());
        }
        
        this.TryShowFirstBubble(false);
    }

    private void TryDisplayInsertWordDialog()
    {
        // Runs at most once, and only when more than one rectangle was stored.
        BeVeryTolerant.INSTANCE.determineOnce(() =>
        {
            MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // During replay or while another alert shows, the pending location and both
                    // missing squares are cleared without asking.
                    if (ReplayMode || MainDialogUtils.ExamineAlertAlreadyBeingShown())
                    {
                        SecondFindWordsLocationRect = null;

                        TrainingGame.AddRightMissingSquare = null;
                        TrainingGame.AddBottomMissingSquare = null;

                        return;
                    }

                    //Gather findWordsLocationRect|lastRecord
                    var firstFindWordsLocationRect = (BoardPosition) TrainingGame.StoredUserWordRectangles.LastOrDefault().Value;

                    // Two copies of the last rect: rect1 gains the right missing square and rect2
                    // the bottom one. A second question is asked when they compare unequal.
                    var rect1 = firstFindWordsLocationRect.GetRect();
                    var rect2 = firstFindWordsLocationRect.GetRect();

                    if(TrainingGame.AddRightMissingSquare is not null) ++rect1.Right;
                    if(TrainingGame.AddBottomMissingSquare is not null) ++rect2.Bottom;

                    var proposeThirdDialog = rect1 != rect2;

                    var yesFirst = proposeThirdDialog ? GameTranslation.TrainingInsertLastLetterBoth() : GameTranslation.TrainingInsertLastLetterRight();
                    var yesNext = proposeThirdDialog ? GameTranslation.TrainingInsertLastLetterRight() : null;

                    // option is the negation of the answer, so the first branch below runs when
                    // the first alert is accepted.
                    var option = !await MainDialogUtils.Alert(this,
                        GameTranslation.TrainingInsertLastLetterTitleTextDialog(),
                        GameTranslation.TrainingInsertLastLetterTextDialog(),
                        yesFirst,
                        GameTranslation.TrainingInsertLastLetterNo(),
                        false);

                    // Captured before the dialogs continue, so later steps check the state as it
                    // was when the first answer arrived.
                    var isClosed = LocalBoardPositions == null;

                    RectUtils.UnExpandLeftBottomRect(rect1);

                    TrainingManager common = new TrainingManager(this);

                    if (!option)
                    {
                        SendChangeBoardFailedSize(() =>
                        {
                            common.ResetCommon();
                            HideShowLetterByLetter();
                            BackToMainMenu(null, null);
                        });
                    }
                    else
                    {
                        var wasShowHideLetterByLetterCalled = false;
                        
                        // On a declined first alert, the follow-up runs between TryDoBefore and
                        // TryDoAfter. The second alert can drop the right extension; the bottom
                        // extension is dropped when it matches the stored rect. A remaining right
                        // extension requests the bigger board and ends there.
                        TryDoAfter(TryDoBefore(void () =>
                        {
                            OnTryDoAfter();

                            if (proposeThirdDialog)
                            {
                                MainThread.BeginInvokeOnMainThread(async () => {

                                    var clickAccept =
                                        await MainDialogUtils.Alert(this,
                                            GameTranslation.TrainingInsertLastLetterTitleTextDialog(),
                                            GameTranslation.TrainingInsertLastLetterTextDialog1(),
                                            yesNext,
                                            GameTranslation.TrainingInsertLastLetterNo(),
                                            false);

                                    RectUtils.UnExpandLeftBottomRect(rect2);

                                    if (!clickAccept)
                                    {
                                        rect1 = null;

                                        TrainingGame.AddRightMissingSquare = null;
                                    }

                                    if (rect2 == TrainingGame.StoredUserWordRectangles.LastOrDefault().Value)
                                    {
                                        rect2 = null;

                                        TrainingGame.AddBottomMissingSquare = null;
                                    }

                                    if (rect1 == null && rect2 == null)
                                    {
                                        return;
                                    }

                                    if (rect1 != null)
                                    {
                                        SendChangeBoardBiggerSize();
                                        return;
                                    }

                                    if (isClosed)
                                        return;

                                    HideShowLetterByLetter();

                                    TryDisplayNextRoundBubble(true);
                                });

                                return;
                            }

                            if (isClosed)
                                return;

                            HideShowLetterByLetter();
                            TryDisplayNextRoundBubble(true);
                        }));
                    }
                    // Cleared once the first answer is known, in both branches.
                    SecondFindWordsLocationRect = null;
                });
        }, TrainingGame.StoredUserWordRectangles.Count > 1);
    }

    protected void TryDisplayNextRoundBubble(bool forceDisplay = false)
    {
        // Shown when forced or while the next hand is not displayed.
        if (forceDisplay || !NextHandIsDisplayed)
        {
            TryDisplayReplayHideListBubble(forceDisplay);
        }
    }

    protected virtual void TryDisplayDisplayCluesListBubble(bool forceDisplay = false)
    {
        // Online games skip the clues bubble unless forced.
        if (!forceDisplay && TrainingGame.Online) return;

        BubbleUtils.TryDisplay(this, BubblePosition.BOTTOM_RIGHT,
            BubblePersistence.AUTO_REMOVE_ON_ANYWHERE_ON_SCREEN_CLICK, ClueList, HideShowDialog, GameTranslation.TrainingShowCluesDialog(), bubbleDialogue => {});
    }

    /// <summary>
    /// Must be assigned before InitScoreBarLayout, whose SetScoreViewBestScorePercent call writes
    /// to it.
    /// </summary>
    private IScoreBarView ScoreBarView { set; get; } = null!;
}

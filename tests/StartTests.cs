using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Foundation;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using TalreLia.board;
using TalreLia.dawg;
using TalreLia.Code;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.utils;
using UIKit;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// The started app owns Application.Current: its tests run apart from the others.
    /// </summary>
    [CollectionDefinition("MacHost", DisableParallelization = true)]
    public class MacHostCollection
    {
    }

    /// <summary>
    /// The program started as its start command does: the host's loop runs AppDelegate's
    /// FinishedLaunching (CreateMauiApp -> MauiProgram -> App -> AppShell -> TalreLiaMenuPage).
    /// </summary>
    [Collection("MacHost")]
    public class StartTests
    {
        private static readonly object StartLock = new();
        private static TalreLiaMenuPage menuPage;
        private static AppDelegate appDelegate;

        private static Application app;
        private static readonly PlatformDependant platformDependant = new MacOsDependant();
        private static readonly FileTool fileTool = new MacOsFileTool();

        /// <summary>
        /// The program started once, then given back to each test on its menu: both programs run
        /// in this one test process, where DependencyService keeps the platform tools of the first
        /// one started, and other tests take the application over, leave pages or dialogs open or
        /// load a word list of their own.
        /// </summary>
        internal static TalreLiaMenuPage Start()
        {
            lock (StartLock)
            {
                DependencyService.RegisterSingleton(platformDependant);
                DependencyService.RegisterSingleton(fileTool);
                if (menuPage != null)
                {
                    OnLoop(() => Application.Current = app);
                    // Pages left open are closed as their own close does.
                    OnLoop(() =>
                    {
                        foreach (var page in menuPage.Navigation.NavigationStack.OfType<BasePage>().Where(page => page != menuPage).Reverse().ToList())
                            page.ClosePage();
                    });
                    Assert.True(SpinWait.SpinUntil(() => OnLoop(() => menuPage.Navigation.NavigationStack.Count(page => page != null) <= 1), 10000));
                    OnLoop(() =>
                    {
                        foreach (var dialog in menuPage.DisplayedDialogs.ToList())
                            dialog.Dismiss(menuPage);
                        PlatformDependant.UpdateCurrentPage(menuPage);
                    });
                    Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current.CurrentPage == menuPage && !menuPage.IsDialogDisplayed), 10000));
                    // The shipped word list (it knows ELLE), loaded as the program starts.
                    if (!WordsList.DoesWordExist("ELLE", 9))
                        ((System.Threading.Tasks.Task)typeof(MenuPage).GetMethod("LoadDawg", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!).GetAwaiter().GetResult();
                    return menuPage;
                }
                UIKit.MacHost.StartInBackground();

                // No key is stored and the trial games have not been chosen yet.
                SecurityTool.IsUnsubscribedPlayer = false;
                appDelegate = new AppDelegate();
                OnLoop(() => appDelegate.FinishedLaunching(null, null));
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => Shell.Current?.CurrentPage) is TalreLiaMenuPage, 20000));
                menuPage = (TalreLiaMenuPage)OnLoop(() => Shell.Current.CurrentPage);
                app = OnLoop(() => Application.Current);
                return menuPage;
            }
        }

        internal static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        private static void OnLoop(Action action) => MainThread.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();

        /// <summary>
        /// A key pressed on the keyboard, as the host hands it to the app delegate.
        /// </summary>
        internal static void Press(UIKeyboardHidUsage keyCode, string characters = "", UIKeyModifierFlags modifiers = 0) =>
            OnLoop(() => appDelegate.PressesBegan(new NSSet<UIPress>(new UIPress { Key = new UIKey { KeyCode = keyCode, Characters = characters, ModifierFlags = modifiers } }), new UIPressesEvent()));

        internal static void Click(View view, string text) =>
            OnLoop(() => view.GetVisualTreeDescendants().OfType<SimpleLabelButton>().First(button => button.Text == text).SendClicked());

        /// <summary>
        /// Presses the button of that text of the dialog on top if it shows one.
        /// </summary>
        internal static bool ClickIfShown(BasePage page, string text) => OnLoop(() =>
        {
            var button = page.IsDialogDisplayed ? page.DisplayedDialogs.Peek().GetVisualTreeDescendants().OfType<SimpleLabelButton>().FirstOrDefault(b => b.Text == text) : null;
            button?.SendClicked();
            return button != null;
        });

        internal static State StateOf(FreeTrainingPage page) => OnLoop(() => page.TrainingManager.State);

        /// <summary>
        /// "Entraînement" with no licence, then "Jouer gratuitement", for a player who has played
        /// trialGame - 1 trial games and keeps none unfinished: the free-training page, with its
        /// start dialog.
        /// </summary>
        internal static FreeTrainingPage OpenTrialGame(int trialGame)
        {
            var menu = Start();
            SecurityTool.FreeGameToPlayNum = trialGame;
            new FreeTrainingGameStorer().RemoveStoredGame();
            SecurityTool.IsUnsubscribedPlayer = false;
            OnLoop(() =>
            {
                PlatformDependant.UpdateCurrentPage(menu);
                menu.FindByName<MainMenuButton>("FreePlayButton").SendClicked();
            });
            // The newest key dialog; a start-up message may show over it.
            Click(OnLoop(() => menu.DisplayedDialogs.OfType<UserValidationKeyDialog>().First()), "Jouer gratuitement");
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => PlatformDependant.CurrentPage is FreeTrainingPage { IsDialogDisplayed: true }), 20000));
            return (FreeTrainingPage)OnLoop(() => PlatformDependant.CurrentPage);
        }

        /// <summary>
        /// The start dialog's "Valider" (and the tutorial skipped, when it is offered), then Enter
        /// draws the first round's letters.
        /// </summary>
        internal static void StartGame(FreeTrainingPage page)
        {
            Click(OnLoop(() => page.DisplayedDialogs.Peek()), "Valider");
            if (ClickIfShown(page, "Passer le tutoriel")) ClickIfShown(page, "Passer le tutoriel");
            NextRound(page);
        }

        /// <summary>
        /// Enter until the round's letters are drawn (or the game has ended).
        /// </summary>
        internal static void NextRound(FreeTrainingPage page) =>
            Assert.True(SpinWait.SpinUntil(() =>
            {
                if (StateOf(page) is State.SEARCHING_FOR_WORD or State.GAME_ENDED) return true;
                Press(UIKeyboardHidUsage.KeyboardReturnOrEnter);
                return false;
            }, 10000));

        /// <summary>
        /// Enter ends the round with the word on the board (or none), confirmed in the dialogs it
        /// opens.
        /// </summary>
        internal static void EndRound(FreeTrainingPage page) =>
            Assert.True(SpinWait.SpinUntil(() =>
            {
                if (StateOf(page) != State.SEARCHING_FOR_WORD) return true;
                if (!ClickIfShown(page, "Terminer le tour") && !ClickIfShown(page, "Valider"))
                    Press(UIKeyboardHidUsage.KeyboardReturnOrEnter);
                return false;
            }, 10000));

        /// <summary>
        /// Escape closes the dialogs, then asks to leave the game: "Oui" goes back to the menu.
        /// </summary>
        internal static void LeaveGame(FreeTrainingPage page) =>
            Assert.True(SpinWait.SpinUntil(() =>
            {
                if (OnLoop(() => PlatformDependant.CurrentPage) is TalreLiaMenuPage) return true;
                if (!ClickIfShown(page, "Oui")) Press(UIKeyboardHidUsage.KeyboardEscape);
                return false;
            }, 10000));

        /// <summary>
        /// A click on a board square (row letter, column number, as the game names it), handed to
        /// the board grid's gestures; then the word typed on the keyboard.
        /// </summary>
        internal static void PlaceWord(FreeTrainingPage page, char row, int column, string word)
        {
            OnLoop(() =>
            {
                var tileSide = LayoutTool.GetBoardSide() / 15;
                var click = new CALVINEX.Gestures.DownUpEventArgs(new[] { new Point((column - 0.5) * tileSide, (row - 'A' + 0.5) * tileSide) }, new[] { CALVINEX.Gestures.TouchSource.Left });
                var board = page.FindByName<BoardLettersGrid>("BoardLettersGridVar");
                board.GestureHandler.OnDown(click);
                board.GestureHandler.OnUp(click);
            });
            foreach (var letter in word)
                Press(0, letter.ToString());
        }

        [Fact]
        public void TheMenuPageShowsItsMenuButtons()
        {
            var page = Start();

            foreach (var name in new[] { "FreePlayButton", "ToppingButton", "OnlineGameButton", "ToppingTournamentButton",
                         "HandleBattleButton", "HandleBattleServerButton", "CheckWordButtonVar", "AboutButtonVar", "DisableActivationKeyButtonVar" })
                Assert.NotNull(OnLoop(() => page.FindByName<View>(name)));
        }

        [Fact]
        public void FreeTrainingWithoutALicencePlaysTheTrialGameOnItsBoard()
        {
            var page = OpenTrialGame(1);
            Assert.Equal(15 * 15, OnLoop(() => page.FindByName<BoardLettersGrid>("BoardLettersGridVar").Children.Count));
            var startDialog = OnLoop(() => page.DisplayedDialogs.Single());
            Assert.IsType<FreeTrainingGameStartDialog>(startDialog);
            Assert.Contains("partie d'essai n°1", OnLoop(() => startDialog.FindByName<Label>("FreeTrainingGameStartDialogMessageLabelVar").FormattedText.ToString()));

            // Trial game 1 draws EOELLTU: ELLE from H5 across.
            StartGame(page);
            PlaceWord(page, 'H', 5, "ELLE");
            EndRound(page);
            Assert.Equal(8, OnLoop(() => page.UserScore));

            // Next round: a word not in the list is refused and scores nothing.
            NextRound(page);
            PlaceWord(page, 'G', 4, "TOU");
            EndRound(page);
            Assert.NotNull(OnLoop(() => page.FindDialogById("not_existing_words_dialog")));
            Assert.Equal(8, OnLoop(() => page.UserScore));

            LeaveGame(page);
        }

        [Fact]
        public void RemovingASavedWordBelowTheSelectedOneKeepsThatWordSelected()
        {
            var page = OpenTrialGame(1);
            StartGame(page);
            var list = OnLoop(() => page.FindByName<BestWordsListView>("BestWordsListViewVar"));
            BestWordListViewItemViewModel Row(int index) => OnLoop(() => list.ItemsSource.Cast<BestWordListViewItemViewModel>().ElementAt(index));

            // Three words of EOELLTU, each saved with its row's right button.
            foreach (var word in new[] { "ELLE", "TOLE", "LUTE" })
            {
                PlaceWord(page, 'H', 5, word);
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => list.ItemsSource.Count(row => row.NewWord.Word == word)) == 1, 10000), word);
                OnLoop(() => Row(0).Command.Execute(0));
            }
            Assert.Equal(3, OnLoop(() => list.ItemsSource.Count));

            // The middle word clicked, then the last one removed.
            var selected = OnLoop(() => Row(1).NewWord.Word);
            OnLoop(() => list.SelectedItem = Row(1));
            Assert.Equal(1, OnLoop(() => list.ItemsSource.SelectedItemIndex));
            OnLoop(() => Row(2).Command.Execute(2));

            Assert.Equal(2, OnLoop(() => list.ItemsSource.Count));
            Assert.Equal(selected, OnLoop(() => Row(list.ItemsSource.SelectedItemIndex).NewWord.Word));
            LeaveGame(page);
        }

        /// <summary>
        /// The word check opened from the menu's button.
        /// </summary>
        private static CheckWordDialog OpenCheckWord(TalreLiaMenuPage page)
        {
            OnLoop(() =>
            {
                PlatformDependant.UpdateCurrentPage(page);
                page.FindByName<CustomImageGridButton>("CheckWordButtonVar").SendClicked();
            });
            return OnLoop(() => page.DisplayedDialogs.OfType<CheckWordDialog>().First());
        }

        [Fact]
        public void CheckWordShowsTheAnagramsOfAWord()
        {
            var dialog = OpenCheckWord(Start());

            OnLoop(() => dialog.FindByName<Entry>("CheckWordDialogMainEditTextVar").Text = "NICHE");
            OnLoop(() => dialog.FindByName<GridButton>("AnagramsPlusOneButtonVar").SendClicked());

            // The anagrams with one letter more, each added letter in a label of its own colour.
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => string.Concat(dialog.FindByName<Layout>("AnagramsPlusOneLinesLayoutVar")
                .GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text)).Contains("CHIENS")), 10000));
            OnLoop(() => dialog.Dismiss());
        }

        [Fact]
        public void CheckWordColoursTheExtensionsAddedLettersAndNamesTheVocabularyLevel()
        {
            var dialog = OpenCheckWord(Start());
            void Shows(string word, string level)
            {
                OnLoop(() => dialog.FindByName<Entry>("CheckWordDialogMainEditTextVar").Text = word);
                string shown = null;
                Assert.True(SpinWait.SpinUntil(() => (shown = OnLoop(() => dialog.FindByName<Label>("VocLevelLabelVar").FormattedText?.ToString())) == "Niveau de vocabulaire : " + level, 20000), word + ": " + shown);
            }

            // CHAT's suffix CHATS and prefix BACHAT, each word's added letters in the added-letter colour.
            Shows("CHAT", "Enfant");
            OnLoop(() =>
            {
                dialog.FindByName<GridButton>("FrontExtensionsButtonVar").SendClicked();
                dialog.FindByName<GridButton>("BackExtensionsButtonVar").SendClicked();
            });
            string Added(string layout, string word) => OnLoop(() => string.Concat(dialog.FindByName<Layout>(layout).GetVisualTreeDescendants().OfType<HorizontalStackLayout>()
                .Select(button => button.Children.OfType<Label>().ToList()).FirstOrDefault(labels => string.Concat(labels.Select(label => label.Text)) == word)?
                .Where(label => label.TextColor.Equals(TalreLia.utils.Colors.justAddedTileTextColor)).Select(label => label.Text) ?? new[] { "none" }));
            Assert.True(SpinWait.SpinUntil(() => Added("BackExtensionsLinesLayoutVar", "CHATS") == "S" && Added("FrontExtensionsLinesLayoutVar", "BACHAT") == "BA", 20000),
                Added("BackExtensionsLinesLayoutVar", "CHATS") + " " + Added("FrontExtensionsLinesLayoutVar", "BACHAT"));

            Shows("CHATS", "Adolescent");
            Shows("CHATOYA", "Adulte");
            OnLoop(() => dialog.Dismiss());
        }

        [Fact]
        public void FreeTrainingAtTheChildVocabularyLevelDrawsRoundsWhoseTopsAreChildWords()
        {
            var menu = Start();
            // Behind the licence check: what the menu's button does once the check lets a player through.
            SecurityTool.IsUnsubscribedPlayer = false;
            new FreeTrainingGameStorer().RemoveStoredGame();
            OnLoop(() =>
            {
                PlatformDependant.UpdateCurrentPage(menu);
                new LoadNormalFreeTrainingGameTask(menu).DoInBackgroundAsync();
            });
            Assert.True(SpinWait.SpinUntil(() => OnLoop(() => PlatformDependant.CurrentPage is FreeTrainingPage { IsDialogDisplayed: true }), 20000));
            var page = (FreeTrainingPage)OnLoop(() => PlatformDependant.CurrentPage);
            var startDialog = OnLoop(() => page.DisplayedDialogs.OfType<FreeTrainingGameStartDialog>().Single());
            OnLoop(() => startDialog.FindByName<VocLevelPickerLayout>("VocLevelPickerLayoutVar").Children.OfType<CustomPickerButton>()
                .Single(button => button.GetVisualTreeDescendants().OfType<Label>().Any(label => label.Text == "Enfant")).SendClicked());

            StartGame(page);
            for (int round = 1; round <= 3; round++)
            {
                EndRound(page);
                Assert.True(SpinWait.SpinUntil(() => OnLoop(() => page.StoredMovesHistory.Count) == round, 20000));
                var top = OnLoop(() => page.StoredMovesHistory.Cast<StoredMoveResult>().Last().BestWord.Word);
                Assert.True(YoungVoc.IsIncludedInWordLevel(top, VocLevel.CHILD), top);
                NextRound(page);
            }
            LeaveGame(page);
            // The next free-training game at the default level again.
            PreferencesHelper.RemoveKeys("free_training_voc_level_key");
        }

        [Fact]
        public void AboutDialogsWebSiteLinkOpensItsAddress()
        {
            var page = Start();
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                OnLoop(() =>
                {
                    PlatformDependant.UpdateCurrentPage(page);
                    page.FindByName<GridButton>("AboutButtonVar").SendClicked();
                    ((GridButton)page.DisplayedDialogs.Peek().FindByName<Label>("WebsiteLabel").Parent).SendClicked();
                    page.DisplayedDialogs.Peek().Dismiss();
                });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("browser: https://www.club-site.example/logiciels.php", output.ToString());
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DownUpEventArgs = CALVINEX.Gestures.DownUpEventArgs;
using TouchSource = CALVINEX.Gestures.TouchSource;
using Foundation;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TalreLia.board;
using TalreLia.dawg;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using UIKit;
using Xunit;

namespace TalreLia.Tests
{
    /// <summary>
    /// A Topping game played from the started program's menu, as a trial player: keys through the
    /// program's key entry, board clicks through the board grid's gestures.
    /// </summary>
    [Collection("MacHost")]
    public class ToppingTests
    {
        private static T OnLoop<T>(Func<T> func) => MainThread.InvokeOnMainThreadAsync(func).GetAwaiter().GetResult();

        private static void Press(UIKey key) => OnLoop(() => { new AppDelegate().PressesBegan(new NSSet<UIPress>(new UIPress { Key = key }), null); return true; });

        private static void Wait(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(() => OnLoop(condition), 20000));

        private static void PressButton(BaseDialog dialog, string text) =>
            OnLoop(() => { dialog.GetVisualTreeDescendants().OfType<SimpleLabelButton>().First(button => button.Text == text).SendClicked(); return true; });

        /// <summary>
        /// The value shown after each counter's title: round, total of the tops, score.
        /// </summary>
        private static string Counter(Page page, string title)
        {
            var texts = OnLoop(() => page.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text).ToList());
            return texts[texts.IndexOf(title) + 1];
        }

        [Fact]
        public void ANewToppingGameStartsAtZeroAndItsTopWordScores()
        {
            var menu = StartTests.Start();
            // Another test's program (Classic, the loopback tests) may have taken the application over.
            OnLoop(() => Application.Current = (Application)menu.Window.Parent);
            Assert.True(SpinWait.SpinUntil(() => WordsList.Initialized, 20000));
            // A new player: no Topping game stored by an earlier run, the trial games chosen, none played yet.
            File.Delete(Path.Combine(FileTool.SaveFolder, "topping"));
            PreferencesHelper.RemoveKeys("free_game_to_play_num_key");
            SecurityTool.IsUnsubscribedPlayer = true;
            try
            {
                OnLoop(() => { menu.FindByName<MainMenuButton>("ToppingButton").SendClicked(); return true; });
                Wait(() => Shell.Current.CurrentPage is ToppingPage page && page.DisplayedDialogs.OfType<ToppingGameStartDialog>().Any());
                var topping = (ToppingPage)OnLoop(() => Shell.Current.CurrentPage);
                PressButton(OnLoop(() => topping.DisplayedDialogs.OfType<ToppingGameStartDialog>().First()), "Valider");
                foreach (var id in new[] { "tutorial_start_explanation_dialog", "ask_skip_tutorial_dialog" })
                    if (OnLoop(() => topping.FindDialogById(id)) is BaseDialog tutorial)
                        PressButton(tutorial, "Passer le tutoriel");

                Press(new UIKey { KeyCode = UIKeyboardHidUsage.KeyboardReturnOrEnter });
                var bestWords = typeof(TrainingPage).GetProperty("BestWordsForCurrentMove", BindingFlags.Instance | BindingFlags.NonPublic)!;
                Wait(() => bestWords.GetValue(topping) != null);
                Assert.Equal(new[] { "1", "0", "0" }, new[] { "Coup", "Cumul", "Score" }.Select(title => Counter(topping, title)));
                Assert.Equal(0, topping.ToppingScore);

                // The top: its first square clicked (right button for a vertical word), its letters typed, Enter.
                var top = OnLoop(() => ((SolutionsList)bestWords.GetValue(topping)!).Get(0));
                OnLoop(() =>
                {
                    var side = LayoutTool.GetBoardTileSide();
                    var click = new DownUpEventArgs(new[] { new Point((top.StartingSquare.ColIndex + 0.5) * side, (top.StartingSquare.LineIndex + 0.5) * side) },
                        new[] { top.Direction == DirectionHelper.Direction.VERTICAL ? TouchSource.Right : TouchSource.Left });
                    topping.BoardLettersGrid.GestureHandler.OnDown(click);
                    topping.BoardLettersGrid.GestureHandler.OnUp(click);
                    return true;
                });
                foreach (var index in Enumerable.Range(0, top.Word.Length).Where(index => !top.LettersOnBoardYetIndices.Contains(index)))
                    Press(new UIKey { Characters = top.Word[index].ToString() });
                Press(new UIKey { KeyCode = UIKeyboardHidUsage.KeyboardReturnOrEnter });

                Wait(() => topping.Board.MovesNumber == 1);
                Assert.Equal(top.Points.ToString(), Counter(topping, "Score"));
                Assert.True(topping.ToppingScore > 0);

                // Escape quits the game, back to the menu.
                Press(new UIKey { KeyCode = UIKeyboardHidUsage.KeyboardEscape });
                Wait(() => topping.FindDialogById("sure_to_quit_dialog") != null);
                PressButton(OnLoop(() => topping.FindDialogById("sure_to_quit_dialog")), "Oui");
                Wait(() => Shell.Current.CurrentPage is TalreLiaMenuPage);
            }
            finally
            {
                SecurityTool.IsUnsubscribedPlayer = false;
            }
        }
    }
}

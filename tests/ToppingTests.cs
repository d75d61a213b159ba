using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TalreLia.board;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using UIKit;
using Xunit;
using static TalreLia.Tests.StartTests;

namespace TalreLia.Tests
{
    /// <summary>
    /// A Topping game played from the started program's menu, as a trial player: keys through the
    /// program's key entry, board clicks through the board grid's gestures.
    /// </summary>
    [Collection("MacHost")]
    public class ToppingTests
    {
        private static void Wait(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(() => OnLoop(condition), 20000));

        /// <summary>
        /// The value shown after a counter's title (round, total of the tops, score).
        /// </summary>
        private static string Counter(Page page, string title)
        {
            var texts = OnLoop(() => page.GetVisualTreeDescendants().OfType<Label>().Select(label => label.Text).ToList());
            return texts[texts.IndexOf(title) + 1];
        }

        [Fact]
        public void ANewToppingGameStartsAtZeroAndItsTopWordScores()
        {
            var menu = Start();
            // A new player: no Topping game stored by an earlier run, the trial games chosen, none played yet.
            File.Delete(Path.Combine(FileTool.SaveFolder, "topping"));
            PreferencesHelper.RemoveKeys("free_game_to_play_num_key");
            SecurityTool.IsUnsubscribedPlayer = true;
            try
            {
                OnLoop(() => { menu.FindByName<MainMenuButton>("ToppingButton").SendClicked(); return true; });
                Wait(() => PlatformDependant.CurrentPage is ToppingPage page && page.DisplayedDialogs.OfType<ToppingGameStartDialog>().Any());
                var topping = (ToppingPage)OnLoop(() => PlatformDependant.CurrentPage);
                Click(OnLoop(() => topping.DisplayedDialogs.Peek()), "Valider");
                if (ClickIfShown(topping, "Passer le tutoriel")) ClickIfShown(topping, "Passer le tutoriel");

                Press(UIKeyboardHidUsage.KeyboardReturnOrEnter);
                var bestWords = typeof(TrainingPage).GetProperty("BestWordsForCurrentMove", BindingFlags.Instance | BindingFlags.NonPublic)!;
                Wait(() => bestWords.GetValue(topping) != null);
                Assert.Equal(new[] { "1", "0", "0" }, new[] { "Coup", "Cumul", "Score" }.Select(title => Counter(topping, title)));
                Assert.Equal(0, topping.ToppingScore);

                // The top: its first square clicked (right button for a vertical word), its letters typed, Enter.
                var top = OnLoop(() => ((SolutionsList)bestWords.GetValue(topping)!).Get(0));
                OnLoop(() =>
                {
                    var side = LayoutTool.GetBoardTileSide();
                    var click = new CALVINEX.Gestures.DownUpEventArgs(new[] { new Point((top.StartingSquare.ColIndex + 0.5) * side, (top.StartingSquare.LineIndex + 0.5) * side) },
                        new[] { top.Direction == DirectionHelper.Direction.VERTICAL ? CALVINEX.Gestures.TouchSource.Right : CALVINEX.Gestures.TouchSource.Left });
                    topping.BoardLettersGrid.GestureHandler.OnDown(click);
                    topping.BoardLettersGrid.GestureHandler.OnUp(click);
                    return true;
                });
                foreach (var index in Enumerable.Range(0, top.Word.Length).Where(index => !top.LettersOnBoardYetIndices.Contains(index)))
                    Press(0, top.Word[index].ToString());
                Press(UIKeyboardHidUsage.KeyboardReturnOrEnter);

                Wait(() => topping.Board.MovesNumber == 1);
                Assert.Equal(top.Points.ToString(), Counter(topping, "Score"));
                Assert.True(topping.ToppingScore > 0);

                // Escape asks to leave the game: "Oui" goes back to the menu.
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    if (OnLoop(() => PlatformDependant.CurrentPage) is TalreLiaMenuPage) return true;
                    if (!ClickIfShown(topping, "Oui")) Press(UIKeyboardHidUsage.KeyboardEscape);
                    return false;
                }, 10000));
            }
            finally
            {
                SecurityTool.IsUnsubscribedPlayer = false;
            }
        }
    }
}

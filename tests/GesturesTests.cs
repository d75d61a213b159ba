using System.Collections.Generic;
using CALVINEX.Gestures;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using Xunit;

namespace TalreLia.Tests
{
    public class GesturesTests
    {
        [Fact]
        public void TapThenPanRaiseTheControlsEventsAndCommands()
        {
            var grid = new CALVINEX.Gestures.Grid();
            var received = new List<object>();
            grid.Tapped += (sender, e) => received.Add(sender);
            grid.TappedCommand = new Command(p => received.Add(p));
            grid.TappedCommandParameter = "tile";
            grid.Panning += (sender, e) => received.Add(e.Touches[0]);
            grid.PanningCommand = new Command(p => received.Add(p));

            grid.GestureHandler.OnTapped(new TapEventArgs());
            var pan = new PanEventArgs(new[] { new Point(12, 34) });
            grid.GestureHandler.OnPanning(pan);

            // The tap's command gets its CommandParameter; the pan's, with none set, the event args.
            Assert.Equal(new object[] { grid, "tile", new Point(12, 34), pan }, received);
        }
    }

    /// <summary>
    /// Presses on the board of a started game, handed to the board grid's gestures.
    /// </summary>
    [Collection("MacHost")]
    public class BoardGesturesTests
    {
        private static void Touch(FreeTrainingPage page, char row, int column, bool down, bool up) => StartTests.OnLoop(() =>
        {
            var tileSide = LayoutTool.GetBoardSide() / 15;
            var click = new DownUpEventArgs(new[] { new Point((column - 0.5) * tileSide, (row - 'A' + 0.5) * tileSide) }, new[] { TouchSource.Left });
            var board = page.FindByName<BoardLettersGrid>("BoardLettersGridVar");
            if (down) board.GestureHandler.OnDown(click);
            if (up) board.GestureHandler.OnUp(click);
            return board;
        });

        [Fact]
        public void ASquareStillPressedWhenTheRoundEndsLeavesTheNextRoundsClickOnItsOwnSquare()
        {
            var page = StartTests.OpenTrialGame(1);
            StartTests.StartGame(page);
            // A1 pressed, the finger not lifted before the round ends.
            Touch(page, 'A', 1, down: true, up: false);
            StartTests.EndRound(page);
            StartTests.NextRound(page);

            // A click on C3 in the next round starts the word there, not on A1.
            Touch(page, 'C', 3, down: true, up: true);

            Assert.Equal((2, 2), StartTests.OnLoop(() => (page.TrainingManager.CurrentSquare.LineIndex, page.TrainingManager.CurrentSquare.ColIndex)));
            StartTests.LeaveGame(page);
        }
    }
}

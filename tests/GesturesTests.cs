using System.Collections.Generic;
using CALVINEX.Gestures;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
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
}

/*
 * Draws the background behind a game-ended label container, and flags a redraw on every property
 * change of the grid button model that it draws from.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfGameEndedLabelContainerBackground : WpfDrawView<GameEndedLabelContainerBackgroundDrawing>
    {
        public WpfGameEndedLabelContainerBackground(GridButton model)
            : base(new GameEndedLabelContainerBackgroundDrawing(model))
        {
            model.PropertyChanged += (_, _) => Invalidate();
        }
    }
}

/*
 * Behavior shared by board tiles. Played jokers and just-played letters update the drawing and
 * redraw, and selection shows or hides the word insertion indicator for a direction.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using Xamarin.Forms;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfOverallBoardTileLayout<T> : WpfTileLayout<T>
        where T : OverallBoardTileDrawing
    {
        protected WpfOverallBoardTileLayout(T viewDrawing) : base(viewDrawing)
        { }

        public void SetIsPlayedJoker(char letter, bool isTemporary, Color? jokerColor = null, Color? backgroundColor = null)
        {
            ViewDrawing.SetIsPlayedJoker(letter, isTemporary, jokerColor, backgroundColor);
            Invalidate();
        }

        public void SetIsJustPlayed(char letter, bool isTemporary, Color? tileTextColor = null)
        {
            ViewDrawing.SetIsJustPlayed(letter, isTemporary, tileTextColor);
            Invalidate();
        }

        public void SetSelected(DirectionHelper.Direction direction)
        {
            DisplayInsertionIndicator(direction);
        }

        public void SetUnselected()
        {
            // Calls Invalidate even when hiding reported false. If hiding already flagged a
            // redraw, this second call raises nothing more, because the flag is already set.
            HideInsertionIndicator();
            Invalidate();
        }

        private void DisplayInsertionIndicator(DirectionHelper.Direction direction)
        {
            // Redraws only when the drawing returns true.
            if (ViewDrawing.DisplayWordInsertionIndicator(direction))
            {
                Invalidate();
            }
        }

        private void HideInsertionIndicator()
        {
            // The parameterless overload is the one used to hide the indicator.
            if (ViewDrawing.DisplayWordInsertionIndicator())
            {
                Invalidate();
            }
        }
    }
}

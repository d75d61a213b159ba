/*
 * Base for tile views whose drawing holds the letter and the tile state. Each method forwards to
 * the drawing and then flags a redraw, so filling, emptying, making a tile transparent or toggling
 * the insertion indicator repaints it. The four Set methods are virtual.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf.tilelayout;
using Xamarin.Forms;

namespace TalreLia.uiutils.wpf
{
    public class WpfTileLayout<T> : WpfBaseTileLayout<T>
        where T : TileDrawing
    {
        protected WpfTileLayout(T viewDrawing) : base(viewDrawing)
        {
        }

        public virtual void SetIsFilled(char letter)
        {
            ViewDrawing.SetIsFilled(letter);
            Invalidate();
        }

        public virtual void SetIsFilled(char letter, Color textColor)
        {
            ViewDrawing.SetIsFilled(letter, textColor);
            Invalidate();
        }

        public virtual void SetIsEmpty()
        {
            ViewDrawing.SetIsEmpty();
            Invalidate();
        }

        public virtual void SetIsTransparent(char letter)
        {
            ViewDrawing.SetIsTransparent(letter);
            Invalidate();
        }

        public void DisplayInsertionIndicator(bool display)
        {
            ViewDrawing.DisplayInsertionIndicator = display;
            Invalidate();
        }
    }
}

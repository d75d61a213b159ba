/*
 * Tile view base whose state setters forward each change to the tile drawing, then request a
 * repaint so it appears on the next paint. The setters cover filled with a letter (optionally with
 * a text color), empty, transparent with a letter, and the insertion indicator. All but the
 * indicator setter are virtual.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.uiutils
{
    public abstract class TileLayout<T> : BaseTileLayout<T> where T : TileDrawing
    {
        protected TileLayout(T viewDrawing) : base(viewDrawing)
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

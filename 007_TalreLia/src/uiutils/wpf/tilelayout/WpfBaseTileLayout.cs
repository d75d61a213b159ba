/*
 * Root of the tile views: it asks the tile drawing to recompute its layout and then flags the view
 * for redraw.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.tilelayout;

namespace TalreLia.uiutils.wpf.tilelayout
{
    public class WpfBaseTileLayout<T> : WpfDrawView<T>, IBaseTileLayout
        where T : BaseTileDrawing
    {
        protected WpfBaseTileLayout(T viewDrawing)
            : base(viewDrawing)
        { }

        public void UpdateTileLayout()
        {
            ViewDrawing.UpdateTileLayout();
            Invalidate();
        }
    }
}

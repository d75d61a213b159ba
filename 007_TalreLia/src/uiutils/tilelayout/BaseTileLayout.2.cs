/*
 * Abstract canvas view for tile layouts drawn through a BaseTileDrawing subtype, with an update
 * taking an optional tile side.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public abstract class BaseTileLayout<T> : SKBaseCanvasView<T>, IBaseTileLayout where T : BaseTileDrawing
{
    public void UpdateTileLayout(double? tileSide = null)
    {
    }
}

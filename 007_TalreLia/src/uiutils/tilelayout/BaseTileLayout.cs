/*
 * Base canvas view for tile widgets. UpdateTileLayout passes an optional tile side to the drawing
 * object, then invalidates so the tile repaints.
 */
using SkiaSharp.Views.Maui.Controls;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

// Base de tous les widgets Tile(...)Layout
public abstract class BaseTileLayout<T> : SKBaseCanvasView<T>, IBaseTileLayout where T : BaseTileDrawing
{
    protected BaseTileLayout(T viewDrawing) : base(viewDrawing) { }

    public void UpdateTileLayout(double? tileSide = null)
    {
        ViewDrawing.UpdateTileLayout(tileSide);
        Invalidate();
    }
}

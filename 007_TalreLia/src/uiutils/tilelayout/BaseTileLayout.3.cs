/*
 * Resizes a tile view: the drawing recomputes its canvas size from the window size and an optional
 * tile side, and the view requests that width and height. The update runs at once on the main
 * thread and is otherwise posted there without being awaited.
 */
using TalreLia.global;
using TalreLia.pages;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public abstract class BaseTileLayout<T> : SKBaseCanvasView<T>, IBaseTileLayout where T : BaseTileDrawing
{
    public void UpdateTileLayout(BoardPage page, double? tileSide = null)
    {
        Action update = () =>
        {
            BaseCanvasDrawing.UpdateCanvasSizesAndConstants(page.WindowWidth, page.WindowHeight, tileSide);

            WidthRequest = BaseCanvasDrawing.CanvasWidth;
            HeightRequest = BaseCanvasDrawing.CanvasHeight;
        };
        
        if (MainThread.IsMainThread)
            update();
        else
            MainThread.InvokeOnMainThreadAsync(update);
    }
}

/*
 * Shows or hides a resize grip on a canvas: each call updates the drawing object first, then
 * requests a redraw.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class RightPanelResizeView : SKBaseCanvasView<RightPanelResizeViewDrawing>, IRightPanelResizeView
{
    public void DrawResizeGrip(double xPosition)
    {
        // Drawing is assumed set here; the ! only silences the nullable warning.
        Drawing!.DrawResizeGrip(xPosition);
        
        Redraw();
    }

    public void HideGrip()
    {
        Drawing!.EraseTail();
        Redraw();
    }
}

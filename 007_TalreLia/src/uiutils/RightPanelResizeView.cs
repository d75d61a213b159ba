/*
 * Skia canvas view that passes grip show and hide requests to its drawing object, then invalidates
 * itself so the next paint shows the new grip state.
 */
using SkiaSharp.Views.Maui.Controls;
using TalreLia.tools;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class RightPanelResizeView : SKBaseCanvasView<RightPanelResizeViewDrawing>, IRightPanelResizeView
{
    public RightPanelResizeView() : base(new RightPanelResizeViewDrawing()) { }

    public void DrawResizeGrip(double xPosition)
    {
        ViewDrawing.GripXPosition = xPosition;
        Invalidate();
    }

    public void HideGrip()
    {
        ViewDrawing.HideGrip();
        Invalidate();
    }
}

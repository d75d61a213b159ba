/*
 * Base for SkiaSharp canvas views that delegate painting to a ViewDrawing. On each paint, the
 * surface canvas is scaled from pixels to view units and wrapped in CustomSkCanvas, then passed to
 * the drawing along with the view's width and height.
 */
using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using System;

namespace TalreLia.uiutils;

public abstract class SKBaseCanvasView<T> : SKCanvasView, IBaseCanvasView where T : ViewDrawing
{
    protected SKBaseCanvasView(T viewDrawing)
    {
        ViewDrawing = viewDrawing;
    }

    protected T ViewDrawing { get; }

    /// <summary>
    /// Any exception from requesting a repaint is swallowed, so a failed request just yields no
    /// redraw.
    /// </summary>
    public void Invalidate()
    {
        try
        {
            InvalidateSurface();
        }
        catch (Exception)
        {
        }
    }

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
    {
        ViewDrawing.Draw(GetScaledCanvas(args), Width, Height);
    }

    private CustomSkCanvas GetScaledCanvas(SKPaintSurfaceEventArgs args)
    {
        var originalCanvas = args.Surface.Canvas;
        // Pixel width divided by view width gives the device scale. For example, 600 pixels over a
        // 300-wide view gives 2, so drawing code works in view units.
        var scale = (float)(args.Info.Width / Width);
        originalCanvas.Scale(scale);
        return new CustomSkCanvas(originalCanvas);
    }
}

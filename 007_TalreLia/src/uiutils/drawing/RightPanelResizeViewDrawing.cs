/*
 * When a grip position is set, overlays the base drawing with a band between the minimum and
 * maximum grip positions from LayoutTool. It then adds a 1-unit red line on each bound and the
 * grip itself as a thicker line at GripXPosition.
 */
using TalreLia.tools;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils.drawing;

public sealed class RightPanelResizeViewDrawing : BoardTopViewDrawing
{
    /// <summary>
    /// -1 means hidden, and HideGrip restores it. Draw treats any value at or below -1 the same
    /// way.
    /// </summary>
    public double GripXPosition { private get; set; } = -1;

    private const double GRIP_THICKNESS = 3;

    public void HideGrip() => GripXPosition = -1;

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        if (GripXPosition <= -1 || baseWidth <= 0 || baseHeight <= 0)
            return;

        double minGripPosition = LayoutTool.MinResizeGripPosition;
        double maxGripPosition = LayoutTool.MaxResizeGripPosition;
        canvas.DrawRect(minGripPosition, 0, maxGripPosition - minGripPosition, baseHeight,
            Color.FromArgb("#8800B6FF").ToSKColor());
        canvas.DrawLine(minGripPosition, 0, minGripPosition, baseHeight, 1, SKColors.Red);
        canvas.DrawLine(maxGripPosition, 0, maxGripPosition, baseHeight, 1, SKColors.Red);
        canvas.DrawLine(GripXPosition, 0, GripXPosition, baseHeight, GRIP_THICKNESS, Color.FromArgb("0C6487").ToSKColor());
    }
}

/*
 * Paints a tutorial bubble as a rounded body plus a triangular pointer centred on the model's
 * ArrowX. The pointer sits at the bottom when the bubble is ABOVE its target and at the top when
 * it is BELOW, and the body gives up ARROW_HEIGHT to make room for it. The point helpers handle
 * only ABOVE and BELOW and assert otherwise, so Draw expects one of those two positions.
 */
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.utils.bubble;

namespace TalreLia.uiutils.drawing;

using SkiaSharp.Views.Maui;
using Colors = TalreLia.utils.Colors;

/**
 * Draws the background of a bubble layout
 */
public class BubbleLayoutBackgroundDrawing : ViewDrawing
{
    public const double ARROW_HEIGHT = 12;

    public BubbleLayoutBackgroundDrawing(BubbleLayout bubbleLayout)
    {
        Model = bubbleLayout;
    }

    private BubbleLayout Model { get; }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);
        if (baseWidth <= 0 || baseHeight <= 0)
        {
            return;
        }

        // A pressed bubble uses its own clicked colour; the same colour fills both the body and
        // the pointer.
        var color = (Model.IsClicked
            ? Colors.tutorialBubbleClickedBackgroundColor
            : Colors.tutorialBubbleBackgroundColor).ToSKColor();
        var point1 = GetPoint1(baseWidth, baseHeight);
        var point2 = GetPoint2(baseWidth, baseHeight);
        var point3 = GetPoint3(baseWidth, baseHeight);
        // For a BELOW bubble 100 high, the body starts at y 12 and is 88 high; for ABOVE it starts
        // at 0 with the same height.
        canvas.DrawRoundRect(0, Model.BubblePosition == BubblePosition.BELOW ? ARROW_HEIGHT : 0,
            baseWidth,
            baseHeight - ((Model.BubblePosition == BubblePosition.BELOW || Model.BubblePosition == BubblePosition.ABOVE)
                ? ARROW_HEIGHT
                : 0), 5, 1, @color, @color);
        canvas.DrawTriangle(point1.X, point1.Y, point2.X, point2.Y, point3.X, point3.Y, color);
    }

    /// <summary>
    /// The pointer base is 12 wide, from ArrowX-6 to ArrowX+6, on the body's edge.
    /// </summary>
    private Microsoft.Maui.Graphics.Point GetPoint1(double totalWidth, double totalHeight)
    {
        switch (Model.BubblePosition)
        {
            case BubblePosition.ABOVE:
                return new Microsoft.Maui.Graphics.Point(Model.ArrowX - 6, totalHeight - ARROW_HEIGHT);
            case BubblePosition.BELOW:
                return new Microsoft.Maui.Graphics.Point(Model.ArrowX - 6, ARROW_HEIGHT);
            default:
                AssertTool.ShouldNotBeCalled();
                return default;
        }
    }

    private Microsoft.Maui.Graphics.Point GetPoint2(double totalWidth, double totalHeight)
    {
        switch (Model.BubblePosition)
        {
            case BubblePosition.ABOVE:
                return new Microsoft.Maui.Graphics.Point(Model.ArrowX + 6, totalHeight - ARROW_HEIGHT);
            case BubblePosition.BELOW:
                return new Microsoft.Maui.Graphics.Point(Model.ArrowX + 6, ARROW_HEIGHT);
            default:
                AssertTool.ShouldNotBeCalled();
                return default;
        }
    }

    /// <summary>
    /// With ArrowX 50, an ABOVE bubble 100 high gets a pointer (44,88), (56,88), (50,100), whose
    /// tip touches the bottom edge.
    /// </summary>
    private Microsoft.Maui.Graphics.Point GetPoint3(double totalWidth, double totalHeight)
    {
        switch (Model.BubblePosition)
        {
            case BubblePosition.ABOVE:
                return new Microsoft.Maui.Graphics.Point(Model.ArrowX, totalHeight);
            case BubblePosition.BELOW:
                return new Microsoft.Maui.Graphics.Point(Model.ArrowX, 0);
            default:
                AssertTool.ShouldNotBeCalled();
                return default;
        }
    }
}

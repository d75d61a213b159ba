using TalreLia.board;
using TalreLia.tools;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils;

/// <summary>
/// Drawing surface interface used by the drawings. CustomSkCanvas provides the SkiaSharp version.
/// </summary>
public abstract class BaseCanvas
{
    /// <summary>
    /// Clears the canvas
    /// </summary>
    public abstract void Clear();

    /// <summary>
    /// Draws a rectangle on the canvas
    /// </summary>
    /// <param name="left">X position of the rectangle</param>
    /// <param name="top">Y position of the rectangle</param>
    /// <param name="width">Width of the rectangle</param>
    /// <param name="height">Height of the rectangle</param>
    /// <param name="color">The rectangle color</param>
    public abstract void DrawRect(double left, double top, double width, double height, SKColor color);

    /// <summary>
    /// Draws a stroked rectangle on the canvas
    /// </summary>
    /// <param name="left">X position of the rectangle</param>
    /// <param name="top">Y position of the rectangle</param>
    /// <param name="width">Width of the rectangle</param>
    /// <param name="height">Height of the rectangle</param>
    /// <param name="strokeThickness">The stroke thickness</param>
    /// <param name="strokeColor">The rectangle color</param>
    public abstract void DrawStrokedRect(double left, double top, double width, double height, int strokeThickness, SKColor strokeColor);

    /// <summary>
    /// Draws a round rectangle on the canvas
    /// </summary>
    /// <param name="left">X position of the rectangle</param>
    /// <param name="top">Y position of the rectangle</param>
    /// <param name="width">Width of the rectangle</param>
    /// <param name="height">Height of the rectangle</param>
    /// <param name="radius">The round corners radius</param>
    /// <param name="strokeThickness">The stroke thickness</param>
    /// <param name="borderColor">The border rectangle color</param>
    /// <param name="fillColor">The fill rectangle color</param>
    public abstract void DrawRoundRect(double left, double top, double width, double height, double radius, double strokeThickness, SKColor borderColor, SKColor fillColor);

    /// <summary>
    /// Draws a line on the canvas
    /// </summary>
    /// <param name="x1">Start line X position</param>
    /// <param name="y1">Start line Y position</param>
    /// <param name="x2">End line X position</param>
    /// <param name="y2">End line Y position</param>
    /// <param name="thickness">Line thickness</param>
    /// <param name="color">Line color</param>
    public abstract void DrawLine(double x1, double y1, double x2, double y2, double thickness, SKColor color);


    /// <summary>
    /// Draws a gradient rectangle on the canvas
    /// </summary>
    /// <param name="left">X position of the rectangle</param>
    /// <param name="top">Y position of the rectangle</param>
    /// <param name="width">Width of the rectangle</param>
    /// <param name="height">Height of the rectangle</param>
    /// <param name="startPoint">First point of gradient</param>
    /// <param name="endPoint">Last point of gradient</param>
    /// <param name="colorsGradient">Colors of the gradient</param>
    /// <param name="strokeThickness">The stroke thickness</param>
    /// <param name="borderColor">The border rectangle color</param>
    /// <param name="radius">The round rectangle radius</param>
    public abstract void DrawGradientRect(
        double left,
        double top,
        double width,
        double height,
        SKPoint startPoint,
        SKPoint endPoint,
        SKColor[] colorsGradient,
        double strokeThickness = 0,
        SKColor? borderColor = null,
        double radius = 0);

    /// <summary>
    /// Draws a gradient line on the canvas
    /// </summary>
    /// <param name="x1">Start line X position</param>
    /// <param name="y1">Start line Y position</param>
    /// <param name="x2">End line X position</param>
    /// <param name="y2">End line Y position</param>
    /// <param name="thickness">Line thickness</param>
    /// <param name="startPoint">First point of gradient</param>
    /// <param name="endPoint">Last point of gradient</param>
    /// <param name="colorsGradient">Colors of the gradient</param>
    public abstract void DrawGradientLine(double x1, double y1, double x2, double y2, double thickness, SKPoint startPoint, SKPoint endPoint, SKColor[] colorsGradient);

    /// <summary>
    /// Draws a triangle on the canvas
    /// </summary>
    /// <param name="x1">The first vertex x position</param>
    /// <param name="y1">The first vertex y position</param>
    /// <param name="x2">The second vertex x position</param>
    /// <param name="y2">The second vertex y position</param>
    /// <param name="x3">The third vertex x position</param>
    /// <param name="y3">The third vertex y position</param>
    /// <param name="color">The triangle color</param>
    public abstract void DrawTriangle(double x1, double y1, double x2, double y2, double x3, double y3, SKColor color);

    /// <summary>
    /// Draws a path from a list of points
    /// </summary>
    /// <param name="color">The color to fill the path</param>
    /// <param name="points">Points of the path</param>
    public abstract void DrawPath(SKColor color, params SKPoint[] points);

    /// <summary>
    /// Draws a text on the canvas
    /// </summary>
    /// <param name="text">Text to display</param>
    /// <param name="point">Position of the text</param>
    /// <param name="fontSize">Size of the text</param>
    /// <param name="color">Color of the text</param>
    /// <param name="fontPath">Path to the font ttf file (on "assets/fonts/")</param>
    public abstract void DrawText(string text, SKPoint point, double fontSize, SKColor color, string fontPath);

    /// <summary>
    /// Draws a Holed rectangle on the canvas
    /// </summary>
    /// <param name="x">X position of the holed rectangle</param>
    /// <param name="y">Y position of the holed rectangle</param>
    /// <param name="wordWidth">Width of the holed rectangle</param>
    /// <param name="wordHeight">Height of the holed rectangle</param>
    /// <param name="overallWidth">Width of the layout with the holed rectangle</param>
    /// <param name="overallHeight">Height of the layout with the holed rectangle</param>
    /// <param name="strokeWidth">The stroke width of the outside rectangle</param>
    /// <param name="cornersRadius">The corners radius of the holed rectangle</param>
    public abstract void DrawHoledRectangle(double x, double y, double wordWidth, double wordHeight, double overallWidth, double overallHeight, double strokeWidth, double cornersRadius);

    /// <summary>
    /// Draws a indicator that a word is being inserted in the given direction
    /// </summary>
    /// <param name="direction">Word is inserting in which direction</param>
    /// <param name="width">Total width of the layout (width of the arrow)</param>
    /// <param name="height">Total height of the layout (height of the arrow)</param>
    /// <param name="color">Color of the arrow</param>
    public void DrawWordInsertionIndicator(DirectionHelper.Direction direction, double width, double height, Color color)
    {
        // Draw an arrow based on the full tile size and the insertion direction
        var arrowLineThickness = 0.06 * width;

        // Useful for rounding corners of the arrow
        var halfArrowLineThickness = arrowLineThickness * 0.5;

        // The arrow is a closed five-point outline drawn from line segments. It goes start, end,
        // middle (the tip), inflection, tail and back to start. Only the X of the end and
        // inflection points, and the Y of the middle and tail points, depend on the direction.
        var arrowStartPointX = 0.0;
        // Vertical arrows keep the full width at the top edge. Horizontal arrows stop the top edge
        // at 70 percent to leave room for the head.
        var arrowEndPointX = direction == DirectionHelper.Direction.VERTICAL ? width : 0.7 * width;
        var arrowMiddlePointX = width;
        var arrowInflectionPointX = direction == DirectionHelper.Direction.VERTICAL ? 0.5 * width : 0.7 * width;
        var arrowTailInflectionPointX = 0.0;

        // Correct the x values on both extremities (half using for rounded corners + half of remaining space for complete width when half thickness)
        arrowStartPointX += halfArrowLineThickness;
        // On horizontal arrows the end point is at 0.7 of the width, inside the box, so it needs
        // no inset.
        if (direction == DirectionHelper.Direction.VERTICAL)
        {
            arrowEndPointX -= halfArrowLineThickness;
        }
        // Each point on the border of the box is pulled in by half the line thickness, so the line
        // caps stay inside the layout. For example, width 100 gives a thickness of 6 and an inset
        // of 3, so the tip is at X 97.
        arrowMiddlePointX -= halfArrowLineThickness;
        arrowTailInflectionPointX += halfArrowLineThickness;

        var arrowStartPointY = 0.0;
        var arrowEndPointY = 0.0;
        // The vertical arrow points down, with its head from 0.7 of the height to the bottom. The
        // horizontal arrow points right, with its tip at half the height.
        var arrowMiddlePointY = direction == DirectionHelper.Direction.VERTICAL ? 0.7 * height : 0.5 * height;
        var arrowInflectionPointY = height;
        var arrowTailInflectionPointY = direction == DirectionHelper.Direction.VERTICAL ? 0.7 * height : height;

        // Correct the y values on both extremities (half using for rounded corners + half of remaining space for complete width when half thickness)
        arrowStartPointY += halfArrowLineThickness;
        arrowEndPointY += halfArrowLineThickness;
        arrowInflectionPointY -= halfArrowLineThickness;
        // On vertical arrows the tail point is at 0.7 of the height, inside the box, so it needs
        // no inset.
        if (direction == DirectionHelper.Direction.HORIZONTAL)
        {
            arrowTailInflectionPointY -= halfArrowLineThickness;
        }

        var arrowColor = color.ToSKColor();
        // Each segment starts where the previous one ended. The last segment returns to the start
        // point, which closes the outline.
        DrawLine(arrowStartPointX, arrowStartPointY, arrowEndPointX, arrowEndPointY, arrowLineThickness, arrowColor);
        DrawLine(arrowEndPointX, arrowEndPointY, arrowMiddlePointX, arrowMiddlePointY, arrowLineThickness, arrowColor);
        DrawLine(arrowMiddlePointX, arrowMiddlePointY, arrowInflectionPointX, arrowInflectionPointY, arrowLineThickness, arrowColor);
        DrawLine(arrowInflectionPointX, arrowInflectionPointY, arrowTailInflectionPointX, arrowTailInflectionPointY, arrowLineThickness, arrowColor);
        DrawLine(arrowTailInflectionPointX, arrowTailInflectionPointY, arrowStartPointX, arrowStartPointY, arrowLineThickness, arrowColor);
    }
}

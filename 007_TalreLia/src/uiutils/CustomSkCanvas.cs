/*
 * Implements the abstract drawing operations on the SkiaSharp canvas passed to the constructor,
 * and every call draws into that canvas. Each method casts its double coordinates to float and
 * builds a new antialiased SKPaint for that one call, so no paint state carries over between
 * calls. Bordered rectangles draw their fill first, then a stroke on a rectangle inset by half the
 * stroke width. DrawTriangle builds its points and hands them to DrawPath, and DrawHoledRectangle
 * combines two rectangles in one path so the inner one is left unpainted.
 */
using SkiaSharp;
using System;
using TalreLia.board;
using TalreLia.tools;
using SkiaSharp.Views.Maui;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class CustomSkCanvas : BaseCanvas
    {
        public CustomSkCanvas(SKCanvas canvas)
        {
            Canvas = canvas;
        }
        /// <summary>
        /// Target of every drawing call; set once in the constructor and never replaced.
        /// </summary>
        private SKCanvas Canvas { get; }

        public override void Clear()
        {
            Canvas.Clear();
        }

        public override void DrawRect(double left, double top, double width, double height, SKColor color)
        {
            var paint = new SKPaint { Color = color, IsAntialias = true };
            // This SKCanvas overload takes x, y, width and height, so width and height stay sizes
            // rather than right and bottom edges.
            Canvas.DrawRect((float)left, (float)top, (float)width, (float)height, paint);
        }

        public override void DrawStrokedRect(double left, double top, double width, double height, int strokeThickness, SKColor strokeColor)
        {
            var borderPaint = new SKPaint
            {
                Color = strokeColor,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = strokeThickness,
                IsAntialias = true
            };
            // SKRect takes left, top, right and bottom, so the right and bottom edges are built by
            // adding width and height to left and top.
            var borderRect = new SKRect((float)left, (float)top, (float)(width + left), (float)(height + top));
            // Stroke is on the outside of the border rect so we need to shrink the rectangle to properly display it
            double strokeCorrection = strokeThickness * 0.5;
            // Skia centers a stroke on the path, so shrinking by half the thickness keeps the
            // whole stroke inside the requested area: left 10, width 100 and thickness 4 give a
            // path from 12 to 108 whose stroke covers 10 to 110.
            borderRect.Inflate((float)-strokeCorrection, (float)-strokeCorrection);
            Canvas.DrawRect(borderRect, borderPaint);
        }

        public override void DrawRoundRect(double left, double top, double width, double height, double radius, double strokeThickness, SKColor borderColor, SKColor fillColor)
        {
            var fillPaint = new SKPaint
            {
                Color = fillColor,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
            // The fill covers the full rectangle and is drawn first, so the border stroke drawn
            // afterwards lies on top of it.
            Canvas.DrawRoundRect((float)left, (float)top, (float)width, (float)height, (float)radius, (float)radius, fillPaint);
            var borderPaint = new SKPaint
            {
                Color = borderColor,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)strokeThickness,
                IsAntialias = true
            };
            var borderRect = new SKRect((float)left, (float)top, (float)(width + left), (float)(height + top));
            // Stroke is on the outside of the border rect so we need to shrink the rectangle to properly display it
            double strokeCorrection = strokeThickness * 0.5;
            borderRect.Inflate((float)-strokeCorrection, (float)-strokeCorrection);
            Canvas.DrawRoundRect(borderRect, (float)radius, (float)radius, borderPaint);
        }

        public override void DrawLine(double x1, double y1, double x2, double y2, double thickness, SKColor color)
        {
            var paint = new SKPaint { Color = color, StrokeWidth = (float)thickness, IsAntialias = true };
            Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
        }

        public override void DrawGradientRect(double left, double top, double width, double height, SKPoint startPoint, SKPoint endPoint, SKColor[] colorsGradient, double strokeThickness = 0, SKColor? borderColor = null, double radius = 0)
        {
            // Null positions spread the colors evenly from startPoint to endPoint, and Clamp
            // repeats the end colors beyond those points; both points are canvas coordinates, not
            // offsets inside the rectangle.
            SKShader shader = SKShader.CreateLinearGradient(startPoint, endPoint, colorsGradient, null, SKShaderTileMode.Clamp);
            var paint = new SKPaint
            {
                Shader = shader,
                IsAntialias = true
            };
            Canvas.DrawRoundRect((float)left, (float)top, (float)width, (float)height, (float)radius, (float)radius, paint);

            // The border is skipped unless both a positive thickness and a color are given, so the
            // default arguments give a fill only.
            if (strokeThickness > 0 && borderColor != null)
            {
                var borderPaint = new SKPaint
                {
                    Color = borderColor.Value,
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = (float)strokeThickness,
                    IsAntialias = true
                };
                var borderRect = new SKRect((float)left, (float)top, (float)(width + left), (float)(height + top));
                // Stroke is on the outside of the border rect so we need to shrink the rectangle to properly display it
                double strokeCorrection = strokeThickness * 0.5;
                borderRect.Inflate((float)-strokeCorrection, (float)-strokeCorrection);
                Canvas.DrawRoundRect(borderRect, (float)radius, (float)radius, borderPaint);
            }
        }

        public override void DrawGradientLine(double x1, double y1, double x2, double y2, double thickness, SKPoint startPoint, SKPoint endPoint, SKColor[] colorsGradient)
        {
            SKShader shader = SKShader.CreateLinearGradient(startPoint, endPoint, colorsGradient, null, SKShaderTileMode.Clamp);
            var paint = new SKPaint
            {
                Shader = shader,
                StrokeWidth = (float)thickness,
                IsAntialias = true
            };

            Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
        }

        public override void DrawTriangle(double x1, double y1, double x2, double y2, double x3, double y3, SKColor color)
        {
            SKPoint p1 = new((float)x1, (float)y1);
            SKPoint p2 = new((float)x2, (float)y2);
            SKPoint p3 = new((float)x3, (float)y3);
            // The three vertices become a closed filled path through DrawPath.
            DrawPath(color, p1, p2, p3);
        }

        public override void DrawPath(SKColor color, params SKPoint[] points)
        {
            var path = new SKPath
            {
                FillType = SKPathFillType.Winding
            };
            // The first point is read directly, so points must hold at least one element; an empty
            // array throws.
            path.MoveTo(points[0].X, points[0].Y);
            // The loop also revisits the first point, which adds a zero-length segment and leaves
            // the shape unchanged.
            foreach (var point in points)
            {
                path.LineTo(point.X, point.Y);
            }
            // Closing joins the last point back to the first, so callers need not repeat the start
            // point.
            path.Close();
            var paint = new SKPaint
            {
                Color = color,
                IsAntialias = true
            };
            Canvas.DrawPath(path, paint);
        }

        public override void DrawText(string text, SKPoint position, double fontSize, SKColor color, string fontPath)
        {
            // Only the words bold and italic in the path, in any letter case, select the typeface;
            // a path such as Font-BoldItalic.ttf sets both flags, and the rest of the path is not
            // used.
            var isBold = fontPath.ToLower().Contains("bold");
            var isItalic = fontPath.ToLower().Contains("italic");
            var skTypeface = TextTool.GetSkTypefaceFromAssetFont(isBold, isItalic);
            var paint = new SKPaint
            {
                Color = color,
                TextSize = (float)fontSize,
                Typeface = skTypeface,
                IsAntialias = true
            };

            // SkiaSharp treats the position as the left end of the text baseline, not the top-left
            // corner of the text.
            Canvas.DrawText(text, position, paint);
        }

        public override void DrawHoledRectangle(double x, double y, double wordWidth, double wordHeight, double overallWidth, double overallHeight, double strokeWidth, double cornersRadius)
        {
            // Even-odd filling paints only areas enclosed an odd number of times, so the inner
            // rectangle, enclosed by both subpaths, stays unpainted and forms the hole.
            var path = new SKPath
            {
                FillType = SKPathFillType.EvenOdd
            };
            // The outer rectangle always starts at the origin and spans the overall size, whatever
            // x and y are.
            path.MoveTo(0, 0);
            path.LineTo((float)overallWidth, 0);
            path.LineTo((float)overallWidth, (float)overallHeight);
            path.LineTo(0, (float)overallHeight);
            path.LineTo(0, 0);

            path.MoveTo((float)x, (float)y);
            path.LineTo((float)(x + wordWidth), (float)y);
            path.LineTo((float)(x + wordWidth), (float)(y + wordHeight));
            path.LineTo((float)x, (float)(y + wordHeight));
            path.LineTo((float)x, (float)y);

            // The fill color is fixed to the highlight word color rather than passed in.
            var paint = new SKPaint
            {
                Color = Colors.highlightWordColor.ToSKColor(),
                IsAntialias = true
            };

            Canvas.DrawPath(path, paint);
        }
    }
}

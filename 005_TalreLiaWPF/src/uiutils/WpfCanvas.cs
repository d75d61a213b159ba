/*
 * Implements the BaseCanvas drawing primitives by adding new WPF shapes, text blocks and images as
 * children of one wrapped Canvas. SkiaSharp colors and points are converted to their WPF
 * equivalents on each call. Elements that need positioning are placed with Canvas.SetLeft and
 * Canvas.SetTop. Lines and polygons carry their coordinates in their own points, so they get none.
 * Children pile up in call order, which is also their stacking order, until Clear empties the
 * canvas.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.WPF.tools;
using SkiaSharp;
using TalreLia.pages;
using Xamarin.Forms.Platform.WPF;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Orientation = TalreLia.uiutils.Orientation;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace TalreLia.WPF.uiutils {
    public class WpfCanvas : BaseCanvas {
        public WpfCanvas(Canvas canvas) {
            Canvas = canvas;
        }

        private Canvas Canvas { get; }

        /// <summary>
        /// Copies alpha, red, green and blue byte by byte, so transparency is kept.
        /// </summary>
        private static Color ToWpfColor(SKColor skColor) => Color.FromArgb(skColor.Alpha, skColor.Red, skColor.Green, skColor.Blue);

        public override void Clear() {
            Canvas.Children.Clear();
        }

        /// <summary>
        /// Fill only, with no stroke.
        /// </summary>
        public override void DrawRect(double left, double top, double width, double height, SKColor color) {
            var rectangle = new Rectangle {
                Width = width,
                Height = height,
                Fill = new SolidColorBrush(ToWpfColor(color))
            };
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            Canvas.Children.Add(rectangle);
        }

        public override void DrawStrokedRect(double left, double top, double width, double height, double strokeThickness, SKColor strokeColor) {
            var rectangle = new Rectangle {
                Width = width,
                Height = height,
                Fill = Brushes.Transparent,
                Stroke = new SolidColorBrush(ToWpfColor(strokeColor)),
                StrokeThickness = strokeThickness
            };
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            Canvas.Children.Add(rectangle);
        }

        /// <summary>
        /// A null border color becomes a transparent stroke, so the stroke thickness still applies
        /// but nothing is visible.
        /// </summary>
        public override void DrawRoundRect(double left, double top, double width, double height, double radius, double strokeThickness, SKColor? borderColor, SKColor fillColor) {
            var rectangle = new Rectangle {
                Width = width,
                Height = height,
                Fill = new SolidColorBrush(ToWpfColor(fillColor)),
                RadiusX = radius,   // for rounded corners
                RadiusY = radius,   // for rounded corners
                Stroke = new SolidColorBrush(ToWpfColor(borderColor ?? SKColors.Transparent)),
                StrokeThickness = strokeThickness
            };
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            Canvas.Children.Add(rectangle);
        }

        /// <summary>
        /// Coordinates are used as given, relative to the canvas origin, since the line is not
        /// positioned separately.
        /// </summary>
        public override void DrawLine(double x1, double y1, double x2, double y2, double thickness, SKColor color) {
            var brush = new SolidColorBrush(ToWpfColor(color));
            var line = new Line {
                Stroke = brush,
                StrokeThickness = thickness,
                X1 = x1,
                X2 = x2,
                Y1 = y1,
                Y2 = y2,
            };

            Canvas.Children.Add(line);
        }

        /// <summary>
        /// Only the first two colors are used, so the array needs at least two entries. The
        /// gradient points are given in pixels and converted to fractions of the rectangle, which
        /// is how LinearGradientBrush reads them by default. Example: on a 200x100 rectangle, start
        /// (0,0) and end (200,100) become (0,0) and (1,1), a diagonal gradient.
        /// </summary>
        public override void DrawGradientRect(double left, double top, double width, double height,
            SKPoint startPoint, SKPoint endPoint, SKColor[] colorsGradient,
            double strokeThickness = 0, SKColor? borderColor = null, double radius = 0) {
            var startColor = ToWpfColor(colorsGradient[0]);
            var endColor = ToWpfColor(colorsGradient[1]);

            // A zero width or height maps that start coordinate to 0.
            var wpfStartPoint = new System.Windows.Point(width > 0 ? startPoint.X / width : 0,
                height > 0 ? startPoint.Y / height : 0);  // Convert start point to relative coordinates
            var wpfEndPoint = new System.Windows.Point(endPoint.X / width, endPoint.Y / height);  // Convert end point to relative coordinates

            var gradientBrush = new LinearGradientBrush(startColor, endColor, wpfStartPoint, wpfEndPoint);
            var rectangle = new Rectangle {
                Width = width,
                Height = height,
                Fill = gradientBrush,
                RadiusX = radius,   // for rounded corners
                RadiusY = radius,   // for rounded corners
                Stroke = new SolidColorBrush(ToWpfColor(borderColor ?? SKColor.Empty)),
                StrokeThickness = strokeThickness
            };
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            Canvas.Children.Add(rectangle);
        }

        /// <summary>
        /// Only the direction is taken from the points. Start and end X values less than 0.1 apart
        /// give a 90-degree, top-to-bottom gradient; anything else gives a 0-degree, left-to-right
        /// one. For example, start X 5 and end X 5.05 count as vertical, while a diagonal line gets
        /// a horizontal gradient.
        /// </summary>
        public override void DrawGradientLine(double x1, double y1, double x2, double y2, double thickness, SKPoint startPoint, SKPoint endPoint, SKColor[] colorsGradient) {
            var startColor = ToWpfColor(colorsGradient[0]);
            var endColor = ToWpfColor(colorsGradient[1]);
            var angle = 0;
            if (Math.Abs(startPoint.X - endPoint.X) < 0.1) {    // The line is vertical
                angle = 90;
            }

            var gradientBrush = new LinearGradientBrush(startColor, endColor, angle);
            var wpfLine = new Line {
                Stroke = gradientBrush,
                StrokeThickness = thickness,
                X1 = x1,
                X2 = x2,
                Y1 = y1,
                Y2 = y2,
            };

            Canvas.Children.Add(wpfLine);
        }

        /// <summary>
        /// Drawn as a filled three-point polygon through DrawPath.
        /// </summary>
        public override void DrawTriangle(double x1, double y1, double x2, double y2, double x3, double y3, SKColor color) {
            SKPoint point1 = new SKPoint((float)x1, (float)y1);
            SKPoint point2 = new SKPoint((float)x2, (float)y2);
            SKPoint point3 = new SKPoint((float)x3, (float)y3);
            DrawPath(color, point1, point2, point3);
        }

        /// <summary>
        /// The polygon closes itself from the last point back to the first and is filled with no
        /// stroke. Points are absolute canvas coordinates.
        /// </summary>
        public override void DrawPath(SKColor color, params SKPoint[] points) {
            var brush = new SolidColorBrush(ToWpfColor(color));

            // Create a new Polygon
            var polygon = new Polygon {
                Fill = brush
            };

            // Add points to the Polygon
            foreach (var point in points) {
                polygon.Points.Add(new System.Windows.Point(point.X, point.Y));
            }

            // Add the Polygon to the Canvas
            Canvas.Children.Add(polygon);
        }

        public override void DrawText(TextTool.FontType fontType, string text, SKPoint point, double fontSize, SKColor color, string fontPath) {
            // The font path resolves to a triple: a family name for GetFontFamilyFromName, then a
            // weight, then a style.
            var value = WpfTextTool.GetWpfFontStyle(fontPath);
            var fontFamily = WpfTextTool.GetFontFamilyFromName(value.first);
            var textBlock = new TextBlock {
                Text = text,
                Foreground = new SolidColorBrush(ToWpfColor(color)),
                FontSize = fontSize,
                FontFamily = fontFamily,
                FontWeight = value.second,
                FontStyle = value.third
            };
            // The point sets the text block's top-left corner, not the text baseline.
            Canvas.SetLeft(textBlock, point.X);
            Canvas.SetTop(textBlock, point.Y);
            Canvas.Children.Add(textBlock);
        }

        /// <summary>
        /// Xor of the full overall rectangle with the inner rounded rectangle fills everything
        /// except the hole with the highlight color. Example: with an overall area of 300x200 and a
        /// hole at (50,40) sized 100x60, all of the area outside that rounded hole is painted.
        /// </summary>
        public override void DrawHoledRectangle(double x, double y, double width, double height, double overallWidth, double overallHeight, double strokeWidth, double cornersRadius) {
            RectangleGeometry backgroundRectangleGeometry = new RectangleGeometry(new System.Windows.Rect(0, 0, overallWidth, overallHeight));
            RectangleGeometry notebookRectangleGeometry = new RectangleGeometry(new System.Windows.Rect(x, y, width, height)) {
                RadiusX = cornersRadius,
                RadiusY = cornersRadius
            };

            CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Xor, backgroundRectangleGeometry, notebookRectangleGeometry);

            Path path = new Path {
                Data = combinedGeometry,
                Fill = TalreLia.utils.Colors.highlightWordColor.ToBrush()
            };
            Canvas.Children.Add(path);
        }

        public override void DrawImage(int x, int y, double imageWidth, double imageHeight, string imageName) {
            // The bitmap is loaded from the file tool's absolute path on every call.
            var bitmapImage = new BitmapImage(new Uri(BasePage.FileTool.GetImagePathFromFilename(imageName), UriKind.Absolute));
            var image = new Image {
                Width = imageWidth,
                Height = imageHeight,
                Source = bitmapImage
            };
            // Gives smoother resampling when the requested size differs from the bitmap's own
            // size.
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);  // Enable high-quality rendering
            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);
            Canvas.Children.Add(image);
        }
    }
}

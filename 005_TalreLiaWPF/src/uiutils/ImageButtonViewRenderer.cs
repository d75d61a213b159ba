/*
 * Draws a CustomImageButton on a WPF Canvas by building a single DrawingGroup and setting it as
 * the canvas background brush. OnElementChanged creates the canvas, subscribes to image source
 * changes and hands UpdateDrawing to a WpfMouseHandler, so source, hover and click changes all
 * redraw through the same method. Each redraw stacks layers in a fixed order: the base rectangle,
 * then the image fitted and centered inside the padding, then a tinted overlay for the hover,
 * pressed or disabled state. The model's IsClicked, IsMouseOver and IsButtonEnabled flags are read
 * when drawing and are not cached in the renderer.
 */
using TalreLia.uiutils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalreLia.pages;
using TalreLia.uiutils.drawing;
using TalreLia.utils;
using Xamarin.Forms.Platform.WPF;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    public class ImageButtonViewRenderer : ViewRenderer<CustomImageButton, Canvas> {
        private Canvas canvas;
        private CustomImageButton model;
        /// <summary>
        /// Subclasses return true to get a translucent white fill and a one-pixel black outline on
        /// the base rectangle.
        /// </summary>
        protected virtual bool HasWhiteBackground => false;

        private bool AreCornersRounded => model.AreCornersRounded;

        protected override void OnElementChanged(ElementChangedEventArgs<CustomImageButton> e) {
            base.OnElementChanged(e);
            if (e.NewElement == null) {
                return;
            }
            model = e.NewElement;
            canvas = new Canvas();
            SetNativeControl(canvas);
            model.SourcePropertyChanged += ImageSourceChanged;
            UpdateDrawing();

            new TalreLia.WPF.utils.WpfMouseHandler(canvas, model, UpdateDrawing);
        }

        private void ImageSourceChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            // A new image starts out unclicked, so the pressed tint from the previous image is not
            // carried over.
            model.IsClicked = false;
            UpdateDrawing();
        }

        private void UpdateDrawing() {
            // A null source name draws nothing at all. An empty name still draws the rectangle and
            // the overlay, but no image.
            if (model.ImageSourceName is { } imageSourceName) {
                UpdateImage(imageSourceName);
            }
        }

        private void UpdateImage(string imageSourceName) {
            // Before layout the size is not positive, so the canvas keeps its previous background.
            if (model.Width > 0 && model.Height > 0) {
                var borderRect = CreateRectangle(true);
                if (HasWhiteBackground) {
                    borderRect.Pen = new Pen(Brushes.Black, 1);
                }

                var drawingGroup = new DrawingGroup();
                drawingGroup.Children.Add(borderRect);

                if (!string.IsNullOrEmpty(imageSourceName)) {
                    var bitmapImage = TryLoadBitmap(imageSourceName);
                    if (bitmapImage != null) {
                        try {
                            // Load the image and calculate its size
                            var actualWidth = bitmapImage.Width;
                            var actualHeight = bitmapImage.Height;

                            var elementWidth = model.Width - model.Padding.HorizontalThickness;
                            var elementHeight = model.Height - model.Padding.VerticalThickness;

                            // Calculate the size based on the ratio
                            double width, height;

                            // Compares aspect ratios to pick the limiting side. Example: a padded
                            // area 100 wide and 50 high (ratio 0.5) with a 200x200 image (ratio 1)
                            // fails the test, so height is 50 and width is 50*200/200 = 50. A
                            // 50x100 area (ratio 2) with a 200x100 image (ratio 0.5) passes, so
                            // width is 50 and height is 25.
                            if (elementHeight / elementWidth > actualHeight / actualWidth) {  // Image size will be limited by Element Width
                                width = elementWidth;
                                height = width * actualHeight / actualWidth;
                            } else { // Image size will be limited by Element Height
                                height = elementHeight;
                                width = height * actualWidth / actualHeight;
                            }

                            // Define the rectangle to draw the image on centered in model
                            var x = (model.Width - width) * 0.5;
                            var y = (model.Height - height) * 0.5;
                            var rect = new System.Windows.Rect(x, y, width, height);

                            var image = new ImageDrawing {
                                ImageSource = bitmapImage,
                                Rect = rect
                            };

                            drawingGroup.Children.Add(image);
                            RenderOptions.SetBitmapScalingMode(drawingGroup, BitmapScalingMode.HighQuality);
                        } catch (Exception e) {
                            Logger.Log($"UpdateImage failed ({imageSourceName}): {e}");
                        }
                    }
                }

                // The overlay is added last so that it tints the image. It appears on a disabled
                // button unless that button should keep its enabled look, and on an enabled button
                // that is hovered or pressed.
                if ((!model.IsButtonEnabled && !model.DisplayEnabledLayoutIfDisabled) || (model.IsButtonEnabled && (model.IsMouseOver || model.IsClicked))) {
                    var backgroundRect = CreateRectangle(false);
                    drawingGroup.Children.Add(backgroundRect);
                }

                canvas.Background = new DrawingBrush { Drawing = drawingGroup };
            }
        }

        public static BitmapImage? TryLoadBitmap(string imageSourceName) {
            BitmapImage? bitmapImage = null;   // Note: "BitmapImage" is a WPF class derived from XAML "ImageSource" like "System.Windows.Media.ImageSource".
            if (imageSourceName != null) {
                // The name is turned into an absolute file path by the shared file tool. An
                // IOException while loading shows a delayed error dialog, is logged, and returns
                // null, so no image layer is drawn.
                string imagePath = BasePage.FileTool.GetImagePathFromFilename(imageSourceName);
                try {
                    bitmapImage = new BitmapImage(new Uri(imagePath, UriKind.Absolute));
                } catch (System.IO.IOException e) {
                    CustomImage.DisplayDelayedErrorDialog();
                    Logger.Log(e.ToString());
                }
            }

            return bitmapImage;
        }

        private GeometryDrawing CreateRectangle(bool isBackground) {
            // Corners use the dialog background radius when the model asks for rounding, and are
            // square otherwise.
            var cornerRadius = AreCornersRounded ? DialogBackgroundViewDrawing.DialogBackgroundCornerRadius : 0;

            // The base rectangle is translucent white or fully transparent. The overlay is
            // ClickColor when the button is pressed or disabled without the enabled look, and
            // HoverColor otherwise.
            var backgroundColor = isBackground
                ? HasWhiteBackground ? TalreLia.utils.Colors.bitTransparentWhite.ToMediaColor() : System.Windows.Media.Colors.Transparent
                : (model.IsClicked || model is {IsButtonEnabled: false, DisplayEnabledLayoutIfDisabled: false} ? model.ClickColor : model.HoverColor).ToMediaColor();

            var backgroundRect = new GeometryDrawing {
                Brush = new SolidColorBrush(backgroundColor),
                Geometry = new RectangleGeometry(new System.Windows.Rect(0, 0, model.Width, model.Height)) {
                    RadiusX = cornerRadius,
                    RadiusY = cornerRadius
                }
            };
            return backgroundRect;
        }
    }
}

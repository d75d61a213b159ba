/*
 * Draws the background of a WpfSimpleLabelButton behind the centered label that the base renderer
 * supplies through Border and TextBlock. A WpfMouseHandler on the Border calls
 * UpdateBackgroundDrawing back, so hover and click changes redraw here. Each redraw builds a
 * rounded rectangle, adds an optional outline, and then adds a translucent overlay while the
 * button is enabled and hovered or pressed.
 */
using TalreLia.uiutils.wpf;
using TalreLia.utils;
using System.Windows.Media;
using Color = Xamarin.Forms.Color;
using Colors = TalreLia.utils.Colors;
using Xamarin.Forms.Platform.WPF;

// Do not use TalreLia.WPF.utils.*: it will create many conflicts
namespace TalreLia.WPF.uiutils {
    public class WpfClickableLabelRenderer : WpfCenteredLabelRenderer<WpfSimpleLabelButton> {
        private bool HasWhiteBackground => Model.HasWhiteBackground;

        /// <summary>
        /// Precedence is CustomBackgroundColor first, then translucent white for white-background
        /// buttons, then transparent.
        /// </summary>
        private System.Windows.Media.Color GetBackgroundColor => (Model.CustomBackgroundColor ?? (HasWhiteBackground ? Colors.bitTransparentWhite : Color.Transparent)).ToMediaColor();

        private bool DrawBorder => Model.DrawBorder;

        private int CornerRadius => Model.CornerRadius;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Grid> e) {
            base.OnElementChanged(e);
            new TalreLia.WPF.utils.WpfMouseHandler(Border, Model, UpdateBackgroundDrawing);
        }

        protected override void UpdateBackgroundDrawing() {
            // Nothing is drawn until layout gives a positive size. The text color is refreshed on
            // every redraw.
            if (Model.Width > 0 && Model.Height > 0) {
                TextBlock.Foreground = TextColor;

                var backgroundRect = new GeometryDrawing {
                    Brush = new SolidColorBrush(GetBackgroundColor),
                    Geometry = new RectangleGeometry(new System.Windows.Rect(0, 0, Model.Width, Model.Height)) {
                        RadiusX = CornerRadius,
                        RadiusY = CornerRadius
                    }
                };

                // An outline is drawn only when DrawBorder is set and the fill is visible, that is
                // white or custom. Its color follows the enabled state.
                if (DrawBorder && (HasWhiteBackground || Model.CustomBackgroundColor != null)) {
                    backgroundRect.Pen = new Pen(Model.IsEnabled ? Colors.defaultTextColor.ToBrush() : Colors.disabledTextColor.ToBrush(), 1);
                }

                var backgroundDrawing = new DrawingGroup();
                backgroundDrawing.Children.Add(backgroundRect);

                // Disabled buttons never get an overlay. A pressed button uses CustomClickedColor,
                // falling back to translucent white, and a hover alone uses transparentWhite.
                if (Model.IsEnabled) {
                    if (Model.IsClicked || Model.IsMouseOver) {
                        var hoverRect = new GeometryDrawing {
                            Brush = new SolidColorBrush((Model.IsClicked ? Model.CustomClickedColor ?? Colors.bitTransparentWhite : Colors.transparentWhite).ToMediaColor()),
                            Geometry = new RectangleGeometry(new System.Windows.Rect(0, 0, Model.Width, Model.Height)) {
                                RadiusX = CornerRadius,
                                RadiusY = CornerRadius
                            }
                        };

                        backgroundDrawing.Children.Add(hoverRect);
                    }
                }

                Border.Background = new DrawingBrush {
                    Drawing = backgroundDrawing
                };
            }
        }
    }
}

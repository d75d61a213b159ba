/*
 * Skia canvas that takes its top-left and bottom-right color percentages from a same-typed drawing
 * when that drawing is set as BindingContext; a null BindingContext leaves the Drawer unchanged.
 */
using SkiaSharp;

namespace TalreLia.uiutils;

public class BubbleLayoutBackground : SKBaseCanvasView<drawing.BubbleLayoutBackgroundDrawing> {
    private void UpdateDrawerOnBindingContextChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args) {
        if (args.PropertyName == nameof(BindingContext)) {
            drawing.BubbleLayoutBackgroundDrawing? drawer = (drawing.BubbleLayoutBackgroundDrawing?)BindingContext;
            if (drawer is not null) {
                Drawer.TopLeftColorPercent = drawer.TopLeftColorPercent;
                Drawer.BottomRightColorPercent = drawer.BottomRightColorPercent;
            }
        }
    }
}

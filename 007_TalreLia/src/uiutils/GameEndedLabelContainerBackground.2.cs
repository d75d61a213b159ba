/*
 * Skia canvas whose Drawer copies both gradient color percentages from a same-typed drawing set as
 * BindingContext; a null BindingContext is ignored, and the explicit cast requires that type.
 */
using SkiaSharp;

namespace TalreLia.uiutils;

public class GameEndedLabelContainerBackground : SKBaseCanvasView<drawing.GameEndedLabelContainerBackgroundDrawing> {
    private void UpdateDrawerOnBindingContextChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args) {
        if (args.PropertyName == nameof(BindingContext)) {
            drawing.GameEndedLabelContainerBackgroundDrawing? drawer = (drawing.GameEndedLabelContainerBackgroundDrawing?)BindingContext;
            if (drawer is not null) {
                Drawer.TopLeftColorPercent = drawer.TopLeftColorPercent;
                Drawer.BottomRightColorPercent = drawer.BottomRightColorPercent;
            }
        }
    }
}

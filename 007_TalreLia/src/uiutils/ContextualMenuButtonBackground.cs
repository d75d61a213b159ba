/*
 * Skia canvas that copies both gradient color percentages into its own Drawer from a same-typed
 * drawing assigned as BindingContext; a null BindingContext changes nothing.
 */
using SkiaSharp;

namespace TalreLia.uiutils;

public class ContextualMenuButtonBackground : SKBaseCanvasView<drawing.ContextualMenuButtonBackgroundDrawing> {
    private void UpdateDrawerOnBindingContextChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args) {
        if (args.PropertyName == nameof(BindingContext)) {
            drawing.ContextualMenuButtonBackgroundDrawing? drawer = (drawing.ContextualMenuButtonBackgroundDrawing?)BindingContext;
            if (drawer is not null) {
                Drawer.TopLeftColorPercent = drawer.TopLeftColorPercent;
                Drawer.BottomRightColorPercent = drawer.BottomRightColorPercent;
            }
        }
    }
}

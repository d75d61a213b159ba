/*
 * Skia canvas whose own Drawer copies the top-left and bottom-right color percentages from a
 * drawing of the same type once that drawing becomes the BindingContext; a null BindingContext
 * changes nothing.
 */
using SkiaSharp;

namespace TalreLia.uiutils;

public class AnagramTitleButtonBackground : SKBaseCanvasView<drawing.AnagramsTitleButtonBackgroundDrawing> {
    private void UpdateDrawerOnBindingContextChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args) {
        if (args.PropertyName == nameof(BindingContext)) {
            drawing.AnagramsTitleButtonBackgroundDrawing? drawer = (drawing.AnagramsTitleButtonBackgroundDrawing?)BindingContext;
            if (drawer is not null) {
                Drawer.TopLeftColorPercent = drawer.TopLeftColorPercent;
                Drawer.BottomRightColorPercent = drawer.BottomRightColorPercent;
            }
        }
    }
}

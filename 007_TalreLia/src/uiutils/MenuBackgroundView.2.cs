using TalreLia.uiutils.drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Microsoft.Maui.Graphics;
using TalreLia.pages;

namespace TalreLia.uiutils;

public class MenuBackgroundView : SKBaseCanvasView<MenuBackgroundViewDrawing>, IMenuBackgroundView {

    /// <summary>
    /// Toggling the menu visibility off and on forces the canvas to redraw with the new colour.
    /// </summary>
    public void UpdateBackgroundColor(Color color) {
        // Force to draw on canvas thanks to contextual menu status change (refresh contextual menu)
        SingletonContext.Instance.BoardPage.ContextualMenuStackLayout.IsVisible = false;
        SingletonContext.Instance.BoardPage.ContextualMenuStackLayout.IsVisible = true;
        Drawer.FillColor = color.ToSKColor();
    }
}

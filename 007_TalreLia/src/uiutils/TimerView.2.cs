/*
 * Skia timer view whose text and text color are write-only and forward to the drawer, the color
 * converted to Skia.
 */
using Thread = System.Threading.Thread;
using TalreLia.pages;
using TalreLia.uiutils.drawing;
using SkiaSharp.Views.Maui;

namespace TalreLia.uiutils;

public class TimerView : SKBaseCanvasView<TimerViewDrawing>, ITimerView {
    public TimerView() {
    }

    public Color TextColor {
        set => Drawer.TextColor = value.ToSKColor();
    }

    public string Text {
        set {
            Drawer.Text = value;
        }
    }
}

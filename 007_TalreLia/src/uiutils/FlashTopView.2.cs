/*
 * Board overlay that flashes red, green or a yellow countdown; each flash restarts the drawer's
 * StartTime and sets fill color, text color and text.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.uiutils.drawing;
using SkiaSharp;

namespace TalreLia.uiutils;

public class FlashTopView : BoardTopView<FlashTopViewDrawing>, IFlashTopView {

    /// <summary>
    /// Hides VisualElement.Opacity and instead sets a white background whose alpha falls as the
    /// value rises: 0 gives 255, 0.25 gives 191, 1 gives 0.
    /// </summary>
    public double Opacity {
        set {
            BackgroundColor = Color.FromRgba(255, 255, 255, (int)(255 - value * 255));
        }
    }

    public void ShowRedFlash() {
        Drawer.StartTime = System.DateTime.Now;
        Drawer.FillColor = SKColor.Parse(Theme.RedHtmlColorStr);
        Drawer.TextColor = SKColors.White;
        Drawer.UpdateText("");
    }

    public void ShowGreenFlash() {
        Drawer.StartTime = System.DateTime.Now;
        Drawer.FillColor = SKColor.Parse(Theme.GreenHtmlColorStr);
        Drawer.TextColor = SKColors.White;
        Drawer.UpdateText("");
    }

    public void ShowCountdown(int countdownSec) {
        Drawer.StartTime = System.DateTime.Now;
        Drawer.FillColor = SKColors.Yellow;
        Drawer.TextColor = SKColors.Black;
        
        // Pads to two digits: 5 becomes "05", while 12 stays "12".
        if (countdownSec < 10) {
            Drawer.UpdateText("0" + countdownSec);
        }
        else {
            Drawer.UpdateText(countdownSec.ToString());
        }
    }

    public void Reset() {
        BackgroundColor = Colors.Transparent;
        Drawer.Reset();
    }
}

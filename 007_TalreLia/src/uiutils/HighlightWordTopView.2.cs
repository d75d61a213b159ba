/*
 * Board overlay that draws a word in a given color at full alpha, with a fade that CancelFade
 * stops by restoring full alpha and flagging the path.
 */
using TalreLia.board;
using Microsoft.Maui.Graphics;
using TalreLia.pages;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public class HighlightWordTopView : BoardTopView<HighlightWordTopViewDrawing>, IHighlightWordTopView {
    /// <summary>
    /// Value 0 gives an opaque white background and 1 a transparent one.
    /// </summary>
    public double Opacity {
        set {
            BackgroundColor = Color.FromRgba(255, 255, 255, (int)(255 - value * 255));
        }
    }

    public void CancelFade() {
        Drawer.PathAlpha = 255;
        Drawer.Alpha = 255;
        Drawer.PathToCancel = true;
    }

    public void Reset() {
        BackgroundColor = Colors.Transparent;
        Drawer.Reset();
    }
    
    public void HighlightWord(IWord word, Color color) {
        Drawer.Alpha = 255;
        Logger.Debug("Highlighting word : " + word);
        Drawer.UpdateDrawingWord(word, color);
    }
}

/*
 * Sets a reliquate tile's still-letters count inside DoInMainThreadNoWait and then repaints the
 * canvas. The count's text colour comes from the tile's foreground alpha: black below 0.5 and
 * white otherwise, so 0.2 gives black and 0.8 gives white.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class ReliquateDialogTileLayout :
    HighlightableDialogTileLayout<ReliquateDialogTileDrawing>,
    IReliquateLetterTileLayout
{
    public int StillLettersNumber
    {
        set => DoInMainThreadNoWait(() =>
        {
            TileBackgroundCanvasView.TileDrawing.StillLettersNumber = value;
            
            if (TileBackgroundCanvasView.TileDrawing.ForegroundColor.Alpha < 0.5)
                TileBackgroundCanvasView.TileDrawing.StillLettersForeground = Colors.Black;
            else
                TileBackgroundCanvasView.TileDrawing.StillLettersForeground = Colors.White;
            
            TileBackgroundCanvasView.CanvasView.InvalidateSurface();
        });
    }
}

/*
 * Sets the still-letters count on StillLettersNumberDrawing inside DoInMainThreadNoWait, then
 * repaints its canvas. The count's text colour comes from the drawing's foreground alpha: black
 * below 0.5 and white otherwise, so an alpha of 0.3 gives black.
 */
using TalreLia.dialogs;
using TalreLia.global;
using TalreLia.pages;

namespace TalreLia.uiutils.drawing;

public abstract class ReliquateDialogOverallTileDrawing :
    DialogHighlightableTileDrawing<KeyboardDialog>
{
    public int StillLettersNumber
    {
        set => DoInMainThreadNoWait(() =>
        {
            StillLettersNumberDrawing.StillLettersNumber = value;
            
            if (StillLettersNumberDrawing.ForegroundColor.Alpha < 0.5)
                StillLettersNumberDrawing.StillLettersForeground = Colors.Black;
            else
                StillLettersNumberDrawing.StillLettersForeground = Colors.White;
            
            StillLettersNumberDrawing.CanvasView.InvalidateSurface();
        });
    }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);
    }
}

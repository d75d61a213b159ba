/*
 * Abstract highlightable tile drawing for KeyboardDialog that holds a readable and writable
 * StillLettersNumber alongside its own Draw override.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.tilelayout;
using TalreLia.utils;

namespace TalreLia.uiutils.drawing;

public abstract class ReliquateDialogOverallTileDrawing : DialogHighlightableTileDrawing<KeyboardDialog>
{
    public int StillLettersNumber { set; get; }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
    }
}

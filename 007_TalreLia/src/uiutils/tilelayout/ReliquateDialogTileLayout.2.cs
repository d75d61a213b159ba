/*
 * Highlightable dialog tile whose write-only StillLettersNumber setter copies the value onto its
 * drawing object.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class ReliquateDialogTileLayout :
    HighlightableDialogTileLayout<ReliquateDialogTileDrawing>, IReliquateLetterTileLayout
{
    public int StillLettersNumber
    {
        set => Drawing!.StillLettersNumber = value;
    }
}

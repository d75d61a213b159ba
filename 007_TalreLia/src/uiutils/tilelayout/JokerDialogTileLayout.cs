/*
 * Joker dialog tile for one letter. It registers itself as its drawing's model and gets highlight
 * and click handling from its base.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class JokerDialogTileLayout : HighlightableDialogTileLayout<JokerDialogTileDrawing>, IJokerTileLayout
{
    public JokerDialogTileLayout(ChooseJokerLetterDialog dialog, char letter)
        : base(new JokerDialogTileDrawing(dialog, letter))
    {
        ViewDrawing.Model = this;
    }
}

/*
 * Icon tile for a SetHandDialog whose drawing is given an IButton model, first at construction and
 * later through SetModel, which does not repaint by itself.
 */
using TalreLia.dialogs;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class SetHandDialogIconTileLayout : BaseTileLayout<SetHandDialogIconTileDrawing>
{
    public SetHandDialogIconTileLayout(SetHandDialog dialog, IButton model)
        : base(new SetHandDialogIconTileDrawing(dialog))
    {
        SetModel(model);
    }

    public void SetModel(IButton model)
    {
        ViewDrawing.Model = model;
    }
}

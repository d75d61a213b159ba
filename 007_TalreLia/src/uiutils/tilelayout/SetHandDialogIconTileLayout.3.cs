/*
 * Passes a button model to the icon tile's drawing through SetModel, inside DoInMainThreadNoWait.
 */
using TalreLia.global;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.tilelayout;

public class SetHandDialogIconTileLayout : BaseTileLayout<SetHandDialogIconTileDrawing>
{
    public void SetModel(IButton model)
    {
        DoInMainThreadNoWait(() =>
        {
            DrawingInstance.Model = model;
        });
    }
}

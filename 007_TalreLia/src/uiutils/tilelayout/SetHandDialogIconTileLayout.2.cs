/*
 * Icon tile layout built on BaseTileLayout, with a SetModel method that takes an IButton model.
 */
using TalreLia.uiutils.drawing;
using System.Diagnostics.CodeAnalysis;

namespace TalreLia.uiutils.tilelayout;

public class SetHandDialogIconTileLayout : BaseTileLayout<SetHandDialogIconTileDrawing>
{
    public void SetModel(IButton model)
    {
    }
}

/*
 * Abstract tile drawing for dialogs constrained to IRowOrKeyboardDialog; it takes an IButton model
 * through a write-only property and overrides Draw.
 */
using TalreLia.dialogs;
using TalreLia.utils;
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.drawing;

public abstract class DialogHighlightableTileDrawing<D> : KeyboardDialogTileDrawing<D>
    where D : IRowOrKeyboardDialog
{
    public IButton Model
    {
        set
        {
        }
    }

    public override void Draw(BaseCanvas canvas, double baseWidth,
                              double baseHeight)
    {
    }
}

/*
 * Draws a dialog tile the way its base does, then adds horizontal and vertical line borders on
 * top.
 */
using TalreLia.dialogs;
using TalreLia.global;
using TalreLia.pages;

namespace TalreLia.uiutils.drawing;

public abstract class DialogHighlightableTileDrawing<D> : KeyboardDialogTileDrawing<D>
    where D : IRowOrKeyboardDialog
{
    /// <summary>
    /// One button object serves as both the clicked notifier and the mouse-over notifier; this
    /// property can only be set.
    /// </summary>
    public IButton Model
    {
        set
        {
            IsClickedNotifier = value;
            IsMouseOverNotifier = value;
        }
    }

    public override void Draw(BaseCanvas canvas, double baseWidth, double baseHeight)
    {
        base.Draw(canvas, baseWidth, baseHeight);

        DrawHLineBorders(canvas, baseWidth, baseHeight);
        DrawVLineBorders(canvas, baseWidth, baseHeight);
    }
}

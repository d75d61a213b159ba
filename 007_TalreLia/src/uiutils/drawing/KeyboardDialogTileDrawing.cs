/*
 * Generic base for keyboard dialog tiles that takes each tile's side length from its dialog.
 */
using TalreLia.dialogs;

namespace TalreLia.uiutils.drawing
{
    public abstract class KeyboardDialogTileDrawing<D> : TileDrawing where D : IRowOrKeyboardDialog
    {
        protected KeyboardDialogTileDrawing(D dialog)
        {
            Dialog = dialog;
        }

        protected D Dialog { get; }

        protected override double TileWidth() => Dialog.TileSide;
    }
}

/*
 * Draws one tile in the row of a row-and-keyboard dialog. The tile is sized from the dialog's row
 * tile side and always paints a background: white when empty, and the locked color or the
 * inherited filled color otherwise.
 */
using TalreLia.dialogs;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.drawing
{
    public class HandDialogHandTileDrawing : DialogHighlightableTileDrawing<RowAndKeyboardDialog>
    {
        public HandDialogHandTileDrawing(RowAndKeyboardDialog dialog) : base(dialog, true)
        {
        }

        protected override double TileWidth() => Dialog.RowTileSide;

        protected override Microsoft.Maui.Graphics.Color GetEmptyTileColor()
        {
            return Microsoft.Maui.Graphics.Colors.White;
        }

        protected override Microsoft.Maui.Graphics.Color GetFilledTileColor(bool isLocked)
        {
            return isLocked ? Colors.bitTransparentLetterTileColor : base.GetFilledTileColor(isLocked);
        }

        protected override bool ShouldDrawBackground() => true;

        /// <summary>
        /// The text color is set before the tile is filled, and true is passed as SetTile's second
        /// argument.
        /// </summary>
        public void SetIsLocked(char letter)
        {
            SetTileTextColor(Colors.normalTileTextColor);
            SetTile(letter, true);
        }

        /// <summary>
        /// On non-mobile platforms a blank letter uses the same left offset as a hand tile's
        /// question mark, so both kinds of tile line up.
        /// </summary>
        protected override double GetBaseLetterLeftPosition(double tileWidth)
        {
            return Letter == ' ' && !PlatformTool.IsMobile ? HandTileDrawing.GetInterrogationPointLeftPosition(tileWidth) : base.GetBaseLetterLeftPosition(tileWidth);
        }
    }
}

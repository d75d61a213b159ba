/*
 * Board tile whose filled colour is the normal letter tile colour, or a transparent variant for
 * temporary letters.
 */
using Microsoft.Maui.Graphics;

namespace TalreLia.uiutils.drawing;

using TalreLia.utils;

public class BoardTileDrawing(int lineIndex, int colIndex) : OverallBoardTileDrawing(lineIndex, colIndex)
{
    protected override Color GetFilledTileColor(bool isTemporary) => isTemporary ? Colors.transparentLetterTileColor : Colors.GetLetterTileColor;
}

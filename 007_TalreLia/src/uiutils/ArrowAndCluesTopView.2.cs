/*
 * Board overlay that forwards arrow requests for a cell and direction to its drawer, and cancels
 * by raising the drawer's IsToCancel flag.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using static TalreLia.board.DirectionHelper;

namespace TalreLia.uiutils;

public sealed class ArrowAndCluesTopView : BoardTopView<ArrowAndCluesTopViewDrawing>, IArrowAndCluesTopView {
    public void DrawArrow(int lineIndex, int colIndex, Direction direction) {
        Drawer.DrawArrow(lineIndex, colIndex, direction);
    }
    
    public void CancelArrow() {
        Drawer.IsToCancel = true;
    }
}

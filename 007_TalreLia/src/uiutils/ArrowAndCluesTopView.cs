/*
 * A board overlay view that passes arrow requests to its drawing object. It invalidates after each
 * call, so every DrawArrow or CancelArrow is followed by a repaint that shows the change.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class ArrowAndCluesTopView : BoardTopView<ArrowAndCluesTopViewDrawing>, IArrowAndCluesTopView
{

    public ArrowAndCluesTopView() : base(new ArrowAndCluesTopViewDrawing())
    {
    }
    
    public void DrawArrow(int lineIndex, int colIndex, DirectionHelper.Direction direction)
    {
        ViewDrawing.DrawArrow(lineIndex, colIndex, direction);
        Invalidate();
    }
    
    public void CancelArrow()
    {
        ViewDrawing.CancelArrow();
        Invalidate();
    }
}

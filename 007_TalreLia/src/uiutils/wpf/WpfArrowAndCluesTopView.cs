/*
 * WPF board top view that forwards arrow commands to its ArrowAndCluesTopViewDrawing and then
 * calls Invalidate. Each change to the drawing's arrow state is therefore followed by a repaint.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public sealed class WpfArrowAndCluesTopView : WpfBoardTopView<ArrowAndCluesTopViewDrawing>, IArrowAndCluesTopView
    {
        public WpfArrowAndCluesTopView() : base(new ArrowAndCluesTopViewDrawing())
        { }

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
}

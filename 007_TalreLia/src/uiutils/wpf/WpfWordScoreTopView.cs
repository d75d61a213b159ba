/*
 * Board overlay that shows a word's score at a line and column in a given direction. Drawing or
 * erasing the score updates the drawing and then flags a redraw.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfWordScoreTopView : WpfBoardTopView<WordScoreTopViewDrawing>, IWordScoreTopView
    {
        public WpfWordScoreTopView() : base(new WordScoreTopViewDrawing())
        {
        }

        public void DrawScore(int lineIndex, int colIndex, DirectionHelper.Direction direction, int score)
        {
            ViewDrawing.DrawScore(lineIndex, colIndex, direction, score);
            Invalidate();
        }

        public void EraseScore()
        {
            ViewDrawing.EraseScore();
            Invalidate();
        }
    }
}

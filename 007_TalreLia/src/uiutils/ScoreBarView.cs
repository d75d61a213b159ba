/*
 * Score bar view whose setter stores the best and secondary score percentages on its drawing, then
 * requests a repaint so the bar reflects them.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils
{
    public sealed class ScoreBarView : GradientViewLayout<ScoreBarViewDrawing>, IScoreBarView
    {
        public ScoreBarView() : base(new ScoreBarViewDrawing())
        {
        }

        public void SetBestScorePercent(float bestScorePercent, float secondaryScorePercent)
        {
            ViewDrawing.SetBestScorePercent(bestScorePercent, secondaryScorePercent);
            Invalidate();
        }
    }
}

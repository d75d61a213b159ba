/*
 * Score bar painted with a gradient. Setting the best and secondary percentages stores them in the
 * drawing and always flags a redraw; scale changes come through the gradient base class.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfScoreBarView : WpfGradientView<ScoreBarViewDrawing>, IScoreBarView, IGradientView
    {
        public WpfScoreBarView() : base(new ScoreBarViewDrawing())
        {
        }

        public void SetBestScorePercent(float bestScorePercent, float secondaryScorePercent)
        {
            ViewDrawing.SetBestScorePercent(bestScorePercent, secondaryScorePercent);
            Invalidate();
        }

        bool IGradientView.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }
    }
}

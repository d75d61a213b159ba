/*
 * Board overlay that highlights a word. The drawing records the word and an optional color, then
 * this view is flagged for repaint; opacity is animated with FadeTo, which CancelFade stops.
 */
using TalreLia.board;
using TalreLia.uiutils.drawing;
using System.Threading.Tasks;

namespace TalreLia.uiutils.wpf
{
    public class WpfHighlightWordTopView : WpfBoardTopView<HighlightWordTopViewDrawing>, IHighlightWordTopView
    {
        public WpfHighlightWordTopView()
            : base(new HighlightWordTopViewDrawing())
        { }

        public new double Opacity { set => base.Opacity = value; }

        public Task FadeTo(double opacity, uint timeMs)
        {
            return Microsoft.Maui.Controls.ViewExtensions.FadeTo(this, opacity, timeMs);
        }

        public void CancelFade()
        {
            this.CancelAnimations();
        }

        public void Reset()
        {
            // Passes this view to the drawing and does not flag a redraw itself.
            ViewDrawing.Reset(this);
        }

        public void HighlightWord(IWord word, Color? color)
        {
            ViewDrawing.StartHighlightWord(this, word, color);
            Invalidate();
        }
    }
}

/*
 * A time bar view that keeps its state on a TopTimeBarViewDrawing. Each setter copies the value to
 * the drawing and calls Invalidate only when the value differs, so setting the same value again
 * never triggers a redraw. Reset sets Scale to zero and always redraws.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils
{
    public sealed class TopTimeBarView : GradientViewLayout<TopTimeBarViewDrawing>, ITopTimeView
    {
        public TopTimeBarView() : base(new TopTimeBarViewDrawing())
        {
        }

        public void Reset()
        {
            Scale = 0;

            Invalidate();
        }

        /// <summary>
        /// This property has no getter. The current value can only be read from ViewDrawing.
        /// </summary>
        public int TotalTimeMs
        {
            set
            {
                if (ViewDrawing.TotalTimeMs != value)
                {
                    ViewDrawing.TotalTimeMs = value;
                    Invalidate();
                }
            }
        }

        public bool Show
        {
            set
            {
                if (ViewDrawing.Show != value)
                {
                    ViewDrawing.Show = value;
                    Invalidate();
                }
            }
        }

        public bool IsEnteringWord
        {
            set
            {
                if (ViewDrawing.IsEnteringWord != value)
                {
                    ViewDrawing.IsEnteringWord = value;
                    Invalidate();
                }
            }
        }
    }
}

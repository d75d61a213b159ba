/*
 * Top time bar drawn with a gradient. The total time, show flag and word-entry flag are stored in
 * the drawing and cause a redraw only when they change; the fill level comes through Scale.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public sealed class WpfTopTimeBarView : WpfGradientView<TopTimeBarViewDrawing>, ITopTimeView, IGradientView
    {
        public WpfTopTimeBarView() : base(new TopTimeBarViewDrawing())
        {
        }

        public void Reset()
        {
            // The Scale setter skips values within 0.001 of the current one, so this explicit
            // Invalidate still forces a repaint when the bar is already at 0.
            Scale = 0f;
            Invalidate();
        }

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

        bool IGradientView.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }
    }
}

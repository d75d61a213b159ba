/*
 * Timer text view whose color and text are stored in the drawing. Each setter compares the new
 * value with the stored one and redraws only when it differs, so setting "0:05" twice paints once.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfTimerView : WpfDrawView<TimerViewDrawing>, ITimerView
    {
        public WpfTimerView()
            : base(new TimerViewDrawing())
        { }

        public Color TextColor
        {
            set
            {
                if (ViewDrawing.TextColor != value)
                {
                    ViewDrawing.TextColor = value;
                    Invalidate();
                }
            }
        }

        public string Text
        {
            set
            {
                if (!ViewDrawing.Text.Equals(value))
                {
                    ViewDrawing.Text = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Explicit ITimerView member that forwards to the view's own IsVisible.
        /// </summary>
        bool ITimerView.IsVisible { get => IsVisible; set => IsVisible = value; }
    }
}

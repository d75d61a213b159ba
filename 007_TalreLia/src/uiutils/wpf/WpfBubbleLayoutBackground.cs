/*
 * WPF draw view painted from a BubbleLayout model and redrawn through Invalidate whenever the
 * model raises PropertyChanged for any property.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public class WpfBubbleLayoutBackground : WpfDrawView<BubbleLayoutBackgroundDrawing>
    {
        public WpfBubbleLayoutBackground(BubbleLayout model) : base(new BubbleLayoutBackgroundDrawing(model))
        {
            model.PropertyChanged += (sender, args) =>
            {
                Invalidate();
            };
        }
    }
}

/*
 * Board overlay that shows red or green flashes and a countdown. It passes itself to its drawing
 * for each of these, and fades using the MAUI animation helper.
 */
using TalreLia.uiutils.drawing;
using System.Threading.Tasks;

namespace TalreLia.uiutils.wpf
{
    public class WpfFlashTopView : WpfBoardTopView<FlashTopViewDrawing>, IFlashTopView
    {
        public WpfFlashTopView()
            : base(new FlashTopViewDrawing())
        { }
        
        public new double Opacity { set => base.Opacity = value; }

        public void ShowRedFlash()
        {
            ViewDrawing.ShowRedFlash(this);
            Invalidate();
        }

        public void ShowGreenFlash()
        {
            ViewDrawing.ShowGreenFlash(this);
            Invalidate();
        }

        public void ShowCountdown(int countdownSec)
        {
            // A repeated second, such as 5 followed by 5, causes no redraw.
            if (ViewDrawing.CountdownSec != countdownSec)
            {
                ViewDrawing.ShowCountdown(this, countdownSec);
                Invalidate();
            }
        }

        public Task FadeTo(double opacity, uint timeMs)
        {
            // Calls the extension through its static class, because this.FadeTo would resolve to
            // this method and recurse.
            return Microsoft.Maui.Controls.ViewExtensions.FadeTo(this, opacity, timeMs);
        }

        public void Reset()
        {
            ViewDrawing.Reset(this);
        }
    }
}

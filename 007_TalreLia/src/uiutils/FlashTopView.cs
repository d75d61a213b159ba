using System.Threading.Tasks;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils
{
    /// <summary>
    /// A view to be displayed on the board to show the warning when the player has too much letters for the word he wants to find
    /// </summary>
    public class FlashTopView : BoardTopView<FlashTopViewDrawing>, IFlashTopView
    {
        #region constructors

        public FlashTopView() : base(new FlashTopViewDrawing())
        {
        }

        #endregion

        /// <summary>
        /// This property is write-only, so callers through the interface can set Opacity but cannot
        /// read it back.
        /// </summary>
        public new double Opacity
        {
            set => base.Opacity = value;
        }

        public void ShowRedFlash()
        {
            // The view is passed so the drawing can drive animations on it. Invalidate then asks
            // for a redraw with the new state.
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
            // Do redraw only if needed
            if (ViewDrawing.CountdownSec != countdownSec)
            {
                ViewDrawing.ShowCountdown(this, countdownSec);
                Invalidate();
            }
        }

        public Task FadeTo(double opacity, uint timeMs)
        {
            // Calls the extension method explicitly, because the class exposes its own FadeTo with
            // the same signature.
            return Microsoft.Maui.Controls.ViewExtensions.FadeTo(this, opacity, timeMs);
        }

        /// <summary>
        /// Resets the animations currently in process
        /// </summary>
        public void Reset()
        {
            // Unlike the Show methods, this does not call Invalidate, so the view is redrawn only
            // when the drawing itself causes a redraw.
            ViewDrawing.Reset(this);
        }
    }
}

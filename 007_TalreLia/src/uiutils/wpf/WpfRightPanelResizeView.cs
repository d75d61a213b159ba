/*
 * Draws the right panel's resize grip. Setting an x position or hiding the grip updates the
 * drawing and always flags a redraw, even when nothing changed.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.wpf
{
    public sealed class WpfRightPanelResizeView : WpfDrawView<RightPanelResizeViewDrawing>, IRightPanelResizeView
    {
        public WpfRightPanelResizeView()
            : base(new RightPanelResizeViewDrawing())
        { }

        public void DrawResizeGrip(double xPosition)
        {
            ViewDrawing.GripXPosition = xPosition;
            Invalidate();
        }

        public void HideGrip()
        {
            ViewDrawing.HideGrip();
            Invalidate();
        }
    }
}

/*
 * Places the right panel's resize grip around a given x position and shows it, or hides it; both
 * go through DoInMainThreadNoWait.
 */
using TalreLia.global;
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils;

public sealed class RightPanelResizeView : SKBaseCanvasView<RightPanelResizeViewDrawing>, IRightPanelResizeView
{
    public void DrawResizeGrip(double xPosition)
    {
        DoInMainThreadNoWait(() =>
        {
            // The grip runs from the margin plus 10 left of xPosition to 10 right of it, over the
            // panel's full height. For example, a margin of 20 and an x of 500 give 470 to 510.
            ParentRightInsideLayout.AbsoluteLayout.SetLayoutBounds(this,
                new Rect(xPosition-PlayBoardLayoutSettings.TopRightPanelXMargin - 10, 0, PlayBoardLayoutSettings.TopRightPanelXMargin + 20.0f, ParentRightInsideLayout.Height));
            
            IsVisible = true;
        });
    }

    public void HideGrip()
    {
        DoInMainThreadNoWait(() => { IsVisible = false; });
    }
}

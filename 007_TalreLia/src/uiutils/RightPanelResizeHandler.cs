/*
 * Turns mouse x positions into right-panel grip positions for a drag on the grip between the page
 * and its right panel. A press near the grip starts a drag and records how far the pointer sits
 * from the grip. Moves resize the panel while a drag is active, and release commits the final
 * position and ends the drag. All state is static and applies to whichever page is current, and
 * each public handler returns at once while the right panel is hidden.
 */
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.uiutils;

public static class RightPanelResizeHandler
{
    /// <summary>
    /// This is the minimum room, in grip-position units, that must separate the lowest and highest
    /// grip positions before a drag may begin.
    /// </summary>
    private const int MIN_AVAILABLE_RESIZE_WIDTH = 50;

    static bool IsDragging { get; set; }
    static double CurrentMouseXPosition { get; set; }
    static double CurrentMouseOffset { get; set; }
    static BasePage BasePage => PlatformDependant.CurrentPage;

    public static void OnMouseMove(double xPosition)
    {
        if (!BasePage.IsRightPanelDisplayed) { return; }
        if (IsDragging) { ResizeRightPanel(xPosition); }
        CurrentMouseXPosition = xPosition;
    }

    private static void ResizeRightPanel(double gripXPosition)
    {
        var newGripPosition = GetNewGripPosition(gripXPosition);
        BasePage.ResizeRightPanel(newGripPosition);
    }

    private static double GetNewGripPosition(double mouseXPosition)
    {
        // Example: with the grip at 600 and a press at 603, the offset is 3, so moving to 650
        // gives 647 minus the platform grip offset. That value then goes through MathTool.MinMax
        // with the layout's minimum and maximum grip positions.
        var gripPosition = GetPositionIncludingOffset(mouseXPosition) - BasePage.PlatformDependant.GetResizeGripPositionOffset();
        gripPosition = MathTool.MinMax(LayoutTool.MinResizeGripPosition, gripPosition, LayoutTool.MaxResizeGripPosition);
        return gripPosition;
    }

    private static double GetPositionIncludingOffset(double mouseXPosition)
    {
        return mouseXPosition - CurrentMouseOffset;
    }

    private static bool IsHoveringResizeGrip(double xPosition)
    {
        // The grip cannot be grabbed while a dialog or menu is open. Otherwise, the pointer must
        // be within 5 units of the grip on either side.
        if (BasePage.IsDialogDisplayed || BasePage.IsSomeMenuDisplayed) { return false; }
        return Math.Abs(BasePage.PlatformDependant.ResizeGripPosition() - xPosition) <= 5;
    }

    public static void OnMouseClickDown(double xPosition)
    {
        if (!BasePage.IsRightPanelDisplayed) { return; }

        if (IsHoveringResizeGrip(xPosition))
        {
            // If the maximum minus the minimum grip position is 50 or less, a toast is shown and
            // no drag starts.
            if (LayoutTool.MinResizeGripPosition >= LayoutTool.MaxResizeGripPosition - MIN_AVAILABLE_RESIZE_WIDTH)
            {
                BasePage.ShowToast("La fenêtre n'est pas assez grande pour redimensionner le plateau", false, false, false);
                return;
            }
            CurrentMouseXPosition = xPosition;
            // Storing the pointer-to-grip offset makes the grip follow the pointer's displacement
            // instead of jumping to the pointer.
            CurrentMouseOffset = CurrentMouseXPosition - BasePage.PlatformDependant.ResizeGripPosition();
            IsDragging = true;
            // With the offset just computed, this first resize places the grip at its current
            // position minus the platform grip offset.
            ResizeRightPanel(xPosition);
        }
    }

    public static void OnMouseClickUp(double xPosition)
    {
        if (!BasePage.IsRightPanelDisplayed) { return; }
        // The final position is computed from the release x, not from the last move, and goes to
        // StopResizeRightPanel rather than ResizeRightPanel.
        if (IsDragging) { BasePage.StopResizeRightPanel(GetNewGripPosition(xPosition)); }
        IsDragging = false;
    }
}

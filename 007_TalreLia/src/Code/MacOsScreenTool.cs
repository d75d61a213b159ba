/*
 * Mac screen metrics for ScreenTool. InitScreenTool and UpdateScreenTool store the current page
 * size in static fields, which GetDefaultResolutionPx converts to pixels. The window is always
 * reported as landscape, not tiny and maximized.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Size = TalreLia.utils.Size;

namespace TalreLia.Code;

public class MacOsScreenTool : ScreenTool
{
    private static readonly int MacDefaultWindowHeight = 800;
    /// <summary>
    /// 800 × 1.5 gives 1200.
    /// </summary>
    private static readonly int MacDefaultWindowWidth = (int)Math.Round(MacDefaultWindowHeight * 1.5);

    private static int _macActualWindowHeight;
    private static int _macActualWindowWidth;

    public override Size GetDefaultResolutionPx()
    {
        return new Size(DpToPx(_macActualWindowWidth), DpToPx(_macActualWindowHeight));
    }
    public override void InitScreenTool(Window window, BasePage page) { UpdateScreenTool(window, page); }
    public override void UpdateScreenTool(Window window, BasePage page)
    {
        // A page size of -1 means the page has no measured size yet, so the window size is used
        // instead.
        _macActualWindowWidth = (int)(page.Width == -1 ? window.Width : Math.Round(page.Width));
        _macActualWindowHeight = (int)(page.Height == -1 ? window.Height : Math.Round(page.Height));
    }

    public override bool IsTinyScreen()
    {
        return false;
    }

    public override bool IsLandscape()
    {
        return true;
    }

    public override bool? IsWindowSizeValid()
    {
        var size = GetDefaultResolutionPx();
        // IsWindowMaximized always returns true, so the result is true and the ratio check is
        // never evaluated.
        return IsWindowMaximized() == true || size.Width / size.Height >= 1.5;
    }

    public override bool? IsWindowMaximized()
    {
        return true;
    }
}

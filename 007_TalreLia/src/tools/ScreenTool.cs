/*
 * Abstract base for platform-specific screen handling: subclasses answer questions about window
 * size, maximized state, tiny screens and orientation, and set up the window for a page. Static
 * helpers convert between pixels and density-independent units using the main display density.
 */
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using Size = TalreLia.utils.Size;


namespace TalreLia.tools;

public abstract class ScreenTool
{
    public const double MIN_WINDOW_WIDTH_HEIGHT_RATIO = 1.5;
    protected const double DEFAULT_WINDOW_WIDTH_HEIGHT_RATIO = 1.5;

    public abstract bool? IsWindowSizeValid();

    public abstract bool? IsWindowMaximized();

    public static double PxToDp(double px) => px / DeviceDisplay.MainDisplayInfo.Density;

    public static double DpToPx(double dp) => dp * DeviceDisplay.MainDisplayInfo.Density;

    public abstract Size GetDefaultResolutionPx();

    public virtual void UpdateScreenTool(Window window, BasePage page) { }

    public abstract void InitScreenTool(Window window, BasePage page);

    /// <summary>
    /// By default this asserts, so it may only be called on subclasses that override it.
    /// </summary>
    public virtual void InitDesktopWindowSizeAndPosition(Window window)
            => AssertTool.ShouldNotBeCalled();

    public abstract bool IsTinyScreen();

    public abstract bool IsLandscape();

    /// <summary>
    /// Compares the long side with the short side: 1080×1920 gives about 1.78, which is not below
    /// 1.77, so false, while 1080×1800 gives about 1.67, so true.
    /// </summary>
    public static bool MustBeFullScreenOnMobile(Size screenSize)
    {
        var screenSmallestSide = Math.Min(screenSize.Height, screenSize.Width);
        var screenLargestSide = Math.Max(screenSize.Height, screenSize.Width);
        return screenLargestSide / screenSmallestSide < 1.77;
    }

    public virtual void StoreCustomWindowSizeAndPosition(Window window) { }
}

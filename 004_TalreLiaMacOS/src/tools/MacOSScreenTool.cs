/*
 * Reports and sets the macOS window geometry. UpdateScreenTool caches the Xamarin.Forms main page
 * size in static fields. GetDefaultResolutionPx and both window checks read that cache, so it must
 * be refreshed after resizes, and MainPage must exist before InitScreenTool.
 * InitDesktopWindowSizeAndPosition picks a 3:2 window that fits the visible screen area and
 * centres it.
 */
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.pages;
using AppKit;
using System;
using static TalreLia.tools.AssertTool;

namespace TalreLia.MacOS.tools
{
	public class MacOSScreenTool : ScreenTool
	{
		/// <summary>
		/// Pixels and dp are treated as one-to-one here.
		/// </summary>
		public override double PxToDp(double px)
		{
			return px;
		}

		private static readonly int MacDefaultWindowHeight = 800;
		/// <summary>
		/// 800 × 1.5 gives a default width of 1200.
		/// </summary>
		private static readonly int MacDefaultWindowWidth = (int)Math.Round(MacDefaultWindowHeight * 1.5);

		private static int _macActualWindowHeight;
		private static int _macActualWindowWidth;

		public override Size GetDefaultResolutionPx()
		{
			return new Size(_macActualWindowWidth, _macActualWindowHeight);
		}

		public override void InitScreenTool()
		{
			UpdateScreenTool();
		}

		public override void UpdateScreenTool()
		{
			_macActualWindowWidth = (int)Math.Round(Xamarin.Forms.Application.Current.MainPage.Width);
			_macActualWindowHeight = (int)Math.Round(Xamarin.Forms.Application.Current.MainPage.Height);
		}

		public override bool IsTinyScreen()
		{
			return false;
		}

		public override bool IsLandscape()
		{
			return true;
		}

		public override bool IsWindowSizeValid
		{
			get
			{
				Size size = GetDefaultResolutionPx();
				// A 1200×800 window has a ratio of 1.5 and passes; a 1000×800 window (1.25) passes
				// only if it counts as maximized.
				return this.IsWindowMaximized || (size.Width / size.Height) >= 1.5;
			}
		}

		public override bool IsWindowMaximized
		{ 
			get
			{
				Size size = GetDefaultResolutionPx();
				// The margins of 5 wide and 30 tall let a nearly full window count as maximized.
				return size.Width >= NSScreen.MainScreen.VisibleFrame.Width - 5 && size.Height >= NSScreen.MainScreen.VisibleFrame.Height - 30;
			}
			// The setter only calls ShouldNotBeCalled and stores nothing.
			set => ShouldNotBeCalled();
		}

		public override void InitDesktopWindowSizeAndPosition()
		{
			double screenWidth = NSScreen.MainScreen.VisibleFrame.Width;
			double screenHeight = NSScreen.MainScreen.VisibleFrame.Height;
			bool landscape = screenWidth >= screenHeight;

			double newWidth, newHeight;
			if (landscape)
			{
				// A 1440×900 visible area fits the default, so the window becomes 1200×800.
				if (screenWidth >= MacDefaultWindowWidth && screenHeight >= MacDefaultWindowHeight)
				{
					newWidth = MacDefaultWindowWidth;
					newHeight = MacDefaultWindowHeight;
				}
				else
				{
					// A 1280×720 area gives height 720 and width 1080, because 720 × 1.5 fits
					// within 1280.
					if (screenHeight < MacDefaultWindowHeight)
					{
						newHeight = screenHeight;
						newWidth = screenHeight * 1.5 <= screenWidth ? screenHeight * 1.5 : (screenHeight * 1.5 <= screenWidth ? screenHeight * 1.5 : screenWidth);
					}
					else
					{
						// A 1100×850 area gives width 1100 and height about 733.3.
						newWidth = screenWidth;
						newHeight = screenWidth / 1.5 <= screenHeight ? screenWidth / 1.5 : (screenWidth / 1.5 <= screenHeight ? screenWidth / 1.5 : screenHeight);
					}
				}
			}
			else
			{
				// In portrait the default dimensions are swapped, giving 800×1200, with no fit
				// check against the screen.
				newWidth = MacDefaultWindowHeight;
				newHeight = MacDefaultWindowWidth;
			}

			// Halving the leftover space centres the window within the visible frame.
			double x = (screenWidth - newWidth) / 2;
			double y = (screenHeight - newHeight) / 2;

			((MacOSDependant)BasePage.PlatformDependant).Window.SetFrame(new CoreGraphics.CGRect(x, y, newWidth, newHeight), true, true);
		}
	}
}

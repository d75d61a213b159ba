/*
 * Tracks and controls the WPF main window for the shared screen logic. It caches the Xamarin main
 * page size as the working resolution, sets minimum window sizes, picks an initial size and
 * centered position, and saves the window geometry to preferences. InitScreenTool runs the first
 * measurement and, when the main window exists, subscribes to LocationChanged so that each move
 * saves the geometry. InitDesktopWindowSizeAndPosition restores that saved size and position when
 * both are present; otherwise it computes a 3:2 window that fits the work area. Sizes and
 * positions are stored as integer pairs, with -1 meaning unset.
 */
using System;
using Xamarin.Forms;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Size = TalreLia.utils.Size;
using Point = Xamarin.Forms.Point;

namespace TalreLia.WPF.tools
{
    public class WpfScreenTool : ScreenTool
    {
        /// <summary>
        /// Cached by UpdateScreenTool and returned by GetDefaultResolutionPx; zero until that
        /// method first runs.
        /// </summary>
        private static int _wpfActualWindowHeight;
        private static int _wpfActualWindowWidth;

        private static readonly int WpfDefaultWindowHeight = 1200;
        /// <summary>
        /// 3:2 landscape default: 1800 wide by 1200 high.
        /// </summary>
        private static readonly int WpfDefaultWindowWidth = (int) Math.Round(WpfDefaultWindowHeight * 1.5);

        /// <summary>
        /// Minimum width and height while not maximized; 300 is used while maximized.
        /// </summary>
        private const int MIN_MINIMIZED_WINDOW_HEIGHT_WIDTH = 700;

        private static Size CustomWindowSize
        {
            get
            {
                // Null unless both stored integers differ from -1.
                return GetSizeFromPrefs("custom_window_width", "custom_window_height");
            }
            set
            {
                SetSizeInPrefs("custom_window_width", "custom_window_height", value);
            }
        }

        private static Point? CustomWindowPosition
        {
            get
            {
                return GetPointFromPrefs("custom_window_left", "custom_window_top");
            }
            set
            {
                SetPointInPrefs("custom_window_left", "custom_window_top", value);
            }
        }

        private static Point? GetPointFromPrefs(String xKey, String yKey)
        {
            int storedX = BasePage.PreferencesHelper.GetIntFromPrefs(xKey, -1);
            int storedY = BasePage.PreferencesHelper.GetIntFromPrefs(yKey, -1);

            // Both coordinates must be stored; a saved value of exactly -1 on either axis reads as
            // unset.
            if (storedX != -1 && storedY != -1)
            {
                return new Point(storedX, storedY);
            }

            return null;
        }

        private static void SetPointInPrefs(String xKey, String yKey, Point? point)
        {
            // The cast truncates fractional coordinates; a null point writes -1 to both keys,
            // which clears the stored value for the getter.
            BasePage.PreferencesHelper.StoreIntInPrefs(xKey, point != null ? (int) point.Value.X : -1);
            BasePage.PreferencesHelper.StoreIntInPrefs(yKey, point != null ? (int) point.Value.Y : -1);
        }

        private static Size GetSizeFromPrefs(String xKey, String yKey)
        {
            int storedX = BasePage.PreferencesHelper.GetIntFromPrefs(xKey, -1);
            int storedY = BasePage.PreferencesHelper.GetIntFromPrefs(yKey, -1);

            if (storedX != -1 && storedY != -1)
            {
                return new Size(storedX, storedY);
            }

            return null;
        }

        private static void SetSizeInPrefs(String xKey, String yKey, Size size)
        {
            // The cast truncates fractional WPF sizes; a null size clears both keys with -1.
            BasePage.PreferencesHelper.StoreIntInPrefs(xKey, size != null ? (int) size.Width : -1);
            BasePage.PreferencesHelper.StoreIntInPrefs(yKey, size != null ? (int) size.Height : -1);
        }

        private static bool IsCustomSizeAndPositionSet
        {
            get
            {
                return CustomWindowSize != null && CustomWindowPosition != null;
            }
        }

        public override bool IsWindowSizeValid
        {
            get
            {
                Size defaultResolutionPx = this.GetDefaultResolutionPx();
                // Valid when maximized, or when the measured width divided by the height is at
                // least 1.5, the ratio of the default size.
                return this.IsWindowMaximized || defaultResolutionPx.Width / defaultResolutionPx.Height >= 1.5;
            }
        }

        public override bool IsWindowMaximized
        {
            get
            {
                return System.Windows.Application.Current.MainWindow != null && System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Maximized;
            }
            set
            {
                if (System.Windows.Application.Current.MainWindow != null)
                {
                    System.Windows.Application.Current.MainWindow.WindowState = value ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;
                }
            }
        }

        private static bool IsWindowMinimized
        {
            get
            {
                return System.Windows.Application.Current.MainWindow != null && System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized;
            }
        }

        public override double PxToDp(double px)
        {
            // WPF already works in device-independent units, so pixels and dp are treated as the
            // same unit here.
            return px;
        }

        public override Size GetDefaultResolutionPx()
        {
            return new Size(_wpfActualWindowWidth, _wpfActualWindowHeight);
        }

        public override void InitScreenTool()
        {
            // Caches the page size before the move handler is attached.
            this.UpdateScreenTool();

            if (System.Windows.Application.Current.MainWindow != null)
            {
                // Each window move saves geometry; each call to this method adds another handler.
                System.Windows.Application.Current.MainWindow.LocationChanged += (o, e) =>
                {
                    this.StoreCustomWindowSizeAndPosition();
                };
            }
        }

        public override void UpdateScreenTool()
        {
            // When maximized, the recorded height is 2 larger than the page height.
            int missingForMaximizeHeight = this.IsWindowMaximized ? 2 : 0;
            _wpfActualWindowWidth = (int) Math.Round(Application.Current.MainPage.Width);
            _wpfActualWindowHeight = (int) Math.Round(Application.Current.MainPage.Height) + missingForMaximizeHeight;

            if (System.Windows.Application.Current.MainWindow != null)
            {
                // In normal state WPF keeps the window at least 700 by 700; the limit drops to 300
                // while maximized.
                System.Windows.Application.Current.MainWindow.MinWidth = this.IsWindowMaximized ? 300 : MIN_MINIMIZED_WINDOW_HEIGHT_WIDTH;
                System.Windows.Application.Current.MainWindow.MinHeight = this.IsWindowMaximized ? 300 : MIN_MINIMIZED_WINDOW_HEIGHT_WIDTH;
            }
        }

        public override bool IsTinyScreen()
        {
            return false;
        }

        public override bool IsLandscape()
        {
            return Application.Current.MainPage.Width > Application.Current.MainPage.Height;
        }

        public override void InitDesktopWindowSizeAndPosition()
        {
            // Taken when no geometry is saved, for example on a first launch or after the last
            // save cleared it while maximized. The default is then computed from the work area,
            // which excludes the taskbar.
            if (!IsCustomSizeAndPositionSet)
            {
                double screenWidth = System.Windows.SystemParameters.WorkArea.Width;
                double screenHeight = System.Windows.SystemParameters.WorkArea.Height;

                double width;
                double height;

                // Landscape work area: use 1800 by 1200 if it fits. If the area is too short, take
                // the full height and a 3:2 width capped at the screen width, e.g. 1920 by 1040
                // gives 1560 by 1040. Otherwise the area is tall enough but narrower than 1800, so
                // take the full width and a 3:2 height, e.g. 1600 by 1300 gives 1600 by about
                // 1067.
                if (screenWidth >= screenHeight)
                {
                    if (screenWidth >= WpfDefaultWindowWidth && screenHeight >= WpfDefaultWindowHeight)
                    {
                        width = WpfDefaultWindowWidth;
                        height = WpfDefaultWindowHeight;
                    }
                    else if (screenHeight < WpfDefaultWindowHeight)
                    {
                        height = screenHeight;
                        width = screenHeight * 1.5 <= screenWidth ? screenHeight * 1.5 : screenWidth;
                    }
                    else
                    {
                        width = screenWidth;
                        height = width / 1.5 <= screenHeight ? width / 1.5 : screenHeight;
                    }
                }
                else
                {
                    // Portrait work area: the default is swapped to 1200 wide by 1800 high,
                    // without checking that it fits.
                    width = WpfDefaultWindowHeight;
                    height = WpfDefaultWindowWidth;
                }

                if (System.Windows.Application.Current.MainWindow != null)
                {
                    // Centers in the work area, e.g. a 1560-wide window on a 1920-wide area gets a
                    // left of 180; a window taller than the work area gets a negative top.
                    double posX = (screenWidth - width) / 2;
                    double posY = System.Windows.Application.Current.MainWindow.Top = (screenHeight - height) / 2;

                    SetWindowSizeAndPosition(new Size(width, height), new Point(posX, posY));
                }
            }
            else if (System.Windows.Application.Current.MainWindow != null)
            {
                // Leaves maximized state first, so the restored left, top, width and height apply
                // to the normal-state window.
                this.IsWindowMaximized = false;
                // CustomWindowPosition is non-null here, because IsCustomSizeAndPositionSet
                // checked both stored pairs.
                SetWindowSizeAndPosition(CustomWindowSize, CustomWindowPosition.Value);
            }
        }

        private static void SetWindowSizeAndPosition(Size size, Point position)
        {
            System.Windows.Window window = System.Windows.Application.Current.MainWindow;
            window.Left = position.X;
            window.Top = position.Y;
            window.Width = size.Width;
            window.Height = size.Height;
        }

        public override void StoreCustomWindowSizeAndPosition()
        {
            // The base behavior runs before the WPF-specific saving.
            base.StoreCustomWindowSizeAndPosition();

            try
            {
                System.Windows.Window window = System.Windows.Application.Current.MainWindow;

                // Skips minimized windows and windows whose left and top are both below -20; a
                // window off the left edge or the top edge, but not both, is still saved.
                if (!IsWindowMinimized && (window.Left >= -20 || window.Top >= -20))
                {
                    if (this.IsWindowMaximized)
                    {
                        // Clearing both pairs makes the next InitDesktopWindowSizeAndPosition
                        // compute a default size and position.
                        CustomWindowSize = null;
                        CustomWindowPosition = null;
                    }
                    else
                    {
                        double storedWidth = window.Width;
                        double storedHeight = window.Height;
                        double storedLeft = window.Left;
                        double storedTop = window.Top;
                        CustomWindowSize = new Size(storedWidth, storedHeight);
                        CustomWindowPosition = new Point(storedLeft, storedTop);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null MainWindow, is only logged.
                Logger.Log(ex.ToString());
            }
        }
    }
}

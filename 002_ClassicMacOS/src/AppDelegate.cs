/*
 * Builds the macOS shell around the Xamarin.Forms app. The constructor creates the main window,
 * and DidFinishLaunching initializes Forms, loads App and installs a small app menu whose About
 * and Quit items act on the page that is current when they are clicked. Closing the last window
 * ends the application.
 */
using AppKit;
using Classic.pages;
using Classic.utils;
using CoreGraphics;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Foundation;
using ObjCRuntime;
using Xamarin.Forms.Platform.MacOS;

#nullable enable

namespace Classic.MacOS
{
    [Register("AppDelegate")]
    public class AppDelegate : FormsApplicationDelegate
    {
        readonly CustomClassicNSWindow window;

        public AppDelegate()
        {
            // The window can be closed, resized and minimized and has a title bar. It starts at
            // the main screen's visible frame, which leaves out the menu bar and Dock, and cannot
            // shrink below 700 by 700.
            var style = NSWindowStyle.Closable | NSWindowStyle.Resizable |
              NSWindowStyle.Titled | NSWindowStyle.Miniaturizable;

            // Initialize a new instance of NSWindow with the dimensions and position of the Window that we want
            var rect = NSScreen.MainScreen.VisibleFrame;

            // Instantiate the window
            window = new CustomClassicNSWindow(rect, style, NSBackingStore.Buffered, false)
            {
                Title = ClassicOptions.AppName,
                TitleVisibility = NSWindowTitleVisibility.Visible,
                MinSize = new CGSize(700,700)
            };
        }

        static void HandleTopBarMenu()
        {
            // macOS shows the first item of the main menu as the application menu, so About and
            // Quit appear there.
            NSMenu submenu = new NSMenu();
            NSMenuItem submenuItem = new NSMenuItem { Submenu = submenu };

            NSMenu mainMenu = new NSMenu();
            mainMenu.AddItem(submenuItem);

            NSMenuItem aboutItem = new NSMenuItem("À propos", "", delegate 
            {
                BasePage.ShowAboutDialog(false);
            });

            NSMenuItem quitItem = new NSMenuItem("Quitter ClassiJeu", "", delegate
            {
                // Quit goes through OnAppClosing rather than ending the app directly, the same
                // path the window's close button takes.
                BasePage.OnAppClosing();
            });

            submenu.AddItem(aboutItem);
            submenu.AddItem(NSMenuItem.SeparatorItem);
            submenu.AddItem(quitItem);

            NSApplication.SharedApplication.MainMenu = mainMenu;
        }

        /// <summary>
        /// Evaluated at each use, so menu actions reach whichever page is current at click time.
        /// </summary>
        private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;

        public override NSWindow MainWindow => window;

        public override void DidFinishLaunching(NSNotification notification)
        {
            // Forms must be initialized before App and its pages are built. The menu is installed
            // last, replacing whatever main menu is set at that point.
            Xamarin.Forms.Forms.Init();

            LoadApplication(new App());

            base.DidFinishLaunching(notification);

            HandleTopBarMenu();
        }

        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return true;
        }

        public override void WillTerminate(NSNotification notification)
        {
        }
    }
}

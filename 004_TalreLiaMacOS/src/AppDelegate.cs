/*
 * Hosts the Xamarin.Forms app in one CustomNSWindow. The constructor builds the window over the
 * main screen's visible area. DidFinishLaunching initialises Forms, loads App, runs the base
 * launch handling and then installs the menu bar. Closing the last window ends the process.
 */
using AppKit;
using TalreLia.pages;
using CommonCrypto;
using CoreGraphics;
using TalreLia.utils;
using Foundation;
using Xamarin.Forms.Platform.MacOS;
using Xamarin.Forms;

namespace TalreLia.MacOS
{
	public class AppDelegate : FormsApplicationDelegate
	{
		private readonly CustomNSWindow window;
		
		/// <summary>
		/// Resolved on every access, so the menu actions reach whichever page is current when they
		/// are clicked.
		/// </summary>
		private static BasePage BasePage => BasePage.PlatformDependant.CurrentPage;
		
		public AppDelegate()
		{
			window = new CustomNSWindow(NSScreen.MainScreen.VisibleFrame,
				NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable,
				NSBackingStore.Buffered, false)
			{
				Title = "TalreLia",
				TitleVisibility = NSWindowTitleVisibility.Visible,
				MinSize = new CGSize(700, 700)
			};
		}
		
		private static void HandleTopBarMenu()
		{
			var menu = new NSMenu();
			var menuItem = new NSMenuItem { Submenu = menu };
			
			var topMenu = new NSMenu();
			topMenu.AddItem(menuItem);
			
			var about = new NSMenuItem("À propos", "", (sender, e) => BasePage.ShowAboutDialog(false));
			var quit = new NSMenuItem("Quit TalreLia", "", (sender, e) => BasePage.OnAppClosing());
			menu.AddItem(about);
			menu.AddItem(NSMenuItem.SeparatorItem);
			menu.AddItem(quit);
			
			// Replaces the whole main menu, so the app menu holds only these items, none with a
			// key equivalent.
			NSApplication.SharedApplication.MainMenu = topMenu;
		}
		
		public override NSWindow MainWindow => window;

		public override void DidFinishLaunching(NSNotification notification)
		{
			Forms.Init();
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

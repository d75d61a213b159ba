// Stands in for MAUI's Apple application delegate (Microsoft.Maui.MauiUIApplicationDelegate, only
// in MAUI's iOS/Mac Catalyst builds): FinishedLaunching builds the app and opens its window as the
// platform does, without native views (see MacHost.cs).
using Foundation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using UIKit;

namespace Microsoft.Maui
{
	public abstract class MauiUIApplicationDelegate : NSObject
	{
		protected abstract MauiApp CreateMauiApp();

		/// <summary>
		/// Builds the MauiApp, takes its Application, creates its window and shows the window's
		/// page. False when there is no application to start.
		/// </summary>
		public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
		{
			var mauiApp = CreateMauiApp();
			var mauiApplication = mauiApp.Services.GetService<IApplication>();
			if (mauiApplication == null)
				return false;

			MacHost.OpenWindow(mauiApplication, new MauiContext(mauiApp.Services));
			return true;
		}

		public virtual void PressesBegan(NSSet<UIPress> presses, UIPressesEvent evt)
		{
		}
	}
}

/*
 * Application root: the constructor loads the XAML, creates the connector exposed through IApp,
 * and opens a navigation stack rooted at the menu page. Sleep and resume are passed to whatever
 * page is current, and any exception is logged instead of being allowed to escape the lifecycle
 * callback.
 */
using Classic.connection;
using Classic.pages;
using Classic.utils;
using TalreLia;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.utils;
using TalreLia.tools;
using Microsoft.Maui.Controls;

namespace Classic
{
	public partial class App : Application, IApp
	{
		public Connector Connector { get; }

		public App()
		{
			InitializeComponent();

			Connector = new ClassicConnector();
				MainPage = new NavigationPage(new ClassicMenuPage());
		}

		/// <summary>
		/// Looked up again on every access, so it can be null when no page is registered; hence the
		/// null-conditional calls below.
		/// </summary>
		private static BasePage BasePage => PlatformDependant.CurrentPage;

		protected override void OnStart()
		{
			
		}

		protected override void OnSleep()
		{
			try
			{
				BasePage?.OnPageSpentToBackground();
			}
			catch (System.Exception e)
			{
				Logger.TryForceLog($"CLASSIC ERROR | OnSleep | {e}");
			}
		}

		protected override void OnResume()
		{
			try
			{
				BasePage?.OnPageSpentToForeground();
			}
			catch (System.Exception e)
			{
				Logger.TryForceLog($"CLASSIC ERROR | OnResume | {e}");
			}
		}
	}
}

/*
 * Starts the app by creating the battle connector and the shell with a fixed light theme. On
 * mobile it also tells the current page when the window is activated or deactivated, as foreground
 * and background events. Errors thrown by those page handlers are logged and swallowed.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia;

public partial class App : Application, IApp
{
	public Connector Connector { get; }

	public App()
	{
		InitializeComponent();

		Connector = new BattleConnector();

		// Forces the light theme whatever the system setting is.
		UserAppTheme = AppTheme.Light;
		MainPage = new AppShell();
	}

	protected override Window CreateWindow(IActivationState activationState)
	{
		var window = base.CreateWindow(activationState);
		// Handlers are attached only on mobile, so pages on other platforms never get these
		// foreground or background calls.
		if (PlatformTool.IsMobile)
		{
			window.Activated += (s, e) =>
			{
				try
				{
					// With no current page yet, there is nothing to notify.
					if (PlatformDependant.CurrentPage != null)
					{
						PlatformDependant.CurrentPage.OnPageSpentToForeground();
					}
				}
				catch (Exception ex)
				{
					Logger.Log("CreateWindow Activated ERROR:" + ex?.ToString());
				}
			};

			window.Deactivated += (s, e) =>
			{
				try
				{
					if (PlatformDependant.CurrentPage != null)
					{
						PlatformDependant.CurrentPage.OnPageSpentToBackground();
					}
				}
				catch (Exception ex)
				{
					Logger.Log("CreateWindow Deactivated ERROR:" + ex?.ToString());
				}
			};
		}
		return window;
	}
}

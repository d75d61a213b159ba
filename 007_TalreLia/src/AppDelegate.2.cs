using Foundation;
using CALVINEX.Gestures;
using UIKit;

namespace TalreLia;

[Register("AppDelegate")]
public class AppDelegate : MauiUIApplicationDelegate
{
    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp().UseMauiGestures();
    
    public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) {
        Sentry.SentrySdk.Init(configureOptions);

        bool isFinishedLaunching = base.FinishedLaunching(application, launchOptions);

        if (!isFinishedLaunching) {
            return false;
        }

        return true;
    }

    private static void configureOptions(Sentry.SentryOptions options) {
        #if DEBUG
            options.Dsn = "https://00000000000000000000000000000000@o0.ingest.us.sentry.io/0";
        #elif RELEASE
            options.AutoSessionTracking = true;
            options.IsGlobalModeEnabled = false;
            options.EnableWatchdogTerminationTracking = false;
            options.Dsn = "https://00000000000000000000000000000000@o0.ingest.us.sentry.io/0";
        #endif
    }
}

using Classic.MacOS;
using Classic.MacOS.tools;
using Foundation;
using Microsoft.Maui.Hosting;
using TalreLia;
using TalreLia.Code;

namespace Classic.Code;

/// <summary>
/// TalreLia's Mac delegate (launch, key presses) with Classic's App and Classic's platform layer:
/// registers the Classic implementations of the platform services, so DependencyService lookups
/// in shared code get these classes.
/// </summary>
[Register("ClassicAppDelegate")]
public class ClassicAppDelegate : AppDelegate
{
    protected override MauiApp CreateMauiApp()
    {
        var mauiApp = MauiProgram.CreateMauiApp<App>();

        DependencyService.Register<MacOSClassicDependant>();
        DependencyService.Register<MacClassiJeuFileTool>();
        DependencyService.Register<MacOsScreenTool>();
        DependencyService.Register<MacOsSecurityTool>();
        DependencyService.Register<MacOsTextTool>();

        return mauiApp;
    }
}

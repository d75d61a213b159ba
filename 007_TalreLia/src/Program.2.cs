using UIKit;

namespace TalreLia;

/// <summary>
/// Starts the iOS application loop with AppDelegate as the application delegate; this call does not
/// return while the app runs.
/// </summary>
public class Program
{
    // This is the main entry point of the application.
    private static void Main(string[] args)
    {
        // if you want to use a different Application Delegate class from "AppDelegate"
        // you can specify it here.
        UIApplication.Main(args, null, typeof(AppDelegate));
    }
}

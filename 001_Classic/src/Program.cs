using UIKit;
using Classic.Code;

namespace Classic
{
    /// <summary>
    /// Classic's start, as TalreLia's Program: Main blocks while the app's event loop runs.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            UIApplication.Main(args, null, typeof(ClassicAppDelegate));
        }
    }
}

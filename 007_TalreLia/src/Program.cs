using System;
using Foundation;
using UIKit;
using Microsoft.Maui.ApplicationModel;

namespace TalreLia
{
    /// <summary>
    /// Passing null keeps the stock UIApplication class; Main blocks while the app's event loop
    /// runs.
    /// </summary>
    public class Program
    {
        // This is the main entry point of the application.
        static void Main(string[] args)
        {
            // if you want to use a different Application Delegate class from "AppDelegate"
            // you can specify it here.
            UIApplication.Main(args, null, typeof(AppDelegate));
        }
    }
}

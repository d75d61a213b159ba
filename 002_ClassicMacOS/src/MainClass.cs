/*
 * Starts the Cocoa application with AppDelegate as its delegate. An exception that escapes the run
 * loop is logged, and Main then returns.
 */
using AppKit;
using TalreLia.utils;
using Foundation;

#nullable enable

namespace Classic.MacOS
{
     static class MainClass
    {
        static void Main (string[] args)
        {
            // Init must run before SharedApplication is used.
            NSApplication.Init ();
            NSApplication.SharedApplication.Delegate = new AppDelegate ();
            try
            {
                NSApplication.Main (args);
            }
            catch(System.Exception e)
            {
                Logger.Log(e.ToString());
            }
        }
    }
}

/*
 * Entry point that initialises AppKit, installs AppDelegate and runs the event loop, logging any
 * exception that escapes it.
 */
using System;
using AppKit;
using TalreLia.utils;
using Newtonsoft.Json;

namespace TalreLia.MacOS
{
	static class MainClass
	{
		static void Main(string[] args)
		{
			NSApplication.Init();
			NSApplication.SharedApplication.Delegate = new AppDelegate();
			try {
				NSApplication.Main(args);
			}
			catch (Exception exception) {
				Logger.Log(exception.ToString());
			}
		}
	}
}

// The host's part of the Mac system below MAUI that the Mac layer reaches directly: the IOKit and
// CoreFoundation frameworks it reads the machine's serial number through (loaded from
// MacSystem.c, built beside Stubs.dll, in their place) and the "open" command it hands a folder
// to. There is no Finder here: "open" prints each path it is given as one line, as the launcher
// does.
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace UIKit
{
	internal static class MacSystem
	{
		private const string FRAMEWORKS_FOLDER = "/System/Library/Frameworks/";

		internal static void Install()
		{
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (_, libraryName) => libraryName.StartsWith(FRAMEWORKS_FOLDER)
				? NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(MacSystem).Assembly.Location)!, "libMacSystem.so"))
				: IntPtr.Zero;

			var commandsFolder = Directory.CreateTempSubdirectory("mac-commands-").FullName;
			var open = Path.Combine(commandsFolder, "open");
			File.WriteAllText(open, "#!/bin/sh\nfor path in \"$@\"; do echo \"open: $path\"; done\n");
			File.SetUnixFileMode(open, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
			Environment.SetEnvironmentVariable("PATH", commandsFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		}
	}
}

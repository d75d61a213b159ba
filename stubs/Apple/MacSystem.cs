// The host's part of the Mac system below MAUI that the Mac layer reaches directly: the "open"
// command it hands a folder to. There is no Finder here: "open" prints each path it is given as
// one line, as the launcher does. (IOKit stays absent, as on any machine without it: the Mac
// layer's own error path handles it.)

namespace UIKit
{
	internal static class MacSystem
	{
		internal static void Install()
		{
			var commandsFolder = Directory.CreateTempSubdirectory("mac-commands-").FullName;
			var open = Path.Combine(commandsFolder, "open");
			File.WriteAllText(open, "#!/bin/sh\nfor path in \"$@\"; do echo \"open: $path\"; done\n");
			File.SetUnixFileMode(open, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
			Environment.SetEnvironmentVariable("PATH", commandsFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		}
	}
}

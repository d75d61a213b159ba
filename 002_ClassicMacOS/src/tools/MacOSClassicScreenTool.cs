using Classic.utils;
using TalreLia.MacOS.tools;
using TalreLia.utils;

#nullable enable

namespace Classic.MacOS.tools
{
    /// <summary>
    /// A Classic subclass that adds nothing to MacOSScreenTool.
    /// </summary>
    public class MacOSClassicScreenTool : MacOSScreenTool
    {
    }
}

using Classic.pages;
using TalreLia.MacOS.tools;

#nullable enable

namespace Classic.MacOS.tools
{
    /// <summary>
    /// A Classic subclass that adds nothing to MacOSSecurityTool.
    /// </summary>
    public class MacOSClassicSecurityTool : MacOSSecurityTool
    {
    }
}

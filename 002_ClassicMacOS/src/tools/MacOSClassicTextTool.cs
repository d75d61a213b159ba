using TalreLia.MacOS.tools;
using TalreLia.tools;

#nullable enable

namespace Classic.MacOS.tools
{
    /// <summary>
    /// A Classic subclass that adds nothing to MacOSTextTool.
    /// </summary>
    public class MacOSClassicTextTool : MacOSTextTool
    {
    }
}

/*
 * Mac file tool whose protected App value, read by its base, is Classic.
 */
using TalreLia.Code;
using TalreLia.tools;

#nullable enable

namespace Classic.MacOS.tools
{
    public class MacClassiJeuFileTool : MacOsFileTool
    {
        protected override FileTool.AppEnum App => FileTool.AppEnum.Classic;
    }
}

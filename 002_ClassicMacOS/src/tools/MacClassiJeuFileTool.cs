/*
 * Specializes the Mac file tool for the Classic app by reporting AppEnum.Classic.
 */
using TalreLia.MacOS.tools;
using TalreLia.tools;

#nullable enable

namespace Classic.MacOS.tools
{
    public class MacClassiJeuFileTool : MacFileTool
    {
        protected override FileTool.AppEnum App => FileTool.AppEnum.Classic;
    }
}

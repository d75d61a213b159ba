/*
 * Makes the shared WPF file tool work with the Classic app by supplying its app value.
 */
using Classic.pages;
using TalreLia.WPF.tools;
using TalreLia.utils;
using TalreLia.tools;

namespace Classic.WPF.tools
{
    public class WpfClassicFileTool : WpfFileTool
    {
        protected override FileTool.AppEnum App => FileTool.AppEnum.Classic;
    }
}

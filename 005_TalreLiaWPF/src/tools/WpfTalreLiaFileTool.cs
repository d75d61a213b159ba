/*
 * WPF file tool that reports FileTool.AppEnum.Scrabble as its app.
 */
using TalreLia.tools;

namespace TalreLia.WPF.tools {
    public class WpfTalreLiaFileTool : WpfFileTool {
        protected override FileTool.AppEnum App => FileTool.AppEnum.Scrabble;
    }
}

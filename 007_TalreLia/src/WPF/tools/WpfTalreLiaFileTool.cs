using TalreLia.tools;

namespace TalreLia.WPF.tools;

public class WpfTalreLiaFileTool : WpfFileTool
{
    /// <summary>
    /// Selects the TalreLia variant for shared FileTool logic.
    /// </summary>
    protected override FileTool.AppEnum App => FileTool.AppEnum.TALRELIA;
}

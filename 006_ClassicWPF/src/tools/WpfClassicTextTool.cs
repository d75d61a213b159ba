/*
 * Classic subclass of the shared WPF text tool; adds no members.
 */
using TalreLia.WPF.tools;

namespace Classic.WPF.tools
{
    public class WpfClassicTextTool : WpfTextTool
    {
    }
}

/*
 * Classic subclass of the shared WPF security tool; adds no members.
 */
using TalreLia.WPF.tools;

namespace Classic.WPF.tools
{
    public class WpfClassicSecurityTool : WpfSecurityTool
    {
    }
}

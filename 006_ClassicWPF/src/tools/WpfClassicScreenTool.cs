/*
 * Classic subclass of the shared WPF screen tool; adds no members.
 */
using TalreLia.WPF.tools;

namespace Classic.WPF.tools
{
    public class WpfClassicScreenTool : WpfScreenTool
    {
    }
}

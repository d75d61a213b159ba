using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TalreLia.Properties;
using Microsoft.Maui.Controls.Shapes;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using static TalreLia.Debug;

namespace TalreLia.dialogs
{
    /// <summary>
    /// All behaviour comes from ProgressDialog; the XAML is compiled at build time, so markup
    /// errors fail the build.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectToServerProgressDialog : ProgressDialog
    {
    }
}

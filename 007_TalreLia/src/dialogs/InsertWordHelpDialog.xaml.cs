/*
 * Declares a dialog type that adds no members of its own, so all its behavior comes from
 * BaseOkDialog.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TalreLia.Properties;
using Microsoft.Maui.Controls.Shapes;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using Microsoft.Maui.ApplicationModel;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class InsertWordHelpDialog : BaseOkDialog
    {
    }
}

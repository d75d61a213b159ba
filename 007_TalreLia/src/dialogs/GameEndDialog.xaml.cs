using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

/// <summary>
/// The XAML for this dialog is compiled at build time rather than parsed at runtime.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GameEndDialog : SimpleAskDialog
{
}

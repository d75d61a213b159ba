/*
 * Code-behind for a compiled XAML settings menu that exposes its button stack to the base menu
 * layout.
 */
using TalreLia.uiutils;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SettingsMenuLayout : BaseMenuLayout
{
    public SettingsMenuLayout()
    {
        // Builds the XAML-defined elements this class uses.
        InitializeComponent();
    }

    public override CustomStackLayout MenuButtonsLayout { get
        {
            return MenuButtonsLayoutVar;
        } 
    }
}

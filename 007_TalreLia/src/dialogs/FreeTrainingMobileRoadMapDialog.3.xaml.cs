using TalreLia.pages;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

/// <summary>
/// Page qui affiche la roadmap, permettant de naviguer aisément sur les autres pages de l'application
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeTrainingMobileRoadMapDialog : MobileRoadMapDialog, IRoadMapDialog
{
    /// <summary>
    /// Only the XAML is loaded here; all roadmap behaviour comes from MobileRoadMapDialog.
    /// </summary>
    public FreeTrainingMobileRoadMapDialog () => InitializeComponent();
}

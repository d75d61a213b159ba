/*
 * Declares a dialog type that adds nothing and takes all its behaviour from BaseOkDialog.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public class InsertWordHelpDialog : BaseOkDialog
{
}

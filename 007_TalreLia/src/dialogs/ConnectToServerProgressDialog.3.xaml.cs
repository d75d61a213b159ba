/*
 * Progress dialog subclass whose content comes from compiled XAML, built in the constructor.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class
        ConnectToServerProgressDialog : ProgressDialog
{
	public ConnectToServerProgressDialog()
	{
		InitializeComponent();
	}
}

/*
 * Defines a progress dialog shown while connecting to a server, with a fixed French title and
 * message and a constant identifier; NewInstance builds it, runs Init, then AdjustSize.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConnectToServerProgressDialog : ProgressDialog
{
    /// <summary>
    /// Passed to the base constructor, so every instance carries this same identifier.
    /// </summary>
    public const string DIALOG_ID = "connect_to_server_progress_dialog";

    public ConnectToServerProgressDialog() : base("Connexion au serveur", "Veuillez patienter pendant la connexion au serveur...", DIALOG_ID, null, null)
    {
        InitializeComponent();
    }

    public static ConnectToServerProgressDialog NewInstance()
    {
        ConnectToServerProgressDialog fragment = new ConnectToServerProgressDialog();

        fragment.Init(null);
        fragment.AdjustSize();
        return fragment;
    }
}

/*
 * Progress dialog whose French title and message tell the user to wait while the round result is
 * sent to the server.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SendRoundResultProgressDialog : ProgressDialog
{
    public SendRoundResultProgressDialog() : base("Envoi du résultat du coup", "Veuillez patienter pendant que le résultat du coup est envoyé au serveur...", "send_round_result_progress_dialog")
    {
        InitializeComponent();
    }

    public new static SendRoundResultProgressDialog NewInstance()
    {
        // Init must run before AdjustSize; the new modifier hides the base factory.
        var dialog = new SendRoundResultProgressDialog();
        dialog.Init(null);
        dialog.AdjustSize();
        return dialog;
    }
}

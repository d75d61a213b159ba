/*
 * Progress dialog shown while the server generates the game, with a fixed title and message. It
 * passes null for both the button text and its callback.
 */
using TalreLia.pages;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WaitForServerGameGenerationDialog : ProgressDialog
{
    public const string DIALOG_ID = "wait_for_server_game_generation_dialog";

    public WaitForServerGameGenerationDialog() : base(
        "Génération de la partie",
        "Veuillez patienter pendant que le serveur génère la partie...",
        DIALOG_ID,
        null,
        null)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the dialog, then runs Init with a null argument and AdjustSize before handing it
    /// back.
    /// </summary>
    public static WaitForServerGameGenerationDialog NewInstance()
    {
        var dialog = new WaitForServerGameGenerationDialog();
        dialog.Init(null!);
        dialog.AdjustSize();
        return dialog;
    }
}

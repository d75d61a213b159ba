/*
 * Progress dialog for key deactivation, passing fixed French title and message text, an identifier
 * string and two nulls to the ProgressDialog base constructor.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeactivateKeyProgressDialog : ProgressDialog
{
    public DeactivateKeyProgressDialog()
            : base("Désactivation de la clé", "Veuillez patienter pendant que la clé est désactivée...", "key_deactivation_progress_dialog", null, null)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the dialog, then calls Init with null and AdjustSize before handing it back, so
    /// callers get it already set up in that order.
    /// </summary>
    public static DeactivateKeyProgressDialog NewInstance()
    {
        var dialog = new DeactivateKeyProgressDialog();
        dialog.Init(null);
        dialog.AdjustSize();
        return dialog;
    }
}

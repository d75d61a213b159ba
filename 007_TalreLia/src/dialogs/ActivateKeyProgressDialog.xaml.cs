/*
 * Progress dialog for key activation. It passes its title, message and id straight to
 * ProgressDialog, and NewInstance builds one, then calls Init and AdjustSize in that order before
 * returning it.
 */
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs
{
    public partial class ActivateKeyProgressDialog : ProgressDialog
    {
        public ActivateKeyProgressDialog() : base(
            "Activation de la clé",
            "Veuillez patienter pendant que la clé est activée...",
            "key_activation_progress_dialog"
        ) {
            InitializeComponent();
        }
        
        public static ActivateKeyProgressDialog NewInstance()
        {
            var dialog = new ActivateKeyProgressDialog();
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }
    }
}

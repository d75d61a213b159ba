/*
 * Progress dialog with a fixed French title and message, shown while the local bot is prepared and
 * not cancelable.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitForLocalBotProgressDialog : ProgressDialog {

        public WaitForLocalBotProgressDialog(string dialogId) : base("En attente", "Veuillez patienter pendant la préparation du robot...", dialogId, null, null) {
            InitializeComponent();
            SetCancelable(false);
        }

        /// <summary>
        /// Use this factory rather than the constructor, since it also runs Init and then
        /// AdjustSize before returning.
        /// </summary>
        public static WaitForLocalBotProgressDialog NewInstance(string dialogId) {
            WaitForLocalBotProgressDialog dialog = new WaitForLocalBotProgressDialog(dialogId);
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

    }

}

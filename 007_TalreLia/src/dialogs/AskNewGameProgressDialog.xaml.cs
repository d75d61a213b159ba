/*
 * Progress dialog shown while a new-game proposal waits for the opponent's answer. The constructor
 * hands its title, message and DIALOG_ID to ProgressDialog. NewInstance builds one, then calls
 * Init and AdjustSize in that order.
 */
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs
{
    public partial class AskNewGameProgressDialog : ProgressDialog
    {
        public const string DIALOG_ID = "ask_new_game_progress_dialog";
        
        public AskNewGameProgressDialog() : base(
            "Demande de nouvelle partie",
            "La proposition de nouvelle partie a été envoyée, en attente de la réponse de l'adversaire...",
            DIALOG_ID
        ) {
            InitializeComponent();
        }
        
        public static AskNewGameProgressDialog NewInstance()
        {
            var dialog = new AskNewGameProgressDialog();
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }
    }
}

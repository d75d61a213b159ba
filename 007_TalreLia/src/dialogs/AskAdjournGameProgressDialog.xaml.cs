/*
 * Progress dialog shown while an adjournment proposal waits for the opponent's answer. The
 * constructor hands its title, message and DIALOG_ID to ProgressDialog. NewInstance builds one,
 * then calls Init and AdjustSize in that order.
 */
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs
{
    public partial class AskAdjournGameProgressDialog : ProgressDialog
    {
        public const string DIALOG_ID = "ask_adjourn_game_progress_dialog";
        
        public AskAdjournGameProgressDialog() : base(
            "Demande d'ajournement",
            "La proposition d'ajournement a été envoyée, en attente de la réponse de l'adversaire...",
            DIALOG_ID
        ) {
            InitializeComponent();
        }
        
        public static AskAdjournGameProgressDialog NewInstance()
        {
            var dialog = new AskAdjournGameProgressDialog();
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }
    }
}

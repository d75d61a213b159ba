using Microsoft.Maui.Controls;

namespace TalreLia.dialogs
{
    public partial class AskCancelGameProgressDialog : ProgressDialog
    {
        /// <summary>
        /// Public id passed to the base, so other code can name this dialog without an instance.
        /// </summary>
        public const string DIALOG_ID = "ask_cancel_game_progress_dialog";
        
        /// <summary>
        /// The opponent of a delayed game may answer much later (the proposal stays shown in the
        /// delayed games list): the player can then close this and go on.
        /// </summary>
        public AskCancelGameProgressDialog(bool isDelayedGame = false) : base(
            "Demande d'annulation",
            "La proposition d'annulation a été envoyée, en attente de la réponse de l'adversaire...",
            DIALOG_ID,
            isDelayedGame ? "Fermer" : null,
            isDelayedGame ? () => { } : null
        ) {
            InitializeComponent();
        }
        
        /// <summary>
        /// Use this rather than the constructor alone: only this also runs Init and then
        /// AdjustSize.
        /// </summary>
        public static AskCancelGameProgressDialog NewInstance(bool isDelayedGame = false)
        {
            var dialog = new AskCancelGameProgressDialog(isDelayedGame);
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }
    }
}

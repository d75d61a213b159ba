/*
 * Builds the progress dialog shown while a game is being created. It passes a fixed French title,
 * a fixed message and DIALOG_ID to the ProgressDialog base, and the NewInstance factory then runs
 * Init and AdjustSize.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateGameProgressDialog : ProgressDialog
    {
        public const String DIALOG_ID = "create_game_progress_dialog";

        public CreateGameProgressDialog() : base("Création de la partie", "Veuillez patienter pendant la création de la partie...", DIALOG_ID)
        {
            InitializeComponent();
        }

        public static CreateGameProgressDialog NewInstance()
        {
            CreateGameProgressDialog dialog = new CreateGameProgressDialog();
            // Init runs before AdjustSize here; the bare constructor calls neither.
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }
    }
}

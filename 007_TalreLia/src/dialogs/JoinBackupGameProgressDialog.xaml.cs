using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class JoinBackupGameProgressDialog : ProgressDialog
{
    //#################################
    // ATTRIBUTS CONSTANTES STATIQUES
    //#################################

    public const string DIALOG_ID = "join_backup_game_progress_dialog";



    //################
    // CONSTRUCTEUR
    //################

    public JoinBackupGameProgressDialog()
            : base("Connexion au match", "Veuillez patienter pendant la connexion au match...", DIALOG_ID)
	{
		// Runs after the base constructor has received the title, the message and DIALOG_ID, so
		// the XAML part loads onto a dialog that already carries them.
		InitializeComponent();
    }



    //###################
    // METHODES STATIQUES
    //###################

    /// <summary>
    /// Crée et initialise un nouveau dialogue de progression de connexion à un match.
    /// </summary>
    /// <returns>
    /// Le nouveau dialogue.
    /// </returns>
    public static JoinBackupGameProgressDialog NewInstance()
    {
        JoinBackupGameProgressDialog dialog = new JoinBackupGameProgressDialog();
        // Init comes before AdjustSize, the same order as the duplicate time settings factory.
        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }
}

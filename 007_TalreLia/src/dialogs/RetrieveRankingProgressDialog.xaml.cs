/*
 * Progress dialog shown while a ranking loads, with a fixed French title and wait message.
 * NewInstance builds it, then calls Init and AdjustSize before returning it. DIALOG_ID is public
 * so other code can refer to this dialog by its id.
 */
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using static TalreLia.pages.BasePage;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetrieveRankingProgressDialog : ProgressDialog
    {
        public const string DIALOG_ID = "retrieve_ranking_progress_dialog";

        public RetrieveRankingProgressDialog() : base("Chargement du classement", "Veuillez patienter pendant le chargement du classement...", DIALOG_ID)
        {
            InitializeComponent();
        }

        public static RetrieveRankingProgressDialog NewInstance()
        {
            var dialog = new RetrieveRankingProgressDialog();
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }
    }
}

/*
 * Shows a progress dialog while game results are exported. It gives ProgressDialog a fixed French
 * title, a waiting message and a dialog key, and NewInstance builds it and runs Init and then
 * AdjustSize.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TalreLia.pages;
using Image = Microsoft.Maui.Controls.Image;
using Label = Microsoft.Maui.Controls.Label;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportGameResultsProgressDialog : ProgressDialog
    {
        public ExportGameResultsProgressDialog() : base("Export des résultats", "Veuillez patienter pendant que les résultats de la partie sont exportés...", "tournament_export_results_progress_dialog")
        {
            InitializeComponent();
        }

        /// <summary>
        /// This hides the base NewInstance, so callers get this subtype already initialized and
        /// sized.
        /// </summary>
        public static new ExportGameResultsProgressDialog NewInstance()
        {
            var view = new ExportGameResultsProgressDialog();
            view.Init();
            view.AdjustSize();
            return view;
        }
    }
}

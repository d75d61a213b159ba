/*
 * Builds a compiled-XAML progress dialog for retrieving a previous tournament session, with fixed
 * French title and message text; NewInstance constructs it, calls Init with null, then AdjustSize.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RetrievePreviousTournamentSessionProgressDialog : ProgressDialog
{
    public RetrievePreviousTournamentSessionProgressDialog() : base("Récupération de session", "Veuillez patienter pendant que la session précédente est récupérée...", "retrieve_previous_tournament_session_progress_dialog", null, null)
    {
        InitializeComponent();
    }

    public static RetrievePreviousTournamentSessionProgressDialog NewInstance()
    {
        var fragment = new RetrievePreviousTournamentSessionProgressDialog();
        // Init runs before AdjustSize, so sizing happens after initialization.
        fragment.Init(null);
        fragment.AdjustSize();

        return fragment;
    }
}

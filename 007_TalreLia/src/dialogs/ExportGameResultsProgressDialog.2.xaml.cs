namespace TalreLia.dialogs;

public partial class ExportGameResultsProgressDialog
{
    
}

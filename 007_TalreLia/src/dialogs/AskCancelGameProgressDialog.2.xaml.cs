namespace TalreLia.dialogs;

public partial class AskCancelGameProgressDialog
{
}

namespace TalreLia.dialogs;

public partial class AskAdjournGameProgressDialog
{
}

namespace TalreLia.dialogs;

public partial class AskNewGameProgressDialog
{
}

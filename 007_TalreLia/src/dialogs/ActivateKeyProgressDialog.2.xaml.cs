namespace TalreLia.dialogs;

public partial class ActivateKeyProgressDialog
{
}

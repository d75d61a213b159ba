using CommunityToolkit.Maui.Alerts;
using TalreLia.connection.browsing;
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class JoinBackupGameProgressDialog : ProgressDialog
{
}

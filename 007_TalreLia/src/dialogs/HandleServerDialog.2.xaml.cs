using System.Runtime.CompilerServices;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.drivengame;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.dialogs;

public partial class HandleServerDialog : BaseAskDialog
{
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        InitializeComponent();

        var connectionInfos = ConnectionUtils.GetConnectionInfos();
        PortLabelVar.Text = connectionInfos.HostAndPort;
        PortEntryVar.Text = connectionInfos.ConnectionRootString.Replace("http://", "").Replace("https://", "");
    }

    private void IpAddress_OnClicked(object? sender, EventArgs e) => InformationDialog.ShowDialog(this, GetString(nameof(PortEntryVar.Text)));

    /// <summary>
    /// The neutral button only clears the manager-connection flag on the game.
    /// </summary>
    private void ClickOnNeutralButton() => DrivenGame.ConnectedAsManager = false;

    private void FocusOnEntry(Entry entry) => entry.TryFocus();
}

/*
 * Progress dialog shown while an online game waits to start. Its button calls
 * BasePage.Client.TrySendNotReadyToStartGame. Its message is rebuilt from the client's current
 * room players each time it is requested, so UpdateMessage can refresh it as player states change.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
[SuppressMessage("ReSharper", "LocalizableElement")]
public partial class WaitForOnlinePlayersProgressDialog : ProgressDialog
{
    public const string DIALOG_ID = "wait_for_battle_players_progress_dialog";

    public WaitForOnlinePlayersProgressDialog(bool isEveryoneReady) : base(
        "Démarrage de la partie",
        GetMessage(isEveryoneReady),
        DIALOG_ID,
        "Je ne suis pas prêt",
        BasePage.Client.TrySendNotReadyToStartGame)
    {
        InitializeComponent();
    }

    public static WaitForOnlinePlayersProgressDialog NewInstance(BasePage basePage, bool isEveryoneReady)
    {
        var dialog = new WaitForOnlinePlayersProgressDialog(isEveryoneReady);
        dialog.Init(null);
        dialog.AdjustSize();
        return dialog;
    }

    /// <summary>
    /// With players A ready, B not ready and C spectating and not ready, the result is "Joueurs
    /// prêts :// A//\nEn attente :// B//". When everyone is ready, only the short wait text is
    /// returned.
    /// </summary>
    private static string GetMessage(bool isEveryoneReady)
    {
        string message;
        if (isEveryoneReady) message = "Veuillez patienter...";
        else
        {
            message = "Veuillez attendre que tous les joueurs soient prêts...\n\n";
            message += "Joueurs prêts ://";

            foreach (var readyPlayer in BasePage.Client.GameRoomPlayers.Values)
            {
                if (readyPlayer.State == PlayerState.READY_TO_PLAY)
                {
                    message += " " + BasePage.Client.GetOnlinePlayerFromId(readyPlayer.PlayerId).CompleteName;
                }
            }

            message += "//";

            message += "\nEn attente ://";

            foreach (var waitingPlayer in BasePage.Client.GameRoomPlayers.Values)
            {
                // Spectators are left out of the waiting group. A spectator in READY_TO_PLAY still
                // appears in the ready group above.
                if (waitingPlayer.State != PlayerState.READY_TO_PLAY && !waitingPlayer.IsSpectating)
                {
                    message += " " + BasePage.Client.GetOnlinePlayerFromId(waitingPlayer.PlayerId).CompleteName;
                }
            }

            message += "//";
        }

        return message;
    }

    public void UpdateMessage(bool isEveryoneReadyToStart)
    {
        UpdateMessage(GetMessage(isEveryoneReadyToStart));
    }
}

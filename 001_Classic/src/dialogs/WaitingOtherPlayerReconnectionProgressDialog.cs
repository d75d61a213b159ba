/*
 * Shows a progress dialog while another player is disconnected, saying how many seconds they have
 * to reconnect and what follows if they don't. GetTimeText builds the message from the current
 * client, with wording for bot games, spectators or players, and offers adjourning only in
 * unranked games. NewInstance runs Init and AdjustSize after construction, and UpdateTimeText
 * later refreshes the countdown.
 */
using Classic.connection;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using System;
using Microsoft.Maui.Controls.Xaml;
namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingOtherPlayerReconnectionProgressDialog : ProgressDialog
    {
        public const string DIALOG_ID = "wait_other_player_reconnection_progress_dialog";

        private static ClassicClient ClassicClient => (ClassicClient)BasePage.CurrentClient;
        private string PlayerName { get; }

        /// <summary>
        /// When canCancel is false, no button label or action is passed, so the dialog has no way
        /// back to the menu.
        /// </summary>
        private WaitingOtherPlayerReconnectionProgressDialog(string playerName, bool canCancel)
            : base("Déconnexion d'un joueur", GetTimeText(playerName, BasePage.Connector.TimeToReconnectSeconds), DIALOG_ID, canCancel ? "Retourner au menu" : null, canCancel ? new Action(BasePage.ClosePage) : null)
        {
            InitializeComponent();
            PlayerName = playerName;
        }

        public void UpdateTimeText(int seconds)
        {
            // Asserts a non-local connection, and the text changes only while the online client is
            // connected.
            AssertTool.AssertIsTrue(!BasePage.IsLocalClientConnected);
            if (BasePage.IsOnlineClientConnected)
            {
                UpdateMessage(GetTimeText(PlayerName, seconds));
            }
        }

        private static string GetTimeText(string playerName, int seconds)
        {
            bool isFriendlyGame = !ClassicClient.Settings.IsRanked;
            // For example, a friendly human game, not spectating, ends with "vous pourrez choisir
            // de terminer ou d'ajourner la partie."
            return $"{playerName} a //{seconds}// secondes pour se reconnecter.\nS'il ne se reconnecte pas dans le temps imparti, {(IsAgainstBot ? "le robot gagnera la partie par forfait." : (IsSpectating ? "le joueur restant pourra" : "vous pourrez") + $" choisir de terminer {(isFriendlyGame ? "ou d'ajourner " : "")}la partie.")}";
        }

        private static bool IsAgainstBot => BasePage.CurrentClient.IsAgainstBot;
        private static bool IsSpectating => BasePage.CurrentClient.IsSpectating;

        public static WaitingOtherPlayerReconnectionProgressDialog NewInstance(string playerName, bool canCancel = false)
        {
            // The constructor is private, so callers can only get an initialized, sized dialog
            // from here.
            var ret = new WaitingOtherPlayerReconnectionProgressDialog(playerName, canCancel);
            ret.Init();
            ret.AdjustSize();
            return ret;
        }
    }
}

/*
 * Logs a player in to the server for a battle or classic game on a background thread and reports
 * the result through the menu page's dialogs. DoInBackgroundAsync shows a connection progress
 * dialog, and Run performs the login and then the server connection. OnPostExecute either shows an
 * error dialog and clears the password field, or stores the login and closes the password dialog.
 * In connector debug mode both the login step and the credential storage are skipped. The static
 * DisplayConnexionErrorDialog is also called by other tasks to show errors with an optional extra
 * button.
 */
using System;
using System.Threading.Tasks;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using static TalreLia.pages.MenuPage;
using static TalreLia.dialogs.BaseAskDialog;

namespace TalreLia.security
{
    public class ServerLoginTask
    {
        public ServerLoginTask(PlayerPasswordDialog dialog, TournamentPlayer player, string password,
            IdentificationType identificationType)
        {
            IdentificationType = identificationType;
            PlayerPasswordDialog = dialog;
            Player = player;
            Password = password;

            ProgressDialog = ConnectToServerProgressDialog.NewInstance();
        }

        private IdentificationType IdentificationType { get; }
        private PlayerPasswordDialog PlayerPasswordDialog { get; }
        private TournamentPlayer Player { get; }
        private string Password { get; }
        private ProgressDialog ProgressDialog { get; }

        private static BasePage BasePage => PlatformDependant.CurrentPage;
        private static MenuPage MenuPage => (MenuPage)BasePage;

        private void OnPreExecute()
        {
            MenuPage.ShowDialog(ProgressDialog);
        }

        /// <summary>
        /// Adds at most one extra negative button: a forgotten-password button when the text
        /// contains "mot de passe" in any case, otherwise a calendar button if calendarAction is
        /// given. The OK button is always added.
        /// </summary>
        public static void DisplayConnexionErrorDialog(string baseText, string dialogId, Action calendarAction = null)
        {
            var dialog = SimpleAskDialog.NewInstance(BasePage, baseText, dialogId);
            if (baseText.Contains("mot de passe", StringComparison.CurrentCultureIgnoreCase))
                dialog.SetButton(ButtonType.NEGATIVE, "Mot de passe oublié", ForgottenPasswordAction);
            else if (calendarAction != null)
                dialog.SetButton(ButtonType.NEGATIVE, "Afficher le calendrier", calendarAction);
            dialog.SetButton(ButtonType.POSITIVE, "OK");
            BasePage.ShowDialog(dialog);
        }

        private void OnPostExecute(string errorMessage)
        {
            if (errorMessage != null)
            {
                ProgressDialog.Dismiss();
                PlayerPasswordDialog?.ResetPasswordField();
                // The dialog id is built from the game type name in lower case, for example
                // "classique_connexion_error_dialog" for CLASSIC.
                DisplayConnexionErrorDialog("Problème lors de la connexion au serveur " + GameTypeName + ".\n" +
                                            errorMessage, GameTypeName.ToLower() + "_connexion_error_dialog");
            }
            else
            {
                if (!IsConnectorDebug)
                    PlayerPasswordDialog.TryStorePlayerLogin(Player, Password);
                PlayerPasswordDialog?.Dismiss();
            }
        }

        /// <summary>
        /// Only BATTLE and CLASSIC have a name; ONLINE_GAME and TOURNAMENT go through
        /// AssertTool.ShouldNotBeCalled and yield null, and any other value throws.
        /// </summary>
        private string GameTypeName
        {
            get
            {
                switch (IdentificationType)
                {
                    case IdentificationType.BATTLE:
                        return "Battle";
                    case IdentificationType.CLASSIC:
                        return "Classique";
                    case IdentificationType.ONLINE_GAME:
                    case IdentificationType.TOURNAMENT:
                        AssertTool.ShouldNotBeCalled();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return null;
            }
        }

        /// <summary>
        /// Shows help text on recovering access codes, with a button that opens the player's
        /// account page in the browser and an OK button.
        /// </summary>
        private static void ForgottenPasswordAction()
        {
            var dialog = SimpleAskDialog.NewInstance(BasePage, "Mot de passe oublié",
                "Pour retrouver votre mot de passe, allez sur l'espace \"Ma Fiche\" et remplissez le cadre \"Vous avez oublié vos codes d'accès\".\n" +
                "\n" +
                "Si vous êtes déjà connecté(e) à votre fiche et que vous ne voyez donc pas ce cadre, déconnectez-vous (bouton \"Déconnexion\" tout en bas à gauche) : le cadre \"Vous avez oublié vos codes d'accès\" devrait s'afficher.",
                "forgotten_password_dialog_id");
            dialog.SetButton(ButtonType.NEGATIVE, "Ma Fiche",
                () => BasePage.PlatformDependant.OpenWebPage("https://www.federation.example/mafiche.php?auth_action=ma_fiche"));
            dialog.SetButton(ButtonType.POSITIVE, "OK");
            BasePage.ShowDialog(dialog);
        }

        public async void DoInBackgroundAsync()
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            var errorMessage = await Task.Run(Run);
            PlatformDependant.RunOnUiThread(() => OnPostExecute(errorMessage));
        }

        private async Task<string> Run()
        {
            var errorMessage = IsConnectorDebug ? null :
                await LoginTool.Login(Player.LicenseNumber, Password);
            // The null-coalescing assignment runs TryConnectToServer only when the login reported
            // no error or was skipped, so a failed login never reaches the server connection.
            errorMessage ??= MenuPage.TryConnectToServer(Player.LicenseNumber);
            return errorMessage;
        }
    }
}

/*
 * Password dialog tied to a tournament player: check for a stored password, validate, reset the
 * field, dismiss, or change player.
 */
using TalreLia.pages;
using TalreLia.ToppingTournament;

namespace TalreLia.dialogs
{
    public interface IFichePasswordDialog
    {

        bool IsThereCorrespondingStoredPassword { get; }

        void TryValidate();
        void ResetPasswordField();
        void Dismiss(string stackTrace = "", BasePage page = null);

        void UpdatePlayer(TournamentPlayer player);

    }
}

/*
 * Single toggle button titled "Mode tournoi", set from the given check and lock state.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class TournamentModePickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseIsTournamentModeGame, bool baseSetLocked)
        {
            Init(clicked, "Mode tournoi", 1, baseIsTournamentModeGame, baseSetLocked);
        }
    }
}

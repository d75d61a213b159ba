/*
 * Single toggle button titled "Jeu en équipe", set from the given check and lock state.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class PlayInTeamPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool basePlayInTeam, bool baseSetLocked)
        {
            Init(clicked, "Jeu en équipe", 1, basePlayInTeam, baseSetLocked);
        }
    }
}

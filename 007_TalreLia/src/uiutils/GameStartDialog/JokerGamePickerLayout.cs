/*
 * Single toggle button titled Joker, set from the given check and lock state.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class JokerGamePickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseIsJokerGame, bool baseSetLocked)
        {
            Init(clicked, "Joker", 1, baseIsJokerGame, baseSetLocked);
        }
    }
}

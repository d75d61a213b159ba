/*
 * Single toggle button titled "Pénalité" with subtitle "+20 sec.", set from the given check and
 * lock state.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class ToppingPenaltyPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseIsChecked, bool baseSetLocked)
        {
            Init(clicked, "Pénalité", 1, baseIsChecked, baseSetLocked, "+20 sec.");
        }
    }
}

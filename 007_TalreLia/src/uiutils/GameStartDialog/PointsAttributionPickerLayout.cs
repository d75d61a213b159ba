/*
 * Single toggle button titled "Meilleur sous-top", set from the given check and lock state.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class PointsAttributionPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseGivePointForSubtop, bool baseSetLocked)
        {
            Init(clicked, "Meilleur sous-top", 1, baseGivePointForSubtop, baseSetLocked);
        }
    }
}

/*
 * Single toggle button titled "1 puis 2 points", set from the given check and lock state.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class PointsAmountPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool base1Then2Points, bool baseSetLocked)
        {
            Init(clicked, "1 puis 2 points", 1, base1Then2Points, baseSetLocked);
        }
    }
}

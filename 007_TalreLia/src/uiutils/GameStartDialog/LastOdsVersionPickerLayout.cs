/*
 * Single toggle button titled with Constants.LastOdsVersionText, set from the given check and lock
 * state.
 */
using TalreLia.utils;

namespace TalreLia.uiutils.GameStartDialog
{
    public class LastOdsVersionPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseIsLastOds, bool baseSetLocked)
        {
            Init(clicked, Constants.LastOdsVersionText, 1, baseIsLastOds, baseSetLocked);
        }
    }
}

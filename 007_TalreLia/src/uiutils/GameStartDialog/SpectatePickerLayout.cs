/*
 * Single toggle button titled "Spectateur", set from the given check state and never locked.
 */
namespace TalreLia.uiutils.GameStartDialog
{
    public class SpectatePickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseIsSpectator)
        {
            Init(clicked, "Spectateur", 1, baseIsSpectator, false);
        }
    }
}

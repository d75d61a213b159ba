/*
 * Single toggle button whose title depends on whether the connector's room name is an arena, set
 * from the given check and lock state.
 */
using TalreLia.pages;

namespace TalreLia.uiutils.GameStartDialog
{
    public class PrivateRoomPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseIsPrivate, bool baseSetLocked)
        {
            Init(clicked, BasePage.Connector.IsRoomNameArena ? "Arène privée" : "Match privé", 1, baseIsPrivate,
                baseSetLocked);
        }
    }
}

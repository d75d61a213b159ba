/*
 * An empty view type whose only constructor takes no parameters and does nothing.
 */
using TalreLia.uiutils.drawing;

namespace TalreLia.uiutils.mac
{
    public class MacBoardClickableView : View
    {
        public MacBoardClickableView()
        {
        }
    }
}

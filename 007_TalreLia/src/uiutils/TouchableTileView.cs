/*
 * Defines the touch phases passed to the tile views' OnTouch handlers.
 */
namespace TalreLia.uiutils
{
    public class TouchableTileView
    {
        public enum TouchAction
        {
            DOWN,

            MOVE,

            UP,

            CANCEL
        };
    }
}

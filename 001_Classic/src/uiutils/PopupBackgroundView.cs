/*
 * Canvas view whose drawing is a PopupBackgroundViewDrawing created for the given popup.
 */
using TalreLia.uiutils;
using Classic.uiutils.drawing;
using Classic.dialogs;

namespace Classic.uiutils
{
    public class PopupBackgroundView : SKBaseCanvasView<PopupBackgroundViewDrawing>
    {
        public PopupBackgroundView(IPopup popup) : base(new PopupBackgroundViewDrawing(popup))
        {
        }

    }
}

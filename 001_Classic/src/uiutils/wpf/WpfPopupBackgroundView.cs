/*
 * WPF popup background whose drawing is built from the popup. No change handler is attached here.
 */
using Classic.dialogs;
using Classic.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace Classic.uiutils.wpf
{
	public class WpfPopupBackgroundView : WpfDrawView<PopupBackgroundViewDrawing>
	{
		public WpfPopupBackgroundView(IPopup popup) : base(new PopupBackgroundViewDrawing(popup))
		{
		}
	}
}

/*
 * Pairs the right panel resize view with its drawing via the draw-view renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
	public class WpfRightPanelResizeViewRenderer : WpfDrawViewRenderer<WpfRightPanelResizeView, RightPanelResizeViewDrawing>
	{
	}
}

/*
 * Pairs the round-corners background view with its drawing via the generic draw-view renderer.
 */
using TalreLia.uiutils.wpf;
using TalreLia.uiutils.drawing;

namespace TalreLia.WPF.uiutils
{
	public class WpfRoundCornersBackgroundViewRenderer : WpfDrawViewRenderer<WpfRoundCornersBackgroundView, RoundCornersBackgroundViewDrawing>
	{
	}
}

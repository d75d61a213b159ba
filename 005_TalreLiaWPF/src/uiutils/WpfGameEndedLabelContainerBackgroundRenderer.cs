/*
 * Pairs the game-ended label container background with its drawing via the draw-view renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
	public class WpfGameEndedLabelContainerBackgroundRenderer : WpfDrawViewRenderer<WpfGameEndedLabelContainerBackground, GameEndedLabelContainerBackgroundDrawing>
	{
	}
}

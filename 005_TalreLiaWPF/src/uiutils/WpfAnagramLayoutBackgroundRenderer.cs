/*
 * Pairs the anagram layout background view with its drawing through the generic draw-view
 * renderer.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace TalreLia.WPF.uiutils
{
	public class WpfAnagramLayoutBackgroundRenderer : WpfDrawViewRenderer<WpfAnagramLayoutBackground, AnagramsLayoutBackgroundDrawing>
	{
	}
}

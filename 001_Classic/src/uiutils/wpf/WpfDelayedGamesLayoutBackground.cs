/*
 * WPF view for the delayed-games layout background. It registers no change handler of its own.
 */
using Classic.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace Classic.uiutils.wpf
{
	public class WpfDelayedGamesLayoutBackground : WpfDrawView<DelayedGamesLayoutBackgroundDrawing>
	{
		public WpfDelayedGamesLayoutBackground() : base(new DelayedGamesLayoutBackgroundDrawing())
		{
		}
	}
}

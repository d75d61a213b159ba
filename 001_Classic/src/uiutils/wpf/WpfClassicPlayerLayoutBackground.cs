/*
 * WPF view that draws the classic player layout background from the given model and redraws on
 * every PropertyChanged of that model.
 */
using Classic.uiutils.drawing;
using TalreLia.uiutils.wpf;

namespace Classic.uiutils.wpf
{
	public class WpfClassicPlayerLayoutBackground : WpfDrawView<ClassicPlayerLayoutBackgroundDrawing>
	{
		public WpfClassicPlayerLayoutBackground(IClassicClickableLayout model) : base(new ClassicPlayerLayoutBackgroundDrawing(model))
		{
			model.PropertyChanged += (sender, args) => { Invalidate(); };
		}
	}
}

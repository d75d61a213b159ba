/*
 * WPF standard layout background drawn from a Grid, invalidated on every PropertyChanged raised by
 * that grid.
 */
using Classic.uiutils.drawing;
using TalreLia.uiutils.wpf;
using TalreLia.utils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.wpf
{
	public class WpfClassicStandardLayoutBackground : WpfDrawView<ClassicStandardLayoutBackgroundDrawing>
	{
		public WpfClassicStandardLayoutBackground(Grid model) : base(new ClassicStandardLayoutBackgroundDrawing(model))
		{
			model.PropertyChanged += (sender, args) => { Invalidate(); };
		}
	}
}

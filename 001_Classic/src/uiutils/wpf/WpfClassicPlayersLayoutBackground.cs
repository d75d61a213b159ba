/*
 * WPF players-layout background whose drawing takes no model. The passed object only serves to
 * trigger a redraw whenever any of its properties changes.
 */
using Classic.uiutils.drawing;
using TalreLia.uiutils.wpf;
using System.ComponentModel;

namespace Classic.uiutils.wpf
{
	public class WpfClassicPlayersLayoutBackground : WpfDrawView<ClassicPlayersLayoutBackgroundDrawing>
	{
		public WpfClassicPlayersLayoutBackground(INotifyPropertyChanged model) : base(new ClassicPlayersLayoutBackgroundDrawing())
		{
			model.PropertyChanged += (sender, args) => { Invalidate(); };
		}
	}
}

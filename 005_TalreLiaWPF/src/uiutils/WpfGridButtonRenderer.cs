/*
 * Gives a grid button layout mouse handling by attaching a mouse handler that links the native
 * control to the GridButton model.
 */
using TalreLia.uiutils;
using TalreLia.WPF.utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils
{
	public class WpfGridButtonRenderer : LayoutRenderer
	{
		private GridButton Model { get; set; }
		
		protected override void OnElementChanged(ElementChangedEventArgs<Layout> e)
		{
			base.OnElementChanged(e);

			Model = e.NewElement as GridButton;

			new WpfMouseHandler(Control, Model);
		}
	}
}

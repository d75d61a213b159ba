/*
 * Draws the set-hand dialog icon tile through the generic draw-view renderer, and on each element
 * change attaches a mouse handler linking the native control to the new layout.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf.tilelayout;
using TalreLia.WPF.utils;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils
{
    public class WpfSetHandDialogIconTileViewRenderer : WpfDrawViewRenderer<WpfSetHandDialogIconTileLayout, SetHandDialogIconTileDrawing>
    {
		private WpfSetHandDialogIconTileLayout Model { get; set; }
		
		protected override void OnElementChanged(ElementChangedEventArgs<WpfSetHandDialogIconTileLayout> e)
		{
			base.OnElementChanged(e);

			Model = e.NewElement;
			
			new WpfMouseHandler(Control, Model);
		}
    }
}

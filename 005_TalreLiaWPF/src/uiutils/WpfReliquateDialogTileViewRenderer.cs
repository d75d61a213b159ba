/*
 * Draws the reliquate dialog tile through the generic draw-view renderer, and on each element
 * change attaches a mouse handler linking the native control to the new layout.
 */
using TalreLia.uiutils.drawing;
using TalreLia.uiutils.wpf.tilelayout;
using TalreLia.WPF.utils;
using Xamarin.Forms.Platform.WPF;

namespace TalreLia.WPF.uiutils
{
    public class WpfReliquateDialogTileViewRenderer : WpfDrawViewRenderer<WpfReliquateDialogTileLayout, ReliquateDialogTileDrawing>
    {
	    private WpfReliquateDialogTileLayout Model { get; set; }
	    
		protected override void OnElementChanged(ElementChangedEventArgs<WpfReliquateDialogTileLayout> e)
		{
			base.OnElementChanged(e);

			Model = e.NewElement;
			
			new WpfMouseHandler(Control, Model);
		}
    }
}
